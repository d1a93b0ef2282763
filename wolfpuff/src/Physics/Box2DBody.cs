using System;
using TDMaths;
using System.Runtime.InteropServices;

namespace wolfpuff.Physics
{
    /// <summary>
    /// P/Invoke declarations for the per-body functions of the native physics library. Every method
    /// takes the native body pointer as returned by the Box2D create calls, and none of them checks
    /// it, so the pointer must still belong to a live world and must not have been passed to
    /// RemoveBody.
    /// </summary>
    class Box2DBody
    {
        /// <summary>
        /// Must name the same native library as Box2D.BOX2D_DLL. All body and world calls have to
        /// reach one loaded module so that the pointers they exchange stay valid between them.
        /// </summary>
        private const string BOX2D_DLL = "Box2D_WinMobile.dll";

        /// <summary>
        /// Gets the body position.
        /// </summary>
        /// <param name="bodyPtr">The body ptr.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        [DllImport(BOX2D_DLL, EntryPoint="GetBodyPosition")]
        public static extern void GetBodyPosition(IntPtr bodyPtr, out float x, out float y);

        /// <summary>
        /// Sets the body position.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        [DllImport(BOX2D_DLL, EntryPoint = "SetBodyPosition")]
        public static extern void SetBodyPosition(IntPtr bodyPtr, float x, float y);

        /// <summary>
        /// Gets the body rotation.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="rotation">The rotation.</param>
        [DllImport(BOX2D_DLL, EntryPoint="GetBodyRotation")]
        public static extern void GetBodyRotation(IntPtr bodyPtr, out float rotation);

        /// <summary>
        /// Sets the body rotation.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="rotation">The rotation.</param>
        [DllImport(BOX2D_DLL, EntryPoint="SetBodyRotation")]
        public static extern void SetBodyRotation(IntPtr bodyPtr, float rotation);

        /// <summary>
        /// Sets the type of the body.
        /// </summary>
        /// <param name="bodyType">Type of the body.</param>
        [DllImport(BOX2D_DLL, EntryPoint="SetBodyType")]
        public static extern void SetBodyType(IntPtr bodyPtr, int bodyType);

        /// <summary>
        /// Gets the type of the body.
        /// </summary>
        /// <param name="bodyType">Type of the body.</param>
        [DllImport(BOX2D_DLL, EntryPoint="GetBodyType")]
        public static extern void GetBodyType(IntPtr bodyPtr, out int bodyType);

        /// <summary>
        /// Gets the body linear velocity.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        [DllImport(BOX2D_DLL, EntryPoint="GetBodyLinearVelocity")]
        public static extern void GetBodyLinearVelocity(IntPtr bodyPtr, out float x, out float y);

        /// <summary>
        /// Sets the body linear velocity.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        [DllImport(BOX2D_DLL, EntryPoint="SetBodyLinearVelocity")]
        public static extern void SetBodyLinearVelocity(IntPtr bodyPtr, float x, float y);

        /// <summary>
        /// Sets the body awake.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="awake">if set to <c>true</c> [awake].</param>
        [DllImport(BOX2D_DLL, EntryPoint="SetBodyAwake")]
        public static extern void SetBodyAwake(IntPtr bodyPtr, bool awake);

        /// <summary>
        /// Sets the body active.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="active">if set to <c>true</c> [active].</param>
        [DllImport(BOX2D_DLL, EntryPoint="SetBodyActive")]
        public static extern void SetBodyActive(IntPtr bodyPtr, bool active);

        /// <summary>
        /// Determines whether [is body active] [the specified body PTR].
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="active">if set to <c>true</c> [active].</param>
        [DllImport(BOX2D_DLL, EntryPoint="IsBodyActive")]
        public static extern void IsBodyActive(IntPtr bodyPtr, out bool active);

        /// <summary>
        /// Sets the body bullet.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="isBullet">if set to <c>true</c> [is bullet].</param>
        [DllImport(BOX2D_DLL, EntryPoint="SetBodyBullet")]
        public static extern void SetBodyBullet(IntPtr bodyPtr, bool isBullet);

        /// <summary>
        /// Determines whether [is body bullet] [the specified body PTR].
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="isBullet">if set to <c>true</c> [is bullet].</param>
        [DllImport(BOX2D_DLL, EntryPoint="IsBodyBullet")]
        public static extern void IsBodyBullet(IntPtr bodyPtr, out bool isBullet);

        /// <summary>
        /// Sets the body angular velocity.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="v">The v.</param>
        [DllImport(BOX2D_DLL, EntryPoint="SetBodyAngularVelocity")]
        public static extern void SetBodyAngularVelocity(IntPtr bodyPtr, float v);

