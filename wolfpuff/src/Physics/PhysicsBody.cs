/*
 * Wraps a native-backed Body in a managed API. Nearly every member forwards straight to the
 * wrapped body, so this class keeps no physics state of its own. Subclasses add shape data and are
 * created through the simulator, for example with CreateRectangleBody. The two contact queries
 * pass Box2D a fixed buffer of native body pointers, then map each pointer back to a managed
 * PhysicsBody through the simulator's pointer table and the body's user data, which must be a
 * WorldEntity.
 */
using System;
using System.Collections.Generic;
using TDMaths;

namespace wolfpuff.Physics
{
    public abstract class PhysicsBody
    {
        public Vector2 Position
        {
            get
            {
                return body_.Position;
            }
            set
            {
                body_.Position = value;
            }
        }

        public float Rotation
        {
            get
            {
                return body_.Rotation;
            }
            set
            {
                body_.Rotation = value;
            }
        }

        /// <summary>
        /// Only Static and Dynamic are mapped. Any other body type reads as not static, and setting
        /// false always makes the body Dynamic.
        /// </summary>
        public bool IsStatic
        {
            get
            {
                if (body_.GetBodyType() == BodyType.Static)
                    return true;
                return false;
            }
            set
            {
                if (value == true)
                    body_.SetBodyType(BodyType.Static);
                else
                    body_.SetBodyType(BodyType.Dynamic);
            }
        }

        public bool UseCustomGravity
        {
            get
            {
                return body_.UseCustomGravity;
            }
            set
            {
                body_.UseCustomGravity = value;
            }
        }

        public object UserData
        {
            get
            {
                return body_.GetUserData();
            }
            set
            {
                body_.SetUserData(value);
            }
        }

        public bool Active
        {
            get
            {
                return body_.IsActive();
            }
            set
            {
                body_.SetActive(value);
            }
        }

        public bool IsBullet
        {
            get
            {
                return body_.IsBullet;
            }
            set
            {
                body_.IsBullet = value;
            }
        }

        public Vector2 CustomGravity
        {
            get
            {
                return body_.CustomGravity;
            }
            set
            {
                body_.CustomGravity = value;
            }
        }

        public Vector2 LinearVelocity
        {
            get
            {
                return body_.GetLinearVelocity();
            }
            set
            {
                // The body is woken after its velocity is set because a sleeping body is not moved
                // by the simulation, so the new velocity would otherwise have no effect until
                // something else woke it.
                body_.SetLinearVelocity(value);
                body_.SetAwake(true);
            }
        }

        public List<PhysicsBody> GetWithinRadiusPhysicsBodies(Vector2 pos, float radius)
        {
            return body_.GetWithinRadiusPhysicsBodies(pos, radius);
        }

        public void WakeContactBodies()
        {
            body_.WakeContactBodies();
        }

        public List<PhysicsBody> GetInContactPhysicsBodies()
        {
            List<PhysicsBody> pblist = new List<PhysicsBody>();

            // The buffer and the capacity passed to the native call are both 100; listcount is
            // then read as the number of valid entries in the buffer.
            IntPtr[] bodylist = new IntPtr[100];
            int listcount;

            unsafe
            {
                Box2D.GetInContactBodies(body_.bodyPtr_, bodylist, 100, out listcount);

                for (int i = 0; i < listcount; i++)
                {
                    // Table entries that are not a Body are skipped. The user data is cast to
                    // WorldEntity, so a body whose user data is null throws
                    // NullReferenceException, and any other type of user data throws
                    // InvalidCastException.
                    Body body =  PhysicsSimulator.BodyPtrTable[bodylist[i]] as Body;          
                    if (body != null)
                    {
                        pblist.Add(((WorldEntity)body.GetUserData()).PhysicsBody);
                    }
                }

            }

            return pblist;
        }


        /// <summary>
        /// Uses the same pointer mapping as GetInContactPhysicsBodies, but the pointers come from
        /// the native lenient contact query, and native code decides which contacts that query
        /// includes.
        /// </summary>
        public List<PhysicsBody> GetInContactBodiesLenient()
        {
            List<PhysicsBody> pblist = new List<PhysicsBody>();

            IntPtr[] bodylist = new IntPtr[100];
            int listcount;

            unsafe
            {
                Box2D.GetInContactBodiesLenient(body_.bodyPtr_, bodylist, 100, out listcount);

                for (int i = 0; i < listcount; i++)
                {
                    Body body = PhysicsSimulator.BodyPtrTable[bodylist[i]] as Body;
                    if (body != null)
                    {
                        pblist.Add(((WorldEntity)body.GetUserData()).PhysicsBody);
                    }
                }

            }

            return pblist;
        }

		public float AngularVelocity
		{
			get
			{
				return body_.GetAngularVelocity();
			}
			set
			{
				body_.SetAngularVelocity(value);
			}
		}

        /// <summary>
        /// Internal so other classes in this assembly can reach the wrapped body, as the contact
        /// queries do through bodyPtr_.
        /// </summary>
        internal Body body_;

        protected PhysicsBody(Body body)
        {
            body_ = body;
        }
        
        public float GetMass()
        {
            return body_.GetMass();
        }

        public float GetDensity()
        {
            return body_.GetDensity();
        }

        public void SetLinearDamping(float damping)
        {
            body_.SetLinearDamping(damping);
        }

        public void SetAngularDamping(float damping)
        {
            body_.SetAngularDamping(damping);
        }

        public Vector2 GetVertex(int index)
        {
            return body_.GetVertex(index);
        }

        public int GetVertexCount()
        {
            return body_.GetVertexCount();
        }
    }
}
