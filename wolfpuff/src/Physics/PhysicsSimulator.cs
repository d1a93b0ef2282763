using System;
using System.Collections.Generic;
using TDMaths;
using System.Collections;

namespace wolfpuff.Physics
{
	/// <summary>
	/// A physics simulator implemented with Box2D physics library.
	/// </summary>
    internal class PhysicsSimulator
    {
        /// <summary>
        /// Maximum number of bodies for simulation.
        /// </summary>
        private const Int32 MAX_BODIES = 200;

        /// <summary>
        /// Largest time step passed to a single world update.
        /// </summary>
        private const float MAX_TIMESTEP = 0.03f;
        
        /// <summary>
        /// Native world handle. The finalizer releases it, so it must not be used once the
        /// simulator is unreachable.
        /// </summary>
        private IntPtr box2DWorld_;
        protected List<PhysicsBody> physicsBodies = new List<PhysicsBody>();
        protected bool firstSimulation = true;

        /// <summary>
        /// Static, so it holds the step length of whichever simulator updated last.
        /// </summary>
        private static float lastUpdateTime_ = 0;
        /// <summary>
        /// Gets the last update time.
        /// </summary>
        /// <value>The last update time.</value>
        public static float LastUpdateTime
        {
            get { return lastUpdateTime_; }
        }

        /// <summary>
        /// Box2D's scale.
        /// </summary>
        public static float Scale;

		/// <summary>
		/// Associates Box2D body ptr with its Body object.
		/// IntPtr is the player's IntPtr which is an unique identifier for the Body.
		/// Body is the Body object.
		/// Use of Hashtable since key is an object and there is no Dictionary for the Compact Framework.
		/// </summary>
		public static Hashtable BodyPtrTable;
		
		#region Temporary Temporary Containers for Physics Result Transfers
        /// <summary>
        /// Reused on every Update for native results. One shared set means two simulators must
        /// never update at the same time.
        /// </summary>
        private static IntPtr[] bodies;
        private static float[] xPos;
        private static float[] yPos;
        private static float[] rotation;
        private static float[] linearVelX;
        private static float[] linearVelY;
        #endregion

