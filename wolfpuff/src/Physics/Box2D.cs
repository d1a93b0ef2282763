using System;

namespace wolfpuff.Physics
{
    using System.Runtime.InteropServices;
    using TDMaths;

    /// <summary>
    /// Static helper class for Box2D physics calls.
    /// </summary>
    internal class Box2D
    {
        #region Private Members

        /// <summary>
        /// Unused by the attributes below, which spell out the library name literally. Changing the
        /// DLL name means editing every attribute as well as this constant.
        /// </summary>
        private const string BOX2D_DLL = "Box2D_WinMobile.dll";
        
        [DllImport("Box2D_WinMobile.dll", EntryPoint="SetBeginContactCallback")]
        private static extern void SetBeginContactCallback(BeginContactDelegate callback);

		/// <summary>
		/// Native contact callback signature. The two pointers are the touching bodies and
		/// (normalX, normalY) is the contact normal.
		/// </summary>
		private delegate void BeginContactDelegate(IntPtr bodyPtrA, IntPtr bodyPtrB, float normalX, float normalY);


        [DllImport("Box2D_WinMobile.dll", EntryPoint="SetPostSolveCallback")]
        private static extern void SetPostSolveCallback(PostSolveDelegate callback);

        private delegate void PostSolveDelegate(IntPtr bodyPtrA, IntPtr bodyPtrB);

        /// <summary>
        /// Static fields keep the delegates reachable. Native code holds only function pointers to
        /// them, and a collected delegate would be called after it is gone.
        /// </summary>
        private static BeginContactDelegate beginContactDelegate;
        private static PostSolveDelegate postSolveDelegate;

		[DllImport("Box2D_WinMobile.dll", EntryPoint="GetPhysicsScale")]
		public static extern void GetPhysicsScale(out float scale);

        /// <summary>
        /// Creates the world.
        /// </summary>
        /// <param name="gravityX">The gravity X.</param>
        /// <param name="gravityY">The gravity Y.</param>
        /// <returns></returns>
        [DllImport("Box2D_WinMobile.dll", EntryPoint = "CreateWorld")]
        public static extern IntPtr CreateWorld(float gravityX, float gravityY);

        /// <summary>
        /// Destroys the world.
        /// </summary>
        /// <param name="box2DWorld">The box2D world.</param>
        [DllImport("Box2D_WinMobile.dll", EntryPoint = "DestroyWorld")]
        public static extern void DestroyWorld(IntPtr box2DWorld);

        /// <summary>
        /// Creates a triangle body.
        /// </summary>
        /// <param name="box2DWorld">The box2D world.</param>
        /// <param name="tx">The triangle x center position..</param>
        /// <param name="ty">The triangle y center position.</param>
        /// <param name="twidth">The triangle width.</param>
        /// <param name="theight">The triangle height.</param>
        /// <param name="rotation">The rotation.</param>
        /// <param name="density">The density.</param>
        /// <returns>Body ptr of the triangle body, On failure return 0</returns>
        [DllImport("Box2D_WinMobile.dll", EntryPoint = "CreateTriangleBody")]
        public static extern IntPtr CreateTriangleBody(IntPtr box2DWorld, float tx, float ty,
                                                                                Int32 twidth, Int32 theight, float rotation, float density);

        /// <summary>
        /// Creates a rectangle body.
        /// </summary>
        /// <param name="box2DWorld">The Box2D world.</param>
        /// <param name="tx">The rect x center position.</param>
        /// <param name="ty">The rect y center position.</param>
        /// <param name="twidth">The width of the rect.</param>
        /// <param name="theight">The height of the rect.</param>
        /// <param name="rotation">The rotation.</param>
        /// <param name="density">The density.</param>
        /// <returns>Body ptr of the rectangle body, on fail return 0</returns>
        [DllImport("Box2D_WinMobile.dll", EntryPoint = "CreateRectangleBody")]
        public static extern IntPtr CreateRectangleBody(IntPtr box2DWorld, float tx, float ty,
        Int32 twidth, Int32 theight, float rotation, float density);

        /// <summary>
        /// Creates a cirle body.
        /// </summary>
        /// <param name="box2DWorld">The Box2D world.</param>
        /// <param name="tx">The x position for the center of the cicle.</param>
        /// <param name="ty">The yc position for the center of the circle.</param>
        /// <param name="tradius">The radius.</param>
        /// <param name="density">The density.</param>
        /// <returns></returns>
        [DllImport("Box2D_WinMobile.dll", EntryPoint = "CreateCircleBody")]
        public static extern IntPtr CreateCircleBody(IntPtr box2DWorld, float tx, float ty,
                                                                            float tradius, float density);