        /// <summary>
        /// Gets the body angular velocity.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="v">The v.</param>
        [DllImport(BOX2D_DLL, EntryPoint="GetBodyAngularVelocity")]
        public static extern void GetBodyAngularVelocity(IntPtr bodyPtr, out float v);

        /// <summary>
        /// Sets the body user data.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="obj">The object reference</param>
        [DllImport(BOX2D_DLL, EntryPoint="SetBodyUserData")]
        public static extern void SetBodyUserData(IntPtr bodyPtr, IntPtr obj);

        /// <summary>
        /// Gets the body user data.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <returns>The object reference.</returns>
        [DllImport(BOX2D_DLL, EntryPoint="GetBodyUserData")]
        public static extern IntPtr GetBodyUserData(IntPtr bodyPtr);

        /// <summary>
        /// Sets the body linear damping.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="damping">The damping.</param>
        [DllImport(BOX2D_DLL, EntryPoint="SetBodyLinearDamping")]
        public static extern void SetBodyLinearDamping(IntPtr bodyPtr, float damping);

        /// <summary>
        /// Angular counterpart of SetBodyLinearDamping. It passes the value straight to the native
        /// body with no range check on the managed side.
        /// </summary>
        [DllImport(BOX2D_DLL, EntryPoint="SetBodyAngularDamping")]
        public static extern void SetBodyAngularDamping(IntPtr bodyPtr, float damping);

        /// <summary>
        /// Gets the mass.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="mass">The mass.</param>
        [DllImport(BOX2D_DLL, EntryPoint="GetMass")]
        public static extern void GetMass(IntPtr bodyPtr, out float mass);

        /// <summary>
        /// Sets the body custom gravity.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        [DllImport(BOX2D_DLL, EntryPoint="SetBodyCustomGravity")]
        public static extern void SetBodyCustomGravity(IntPtr bodyPtr, float x, float y);

        /// <summary>
        /// Gets the body custom gravity.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        [DllImport(BOX2D_DLL, EntryPoint="GetBodyCustomGravity")]
        public static extern void GetBodyCustomGravity(IntPtr bodyPtr, out float x, out float y);

        /// <summary>
        /// Sets the body using custom gravity.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="usingCustomGravity">if set to <c>true</c> [using custom gravity].</param>
        [DllImport(BOX2D_DLL, EntryPoint="SetBodyUsingCustomGravity")]
        public static extern void SetBodyUsingCustomGravity(IntPtr bodyPtr, bool usingCustomGravity);

        /// <summary>
        /// Determines whether [is body using custom gravity] [the specified body PTR].
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="usingCustomGravity">if set to <c>true</c> [using custom gravity].</param>
        [DllImport(BOX2D_DLL, EntryPoint="IsBodyUsingCustomGravity")]
        public static extern void IsBodyUsingCustomGravity(IntPtr bodyPtr, out bool usingCustomGravity);

        /// <summary>
        /// Gets the body mass.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="mass">The mass.</param>
        [DllImport(BOX2D_DLL, EntryPoint = "GetBodyMass")]
        public static extern void GetBodyMass(IntPtr bodyPtr, out float mass);

        /// <summary>
        /// Gets the density.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="density">The density.</param>
        [DllImport(BOX2D_DLL, EntryPoint = "GetBodyDensity")]
        public static extern void GetBodyDensity(IntPtr bodyPtr, out float density);


        /// <summary>
        /// Gets the body vertex.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="index">The index.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        [DllImport(BOX2D_DLL, EntryPoint = "GetBodyVertex")]
        public static extern void GetBodyVertex(IntPtr bodyPtr,  Int32 index, out float x, out float y);

        /// <summary>
        /// Gets the body vertex count.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        /// <param name="vertexCount">The vertex count.</param>
        [DllImport(BOX2D_DLL, EntryPoint = "GetBodyVertexCount")]
        public static extern void GetBodyVertexCount(IntPtr bodyPtr, out Int32 vertexCount);


        /// <summary>
        /// Wake the 'weakly' contacted bodies.
        /// </summary>
        /// <param name="bodyPtr">The body PTR.</param>
        [DllImport(BOX2D_DLL, EntryPoint = "WakeContactBodies")]
        public static extern void WakeContactBodies(IntPtr bodyPtr);

        /// <summary>
        /// Fills nearbyBodies with native pointers to bodies within radius of (posX, posY) and sets
        /// count to the number written. The managed array is marshalled by reference, so the caller
        /// must size it for every result the native side may write.
        /// </summary>
        [DllImport(BOX2D_DLL, EntryPoint = "GetWithinRadiusBodies")]
        public static extern void GetWithinRadiusBodies(IntPtr body, float posX, float posY, float radius, 
                                                             IntPtr[] nearbyBodies, out int count);

    }
}
