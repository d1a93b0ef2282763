/*
 * Rectangle-shaped physics body that records the width and height it was created with. These
 * values are read-only here and are not refreshed from the wrapped body.
 */
using TDMaths;

namespace wolfpuff.Physics
{
    class RectangleBody : PhysicsBody
    {
        private float width_, height_;
        public float Width 
        {
            get
            {
                return width_;
            }
        }
        public float Height 
        {
            get
            {
                return height_;
            }
        }

        public RectangleBody(Body body, float rectWidth, float rectHeight) : base(body)
        {
            width_ = rectWidth;
            height_ = rectHeight;                
        }
    }
}
