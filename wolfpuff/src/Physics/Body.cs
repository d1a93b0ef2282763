using System;
using TDMaths;
using System.Collections.Generic;

namespace wolfpuff.Physics
{
    /// <summary>
    /// Managed wrapper around one native body pointer. Position, rotation and linear velocity are
    /// cached here and refreshed by PhysicsSimulator.Update, so their getters return values from
    /// the last step, not live native state.
    /// </summary>
    public class Body
    {
        /// <summary>
        /// Native body pointer. It serves as the key in PhysicsSimulator.BodyPtrTable and is the
        /// value compared in GetPhysicsBodyAt.
        /// </summary>
        internal IntPtr bodyPtr_;
        internal Vector2 position_ = new Vector2(0, 0);
        /// <summary>
        /// Held only on the managed side and never passed to SetBodyUserData. Callers that map
        /// native pointers back to entities read this field and cast it to WorldEntity, so it must
        /// hold a WorldEntity before any contact or radius query involves this body.
        /// </summary>
        private object userData_;

        /// <summary>
        /// The mass.
        /// </summary>
        private float mass_;
        /// <summary>
        /// The density.
        /// </summary>
        private float density_;
        /// <summary>
        /// Cached rotation, written by the Rotation setter and by PhysicsSimulator.Update.
        /// </summary>
        internal float rotation_;
        internal Vector2 linearVel_ = new Vector2(0, 0);

        /// <summary>
        /// Reads the initial native state into the caches, then registers this wrapper in
        /// BodyPtrTable. Without that registration, world updates and contact callbacks look this
        /// body up as null and skip it.
        /// </summary>
        public Body(IntPtr bodyPtr)
        {
            bodyPtr_ = bodyPtr;
            float x, y;
            Box2DBody.GetBodyPosition(bodyPtr_, out x, out y);
            position_ = new Vector2(x, y);
            Box2DBody.GetBodyRotation(bodyPtr_, out rotation_);
            // Mass and density are read once here and never refreshed. GetMass and GetDensity
            // therefore keep returning these creation-time values.
            Box2DBody.GetBodyDensity(bodyPtr_, out density_);
            Box2DBody.GetBodyMass(bodyPtr_, out mass_);
            Box2DBody.GetBodyLinearVelocity(bodyPtr_, out x, out y);
            linearVel_ = new Vector2(x, y);
            // A second Body built for the same pointer replaces this entry, and any later lookup
            // of that pointer returns the newer wrapper.
            PhysicsSimulator.BodyPtrTable[bodyPtr_] = this;
        }

        /// <summary>
        /// Sets the type of the body.
        /// </summary>
        /// <param name="type">The type.</param>
        public void SetBodyType(BodyType type)
        {
            Box2DBody.SetBodyType(this.bodyPtr_, (int)type);
        }

