/*
 * Defines the three pig kinds, each an id with a normal and an injured texture held in a static id
 * lookup, and also the pig entity itself. A pig is a damped circle body with 100 hitpoints, which
 * it loses to hard contacts and to burning. The first time they reach zero, it scores 5000, wakes
 * its neighbours and enters a dying state. That state plays a smoke animation for one cycle and
 * then removes the pig. Draw shows the rotated pig and its flames while it is alive, and only the
 * smoke while it is dying.
 */
using System;
using System.Collections.Generic;
using TDMaths;
using TDCore;
using static TDCore.ToolKit;
using wolfpuff.Physics;

namespace wolfpuff
{
    public class PigType
    {
        /// <summary>
        /// The static constructor creates these with ids 0, 1 and 2 and registers each in
        /// PigTypeMap under its id.
        /// </summary>
        static public PigType RED;
        static public PigType BLUE;
        static public PigType ORANGE;

        static Dictionary<int, PigType> PigTypeMap = new Dictionary<int,PigType>();
        public int Id;
        public TDCore.Texture NormalTexture;
        public TDCore.Texture InjuredTexture;

        static PigType()
        {
            RED = new PigType(0, getTexture("pig2.png", false), getTexture("pig2x.png", false));
            BLUE = new PigType(1, getTexture("pig.png", false), getTexture("pigx.png", false));
            ORANGE = new PigType(2, getTexture("pig3.png", false), getTexture("pig3x.png", false));
            PigTypeMap.Add(RED.Id, RED);
            PigTypeMap.Add(BLUE.Id, BLUE);
            PigTypeMap.Add(ORANGE.Id, ORANGE);
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for any id other than 0, 1 or 2.
        /// </summary>
        static public PigType GetPigType(int id)
        {
            return PigTypeMap[id];
        }

        static public int Count()
        {
            return PigTypeMap.Count;
        }

        public PigType(int id, TDCore.Texture normalTexture, TDCore.Texture injuredTexture)
        {
            Id = id;
            NormalTexture = normalTexture;
            InjuredTexture = injuredTexture;
        }

        /// <summary>
        /// Opaque images get the configured colour key, so that colour draws as transparent; alpha
        /// images keep their own transparency.
        /// </summary>
        static private TDCore.Texture getTexture(string filename, bool isAlpha)
        {
            TDCore.Texture texture = TDCore.ToolKit.ResourceManager.Load<TDCore.Texture>(TDCore.ResourceGroup.Game, Config.IngameImageFolderName + filename, isAlpha);
            if (isAlpha == false)
            {
                texture.ColorKey = Config.Drawing.ColorKey;
            }
            return texture;
        }
    }

    internal class Pig : WorldEntity
    {

        public enum PigState
        {
            ALIVE = 0,
            DYING = 1,
            DEAD = 2,
        }

        private const float PIG_DENSITY = 3;
        
        /// <summary>
        /// Loaded with alpha, so no colour key is applied.
        /// </summary>
        private static Texture dyingSmokeTexture_ = getTexture("pig-die-smoke.png", true);
        private static Texture flameTexture = getTexture("fires.png", false);
        
        private CircleBody circleBody_;
        private AnimatedQuad dyingSmokeQuad_;

        /// <summary>
        /// The constructor replaces this default with its pigType argument.
        /// </summary>
        public PigType Type = PigType.BLUE;
        public float Hitpoints;
        public float MAX_HIT_POINTS;


        private static Color roastedColor = new Color(255, 0, 0);
        /// <summary>
        /// Static and reassigned by each Pig constructor, so every pig draws and animates the
        /// sprite made by the latest constructor call. Each burning pig's Update advances it.
        /// </summary>
        protected static AnimatedQuad flameQuad;
        protected PigState state;
        

        static Pig()
        {
            flameTexture.ColorKey = Config.Drawing.ColorKey;
        }

        static private Texture getTexture(string filename, bool isAlpha)
        {
            Texture texture = ResourceManager.Load<Texture>(TDCore.ResourceGroup.Game, Config.IngameImageFolderName + filename, isAlpha);
            if (isAlpha == false)
            {
                texture.ColorKey = Config.Drawing.ColorKey;
            }
            return texture;
        }

        /// <summary>
        /// Freezing caps hitpoints at 50, and a pig already at or below 50 keeps its value.
        /// Unfreezing changes only the tint.
        /// </summary>
        override public bool Frozen
        {
            set
            {
                base.Frozen = value;
                if (value == true && this.Hitpoints > 50)
                {
                    Hitpoints = 50;
                }
            }
        }

