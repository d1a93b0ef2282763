/*
 * Builds the ground as a static physics rectangle anchored to the bottom of the world, with a
 * tiled texture quad laid over it; setting Frozen has no effect.
 */
using wolfpuff.Physics;

using TDCore;
using TDMaths;

namespace wolfpuff
{
    class Ground : WorldEntity
    {
        private static Texture groundTexture_ =
            ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "groundd.png", false);
        private RectangleBody rectBody_;

        public override  bool Frozen
        {
            get
            {
                return base.Frozen;
            }
            set
            {
                // ground cannot be frozen. 
            }
        }
        /// <summary>
        /// The body centre is (groundWidth / 2, WorldHeight - groundHeight / 2), so the body spans
        /// x from 0 to groundWidth and ends at WorldHeight. For example, 800 by 40 with WorldHeight
        /// 600 gives a centre of (400, 580); integer division drops the half unit for odd sizes.
        /// </summary>
        public Ground(int groundWidth, int groundHeight, World world) :
            base(world, world.PhysicsSimulator.CreateRectangleBody(groundWidth / 2, world.WorldHeight - groundHeight / 2, groundWidth, groundHeight, 0f, 100f))
        {
            world_ = world;
            rectBody_ = (RectangleBody)physicsBody_;
            rectBody_.IsStatic = true;

            quad_ = new Quad(groundTexture_, groundWidth, groundHeight);
            // The quad is positioned by its top-left corner, so half the size is subtracted from
            // the body centre; the example above gives (0, 560).
            quad_.Position = new Vector3(rectBody_.Position.X - groundWidth / 2, rectBody_.Position.Y - groundHeight / 2, 0);
            quad_.DrawRepeat = true;
        }

        public override void Draw()
        {
            world_.DrawQuadRepeat(quad_);
        }
    }

}
