/*
 * Triangle-shaped physics body that keeps the width and height given at creation as read-only
 * values.
 */
using TDMaths;

namespace wolfpuff.Physics
{
    class TriangleBody : PhysicsBody
    {
        private float width_, height_;
        public float Width { get { return width_; } }
        public float Height { get { return height_; } }

        public TriangleBody(Body body, float triWidth, float triHeight)
            : base(body)
        {
            width_ = triWidth;
            height_ = triHeight;
        }
    }
}
