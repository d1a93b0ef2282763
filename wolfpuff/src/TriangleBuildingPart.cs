/*
 * Builds a triangular building piece whose physics body comes from the world's simulator, and
 * draws a texture quad that follows that body. The constructor sizes both the body and the quad
 * from the texture, then places the quad centred on the body. Draw copies the body's rotation and
 * position into the quad each frame before drawing it, and adds flame while burning.
 */
using TDMaths;
using TDCore;

namespace wolfpuff 
{
    /// <summary>
    /// Triangle piece whose body and quad are 3/4 of the texture size, in integer math (e.g. width
    /// 101 → 75).
    /// </summary>
    class TriangleBuildingPart : BuildingPart
    {
        private Texture buildingTexture_;
        private Physics.TriangleBody triangleBody_;
        private int buildingWidth_;
        private int buildingHeight_;

        public TriangleBuildingPart(Texture texture, float x, float y, float rotationInDegree, float density, World world)
            : base(world, world.PhysicsSimulator.CreateTriangleBody(x, y, texture.Width * 3 / 4, 
            texture.Height * 3 / 4, rotationInDegree, density))
        {
            world_ = world;
            buildingTexture_ = texture;
            buildingWidth_ = buildingTexture_.Width * 3 / 4;
            buildingHeight_ = buildingTexture_.Height * 3 / 4;
            // The cast holds because base received the body from CreateTriangleBody; Draw reads
            // position and rotation through this typed field.
            triangleBody_ = (Physics.TriangleBody)physicsBody_;
            quad_ = new Quad(buildingTexture_, buildingWidth_, buildingHeight_);
            quad_.Position = new Vector3(triangleBody_.Position.X - buildingWidth_ / 2, triangleBody_.Position.Y - buildingHeight_ / 2, 0f);
            // Center at the quad midpoint makes DrawRotated spin the quad about the body centre.
            quad_.Center = new Vector3((int)(buildingWidth_ * 0.5f), (int)(buildingHeight_ * 0.5f), 0f);
            quad_.DrawRotated = true;
        }

        public override void Draw()
        {
            quad_.Rotation = triangleBody_.Rotation;
            // Center is truncated to int, so the quad lands where the constructor placed it.
            quad_.Position.X = triangleBody_.Position.X - (int)quad_.Center.X;
            quad_.Position.Y = triangleBody_.Position.Y - (int)quad_.Center.Y;
            world_.DrawQuad(quad_);
            if (OnFlame) DrawFlame();
            base.Draw();
        }
    }
}
