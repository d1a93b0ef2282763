/*
 * Physics body with a fixed circular radius set once at construction.
 */
using TDMaths;

namespace wolfpuff.Physics
{
	class CircleBody : PhysicsBody
	{
		float radius_;
		
		public float Radius
		{
			get { return radius_;}
		}

		public CircleBody(Body body, float radius) : base(body)
		{
			radius_ = radius;
		}
	}
}
