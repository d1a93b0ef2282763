/*
 * Root of every object in the game world. Each entity takes an ID from the world, binds itself to
 * its physics body through UserData and exposes the body's position, rotation and velocities as
 * its own. Update removes an entity that strays out of the world, Frozen tints the quad, and
 * BeginContact handles focus and random velocity jitter. Subclasses override the empty SetFire,
 * Draw and OnCollision hooks.
 */
using System;
using TDMaths;
using TDCore;
using static TDCore.ToolKit;
using wolfpuff.Physics;

namespace wolfpuff
{
    /// <summary>
    /// base entity of an object that is in the game world
    /// NOTE: all positions are in the center of the object.
    /// </summary>
    abstract internal class WorldEntity
    {
        private int id_ = -1;
        protected Quad quad_;
        public Quad Quad
        {
            get { return quad_; }
        }

        protected World world_;
        public int ID
        {
            get { return id_; }
        }

        /// <summary>
        /// the distance from the center to the ground
        /// </summary>
        public int DistanceToGround;

        protected PhysicsBody physicsBody_;
        /// <summary>
        /// These properties read the body directly, so they need a non-null body even though the
        /// constructor accepts null.
        /// </summary>
        public Vector2 Position
        {
            get { return physicsBody_.Position; }
            set { physicsBody_.Position = value; }
        }

        public float Rotation
        {
            get { return physicsBody_.Rotation; }
            set { physicsBody_.Rotation = value; }
        }

        public Vector2 LinearVelocity
        {
            get { return physicsBody_.LinearVelocity; }
            set { physicsBody_.LinearVelocity = value; }
        }

        public float AngularVelocity
        {
            get { return physicsBody_.AngularVelocity; }
            set { physicsBody_.AngularVelocity = value; }
        }

        public PhysicsBody PhysicsBody
        {
            get { return physicsBody_; }
        }

        protected bool frozen_;

        // 被冰冻
        virtual public bool Frozen
        {
            get { return frozen_; }
            set
            {
                frozen_ = value;
                // The tint is written to quad_, so a subclass must create its quad before Frozen
                // is set.
                if (frozen_)
                {
                    quad_.Tint = new Color(130,176,255,255);
                }
                else
                {
                    quad_.Tint = Color.White;
                }
            }
        }

        public bool OnFlame;  // 被着火

        public bool IsFocus;  //  视线集中的对象

        public bool IsRandom; // 在碰撞时产生随机的作用

        public WorldEntity(World world, PhysicsBody physicsBody)
        {
            world_ = world;
            id_ = world.GenerateID();
            if (physicsBody != null)
            {
                physicsBody_ = physicsBody;
                // UserData lets contact code turn a PhysicsBody back into its entity, as fire
                // spreading does.
                physicsBody_.UserData = this;
            }
        }

        public virtual void Update(TimeSpan timeElapsed)
        {
            if (physicsBody_ != null)
            {
                // An entity is removed once its centre is more than 50 units left of 0, right of
                // WorldWidth, or past WorldHeight on Y; nothing limits the opposite Y edge. A
                // removed focus is cleared so the world stops referring to it.
                if ((physicsBody_.Position.X - 50 > world_.WorldWidth) || (physicsBody_.Position.X + 50 < 0) || (physicsBody_.Position.Y - 50 > world_.WorldHeight))
                {
                    world_.RemoveEntity(this);
                    if (world_.Focus == this)
                    {
                        world_.Focus = null;
                    }
                }
            }
        }

        virtual public void SetFire(int heatValue)
        {
        }



        virtual public void Draw()
        {
        }

        virtual public void BeginContact(WorldEntity we, Vector2 normal)
        {
            if (this.IsFocus)
            {
                // A focus-marked entity claims world focus on every contact it makes.
                world_.Focus = this;
            }
            if (this.IsRandom)
            {
                // Scales both velocities by 1 plus a quarter-range offset: a RandomFloat of 0
                // gives 0.75, a RandomFloat of 1 gives 1.25, and 0.5 leaves them unchanged.
                float randomFactor = 1 + (MathHelper.RandomFloat() - 0.5f) / 2;
                this.LinearVelocity *= randomFactor;
                this.AngularVelocity *= randomFactor;
            }

        }

        virtual public void OnCollision(WorldEntity we)
        {
            
        }


        public class Type
        {
            public const int PIG_TYPE_ID = 0;
            public const int BUILDING_PART_TYPE_ID = 1;
            public const int EXPLOSIVE_BARREL_ID = 2;
        }
    }
}
