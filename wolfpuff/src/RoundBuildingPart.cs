/*
 * A circular building piece whose physics body is a circle with a radius of half the texture
 * width. Each Draw copies the body's position and rotation onto a quad centred on that circle
 * before drawing flames and the base part.
 */
using TDMaths;
using TDCore;

namespace wolfpuff 
{
    class RoundBuildingPart : BuildingPart
    {
        private Texture buildingTexture_;
        private Physics.CircleBody circleBody_;

        public RoundBuildingPart(Texture texture, float x, float y, float density, World world)
            :base(world, world.PhysicsSimulator.CreateCircleBody(x, y, 
            texture.Width / 2, density))
        {
            world_ = world;
            buildingTexture_ = texture;
            int buildingWidth = buildingTexture_.Width;
            int buildingHeight = buildingTexture_.Height;
            // The cast holds because the base constructor was given a circle body, and it keeps
            // Radius and Rotation reachable.
            circleBody_ = (Physics.CircleBody)physicsBody_;
            quad_ = new Quad(buildingTexture_, buildingWidth, buildingHeight);
            // A quad's position is its top-left corner. For example, a 64x64 texture with its
            // centre at (100,200) starts at (68,168).
            quad_.Position = new Vector3(circleBody_.Position.X - buildingWidth / 2, circleBody_.Position.Y - buildingHeight / 2, 0f);
            quad_.Center = new Vector3(texture.Width / 2.0f, texture.Height/2.0f, 0f);
            quad_.DrawRotated = true;
            // Half the texture height, which is the distance from the circle's centre to the
            // quad's bottom edge.
            DistanceToGround = texture.Height / 2;
        }

        public override void Draw()
        {
            quad_.Rotation = circleBody_.Rotation;
            // The body radius, half the texture width, is the offset on both axes.
            quad_.Position.X = circleBody_.Position.X - circleBody_.Radius;
            quad_.Position.Y = circleBody_.Position.Y - circleBody_.Radius;
            world_.DrawQuad(quad_);
            if (OnFlame) DrawFlame();
            base.Draw();
        }
    }
}
