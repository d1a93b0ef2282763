/*
 * A physics barrel that loses hitpoints from impacts or fire and then blows up. Update walks it
 * through NORMAL, EXPLODING and EXPLODED. When hitpoints reach zero the explosion sheet plays, a
 * world explosion fires early in that animation, and the barrel removes itself once the animation
 * ends. Draw picks the barrel or the explosion frame by state, following the body's position and
 * rotation.
 */
using System;
using TDCore;
using TDMaths;
using wolfpuff.Physics;

namespace wolfpuff
{
    class ExplosiveBarrel : WorldEntity
    {
        private RectangleBody rectangleBody_;
        private AnimatedQuad explodingQuad_;

        public float Hitpoints = 50;

        private enum State
        {
            NORMAL,
            EXPLODING,
            EXPLODED
        }
        private State state;
        private float explosionAnimTime = 0.7f;

        /// <summary>
        /// Both textures are loaded once for the type and shared by every barrel; the explosion
        /// sheet is a 6 by 2 grid of frames.
        /// </summary>
        private static Texture barrelTexture_ = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + @"barrel.png",false);
        private static Texture barrelExplosionTexture_ = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + @"barrel-explode.png", false);
        private static int barrelExplosionHCount = 6;
        private static int barrelExplosionVCount = 2;

        private static float BARREL_DENSITY = 1;
        private static float BARREL_EXPLOSION_STRENGTH = 188;

        /// <summary>
        /// The collision body is 90% of the texture width and the full texture height.
        /// </summary>
        public ExplosiveBarrel(float x, float y, World world)
            : base(world, world.PhysicsSimulator.CreateRectangleBody(x, y,(int) (barrelTexture_.Width * 0.9f), barrelTexture_.Height, 0, BARREL_DENSITY))
        {
            // Each new barrel reapplies the color key to the shared textures.
            barrelTexture_.ColorKey = Config.Drawing.ColorKey;
            barrelExplosionTexture_.ColorKey = Config.Drawing.ColorKey;
            rectangleBody_ = (RectangleBody)physicsBody_;
            quad_ = new Quad(barrelTexture_);
            quad_.Center = new Vector3((float)(barrelTexture_.Width / 2), (float)(barrelTexture_.Height / 2), 0);
            quad_.DrawRotated = true;

            explodingQuad_ = new AnimatedQuad(barrelExplosionTexture_, barrelExplosionHCount,barrelExplosionVCount);
            explodingQuad_.DrawRotated = true;
        }

        public override void Draw()
        {
            if (state == State.EXPLODING)
            {
                // The offset is half of one explosion frame, not half the whole sheet.
                explodingQuad_.Position.X = rectangleBody_.Position.X - barrelExplosionTexture_.Width / 2 / barrelExplosionHCount;
                explodingQuad_.Position.Y = rectangleBody_.Position.Y - barrelExplosionTexture_.Height / 2 / barrelExplosionVCount;

                explodingQuad_.Rotation = rectangleBody_.Rotation;
                world_.DrawQuad(explodingQuad_);
            }
            else if (state==State.NORMAL)
            {
                quad_.Rotation = rectangleBody_.Rotation;
                quad_.Position.X = rectangleBody_.Position.X - quad_.Center.X;
                quad_.Position.Y = rectangleBody_.Position.Y - quad_.Center.Y;
                world_.DrawQuad(quad_);
            }
        }

        /// <summary>
        /// Any fire sets hitpoints to 0 whatever the heatValue, so the next Update starts the
        /// explosion.
        /// </summary>
        public override void SetFire(int heatValue)
        {
            Hitpoints = 0;
        }

        public override void Update(TimeSpan timeElapsed)
        {
            base.Update(timeElapsed);
            // state starts as NORMAL, the enum's default value.
            if (Hitpoints <= 0 && state == State.NORMAL)
            {
                state = State.EXPLODING;
            }
            else if (state==State.EXPLODING)
            {
                // The explosion is created at 20% of the animation, and clearing Active keeps this
                // branch from creating it again.
                if (explodingQuad_.AnimationState >= 0.2f && physicsBody_.Active)
                {
                    world_.CreateExplosion(rectangleBody_.Position.X, rectangleBody_.Position.Y, BARREL_EXPLOSION_STRENGTH);
                    physicsBody_.Active = false;
                }
                // The full animation takes explosionAnimTime seconds: with 0.7 s, a 0.035 s frame
                // advances it by 0.05. Wrap is left at CLAMP, so any overshoot lands on exactly 1
                // and ends the state.
                explodingQuad_.AnimationState += (float)timeElapsed.TotalSeconds / explosionAnimTime;
                if (explodingQuad_.AnimationState >= 1.0f)
                {
                    state = State.EXPLODED;
                }
            }
            else if (state == State.EXPLODED)
            {
                // Removal happens on the Update after the animation finishes, and nothing is drawn
                // in between.
                world_.RemoveEntity(this);
            }
        }
        public override void BeginContact(WorldEntity we, Vector2 normal)
        {
            // Damage is the sum of the absolute velocity components of both bodies, so velocities
            // (3, -4) and (0, 1) remove 8 hitpoints.
            float subtractHP = Math.Abs(we.LinearVelocity.X) + Math.Abs(this.LinearVelocity.X) +
                Math.Abs(we.LinearVelocity.Y) + Math.Abs(this.LinearVelocity.Y);
            Hitpoints -= subtractHP;

        }
    }
}
