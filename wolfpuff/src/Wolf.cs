/*
 * Models the player's wolf. It holds stored breath, clamped from 0 to MAX_BREATH_STORAGE, along
 * with breaths left, aim angle and state. It renders from a 5x3 sprite sheet. Init must run first:
 * it loads textures, places the sprite, and derives the blow point, the aiming quads and the blow
 * radius. AimAt turns a target point into a clamped angle and an arrow-head position. CreatePuff
 * launches a puff from the blow point along that aim, scaled by stored breath. Update advances
 * only the death animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TDCore;
using static TDCore.ToolKit;
using TDMaths;
namespace wolfpuff
{
    class Wolf
    {
        public static readonly int TEXTURE_HORIZONAL_TILE_NUM = 5;
        public static readonly int TEXTURE_VERTICAL_TILE_NUM = 3;
        public static readonly int TEXTURE_TILES_NUM =
            TEXTURE_VERTICAL_TILE_NUM * TEXTURE_HORIZONAL_TILE_NUM;

        public readonly float MAX_BREATH_STORAGE = 1000;
        public int InitialBreath = 3;
        public int MinTriesToWin = 1;

        public enum WolfState
        {
            BLOWING,
            SUCKING,
            DYING,
            DEAD
        };
        /// <summary>
        /// These are static, so every Wolf shares them and each Init call replaces them.
        /// </summary>
        static private Texture wolfTexture_;
        static private Texture aimingTexture_;
        static private Texture arrowTexture_;
        private World world_;
        private Quad quad;
        private Quad aimingQuad;
        private Quad arrowQuad;
        private AnimatedQuad wolfDieQuad;

        // Wolf variables
        public List<PuffType> BonusPuffs = new List<PuffType>();
        public WolfState State = WolfState.SUCKING;

        private float angle_;
        private Vector2 blowPoint_;

        public Vector3 ArrowHeadPosition;
        public float BlowRadiusSquare;
        public Vector2 Position;
        public PuffType PuffType = PuffType.NORMAL;
        private int puffCount_;
        private float breathStored_;
        private int breathLeft_;
        public float LastBreathStored;
        /// <summary>
        /// The 9 sucking and 6 blowing frames fill all 15 tiles, and Draw places the sucking frames
        /// first on the sheet.
        /// </summary>
        private static int NUM_SUCKING_SPRITES = 9;
        private static int NUM_BLOWING_SPRITES = 6;

        // =============================
        // properties
        // =============================
        public int PuffCount { get { return puffCount_; } }
        /// <summary>
        /// Negative values are stored as 0.
        /// </summary>
        public int BreathLeft { get { return breathLeft_; } set { if (value < 0) value = 0; breathLeft_ = value; } }
        public float BreathStored
        {
            get
            {
                return breathStored_;
            }
            // The value is clamped: setting 1500 stores 1000, and setting -5 stores 0.
            set
            {
                if (value < 0.0f)
                {
                    breathStored_ = 0.0f;
                }
                else if (value > MAX_BREATH_STORAGE)
                {
                    breathStored_ = MAX_BREATH_STORAGE;
                }
                else
                {
                    breathStored_ = value;
                }
            }
        }
        public Vector2 AimDirection
        {
            get
            {
                // An angle_ of 1.57 gives about (1, 0) and an angle_ of 0 gives about (0, -1). The
                // vector is already close to unit length.
                return new Vector2 { X = (float)Math.Sin(3.14f - angle_), Y = (float)Math.Cos(3.14f - angle_) };
            }
        }
        public Vector2 BlowPoint { get { return blowPoint_; } }

        public void Init(Texture wolfTexture, int x, int y, World world)
        {
            wolfTexture_ = wolfTexture;
            BreathLeft = InitialBreath;
            // The centre of one sprite tile, found by adding half the tile width and height to the
            // top-left corner.
            Position = new Vector2(x + wolfTexture.Width / TEXTURE_HORIZONAL_TILE_NUM / 2, y + wolfTexture.Height / TEXTURE_VERTICAL_TILE_NUM / 2);
            aimingTexture_ = ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "direction-degree.png", false);
            aimingTexture_.ColorKey = Config.Drawing.ColorKey;
            arrowTexture_ = ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "direction-arrw.png", false);
            arrowTexture_.ColorKey = Config.Drawing.ColorKey;
            world_ = world;
            Vector2 blowPointRelative = new Vector2(223, 37);// positions in the sprite counting from its upper-left corner.
            quad = new Quad(wolfTexture_, wolfTexture_.Width / TEXTURE_HORIZONAL_TILE_NUM,
                wolfTexture_.Height / TEXTURE_VERTICAL_TILE_NUM);
            quad.Position = new Vector3(x, y, 0f);
            // The in-sprite offset shifted by (-22, -5), so the blow point lands at (x+201, y+32).
            blowPoint_ = new Vector2(x + blowPointRelative.X - 22, y + blowPointRelative.Y - 5);
            aimingQuad = new Quad(aimingTexture_, aimingTexture_.Width, aimingTexture_.Height);
            // The left edge sits at the blow point, and the top is raised by 56% of the texture
            // height relative to the sprite's blow row.
            aimingQuad.Position = new Vector3(blowPoint_.X, y + blowPointRelative.Y - aimingTexture_.Height * 0.56f, 0f);

            arrowQuad = new Quad(arrowTexture_, arrowTexture_.Width, arrowTexture_.Height);
            // The arrow texture is centred on the blow point.
            arrowQuad.Position = new Vector3(
                blowPoint_.X - arrowTexture_.Width / 2,
                blowPoint_.Y - arrowTexture_.Height / 2, 0f);
            arrowQuad.DrawRotated = true;

            Texture wolfDieTexture = ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "wolfdie.png");
            wolfDieTexture.ColorKey = Config.Drawing.ColorKey;
            wolfDieQuad = new AnimatedQuad(wolfDieTexture, 4, 4);
            // A die frame is a quarter of the die texture on each axis, so its right and bottom
            // edges line up with those of one wolf tile.
            wolfDieQuad.Position = new Vector3(x + wolfTexture.Width / TEXTURE_HORIZONAL_TILE_NUM - wolfDieTexture.Width / 4, y + wolfTexture.Height / TEXTURE_VERTICAL_TILE_NUM - wolfDieTexture.Height / 4, 0f);

            angle_ = 1.57f;
            // Aiming 50 px straight right makes AngFrom return about 1.575, so angle_ ends near
            // 1.565, which is the horizontal aim set on the preceding line.
            AimAt(new Vector3(blowPoint_.X + 50, blowPoint_.Y, 0.0f));

            // Uses the same arrow length as AimAt (80% of half the arrow height), squared. An
            // arrow height of 100 gives 40, so the result is 1600.
            float arrowSideLength = arrowTexture_.Height / 2 * 0.8f;
            BlowRadiusSquare = arrowSideLength * arrowSideLength;
        }

        public void Die()
        {
            // A dead wolf stays DEAD. Any other state moves to DYING, and Update then plays the
            // die animation.
            if (State != WolfState.DEAD)
            {
                State = WolfState.DYING;
            }
        }

        /// <summary>
        /// Speed scales linearly with stored breath: 500 of 1000 gives a velocity of 600 along the
        /// aim. The current type is used once, so one matching bonus entry is removed and the type
        /// reverts to NORMAL. Neither breath value changes here.
        /// </summary>
        public Puff CreatePuff()
        {
            puffCount_++;
            Vector2 puffingDirection = AimDirection;
            puffingDirection.Normalize();
            puffingDirection *= 1200 * BreathStored / MAX_BREATH_STORAGE;
            PuffType puffType = PuffType;
            BonusPuffs.Remove(puffType);
            PuffType = wolfpuff.PuffType.NORMAL;
            return world_.CreatePuff(
                BlowPoint.X, BlowPoint.Y, puffingDirection, puffType);
        }

        public void Update(TimeSpan timeSpan)
        {
            if (State == WolfState.DYING)
            {
                // At 0.4 per second, the die animation reaches 1 after 2.5 s, and the state then
                // becomes DEAD.
                wolfDieQuad.AnimationState += (float)timeSpan.TotalSeconds * 0.4f;
                if (wolfDieQuad.AnimationState >= 1f)
                {
                    State = WolfState.DEAD;
                }
            }
        }

        /// <summary>
        /// Returns the direction angle between the two points. A dy of 0 is handled separately so
        /// Atan never divides by zero. A single add or subtract of 2π brings the result back into
        /// the 0 to 2π range.
        /// </summary>
        public static float AngFrom(float x1, float y1, float x2, float y2)
        {
            float dx = x1 - x2;
            float dy = y1 - y2;
            float r;
            if (dy == 0)
            {
                if (dx < 0)
                {
                    r = 3 * (float)Math.PI / 2;
                }
                else
                {
                    r = (float)Math.PI / 2;
                }
            }
            else
            {
                r = (float)Math.Atan(dx / dy) + (float)Math.PI;
                if (dy > 0)
                {
                    r += 3.1459265f;
                }
            }
            r += 3.1459265f;
            if (r > (float)Math.PI * 2)
            {
                r -= (float)Math.PI * 2;
            }
            if (r < 0)
            {
                r += (float)Math.PI * 2;
            }
            return r;
        }

        public void AimAt(Vector3 target)
        {
            // The aim is clamped to between 0 and 120 degrees, about 2.094 radians.
            float maxAngle = 120.0f / 180.0f * (float)Math.PI;
            float minAngle = 0;
            angle_ = 3.14f - Wolf.AngFrom(
                blowPoint_.X, blowPoint_.Y, target.X, target.Y);
            if (angle_ < minAngle)
            {
                angle_ = minAngle;
            }
            else if (angle_ > maxAngle)
            {
                angle_ = maxAngle;
            }

            // update arrow head position
            ArrowHeadPosition = new Vector3(
                blowPoint_.X + (float)Math.Sin(3.14f - angle_) *
                arrowTexture_.Height / 2f * 0.8f,
                blowPoint_.Y + (float)Math.Cos(3.14f - angle_) *
                arrowTexture_.Height / 2f * 0.8f, 0f);
        }

        public void Draw()
        {
            float percentageOfBreathStored = breathStored_ / MAX_BREATH_STORAGE;
            // Capping the value at 0.999 keeps the index below 9 while sucking: empty uses tile 0
            // and full uses tile 8. While blowing, full breath maps to tile 9 and empty maps to
            // tile 14.
            if (percentageOfBreathStored >= 1.0f)
            {
                percentageOfBreathStored = 0.999f;
            }
            int tileNum = 0;
            if (State == WolfState.SUCKING)
            {
                tileNum = (int)(percentageOfBreathStored * NUM_SUCKING_SPRITES);
            }
            else if (State == WolfState.BLOWING)
            {
                tileNum = (int)((0.999f - percentageOfBreathStored) * NUM_BLOWING_SPRITES + NUM_SUCKING_SPRITES);
            }
            // A tile index is split into row and column. Tile 12 is row 2, column 2, giving SrcX
            // 0.4 and SrcY about 0.667.
            int y = tileNum / TEXTURE_HORIZONAL_TILE_NUM;
            int x = tileNum - y * TEXTURE_HORIZONAL_TILE_NUM;
            quad.SrcX = x * (1.0f / TEXTURE_HORIZONAL_TILE_NUM);
            quad.SrcY = y * (1.0f / TEXTURE_VERTICAL_TILE_NUM);
            quad.SrcWidth = 1.0f / TEXTURE_HORIZONAL_TILE_NUM;
            quad.SrcHeight = 1.0f / TEXTURE_VERTICAL_TILE_NUM;
            world_.WorldToScreen(ArrowHeadPosition);
            // While dying or dead, only the die animation is drawn, even though a tile was still
            // chosen above.
            if (State != WolfState.DYING && State != WolfState.DEAD)
            {
                world_.DrawQuad(quad);
                world_.DrawQuad(aimingQuad);
                arrowQuad.Rotation = angle_;
                world_.DrawQuad(arrowQuad);
            }
            else
            {
                world_.DrawQuad(wolfDieQuad);
            }
        }
    }
}