        /// <summary>
        /// Gets the type of the body.
        /// </summary>
        public BodyType GetBodyType()
        {
            int ret;
            Box2DBody.GetBodyType(this.bodyPtr_, out ret);
            // Enum.ToObject accepts any integer, so a native value with no matching BodyType
            // member still comes back as a BodyType without throwing.
            return (BodyType)Enum.ToObject(typeof(BodyType), ret);
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        public Vector2 Position
        {
            get
            {
                return position_;
            }
            set
            {
                // Writes to the native body first, then updates the cache. This keeps the getter
                // consistent before the next world update overwrites the cache.
                Box2DBody.SetBodyPosition(bodyPtr_, value.X, value.Y);
                // Copies the components into the existing position_ instead of storing value, so
                // the caller's Vector2 is never aliased by this body.
                position_.X = value.X;
                position_.Y = value.Y;
            }
        }

        /// <summary>
        /// Gets or sets the rotation.
        /// </summary>
        /// <value>The rotation.</value>
        public float Rotation
        {
            get
            {
                return rotation_;
            }
            set
            {
                Box2DBody.SetBodyRotation(this.bodyPtr_, value);
                rotation_ = value;
            }
        }
        /// <summary>
        /// Gets the linear velocity.
        /// </summary>
        /// <returns></returns>
        public Vector2 GetLinearVelocity()
        {
            return linearVel_;
        }

        /// <summary>
        /// Updates the cache before the native call, so GetLinearVelocity returns v at once rather
        /// than waiting for the next step.
        /// </summary>
        public void SetLinearVelocity(Vector2 v)
        {
            linearVel_.X = v.X;
            linearVel_.Y = v.Y;
            Box2DBody.SetBodyLinearVelocity(this.bodyPtr_, v.X, v.Y);
        }

        /// <summary>
        /// Sets  the awake.
        /// </summary>
        /// <param name="awake">if set to <c>true</c> [awake].</param>
        public void SetAwake(bool awake)
        {
            Box2DBody.SetBodyAwake(this.bodyPtr_, awake);
        }

        /// <summary>
        /// Sets the active.
        /// </summary>
        /// <param name="active">if set to <c>true</c> [active].</param>
        public void SetActive(bool active)
        {
            Box2DBody.SetBodyActive(this.bodyPtr_, active);
        }

        /// <summary>
        /// Determines whether this instance is active.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </returns>
        public bool IsActive()
        {
            bool ret;
            Box2DBody.IsBodyActive(this.bodyPtr_, out ret);
            return ret;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is bullet.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is bullet; otherwise, <c>false</c>.
        /// </value>
        public bool IsBullet
        {
            get
            {

                bool ret;
                Box2DBody.IsBodyBullet(this.bodyPtr_, out ret);
                return ret;
            }
            set
            {
                Box2DBody.SetBodyBullet(this.bodyPtr_, value);
            }
        }


        /// <summary>
        /// Sets the angular velocity.
        /// </summary>
        /// <param name="v">The v.</param>
        public void SetAngularVelocity(float v)
        {
            Box2DBody.SetBodyAngularVelocity(this.bodyPtr_, v);
        }

        /// <summary>
        /// Gets the angular velocity.
        /// </summary>
        /// <returns></returns>
        public float GetAngularVelocity()
        {
            float v;
            Box2DBody.GetBodyAngularVelocity(this.bodyPtr_, out v);
            return v;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use custom gravity].
        /// </summary>
        /// <value><c>true</c> if [use custom gravity]; otherwise, <c>false</c>.</value>
        public bool UseCustomGravity
        {
            get
            {
                bool ret;
                Box2DBody.IsBodyUsingCustomGravity(this.bodyPtr_, out ret);
                return ret;
            }
            set
            {
                Box2DBody.SetBodyUsingCustomGravity(this.bodyPtr_, value);
            }
        }

        /// <summary>
        /// Gets or sets the custom gravity.
        /// </summary>
        /// <value>The custom gravity.</value>
        public Vector2 CustomGravity
        {
            get
            {
                float x, y;
                Box2DBody.GetBodyCustomGravity(this.bodyPtr_, out x, out y);
                return new Vector2(x, y);
            }
            set
            {
                Box2DBody.SetBodyCustomGravity(this.bodyPtr_, value.X, value.Y);
            }
        }

        /// <summary>
        /// Stored in managed memory only. The native user data slot is left unchanged by this call.
        /// </summary>
        public void SetUserData(object data)
        {
            userData_ = data;
        }

        public object GetUserData()
        {
            return userData_;
        }

        public void SetLinearDamping(float damping)
        {
            Box2DBody.SetBodyLinearDamping(bodyPtr_, damping);
        }

        public void SetAngularDamping(float damping)
        {
            Box2DBody.SetBodyAngularDamping(bodyPtr_, damping);
        }

        /// <summary>
        /// Returns the mass cached by the constructor, not a live native query.
        /// </summary>
        public float GetMass()
        {
            return mass_;
        }
        /// <summary>
        /// Gets the density.
        /// </summary>
        /// <returns></returns>
        public float GetDensity()
        {
            return density_;
        }
        /// <summary>
        /// Gets the vertex.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>Vertex position.</returns>
        public Vector2 GetVertex(int index)
        {
            float x, y;
            Box2DBody.GetBodyVertex(bodyPtr_, index, out x, out y);
            return new Vector2(x, y);
        }
        /// <summary>
        /// Gets the vertex count.
        /// </summary>
        /// <returns>Vertex count.</returns>
        public int GetVertexCount()
        {
            int count;
            Box2DBody.GetBodyVertexCount(bodyPtr_, out count);
            return count;
        }
        
        /// <summary>
        /// Wake the 'weakly' contacted bodies.
        /// </summary>
        public void WakeContactBodies()
        {
            Box2DBody.WakeContactBodies(bodyPtr_);
        }

        /// <summary>
        /// Gets the physics bodies within the given radius of a position.
        /// </summary>
        /// <returns></returns>
        public List<PhysicsBody> GetWithinRadiusPhysicsBodies(Vector2 pos, float radius)
        {
            // Up to 100 pointers can be received. The native side is given no length, so this size
            // must cover every body it may report.
            IntPtr[] nearbyBodies = new IntPtr[100];
            int count;
            Box2DBody.GetWithinRadiusBodies(this.bodyPtr_, pos.X, pos.Y, radius,  nearbyBodies, out count);
            List<PhysicsBody> ret = new List<PhysicsBody>();
            for (int i = 0; i < count; i++)
            {
                // Every returned pointer has to be registered in BodyPtrTable with a WorldEntity
                // as user data. Otherwise the casts or the member access throw.
                ret.Add(((WorldEntity)((Body)PhysicsSimulator.BodyPtrTable[nearbyBodies[i]]).userData_).PhysicsBody);
            }
            return ret;
             
        }
    }
}
