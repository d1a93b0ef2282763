/*
 * Building blocks of the world. A factory turns a material and a shape type into a rectangle,
 * triangle or round part, and copies the material's density, durability, flame resistance and
 * static flag onto it. Each Update burns a lit part down and spreads fire to touching bodies once
 * per interval. When durability reaches zero, Update awards a score, spawns an explosion, removes
 * the part and hands any bonus puff to the wolf. Contacts subtract impact from durability and
 * raise straw or metal hit effects. Draw puts a shared bonus label on top of the subclass's own
 * drawing.
 */
using System;
using System.Collections.Generic;
using TDMaths;
using TDCore;
using static TDCore.ToolKit;
using wolfpuff.Physics;

namespace wolfpuff
{
    abstract internal class BuildingPart : WorldEntity
    {

        /// <summary>
        /// One flame sprite per body vertex, up to this many; Update and DrawFlame both stop at the
        /// vertex count.
        /// </summary>
        protected const int numFlames = 4;
        /// <summary>
        /// Compared with spreadFlameElapsed, which gains LastUpdateTime times 1000 per Update, so
        /// fire spreads each time the summed LastUpdateTime passes 1.
        /// </summary>
        protected const double spreadFlameInterval = 1000;

        protected static Texture flameTexture = ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "fires.png", false);
        private static Texture chillyTexture = ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "chilly.png", false);
        private static Texture icecreamTexture = ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "icecream.png", false);
        private static Texture onionTexture = ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "onion.png", false);
        /// <summary>
        /// Every part shares these label quads; Draw moves the one it needs to the current part's
        /// centre just before drawing it.
        /// </summary>
        static private Quad chillyLabelQuad_;
        static private Quad icecreamLabelQuad_;
        static private Quad onionLabelQuad_;


        /// <summary>
        /// Static switch: false hides the bonus labels on every part at once.
        /// </summary>
        public static bool ShowBonus = true;
        public PuffType BonusPuff = PuffType.SMELLY;  // 默认是 臭气弹
        protected BuildingMaterial buildingMaterial_;
        public BuildingMaterial BuildingMaterial
        {
            get { return buildingMaterial_; }
        }

        protected BuildingPartType buildingPartType_;
        protected float density_;
        /// <summary>
        /// SetFire ignites only when the heat value is strictly greater than this. Fire spreading
        /// passes 1000, so a part that keeps this default never catches from its neighbours. The
        /// factory overwrites it from the material.
        /// </summary>
        public int flameResistance_ = 10000;  // 抗燃程度
        /// <summary>
        /// The factory replaces this default with the material's Durability.
        /// </summary>
        protected float durability_ = 300;    // 燃烧消耗之后减少 一旦小于等于 0 ，就消失  ,  
        public float Durability
        {
            get { return durability_; }
            set { durability_ = value; }
        }

        public BuildingPartType BuildingPartType
        {
            get { return buildingPartType_; }
        }

        protected AnimatedQuad[] flameQuads;
        protected double spreadFlameElapsed;

         
        /// <summary>
        /// A black tint marks a burning part, and nothing in this class clears OnFlame once it is
        /// set.
        /// </summary>
        public override void SetFire(int heatValue)  
        {
            if (heatValue > flameResistance_)
            {
                OnFlame = true;
                quad_.Tint = new Color((byte)0, (byte)0, (byte)0, (byte)255);
            }
        }

        /// <summary>
        /// obj frozen
        /// </summary>
        public override bool Frozen
        {
            set
            {
                base.Frozen = value;
                // Zero durability makes the next Update destroy the part with score, explosion and
                // bonus. Unfreezing does not restore the durability.
                if (value == true)
                {
                    durability_ = 0;   // make it explode 会爆炸
                }
            }
        }

        public BuildingPart(World world, PhysicsBody physicsBody):base(world, physicsBody)
        {
            // Each sprite uses the four-frame fire strip and a random start phase, so the flames
            // on one part flicker out of step.
            flameQuads = new AnimatedQuad[numFlames];
            for (int i = 0; i < numFlames; ++i)
            {
                flameQuads[i] = new AnimatedQuad(flameTexture, 4, 1);
                flameQuads[i].Wrap = AnimatedQuad.WrapStyle.REPEAT;
                flameQuads[i].AnimationState = MathHelper.RandomFloat();
            }
        }

        /// <summary>
        /// Builds the subclass that matches the shape, then overwrites the base fields from the
        /// material; CIRCLE passes no rotation. A static material pins the body so the physics
        /// never moves it.
        /// </summary>
        static public BuildingPart CreateBuildingPart(float x, float y, float rotationInDegree, BuildingMaterial buildingMaterial, BuildingPartType buildingPartType, World world)
        {
            BuildingPart buildingPart = null;

            BuildingTextureSet textureSet = buildingMaterial.TextureSet;
            float density = buildingMaterial.Density;
            switch (buildingPartType)
            {
                case BuildingPartType.LONG_STICK:
                    buildingPart = new RectangleBuildingPart(textureSet.LONG_STICK_TEXTURE, x, y, rotationInDegree, density, world);
                    break;
                case BuildingPartType.SHORT_STICK:
                    buildingPart = new RectangleBuildingPart(textureSet.SHORT_STICK_TEXTURE, x, y, rotationInDegree, density, world);
                    break;
                case BuildingPartType.SQUARE:
                    buildingPart = new RectangleBuildingPart(textureSet.SQUARE_TEXTURE, x, y, rotationInDegree, density, world);
                    break;
                case BuildingPartType.TRIANGLE:
                    buildingPart = new TriangleBuildingPart(textureSet.TRIANGLE_TEXTURE, x, y, rotationInDegree, density, world);
                    break;
                case BuildingPartType.CIRCLE:
                    buildingPart = new RoundBuildingPart(textureSet.CIRCLE_TEXTURE, x, y, density, world);
                    break;
            }

            // These fields are set only after construction, so the subclass constructors still see
            // the defaults (durability 300, resistance 10000) rather than the material's values.
            buildingPart.density_ = density;
            buildingPart.buildingPartType_ = buildingPartType;
            buildingPart.buildingMaterial_ = buildingMaterial;
            buildingPart.durability_ = buildingMaterial.Durability;

            buildingPart.flameResistance_ = buildingMaterial.FlameResistance;

            if (buildingMaterial.IsStatic)
            {
                buildingPart.PhysicsBody.IsStatic = true;
            }

            return buildingPart;
        }

        /// <summary>
        /// Static field initialisers have loaded the textures before this body runs. Each label
        /// quad is shrunk to two thirds of its starting size and truncated to int, so a 100-pixel
        /// side becomes 66.
        /// </summary>
        static BuildingPart()
        {
            flameTexture.ColorKey = Config.Drawing.ColorKey;

            chillyTexture.ColorKey = Config.Drawing.ColorKey;
            icecreamTexture.ColorKey = Config.Drawing.ColorKey;
            onionTexture.ColorKey = Config.Drawing.ColorKey;

            chillyLabelQuad_ = new Quad(chillyTexture);
            chillyLabelQuad_.Width = (int)(chillyLabelQuad_.Width / 1.5);
            chillyLabelQuad_.Height = (int)(chillyLabelQuad_.Height / 1.5);

            icecreamLabelQuad_ = new Quad(icecreamTexture);
            icecreamLabelQuad_.Width = (int)(icecreamLabelQuad_.Width / 1.5);
            icecreamLabelQuad_.Height = (int)(icecreamLabelQuad_.Height / 1.5);

            onionLabelQuad_ = new Quad(onionTexture);
            onionLabelQuad_.Width = (int)(onionLabelQuad_.Width / 1.5);
            onionLabelQuad_.Height = (int)(onionLabelQuad_.Height / 1.5);
        }

        /// <summary>
        /// Subclasses call this after drawing themselves, so the label lands on top. NORMAL, and
        /// any puff type not listed, draws no label.
        /// </summary>
        public override void Draw()
        {
            base.Draw();
            if (ShowBonus == false)return;

            switch (BonusPuff)
            {
                case PuffType.FIRE:
                    // Subtracting half the label size centres it on the body: a body at (200, 100)
                    // with a 40 by 30 label puts the label's corner at (180, 85).
                    Vector2 chillyLabelPosition = physicsBody_.Position - new Vector2(chillyLabelQuad_.Width / 2, chillyLabelQuad_.Height / 2);
                    chillyLabelQuad_.Position = new Vector3(chillyLabelPosition.X, chillyLabelPosition.Y, 0);
                    world_.DrawQuad(chillyLabelQuad_);
                    break;
                case PuffType.ICE:
                    Vector2 icecreamLabelPosition = physicsBody_.Position - new Vector2(icecreamLabelQuad_.Width / 2, icecreamLabelQuad_.Height / 2);
                    icecreamLabelQuad_.Position = new Vector3(icecreamLabelPosition.X, icecreamLabelPosition.Y, 0);
                    world_.DrawQuad(icecreamLabelQuad_);
                    break;
                case PuffType.SMELLY:
                    Vector2 onionLabelPosition = physicsBody_.Position - new Vector2(onionLabelQuad_.Width / 2, onionLabelQuad_.Height / 2);
                    onionLabelQuad_.Position = new Vector3(onionLabelPosition.X, onionLabelPosition.Y, 0);
                    world_.DrawQuad(onionLabelQuad_);
                    break;

            }
        }

        /// <summary>
        /// The order matters: the base out-of-world check runs first, then burning, then the
        /// destruction check. Fire damage taken in this call can therefore destroy the part in the
        /// same call.
        /// </summary>
        public override void Update(TimeSpan timeElapsed)
        {
            base.Update(timeElapsed);

            // FIRE -----------------------------
            if (OnFlame)
            {
                // animate the fire
                int vertexCount = PhysicsBody.GetVertexCount();
                // Flame i sits 30 percent of the way from vertex i to vertex i+1, wrapping to
                // vertex 0 after the last one: vertices (0,0) and (10,0) put the flame centre at
                // (3,0). Its animation advances three states per unit of elapsed seconds.
                for (int i = 0; i < numFlames; ++i)
                {
                    // Sprites beyond the vertex count are not moved, and DrawFlame leaves them out.
                    if (i < vertexCount)
                    {
                        Vector2 vertex = PhysicsBody.GetVertex(i % vertexCount);
                        Vector2 nextVertex = PhysicsBody.GetVertex((i + 1) % vertexCount);
                        Vector2 flamePosition = (nextVertex - vertex) * 0.3f + vertex;
                        flameQuads[i].AnimationState += 3 * (float)timeElapsed.TotalSeconds;
                        flameQuads[i].Position = new Vector3(flamePosition.X - flameQuads[i].Width / 2, flamePosition.Y - flameQuads[i].Height / 2, 0);
                    }
                }

                // Durability falls by 200 per unit of LastUpdateTime, or 600 for the material
                // whose ID matches WOOD. A wood part at 300 therefore burns out once
                // LastUpdateTime has summed to 0.5.
                float fireFactor = 1.0f;
                if (buildingMaterial_.ID == BuildingMaterial.WOOD.ID)
                {
                    fireFactor = 3.0f;
                }
                // decrease the life
                durability_ -= fireFactor * 200f * PhysicsSimulator.LastUpdateTime;
                spreadFlameElapsed += PhysicsSimulator.LastUpdateTime * 1000;  // this is the time interval spreading fire
                if (spreadFlameElapsed > spreadFlameInterval)
                {
                    // Subtracting the interval instead of zeroing the counter keeps the overshoot,
                    // so spreading stays on a steady beat.
                    spreadFlameElapsed -= spreadFlameInterval;
                    List<PhysicsBody> inContactBodies = PhysicsBody.GetInContactBodiesLenient();
                    foreach (PhysicsBody pb in inContactBodies)
                    {
                        // Relies on each body's UserData holding its WorldEntity, which the
                        // WorldEntity constructor sets. Every touching entity gets heat 1000:
                        // building parts accept it only when their resistance is below 1000, and
                        // pigs always accept it.
                        WorldEntity entity = (WorldEntity)pb.UserData;
                        entity.SetFire(1000);
                    }
                }
            }

            // Checked on every Update while durability is non-positive, whether fire, impact or
            // freezing brought it there.
            if (durability_ <= 0)
            {
                // Waking the neighbours lets bodies resting on this part fall once it is gone.
                PhysicsBody.WakeContactBodies();
                // The score is mass over density, divided by the simulator scale, times 10 and
                // truncated, then rounded down to a multiple of ten: a ratio of 12.37 gives 123
                // and then 120.
                int score = (int)(physicsBody_.GetMass() / density_ / PhysicsSimulator.Scale * 10);
                score = score / 10 * 10;
                world_.Score += score;
                world_.CreateBuildingExplosion(this, Position.X, Position.Y);
                world_.RemoveEntity(this);
                // A plain part shows its score as rising text. A bonus part instead adds its puff
                // to the wolf's BonusPuffs and shows the matching label image. The score is added
                // to the world in both cases.
                if (this.BonusPuff == PuffType.NORMAL)
                {
                    world_.AddTextRiser(new Vector3(Position.X, Position.Y, 0), string.Format("{0}", score));
                }
                else if (this.BonusPuff != PuffType.NORMAL)
                {
                    world_.Wolf.BonusPuffs.Add(this.BonusPuff);
                    switch (this.BonusPuff)
                    {
                        case wolfpuff.PuffType.FIRE:
                            world_.AddImageRiser(new Vector3(Position.X, Position.Y, 0), chillyTexture);
                            break;
                        case wolfpuff.PuffType.ICE:
                            world_.AddImageRiser(new Vector3(Position.X, Position.Y, 0), icecreamTexture);
                            break;
                        case wolfpuff.PuffType.SMELLY:
                            world_.AddImageRiser(new Vector3(Position.X, Position.Y, 0), onionTexture);
                            break;
                    }
                }
                
            }
        }

        /// <summary>
        /// Draws only the flames whose positions Update sets, so a body with three vertices shows
        /// three flames.
        /// </summary>
        protected void DrawFlame()
        {
            int vertexCount = PhysicsBody.GetVertexCount();
            for (int i = 0; i < numFlames && i < vertexCount; ++i)
            {
                world_.DrawQuad(flameQuads[i]);
            }
        }

        public override void OnCollision(WorldEntity we)
        {

        }


        /// <summary>
        /// The base call runs the focus and random velocity scaling first.
        /// </summary>
        public override void BeginContact(WorldEntity we, Vector2 normal)  // 碰撞时处理
        {
            base.BeginContact(we, normal);

            // A pig touching a metal part stops the part turning when its angular speed is below
            // π/6, about 0.52.
            if (buildingMaterial_ == BuildingMaterial.METAL
                && we is Pig
                && Math.Abs(this.AngularVelocity) < Math.PI / 6)
            {
                this.AngularVelocity = 0;
            }

            Vector2 v = we.Position - Position;  // 在构建物 外侧的 移动方向
            v.Normalize();

            // Puffs other than fire puffs do no damage and raise no hit effect; every other entity
            // does, including pigs and other parts.
            if (we is Puff && ((Puff)we).PuffType != PuffType.FIRE)
            {
                return;
            }
            float damageWeight = 1;
            if (we is Puff)
            {
                // A fire puff's damage scales with half its scaled mass, so mass 4 at scale 1
                // doubles the impact.
                damageWeight = we.PhysicsBody.GetMass() / PhysicsSimulator.Scale / 2;
            }
            // Impact is the absolute component of the summed velocities along the contact normal:
            // (100, 0) and (20, 0) with normal (1, 0) and weight 1 give 120.
            float impact = Math.Abs(Vector2.Dot((we.LinearVelocity + this.LinearVelocity) * damageWeight, normal));
            if (impact > 0)
            {
                durability_ -= impact;
            }
            // A hit above 200, or one that destroys the part, sets the world flag for straw or
            // metal-on-metal effects, and the matching force keeps the largest impact seen.
            if (impact > 200 || durability_ <= 0)
            {
                if (buildingMaterial_ == BuildingMaterial.STRAW) // 当材料是 straw , 显示草叶飞舞
                {
                    world_.StrawHit = true;
                    world_.StrawHitForce = Math.Max(world_.StrawHitForce, impact);
                }
                else if (buildingMaterial_ == BuildingMaterial.METAL && we is BuildingPart && ((BuildingPart)we).BuildingMaterial == BuildingMaterial.METAL)
                {
                    world_.MetalHit = true;
                    world_.MetalHitForce = Math.Max(world_.MetalHitForce, impact);
                }
            }
        }

    }
}
