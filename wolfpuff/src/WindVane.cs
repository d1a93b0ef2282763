/*
 * Draws a wind vane in the world: a fixed base with an arrow on top that points along the wind and
 * wobbles slightly around that heading. The static constructor loads both shared textures once,
 * and Init places the two quads. The WindVelocity setter sets the heading the wobble centres on,
 * and Update and Draw run each frame.
 */
using System;
using TDMaths;
using TDCore;

namespace wolfpuff
{
    /// <summary>
    /// Shows which direction the wind is blowing
    /// </summary>
    class WindVane
    {
        /// <summary>
        /// Textures
        /// </summary>
        static Texture windVaneTexture;
        static Texture windVaneArrowTexture;

        /// <summary>
        /// Quad
        /// </summary>
        private Quad windVaneQuad_;
        private Quad windVaneBaseQuad_;
        /// <summary>
        /// Sign of the current wobble direction, flipped between +1 and -1 by Update.
        /// </summary>
        private int windVaneRotateDirection = 1;

        /// <summary>
        /// World
        /// </summary>
        private World world_;

        /// <summary>
        /// Position
        /// </summary>
        public Vector3 Position
        {
            get { return windVaneQuad_.Position; }
            set { windVaneQuad_.Position = value; }
        }

        /// <summary>
        /// Wind velocity
        /// </summary>
        private Vector2 windVelocity_ = new Vector2(0, 0);

        /// <summary>
        /// Actual wind vane rotation
        /// </summary>
        private float actualWindVaneRotation;
        /// <summary>
        /// Rotation
        /// </summary>
        private float windVaneRotateAccumulate = 0.0f;

        /// <summary>
        /// Wind velocity
        /// </summary>
        public Vector2 WindVelocity
        {
            get
            {
                return windVelocity_;
            }
            set
            {
                windVelocity_ = value;
                // The new heading becomes both the drawn rotation and the rest angle that Update
                // wobbles around.
                windVaneQuad_.Rotation = MathHelper.GetDirection(windVelocity_);
                actualWindVaneRotation = windVaneQuad_.Rotation;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="world">World</param>
        public WindVane(World world)
        {
            world_ = world;

            windVaneQuad_ = new Quad(windVaneArrowTexture);
            windVaneBaseQuad_ = new Quad(windVaneTexture);
        }


        /// <summary>
        /// Static constructor
        /// </summary>
        static WindVane()
        {
            windVaneArrowTexture = ToolKit.ResourceManager.Load<Texture>(
                ResourceGroup.Game, Config.IngameImageFolderName + @"windvanearrow.png", false);
            windVaneTexture = ToolKit.ResourceManager.Load<Texture>(
                ResourceGroup.Game, Config.IngameImageFolderName + @"windv-base.png", false);

            windVaneArrowTexture.ColorKey = Config.Drawing.ColorKey;
            windVaneTexture.ColorKey = Config.Drawing.ColorKey;
        }

        /// <summary>
        /// Init
        /// </summary>
        /// <param name="x">Position x</param>
        /// <param name="y">Position y</param>
        public void Init(int x, int y)
        {
            // The arrow sits 130 pixels above y, and the base is lifted by its own texture height
            // so that its bottom edge is at y.
            windVaneQuad_.Position = new Vector3(x, y - 130, 0);
            windVaneQuad_.DrawRotated = true;
            windVaneBaseQuad_.Position = new Vector3(x, y - windVaneTexture.Height, 0);
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="timeElapsed">Time between two frames</param>
        public void Update(TimeSpan timeElapsed)
        {
            float interpolate = 0.05f;
            // Each step is 2 * dt * direction * a random value, so at 0.033 s and a random 0.5 the
            // arrow turns about 0.033 radians.
            float rotateStep = interpolate * 40 * (float)(timeElapsed.TotalSeconds *
                windVaneRotateDirection * MathHelper.RandomFloat());
            windVaneRotateAccumulate += rotateStep;
            windVaneQuad_.Rotation = windVaneQuad_.Rotation + rotateStep;
            // Once the steps add up past 0.05 radians, the arrow snaps to the rest angle plus 0.05
            // on that side. The accumulator is set to that edge and the direction reverses, so the
            // arrow swings roughly within 0.05 radians of the heading.
            if (Math.Abs(windVaneRotateAccumulate) > interpolate)
            {
                windVaneQuad_.Rotation = actualWindVaneRotation + interpolate * windVaneRotateDirection;
                windVaneRotateAccumulate = interpolate * windVaneRotateDirection;
                windVaneRotateDirection *= -1;
            }
        }

        /// <summary>
        /// Draw
        /// </summary>
        public void Draw()
        {
            // The base is drawn first so that the arrow appears over it.
            world_.DrawQuad(windVaneBaseQuad_);
            world_.DrawQuad(windVaneQuad_);
        }
    }
}