        /// <summary>
        /// The circle's radius is half the normal texture's height, and DistanceToGround takes the
        /// same value.
        /// </summary>
        public Pig(float x, float y, PigType pigType, World world)
            : base(world, world.PhysicsSimulator.CreateCircleBody(x, y, pigType.NormalTexture.Height/2, PIG_DENSITY))
        {
            Type = pigType;
            DistanceToGround = Type.NormalTexture.Height / 2;

            state = PigState.ALIVE;
            MAX_HIT_POINTS = 100;
            Hitpoints = MAX_HIT_POINTS;

            world_ = world;
            flameQuad = new AnimatedQuad(flameTexture, 4, 1);
            flameQuad.Wrap = AnimatedQuad.WrapStyle.REPEAT;
            circleBody_ = (CircleBody)physicsBody_;
            // Damping of 0.8 on both linear and angular velocity makes a rolling pig slow down.
            circleBody_.SetLinearDamping(0.8f);
            circleBody_.SetAngularDamping(0.8f);
            quad_ = new Quad(pigType.NormalTexture, Type.NormalTexture.Width, Type.NormalTexture.Height);
            // Putting the quad's pivot at its middle lets it rotate about the body centre.
            quad_.Center = new Vector3(Type.NormalTexture.Width / 2, Type.NormalTexture.Height / 2, 0);
            quad_.DrawRotated = true;

            int columns = 5;
            int rows = 2;
            // The smoke sheet holds 5 columns by 2 rows of frames.
            dyingSmokeQuad_ = new AnimatedQuad(dyingSmokeTexture_, columns, rows);
        }

        /// <summary>
        /// Unlike a building part, a pig ignites at any heat, since heatValue is ignored. The pig
        /// turns red and shows its injured texture at once.
        /// </summary>
        public override void SetFire(int heatValue)
        {
            OnFlame = true;
            quad_.Tint = roastedColor;
            quad_.Texture = Type.InjuredTexture;
        }

        public override void Update(TimeSpan timeElapsed)
        {
            base.Update(timeElapsed);   // 判断是否在屏幕之外

            // fire 被火烧
            if (OnFlame)
            {
                // Burning costs 50 hitpoints per unit of LastUpdateTime, so a fresh pig at 100
                // burns out after 2.
                Hitpoints -= PhysicsSimulator.LastUpdateTime * 50;   // 火烧
                flameQuad.AnimationState += (float)(timeElapsed.TotalSeconds * 5);  // 改变动画状态，让火苗动起来
            }

            // kill the pig if life <= 0
            if (Hitpoints <= 0 && state == PigState.ALIVE)
            {
                // The ALIVE check makes the death score, sound and wake-up happen only once, even
                // though hitpoints keep falling afterwards.
                state = PigState.DYING;
                int score = 5000;
                world_.AddTextRiser(new Vector3(Position.X, Position.Y - Type.NormalTexture.Height, 0), string.Format("{0}", score));
                world_.Score += score;
                AudioManager.PlayPain();
                PhysicsBody.WakeContactBodies();
            }

            if (state == PigState.DYING)
            {
                // Deactivating the body takes the dying pig out of the simulation while its smoke
                // plays.
                if (physicsBody_.Active)
                {
                    physicsBody_.Active = false;
                }
                // The smoke advances one animation cycle per second of elapsed time, so removal
                // follows about one second after death.
                dyingSmokeQuad_.AnimationState += (float)timeElapsed.TotalSeconds;
                if (dyingSmokeQuad_.AnimationState >= 1)
                {
                    state = PigState.DEAD;
                    world_.RemoveEntity(this);
                }
            }

        }

        public override void Draw()
        {
            if (state != PigState.DEAD)
            {
                if (state == PigState.ALIVE)
                {
                    // Subtracting the radius turns the body centre into the quad's top-left
                    // corner.
                    quad_.Rotation = circleBody_.Rotation;
                    quad_.Position.X = circleBody_.Position.X - circleBody_.Radius;
                    quad_.Position.Y = circleBody_.Position.Y - circleBody_.Radius;
                    world_.DrawQuad(quad_);
                    if (OnFlame)
                    {
                        DrawFlame();
                    }
                }
                // A dying pig shows only its smoke, centred on where the body stopped.
                if (state == PigState.DYING)
                {
                    dyingSmokeQuad_.Position.X = circleBody_.Position.X - dyingSmokeQuad_.Width/2;
                    dyingSmokeQuad_.Position.Y = circleBody_.Position.Y - dyingSmokeQuad_.Height / 2;
                    world_.DrawQuad(dyingSmokeQuad_);
                }
            }
        }

        protected void DrawFlame()
        {
            // Two flames at fixed offsets from the pig centre, drawn with the one shared quad by
            // moving it between the two calls.
            flameQuad.Position = new Vector3(Position.X + 10, Position.Y + 5, 0);
            world_.DrawQuad(flameQuad);
            flameQuad.Position = new Vector3(Position.X - 15, Position.Y - 5, 0);
            world_.DrawQuad(flameQuad);
        }
       

        public override void BeginContact(WorldEntity we, Vector2 normal)
        {
            // Does not call the base, so IsFocus and IsRandom have no effect on pigs. Puffs hurt a
            // pig only while it is frozen.
            if (we is BuildingPart || we is ExplosionParticle || we is Ground ||
                (Frozen == true && we is Puff))
            {
                // Impact is the absolute component of the summed velocities along the normal: (0,
                // 30) and (0, 40) with normal (0, 1) take 70 hitpoints, leaving 30.
                float impact = Math.Abs(Vector2.Dot(we.LinearVelocity + this.LinearVelocity, normal));
                if (impact > 0)
                {
                    Hitpoints -= impact;
                }
                // At or below half of MAX_HIT_POINTS the pig switches to its injured texture, and
                // nothing here switches it back.
                if (Hitpoints <= (MAX_HIT_POINTS * 0.5f))
                {
                    quad_.Texture = Type.InjuredTexture;
                }
                
            }
        }
        
    }
}