		/// <summary>
		/// Runs once per process. Scale is read from the native library here, before any simulator
		/// can be created.
		/// </summary>
		static PhysicsSimulator()
		{
            BodyPtrTable = new Hashtable();

            bodies = new IntPtr[MAX_BODIES];
            xPos = new float[MAX_BODIES];
            yPos = new float[MAX_BODIES];
            rotation = new float[MAX_BODIES];
            linearVelX = new float[MAX_BODIES];
            linearVelY = new float[MAX_BODIES];

            Box2D.GetPhysicsScale(out Scale);
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="PhysicsSimulator"/> class.
		/// </summary>
		/// <param name="gravity">The gravity.</param>
		public PhysicsSimulator(Vector2 gravity)
		{
			// Clears every registered body, including those of any other simulator still alive.
			// Only one simulator at a time can resolve its pointers.
			BodyPtrTable.Clear();
			
			this.box2DWorld_ = Box2D.CreateWorld(gravity.X, gravity.Y);
		}

	    /// <summary>
	    /// Finalizes an instance of the <see cref="PhysicsSimulator"/> class.
	    /// </summary>
	    ~PhysicsSimulator()
	    {
		    // Finalizer-only release of the world. This runs on the finalizer thread at an
		    // unpredictable time, and with no Dispose the world stays allocated until collection.
		    Box2D.DestroyWorld( this.box2DWorld_ );
	    }

	    /// <summary>
	    /// Creates a triangle body.
	    /// </summary>
	    /// <param name="tx">The triangle x center position.</param>
	    /// <param name="ty">The triangle y center position.</param>
	    /// <param name="twidth">The triangle width.</param>
	    /// <param name="theight">The triangle height.</param>
	    /// <param name="rotation">The triangle rotation.</param>
	    /// <param name="density">The density.</param>
	    /// <returns>TriangleBody that has been successfully created.</returns>
	    public TriangleBody CreateTriangleBody ( float tx, float ty, int twidth, int theight,
                                                    float rotation, float density)
        {
            // A failed creation returns a null pointer, per the native docs, and that pointer is
            // still wrapped and registered with no check here.
            IntPtr bodyPtr = Box2D.CreateTriangleBody ( this.box2DWorld_, tx, ty, twidth, theight, rotation, density );
            TriangleBody triangleBody = new TriangleBody (new Body(bodyPtr), twidth, theight);
            this.physicsBodies.Add ( triangleBody );
            return triangleBody;
        }

	    /// <summary>
	    /// Creates a rectangle body.
	    /// </summary>
	    /// <param name="tx">The rectangle x center position.</param>
	    /// <param name="ty">The rectangle y center position.</param>
	    /// <param name="twidth">The rectangle width.</param>
	    /// <param name="theight">The rectangle height.</param>
	    /// <param name="rotation">The rectangle rotation.</param>
	    /// <param name="density">The density.</param>
	    /// <returns>RectangleBody that has been successfully created.</returns>
	    public RectangleBody CreateRectangleBody( float tx, float ty, int twidth, int theight,
	        float rotation, float density)
	    {
		    IntPtr bodyPtr = Box2D.CreateRectangleBody ( this.box2DWorld_, tx, ty, twidth, theight, rotation, density );
		    RectangleBody rectangleBody = new RectangleBody (new Body(bodyPtr), twidth, theight);
		    this.physicsBodies.Add ( rectangleBody );
		    return rectangleBody;
	    }

	    /// <summary>
	    /// Creates a circle body.
	    /// </summary>
	    /// <param name="tx">The circle x center position.</param>
	    /// <param name="ty">The circle y center position.</param>
	    /// <param name="tradius">The circle radius.</param>
	    /// <param name="density">The density.</param>
	    /// <returns>CircleBody that has been successfully created.</returns>
	    public CircleBody CreateCircleBody ( float tx, float ty, float tradius, float density)
	    {
		    IntPtr bodyPtr = Box2D.CreateCircleBody ( this.box2DWorld_, tx, ty, tradius, density );
		    CircleBody circleBody = new CircleBody ( new Body(bodyPtr), tradius );
            this.physicsBodies.Add(circleBody);
		    return circleBody;
	    }

	    /// <summary>
	    /// Updates the physics world.
	    /// </summary>
	    /// <param name="timeElapsed">Time elapsed since the last update.</param>
	    public void Update(TimeSpan timeElapsed)
	    {
            // Clamped to MAX_TIMESTEP. A 0.1 s frame advances the world by only 0.03 s, so long
            // frames slow the simulation instead of taking large unstable steps.
            float time = (float)timeElapsed.TotalSeconds;
            Int32 bodyCount;

            if (time > MAX_TIMESTEP)
            {
                lastUpdateTime_ = MAX_TIMESTEP;
                Box2D.UpdateWorld(this.box2DWorld_, MAX_TIMESTEP, this.firstSimulation, bodies, xPos, yPos, rotation, 
                    linearVelX, linearVelY, MAX_BODIES, out bodyCount);
            }
            else
            {
                lastUpdateTime_ = time;
                Box2D.UpdateWorld(this.box2DWorld_, time, this.firstSimulation, bodies, xPos, yPos, rotation, 
                    linearVelX, linearVelY, MAX_BODIES, out bodyCount);
            }
            

            // Only the first Update after construction passes true to the native step.
            if (firstSimulation)
            {
                firstSimulation = false;
            }

            // bodyCount comes from native code and the loop does not check it against MAX_BODIES.
            // Pointers not in BodyPtrTable are skipped, so their wrappers keep stale values.
            for (int i = 0; i < bodyCount; i++)
            {
                IntPtr bodyPtr = bodies[i];
                Body body = (Body)PhysicsSimulator.BodyPtrTable[bodyPtr];
                if (body != null)
                {
                    body.position_.X = xPos[i];
                    body.position_.Y = yPos[i];
                    body.rotation_ = rotation[i];
                    body.linearVel_.X = linearVelX[i];
                    body.linearVel_.Y = linearVelY[i];
                }
            }
	    }



        /// <summary>
        /// Determines whether the Box2D physics systems has become stable.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this simulator is stable; otherwise, <c>false</c>.
        /// </returns>
        public bool IsStable()
        {
            return Box2D.IsStable ( this.box2DWorld_ );
        }

        /// <summary>
        /// Removes a physics body from the simulator.
        /// </summary>
        /// <param name="pb">The physics body.</param>
        public void RemovePhysicsBody(PhysicsBody pb)
        {
            // Removes the managed entry before the native body. The Body stays registered in
            // BodyPtrTable, keyed by a pointer that no longer refers to a live body.
            this.physicsBodies.Remove ( pb );
            if ( pb.body_ != null )
            {
                Box2D.RemoveBody ( this.box2DWorld_, pb.body_.bodyPtr_ );
            }
        }

        /// <summary>
        /// Gets the physics body from the point specified.
        /// </summary>
        /// <param name="point">The point to test.</param>
        /// <returns>PhysicsBody at point, otherwise null.</returns>
        public PhysicsBody GetPhysicsBodyAt(Vector2 point)
        {
            // When GetBodyAt finds nothing, null is returned, even if a failed creation wrapped a
            // null pointer.
            IntPtr bodyPtr = Box2D.GetBodyAt ( this.box2DWorld_, point.X, point.Y );
            if (bodyPtr == IntPtr.Zero)
                return null;
		    // Linear scan. This assumes every stored PhysicsBody has a non-null body_, because
		    // body_ is dereferenced without a check.
		    foreach ( PhysicsBody pb in this.physicsBodies)
			    if ( pb.body_.bodyPtr_ == bodyPtr)
				    return pb;
            return null;

        }

        private float simulateTime;
    }
}
