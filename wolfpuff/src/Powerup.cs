/*
 * Powerups are world entities whose bodies are made static on creation, so they stay in place
 * until collected. Chilly is a powerup sized to its texture: when a Puff touches it, the wolf
 * gains a fire puff and the chilly removes itself from the world.
 */
using TDCore;
using TDMaths;
using wolfpuff.Physics;

namespace wolfpuff
{
    abstract class Powerup : WorldEntity
    {
        public Powerup(World world, PhysicsBody physicsBody)
            : base(world, physicsBody)
        {
            physicsBody.IsStatic = true;
        }
    }

    class Chilly : Powerup
    {
        /// <summary>
        /// Static field initializers run before the static constructor body, so the texture is
        /// loaded before its color key is set.
        /// </summary>
        protected static Texture chillyTexture = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "chilly.png", false);


        static Chilly()
        {
            chillyTexture.ColorKey = Config.Drawing.ColorKey;
        }

        public Chilly(float x, float y, World world) :
            base(world, world.PhysicsSimulator.CreateRectangleBody(x, y, chillyTexture.Width, chillyTexture.Height, 0, 1f))
        {

            int width = chillyTexture.Width;
            int height = chillyTexture.Height;

            quad_ = new Quad(chillyTexture, width, height);
            // The body is centred at (x, y) while the quad is placed by its top-left corner, hence
            // the half-size offset.
            quad_.Position = new Vector3(x - width / 2, y - height / 2, 0);
        }

        public override void Draw()
        {
            base.Draw();

            world_.DrawQuad(quad_);
        }

        public override void BeginContact(WorldEntity we, Vector2 normal)
        {
            base.BeginContact(we, normal);

            // firebomb bonus
            if (we is Puff)
            {
                world_.Wolf.BonusPuffs.Add(PuffType.FIRE);
                world_.RemoveEntity(this);
            }
        }
    }
}
