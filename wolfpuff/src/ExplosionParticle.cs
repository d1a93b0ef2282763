/*
 * A small circle body launched with a given velocity. After touching anything other than another
 * explosion particle, it removes itself from the world on its next update.
 */
using System;
using TDMaths;
using wolfpuff.Physics;

namespace wolfpuff {
    class ExplosionParticle : WorldEntity {
        static float PARTICLE_DENSITY = 5.0f;

        CircleBody circleBody_;

        bool contacted = false;

        /// <summary>
        /// The body has radius 10 and uses the density from PARTICLE_DENSITY.
        /// </summary>
        public ExplosionParticle(float x, float y, Vector2 velocity, World world):base(world, world.PhysicsSimulator.CreateCircleBody(x,y,10f,PARTICLE_DENSITY)) {
            circleBody_ = (CircleBody)physicsBody_;
            circleBody_.LinearVelocity = velocity;
            circleBody_.IsBullet = true;
        }

        public override void Update(TimeSpan timeElapsed) {
            base.Update(timeElapsed);
            // OnCollision only raises the flag; removal waits for the next Update, after the base
            // update has run.
            if (contacted) {
                world_.RemoveEntity(this);
            }
        }

        public override void OnCollision(WorldEntity we) {
            if (!(we is ExplosionParticle)) {
                contacted = true;
            }
        }
    }
}