        /// <summary>
        /// Determines whether the specified box2D world is stable (certain bodies might move).
        /// </summary>
        /// <param name="box2DWorld">The box2D world.</param>
        /// <returns>
        /// 	<c>true</c> if the specified box2D world is stable; otherwise, <c>false</c>.
        /// </returns>
        [DllImport("Box2D_WinMobile.dll", EntryPoint="IsStable")]
        public static extern bool IsStable(IntPtr box2DWorld);

        /// <summary>
        /// Removes the body from the physics world.
        /// </summary>
        /// <param name="box2DWorld">The box2D world.</param>
        /// <param name="body">The body.</param>
        [DllImport("Box2D_WinMobile.dll", EntryPoint = "RemoveBody")]
        public static extern void RemoveBody(IntPtr box2DWorld, IntPtr body);

        /// <summary>
        /// Gets the body at.
        /// </summary>
        /// <param name="box2DWorld">The box2D world.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        [DllImport("Box2D_WinMobile.dll", EntryPoint = "GetBodyAt")]
        public static extern IntPtr GetBodyAt(IntPtr box2DWorld, float x, float y);


        [DllImport("Box2D_WinMobile.dll", EntryPoint = "UpdateWorld")]
        public static extern void UpdateWorld(IntPtr box2DWorld, float seconds, bool firstSimulation,
                                                                    IntPtr[] bodies, float[] xArray, float[] yArray,
                                                                    float[] rotation, float[] linearVelX, float[] linearVelY,
                                                                        Int32 maxBodies, out Int32 bodyCount);

        [DllImport("Box2D_WinMobile.dll", EntryPoint = "GetInContactBodies")]
        public static extern void GetInContactBodies(IntPtr body, IntPtr[] contactBodies, Int32 maxBodies, out Int32 count);
        
        [DllImport("Box2D_WinMobile.dll", EntryPoint = "GetInContactBodiesLenient")]
        public static extern void GetInContactBodiesLenient(IntPtr body, IntPtr[] contactBodies, Int32 maxBodies, out Int32 count);
        
        
        /// <summary>
        /// Runs inside a native world step. Pointers missing from BodyPtrTable produce a null Body
        /// and the event is dropped. The normal points from A to B, so B receives it reversed.
        /// </summary>
        private static void BeginContact(IntPtr bodyPtrA, IntPtr bodyPtrB, float normalX, float normalY)
        {
            Body bodyA = (Body)PhysicsSimulator.BodyPtrTable[bodyPtrA];
            Body bodyB = (Body)PhysicsSimulator.BodyPtrTable[bodyPtrB];
            if (bodyA != null && bodyB != null)
            {
                // A non-null Body whose user data is not a WorldEntity makes this cast throw. A
                // null user data value makes the BeginContact call below throw.
                WorldEntity weA = (WorldEntity)bodyA.GetUserData();
                WorldEntity weB = (WorldEntity)bodyB.GetUserData();
                weA.BeginContact(weB, new Vector2(normalX, normalY));
                weB.BeginContact(weA, new Vector2(-normalX, -normalY));
            }
        }


        /// <summary>
        /// Fired by native code after each contact is resolved. Each entity is told about the
        /// other, in order A then B.
        /// </summary>
        private static void PostSolve(IntPtr bodyPtrA, IntPtr bodyPtrB)
        {
            Body bodyA = (Body)PhysicsSimulator.BodyPtrTable[bodyPtrA];
            Body bodyB = (Body)PhysicsSimulator.BodyPtrTable[bodyPtrB];
            if (bodyA != null && bodyB != null)
            {
                WorldEntity weA = (WorldEntity)bodyA.GetUserData();
                WorldEntity weB = (WorldEntity)bodyB.GetUserData();
                weA.OnCollision(weB);
                weB.OnCollision(weA);
            }
        }
        
        #endregion

        /// <summary>
        /// Registers both callbacks the first time Box2D is touched, before any world exists. The
        /// delegates are assigned to the static fields before registration so they stay alive.
        /// </summary>
        static Box2D()
        {
            beginContactDelegate = new BeginContactDelegate(BeginContact);
            postSolveDelegate = new PostSolveDelegate(PostSolve);
    		SetBeginContactCallback(beginContactDelegate);
            SetPostSolveCallback(postSolveDelegate);
        }
    }
}
