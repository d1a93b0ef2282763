/*
 * A rectangular building part whose physics body takes the texture's width and height. Each Draw
 * copies the body's rotation and centre onto the quad, draws any flames, and then draws the bonus
 * label through BuildingPart.Draw.
 */
using TDMaths;
using TDCore;
using wolfpuff.Physics;
using static TDCore.ToolKit;

namespace wolfpuff
{
    internal class RectangleBuildingPart : BuildingPart
    {
        Texture buildingTexture_;
        RectangleBody rectBody_;

        public RectangleBuildingPart(Texture texture, float x, float y, float rotationInDegree, float density, World world)
            :base(world, world.PhysicsSimulator.CreateRectangleBody(x, y, texture.Width, texture.Height, rotationInDegree, density))
        {
            world_ = world;
            buildingTexture_ = texture;
            int width = buildingTexture_.Width;
            int height = buildingTexture_.Height;

            rectBody_ = (RectangleBody)physicsBody_;
            quad_ = new Quad(buildingTexture_, width, height);
            quad_.Position = new Vector3(rectBody_.Position.X - width / 2, rectBody_.Position.Y - height / 2, 0);
            quad_.Center = new Vector3(texture.Width / 2, texture.Height / 2, 0);
            quad_.DrawRotated = true;
        }

        public override void Draw()
        {
            quad_.Rotation = rectBody_.Rotation;
            // Subtracting the quad's centre, which is half the texture size, puts the texture's
            // middle on the body: a 60 by 20 texture on a body at (100, 50) gets its corner at
            // (70, 40).
            quad_.Position.X = rectBody_.Position.X - quad_.Center.X;
            quad_.Position.Y = rectBody_.Position.Y - quad_.Center.Y;
            world_.DrawQuad(quad_);
            if (OnFlame)
            {
                DrawFlame();
            }
            base.Draw();
        }


    }


}
