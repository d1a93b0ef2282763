/*
 * Runs one level of the game. It owns the physics simulator, the level's entities, the wolf, the
 * scrolling camera and the layered backdrop, and it reads and writes the level as XML.
 * Construction runs in a fixed order. Init loads the textures and creates the wolf and wind vane.
 * LoadFromFile and UpdateWorldWidth may then run. InitEnvironment comes last, because it sizes the
 * backdrop and ground from the final width. Update takes the elapsed time and advances breath,
 * camera, entities, the wolf and physics, queuing removals until the end; Draw then paints back to
 * front, and ObjectiveCheck reports whether the level ended in a win or a loss. Each pig, building
 * part, barrel, puff and exploding building sits both in the shared entities list and in one list
 * for its kind, and RemoveEntity keeps the two in step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using TDCore;
using TDMaths;
using TDGUI;
using wolfpuff.Physics;

namespace wolfpuff
{
    internal class World
    {
	    #region Auto focus constants
	    /// <summary>
	    /// Upper limit on the automatic camera pan, in world units per second, because ProcessFocus
	    /// multiplies the chosen speed by the elapsed seconds. Update restores this value once a
	    /// shot has settled, and Scroll can raise or zero the live AutoFocusSpeed.
	    /// </summary>
	    public const float AutoFocusDefaultSpeed = 3000.0f;
	    #endregion

        /// <summary>
        /// Starting width for every new World. UpdateWorldWidth can only shrink a level below this,
        /// never widen it.
        /// </summary>
        public static int DefaultWorldWidth = 3000;
        /// <summary>
        /// Fixed culture for every number written to or parsed from a level file, so the decimal
        /// separator is always a dot whatever the machine's culture; 12.5 is written as "12.5",
        /// never "12,5", and reads back the same.
        /// </summary>
        public static CultureInfo CultureInfo = new CultureInfo("en-US");

        #region Level file tag
        /// <summary>
        /// Element names shared by LoadFromFile and SaveToFile; renaming one breaks reading of
        /// files written with the other name. The Breath, MinTriesToWin, BonusPuff and Story
        /// readers also match their own tag, because the first Read of a subtree lands on the outer
        /// element that holds the value.
        /// </summary>
        private const string LevelTag = "Level";
        private const string WindVelocityTag = "WindVelocity";
        private const string BonusPuffTag = "BonusPuff";
        private const string PigTag = "Pig";
        private const string BuildingPartTag = "BuildingPart";
        private const string ExplosiveBarrelTag = "ExplosiveBarrel";
        private const string BreathTag = "Breath";
        private const string MinTriesToWinTag = "MinTriesToWin";
        private const string StoryTag = "Story";
        #endregion

        #region Static texture
        /// <summary>
        /// Static, so a new World reloads and overwrites them in Init. The grass, background and
        /// foreground textures come from the Level resource group that Terminate unloads; the rest
        /// come from the Game group.
        /// </summary>
        private static Texture cloudTexture1;
        private static Texture cloudTexture2;
        private static Texture cloudTexture3;
        private static Texture grassTexture;
        private static Texture backgroundTexture;
        private static Texture foregroundTexture;
        private static Texture wolfTexture;
        private static Texture windSuckTexture;
        private static Texture trailTexture_;
        #endregion

        private Quad backgroundQuad;
        private Quad foregroundQuad_;
        private Quad grassQuad_;
        /// <summary>
        /// Plain colour painted above the background layer in Draw, picked in Init from the same
        /// style index as the background and foreground images.
        /// </summary>
        private Color backgroundColor;

        /// <summary>
        /// The cloud quads also sit in quadList_ for drawing; this list only marks which quads
        /// Update drifts sideways with the wind and wraps around the world.
        /// </summary>
        private List<Quad> cloudQuads = new List<Quad>();
        /// <summary>
        /// Signed cloud drift speed, set only through the WindVelocity setter: the wind's length,
        /// negative when the wind blows left.
        /// </summary>
        private float cloudHorizontalVelocity;

        #region Level ending parameters
        /// <summary>
        /// Milliseconds left before a level with no pigs counts as won even if physics never
        /// settles. Update counts it down only while pigList_ is empty, so 10000 gives ten seconds
        /// of play after the last pig goes.
        /// </summary>
        private int timerToEndGame_ = 10000;
        #endregion

        #region Member for riser
        private TextRiserManager textRiserManager_;
        private ImageRiserManager imageRiserManager_;
        #endregion

        #region Member for physics
        private PhysicsSimulator physicsSimulator_;
        public PhysicsSimulator PhysicsSimulator
        {
            get { return physicsSimulator_; }
        }

        /// <summary>
        /// Refreshed at the start of each Update, so ObjectiveCheck sees the value from the most
        /// recent frame.
        /// </summary>
        private bool isPhysicsStable = false;
        #endregion

        /// <summary>
        /// Starts at zero and GenerateID increments before returning, so the first ID handed out is
        /// 1.
        /// </summary>
        private int nextId_;
        /// <summary>
        /// Screen size captured once in Init; only the Stage branch of ProcessFocus uses these
        /// copies, while other code reads ToolKit.Graphics live.
        /// </summary>
        private float screenWidth_;
        private float screenHeight_;
        private Ground ground_;
        /// <summary>
        /// Multiplies screen positions in the view conversions below. Init sets it to (1, 1, 1) and
        /// nothing in this class reassigns it, so those conversions currently scale by one.
        /// </summary>
        private Vector3 ScreenScale;
        /// <summary>
        /// Read from the saved options on every get, with true when the option is missing. The
        /// setter saves the choice and shows or hides the foreground trees and grass, so it needs
        /// InitEnvironment to have built those quads.
        /// </summary>
        public bool IsHighQualityGraphics
        {
            get { return GameData.Option.GetBool("highqualitygraphics", true); }
            set 
            { 
                GameData.Option.SetBool("highqualitygraphics", value);
                foregroundQuad_.IsVisible = value;
                grassQuad_.IsVisible = value;
            }
        }

        /// <summary>
        /// Set once any building part is created from a material that CanBeDestroyNormally, and not
        /// reset in this class. HasClearAllDestructibleBuildingParts uses it so that a level with
        /// no such parts reports false instead of true.
        /// </summary>
        private bool hasDestructibleBuildingParts_ = false;
        /// <summary>
        /// Impact flags and forces set elsewhere during a frame. Near the end of Update they
        /// produce at most one stone and one wood impact sound per frame, and then both are
        /// cleared.
        /// </summary>
        public bool StrawHit = false;
        public float StrawHitForce = 0.0f;
        public bool MetalHit = false;
        public float MetalHitForce = 0.0f;
        /// <summary>
        /// One entry per Story element, trimmed when loaded, and written back one element per entry
        /// by SaveToFile.
        /// </summary>
        public List<string> Story = new List<string>();
        public int Score = 0;
        /// <summary>
        /// Input strength that drives breath gathering in Update; below 0.02 it counts as released,
        /// which can trigger a blow.
        /// </summary>
        private float blowStrength_ = 0.0f;
        private float prevBlowStrength = 0.0f;
        #region For game play
        /// <summary>
        /// Camera behaviour during play. The target picks the pan direction: Wolf pans toward x =
        /// 0, Stage toward the right end. AutoFocusCountDown is a delay in seconds before an
        /// automatic pan starts. AllowFocus gates the Focus setter, and cameraTargetingPuff_
        /// records that a puff was being followed so Update can send the camera back once the scene
        /// settles.
        /// </summary>
        public float AutoFocusSpeed = AutoFocusDefaultSpeed;
        public bool ConstrainCamera = true;
        public enum AutoFocusTarget { Wolf, Stage }
        public AutoFocusTarget autoFocusTarget = AutoFocusTarget.Wolf;
        private bool autoFocus_ = true;
        public bool PreventAutoFocus = false;
        public float AutoFocusCountDown = 2.0f;
        private WorldEntity focusedEntity_;
        private bool cameraTargetingPuff_ = false;
        /// <summary>
        /// Top-left corners of the trail sprites; AddTrail appends to it and WolfBlow clears it at
        /// each new blow.
        /// </summary>
        private List<Vector3> trailPos = new List<Vector3>();
        public bool AllowFocus = false;
        public Puff LastCreatedPuff;
        #endregion
        #region Store the puff trail
        /// <summary>
        /// One quad reused for every trail position; Draw moves it to each stored point in turn, so
        /// TrailColor tints the whole trail at once.
        /// </summary>
        private Quad trailQuad_;
        #endregion

        #region Terrain
        /// <summary>
        /// Set in InitEnvironment. With the 480-high world the grass strip is (int)(0.125 * 480) =
        /// 60, so GroundLevel is 480 - 60 + 1 = 421.
        /// </summary>
        public int GroundLevel;
        #endregion

        #region Member for world management
        /// <summary>
        /// Top-left of the view in world coordinates. WorldToView subtracts it, and the backdrop
        /// layers divide that result by their depth plus one to get parallax.
        /// </summary>
        private Vector3 cameraPos_ = new Vector3(0, 0, 0);
        private int worldWidth_ = World.DefaultWorldWidth;
        /// <summary>
        /// Fixed at 480; WorldHeight has no setter.
        /// </summary>
        private int worldHeight_ = 480;
        /// <summary>
        /// Drawn in insertion order, so the order in InitEnvironment (background, clouds,
        /// foreground, grass) is also the back-to-front order.
        /// </summary>
        private List<Quad> quadList_ = new List<Quad>();
        #endregion

        #region Member for entities
        /// <summary>
        /// The create methods add straight to entities and to the list for the kind.
        /// ExplodingBuilding is the exception: it waits in entitiesToBeAdded until Update's entity
        /// loop has finished. Removals made during Update wait in entitiesToBeRemoved.
        /// </summary>
        protected List<WorldEntity> entities = new List<WorldEntity>();
        protected List<WorldEntity> entitiesToBeRemoved = new List<WorldEntity>();
        protected List<WorldEntity> entitiesToBeAdded = new List<WorldEntity>();
        protected List<Pig> pigList_ = new List<Pig>();
        protected List<BuildingPart> buildingPartList_ = new List<BuildingPart>();
        protected List<ExplosiveBarrel> explosiveBarrelList_ = new List<ExplosiveBarrel>();
        protected List<Puff> puffs = new List<Puff>();
        protected List<ExplodingBuilding> explodingBuildings = new List<ExplodingBuilding>();
        #endregion
        /// <summary>
        /// True while Update iterates entities. RemoveEntity only queues while it is set, so the
        /// foreach over entities is not changed under it.
        /// </summary>
        private bool updating_ = false;

        /// <summary>
        /// Milliseconds that the scene has stayed still with no breath left and pigs remaining;
        /// past 1000 Update kills the wolf.
        /// </summary>
        private int wolfDieElapsed = 0;
        private Wolf wolf_;
        protected WindSuck windSuck_;
        public WindVane WindVane;

        /// <summary>
        /// The order matters. Init must create the wolf and wind vane before the loaders write
        /// breath, bonus puffs and wind into them. UpdateWorldWidth must run before
        /// InitEnvironment, because the quads, ground and starting camera take their width from
        /// worldWidth_ there.
        /// </summary>
        public World(string filename, int backgroundStyle, bool updateWorldWidth)
        {
            Init(backgroundStyle);
            LoadFromFile(filename);
            if (updateWorldWidth)
                UpdateWorldWidth();
            InitEnvironment();
        }

        /// <summary>
        /// Builds an empty world with background style 0 and the default width, without reading any
        /// file.
        /// </summary>
        public World()
        {
            Init(0);
            InitEnvironment();
        }

        /// <summary>
        /// Shifts every entry in entities by (x, y). The typed lists hold the same objects, so they
        /// move too. The wolf, the backdrop quads and the trail are not in entities and stay put.
        /// </summary>
        public void MoveAllWorldEntity(float x, float y)
        {
            foreach (WorldEntity entity in entities)
            {
                entity.Position = entity.Position + new Vector2(x, y);
            }
        }

        /// <summary>
        /// Sets up the parts that do not depend on level size: physics, riser managers, textures
        /// and the wolf and wind vane objects.
        /// </summary>
        private void Init(int backgroundStyle)
        {
            // Positive Y points down the screen here: the ground sits near worldHeight_ and
            // entities are placed above it at smaller Y, so this gravity pulls bodies toward the
            // ground.
            Vector2 gravity = new Vector2(0, 440);
            physicsSimulator_ = new PhysicsSimulator(gravity);

            textRiserManager_ = new TextRiserManager(this);
            textRiserManager_.Init();

            imageRiserManager_ = new ImageRiserManager(this);
            imageRiserManager_.Init();

            string[] backgroundTextureFileName = new string []
            {"hills-bg.png",
            "bg-stage2.png",
            "bg-stage3.png",
            "bg-stage4.png",
            "bg-stage5.png"};
            string[] foregroundTextureFileName = new string[]
            {"trees.png",
            "trees-stage2.png",
            "trees-stage3.png",
            "trees-stage4.png",
            "trees-stage5.png"};
            Color[] worldBackgroundColor = new Color[]
                {new Color(255, 177, 158, 255),
                 new Color(255, 244, 166, 255),
                 new Color(235, 255, 172, 255),
                 new Color(255, 247, 176, 255),
                 new Color(249, 247, 186, 255)};
            // The three arrays are parallel, and the modulo folds larger style numbers back onto
            // them; style 7 becomes 2 and picks bg-stage3.png, trees-stage3.png and the colour
            // (235, 255, 172).
            backgroundStyle %= 5;
            backgroundColor = worldBackgroundColor[backgroundStyle];

            grassTexture = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Level, Config.IngameImageFolderName + "grass.png", false);
            backgroundTexture = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Level, Config.IngameImageFolderName + backgroundTextureFileName[backgroundStyle], false);
            foregroundTexture = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Level, Config.IngameImageFolderName + foregroundTextureFileName[backgroundStyle], false);

            wolfTexture = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName+ "wolfie.png", false);
            windSuckTexture = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "windsuck.png", true);
            trailTexture_ = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "cloud1.png", false);
            
            cloudTexture1 = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "windycloud1.png", true);
            cloudTexture2 = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "windycloud2.png", true);

            grassTexture.ColorKey = Config.Drawing.ColorKey;
            foregroundTexture.ColorKey = Config.Drawing.ColorKey;
            wolfTexture.ColorKey = Config.Drawing.ColorKey;
            trailTexture_.ColorKey = Config.Drawing.ColorKey;

            // Captured once here; a later change of screen size does not reach screenWidth_ or
            // screenHeight_.
            screenWidth_ = ToolKit.Graphics.ScreenWidth;
            screenHeight_ = ToolKit.Graphics.ScreenHeight;

            ScreenScale = new Vector3(1.0f, 1.0f, 1.0f);

            // Created here rather than in InitEnvironment so that LoadFromFile can already set
            // InitialBreath, BreathLeft, MinTriesToWin and BonusPuffs on the wolf, and wind
            // velocity on the vane.
            wolf_ = new Wolf();
            WindVane = new WindVane(this);
        }

        /// <summary>
        /// Unloads only the Level group (grass, background and foreground); wolf, cloud, trail and
        /// wind-suck textures stay loaded.
        /// </summary>
        public void Terminate()
        {
            ToolKit.ResourceManager.UnloadResourceGroup(ResourceGroup.Level);
        }

        /// <summary>
        /// Builds everything whose size comes from worldWidth_ and worldHeight_, so it must run
        /// after any width change.
        /// </summary>
        private void InitEnvironment()
        {
            int grassHeight = (int)(0.125f * worldHeight_);
            int grassTextureHeight = grassTexture.Height;
            int backgroundTextureHeight = backgroundTexture.Height;
            int foregroundTextureHeight = foregroundTexture.Height;
            
            backgroundQuad = new Quad(backgroundTexture, worldWidth_, backgroundTextureHeight);
            // Depth 5 makes WorldToScreen divide by 6, so the background scrolls at a sixth of
            // camera speed. For a 300-high texture, Y is (480 - 300) * 3 = 540, which lands at
            // screen Y 90 with the camera at 0.
            backgroundQuad.Position = new Vector3(0, (worldHeight_ - backgroundTextureHeight) * 3.0f, 5);
            backgroundQuad.DrawRepeat = true;
            quadList_.Add(backgroundQuad);

            // Reset before the clouds are added, so cloud quads from an earlier InitEnvironment
            // call no longer drift, even though quadList_ keeps them.
            cloudQuads = new List<Quad>();

            Quad cloud1 = new Quad(cloudTexture1);
            // Depth 1 halves the cloud's screen position, so clouds move at half camera speed.
            // Update's wrap limits are scaled by this same depth.
            cloud1.Position = new Vector3(0, 10, 1);
            quadList_.Add(cloud1);
            cloudQuads.Add(cloud1);

            Quad cloud2 = new Quad(cloudTexture2);
            cloud2.Position = new Vector3(560 + MathHelper.Random(500), 50, 1);
            quadList_.Add(cloud2);
            cloudQuads.Add(cloud2);

            foregroundQuad_ = new Quad(foregroundTexture, worldWidth_, foregroundTextureHeight);
            // Depth 0.5 divides by 1.5, and the 1.5 factor here cancels that when the camera is at
            // 0. A texture of height h then starts at screen Y 480 - h, so its bottom edge meets
            // the world's bottom.
            foregroundQuad_.Position = new Vector3(0, (worldHeight_ - foregroundTextureHeight) * 1.5f, 0.5f);
            foregroundQuad_.DrawRepeat = true;
            quadList_.Add(foregroundQuad_);
            foregroundQuad_.IsVisible = IsHighQualityGraphics;

            grassQuad_ = new Quad(grassTexture, worldWidth_, grassTextureHeight);
            GroundLevel = worldHeight_ - grassHeight + 1;
            // The grass texture's bottom edge lands exactly on GroundLevel (421 with 480 and a 60
            // strip), so the drawn grass sits on top of the ground strip.
            grassQuad_.Position = new Vector3(0, worldHeight_ - grassHeight - grassTextureHeight + 1, 0.0f);
            grassQuad_.DrawRepeat = true;
            quadList_.Add(grassQuad_);
            grassQuad_.IsVisible = IsHighQualityGraphics;

            WindVane.Init(25, worldHeight_ - grassHeight);
            WindVane.WindVelocity = WindVelocity;

            trailQuad_ = new Quad(trailTexture_);

            ground_ = new Ground(worldWidth_, grassHeight, this);
            
            // The camera starts at the right end, on the stage. With a 3000-wide world and an
            // 800-wide screen that is X = 2200; auto focus later pans it back toward the wolf at X
            // = 0.
            cameraPos_ = new Vector3(worldWidth_ - ToolKit.Graphics.ScreenWidth, 0, 0);

            int wolfPosX = 100;
            // The wolf texture is a grid of frames, so one frame's size is the texture size
            // divided by the tile counts. The wolf's feet are then placed on the top of the grass
            // strip at worldHeight_ - grassHeight.
            int wolfTextureHeight = wolfTexture.Height/Wolf.TEXTURE_VERTICAL_TILE_NUM;
            int wolfTextureWidth = wolfTexture.Width / Wolf.TEXTURE_HORIZONAL_TILE_NUM;
            wolf_.Init(wolfTexture, wolfPosX, worldHeight_ - grassHeight - wolfTextureHeight, this);

            int windSuckHeight = windSuckTexture.Height / WindSuck.TEXTURE_VERTICAL_TILE_NUM;
            // The wind suck sits just right of the wolf's frame. Its top is raised by a third of
            // its own frame height and lowered by a tenth of the wolf's height; for a 100-high
            // wolf and a 60-high suck frame that gives 480 - 60 - 100 - 20 + 10 = 310.
            windSuck_ = new WindSuck(windSuckTexture, wolfPosX + wolfTextureWidth, worldHeight_ - grassHeight - wolfTextureHeight - windSuckHeight / 3 + (int)(0.1f * wolfTextureHeight), this);
        }

        /// <summary>
        /// Returns true once the level is decided, and sets playerWin only then. A win needs no
        /// pigs left, the end timer spent or physics at rest, and nothing burning. The win test
        /// comes first, so a level that is won and has a dead wolf in the same frame reports a win.
        /// </summary>
        public bool ObjectiveCheck(ref bool playerWin)
        {
            if (pigList_.Count == 0)
            {
                if (timerToEndGame_ <= 0 || isPhysicsStable)
                {
                    if (!IsAnythingOnFire())
                    {
                        playerWin = true;
                        return true;
                    }
                }
            }
            if (wolf_.State == Wolf.WolfState.DEAD)
            {
                playerWin = false;
                return true;
            }
            return false;
        }

        public int GenerateID()
        {
            nextId_++;
            return nextId_;
        }

        #region Operation over entities within the world

        /// <summary>
        /// Registers the puff in both entities and puffs. LastCreatedPuff lets other code reach the
        /// puff without searching the lists.
        /// </summary>
        public Puff CreatePuff(float x, float y, Vector2 velocity, PuffType type)
        {
            Puff puff = new Puff(x, y, velocity, this, type);
            entities.Add(puff);
            puffs.Add(puff);

            LastCreatedPuff = puff;

            return puff;
        }

        public Pig CreatePig(float x, float y, PigType pigType)
        {
            Pig pig = new Pig(x, y, pigType, this);
            pigList_.Add(pig);
            entities.Add(pig);

            return pig;
        }

        public ExplosiveBarrel CreateExplosiveBarrel(float x, float y, float rotationInDegree)
        {
            ExplosiveBarrel eb = new ExplosiveBarrel(x, y, this);
            // Degrees in, radians stored: 90 becomes 90 / 180 * pi, about 1.571.
            eb.Rotation = (float)(rotationInDegree / 180.0f * System.Math.PI);
            entities.Add(eb);
            explosiveBarrelList_.Add(eb);
            return eb;
        }

        /// <summary>
        /// Every body within the radius of the ground's query is hit: pigs and barrels lose all
        /// hitpoints, building parts lose 3000 durability.
        /// </summary>
        public void CreateExplosion(float x, float y, float radius)
        {
            // The ground's physics body serves as the entry point for the radius query. Each body
            // found is handled by the type of its UserData, and bodies whose UserData is of
            // another type, such as puffs, are left untouched.
            List<PhysicsBody> pbList = ground_.PhysicsBody.GetWithinRadiusPhysicsBodies(new Vector2(x, y), radius);
            foreach (PhysicsBody pb in pbList)
            {
                if (pb.UserData is Pig)
                {
                    Pig pig = (Pig)pb.UserData;
                    pig.Hitpoints = 0;
                }
                else if (pb.UserData is BuildingPart)
                {
                    BuildingPart bp = (BuildingPart)pb.UserData;
                    bp.Durability -= 3000;
                }
                else if (pb.UserData is ExplosiveBarrel)
                {
                    ExplosiveBarrel eb = (ExplosiveBarrel)pb.UserData;
                    eb.Hitpoints = 0;
                }
            }
        }

        public void AddTrail(Vector3 pos)
        {
            // Stores the sprite's top-left so the trail image is centred on pos. With a 32 by 32
            // texture, (100, 200) is stored as (84, 184); odd sizes lose the half pixel to integer
            // division.
            trailPos.Add(pos - new Vector3(trailTexture_.Width / 2, trailTexture_.Height / 2, 0));
        }

        /// <summary>
        /// The explosion reaches entities only after Update's entity loop, through
        /// entitiesToBeAdded, but joins explodingBuildings at once, so Draw can show it before it
        /// is first updated.
        /// </summary>
        public void CreateBuildingExplosion(BuildingPart bp, float x, float y)
        {
            ExplodingBuilding eb = new ExplodingBuilding(bp, x, y, this);
            entitiesToBeAdded.Add(eb);
            explodingBuildings.Add(eb);
        }

        public BuildingPart CreateBuildingPart(float x, float y, float rotationInDegree, BuildingMaterial buildingMaterial, BuildingPartType buildingPartType)
        {
            BuildingPart buildingPart = null;
            
            // The factory may return null; then nothing is registered and null goes back to the
            // caller, but the destructible flag below still follows the material.
            buildingPart = BuildingPart.CreateBuildingPart(x, y, rotationInDegree, buildingMaterial, buildingPartType, this);

            if (buildingPart != null)
            {
                buildingPartList_.Add(buildingPart);
                entities.Add(buildingPart);
            }

            if (buildingMaterial.CanBeDestroyNormally)
                hasDestructibleBuildingParts_ = true;

            return buildingPart;
        }

        /// <summary>
        /// Outside Update it removes at once: from entities, its physics body from the simulator,
        /// and the same object from its typed list. Inside Update it only queues entities that are
        /// in the list, and Update replays the call afterwards. An entity that is not in entities
        /// is ignored either way, even if it still sits in a typed list.
        /// </summary>
        public void RemoveEntity(WorldEntity worldEntity)
        {
            if (updating_)
            {
                if (entities.Contains(worldEntity))
                {
                    entitiesToBeRemoved.Add(worldEntity);
                }
            }
            else
            {
                bool success = entities.Remove(worldEntity);
                if (success)
                {
                    if (worldEntity.PhysicsBody != null)
                    {
                        physicsSimulator_.RemovePhysicsBody(worldEntity.PhysicsBody);
                    }

                    if (worldEntity is Pig)
                    {
                        foreach (Pig pigToBeRemoved in pigList_)
                        {
                            // Casting both sides to object forces a reference comparison, so only
                            // this exact instance is removed even if the type defines its own
                            // equality.
                            if ((object)pigToBeRemoved == (object)worldEntity)
                            {
                                pigList_.Remove(pigToBeRemoved);
                                // The loop breaks right after Remove, so the foreach never goes on
                                // over the list it just changed.
                                break;
                            }
                        }
                    }
                    else if (worldEntity is BuildingPart)
                    {
                        foreach (BuildingPart bpToBeRemoved in buildingPartList_)
                        {
                            if ((object)bpToBeRemoved == (object)worldEntity)
                            {
                                buildingPartList_.Remove(bpToBeRemoved);
                                break;
                            }
                        }
                    }
                    else if (worldEntity is ExplosiveBarrel)
                    {
                        foreach (ExplosiveBarrel ebToBeRemoved in explosiveBarrelList_)
                        {
                            if ((object)ebToBeRemoved == (object)worldEntity)
                            {
                                explosiveBarrelList_.Remove(ebToBeRemoved);
                                break;
                            }
                        }
                    }
                    else if (worldEntity is Puff)
                    {
                        foreach (Puff puff in puffs)
                        {
                            if ((object)puff == (object)worldEntity)
                            {
                                puffs.Remove(puff);
                                break;
                            }
                        }
                    }
                    else if (worldEntity is ExplodingBuilding)
                    {
                        foreach (ExplodingBuilding eb in explodingBuildings)
                        {
                            if ((object)eb == (object)worldEntity)
                            {
                                explodingBuildings.Remove(eb);
                                break;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Riser management
        /// <summary>
        /// Text risers are always centred on pos; the manager handles their movement and fading in
        /// its own Update and Draw.
        /// </summary>
        public void AddTextRiser(Vector3 pos, string text)
        {
            textRiserManager_.AddText(pos, text, FontAlignment.Center);
        }

        public void AddImageRiser(Vector3 pos, Texture texture)
        {
            imageRiserManager_.AddImage(pos, texture);
        }
        #endregion

        #region View mgnt

        /// <summary>
        /// A sideways drag of more than 20 units sets the direction of the later auto pan: left
        /// picks the wolf, right picks the stage. Reversing direction first zeroes the speed, then
        /// the speed is raised to |x| * 25 if that is higher. For x = -40 after a Stage target, the
        /// speed goes 0 then 1000. Any scroll stops following an entity and blocks new focus until
        /// the next blow.
        /// </summary>
        public void Scroll(float x, float y)
        {
            if (System.Math.Abs(x) > System.Math.Abs(20))
            {
                if (x < 0)
                {
                    if (autoFocusTarget == AutoFocusTarget.Stage)
                    {
                        AutoFocusSpeed = 0;
                    }
                    autoFocusTarget = AutoFocusTarget.Wolf;
                    if (AutoFocusSpeed < System.Math.Abs(x * 25))
                    {
                        AutoFocusSpeed = System.Math.Abs(x * 25);
                    }
                }
                else
                {
                    if (autoFocusTarget == AutoFocusTarget.Wolf)
                    {
                        AutoFocusSpeed = 0;
                    }
                    autoFocusTarget = AutoFocusTarget.Stage;
                    if (AutoFocusSpeed < System.Math.Abs(x * 25))
                    {
                        AutoFocusSpeed = System.Math.Abs(x * 25);
                    }
                }
            }
            Focus = null;
            AllowFocus = false;

            MoveCamera(x, y);
        }

        /// <summary>
        /// X is held between 0 and worldWidth_ minus the scaled screen width; the left limit
        /// applies only when ConstrainCamera is set. Reaching the left limit, or the bottom limit
        /// on Y, also switches AutoFocus off, which ends a pan toward the wolf. With a 3000 world
        /// and 800 screen, X = 2150 plus 100 is held at 2200. Y has no upper limit.
        /// </summary>
        private void MoveCamera(float x, float y)
        {
            if (ConstrainCamera && cameraPos_.X + x <= 0)
            {
                cameraPos_.X = 0;
                AutoFocus = false;
            }
            else
            {
                float right = ToolKit.Graphics.ScreenWidth / ScreenScale.X;
                if (cameraPos_.X + x > worldWidth_ - right)
                {
                    cameraPos_.X = worldWidth_ - right;
                }
                else
                {
                    cameraPos_.X += x;
                }
            }

            float bottom = ToolKit.Graphics.ScreenHeight / ScreenScale.Y;
            if (ConstrainCamera && cameraPos_.Y + y > worldHeight_ - bottom)
            {
                cameraPos_.Y = worldHeight_ - bottom;
                AutoFocus = false;
                return;
            }
            cameraPos_.Y += y;
        }

        public Vector3 WorldToView(Vector3 worldPos)
        {
            return worldPos - cameraPos_;
        }

        public Vector3 ViewToWorld(Vector3 viewPos)
        {
            return viewPos + cameraPos_;
        }

        /// <summary>
        /// Multiplies by depth plus one and then divides by the scale, undoing ViewToScreen for the
        /// same Z.
        /// </summary>
        public Vector3 ScreenToView(Vector3 screenPos)
        {
            Vector3 viewPos = screenPos * (screenPos.Z + 1);
            viewPos.X /= ScreenScale.X;
            viewPos.Y /= ScreenScale.Y;
            viewPos.Z /= ScreenScale.Z;
            return viewPos;
        }

        public Vector3 ViewToScreen(Vector3 viewPos)
        {
            // Dividing by Z + 1 makes deeper layers smaller and slower: the view point (400, 100,
            // 1) lands on screen at (200, 50).
            Vector3 screenPos = viewPos * (1.0f / (viewPos.Z + 1)) * ScreenScale;
            return screenPos;
        }

        /// <summary>
        /// The camera is added after scaling. At depth 0, which entities use, this gives screenPos
        /// / ScreenScale + cameraPos_.
        /// </summary>
        public Vector3 ScreenToWorld(Vector3 screenPos)
        {
            Vector3 viewPos = screenPos;
            viewPos.X *= (1.0f / ScreenScale.X / (screenPos.Z + 1));
            viewPos.Y *= (1.0f / ScreenScale.Y / (screenPos.Z + 1));
            Vector3 worldPos = viewPos + cameraPos_;
            return worldPos;
        }

        public Vector3 WorldToScreen(Vector3 worldPos)
        {
            Vector3 viewPos = worldPos - cameraPos_;
            // Depth -1 would make the divisor Z + 1 zero, so it is nudged to -1.1, which gives a
            // factor of -10 instead of a division by zero.
            if (viewPos.Z == -1.0f) 
                viewPos.Z = -1.1f;

            Vector3 screenPos = viewPos * (1.0f / (viewPos.Z + 1)) * ScreenScale;
            return screenPos;
        }

        /// <summary>
        /// Null always clears the focus. A non-null value is accepted only while AllowFocus is
        /// true. Then the camera starts following it, and cameraTargetingPuff_ makes Update hand
        /// the camera back once the scene settles. WolfBlow sets AllowFocus before assigning, and
        /// Scroll clears it.
        /// </summary>
        public WorldEntity Focus
        {
            get { return focusedEntity_; }
            set 
            { 
                if (value == null)
                {
                    focusedEntity_ = value;
                    return;
                }
                if (AllowFocus)
                {
                    focusedEntity_ = value;
                    cameraTargetingPuff_ = true;
                    AutoFocus = true;
                    autoFocusTarget = AutoFocusTarget.Stage;
                }
            }
        }

        /// <summary>
        /// Turning auto focus on is ignored while PreventAutoFocus is set; turning it off always
        /// takes effect.
        /// </summary>
        public bool AutoFocus
        {
            get { return autoFocus_; }
            set 
            { 
                if (value)
                {
                    if (!PreventAutoFocus)
                        autoFocus_ = value;
                }
                else
                {
                    autoFocus_ = value;
                }
            }
        }

        /// <summary>
        /// The branches run in priority order. A focused entity pulls the camera toward centring
        /// it. Otherwise a pending countdown only ticks. Otherwise an active auto focus pans toward
        /// the wolf or the stage. Failing all of these, Y drifts back toward 0.
        /// </summary>
        public void ProcessFocus(TimeSpan timeElapsed)
        {
            if (Focus != null)
            {
                Vector2 cameraFocusPos = new Vector2(Focus.Position.X - ToolKit.Graphics.ScreenWidth / 2, Focus.Position.Y - ToolKit.Graphics.ScreenHeight / 2);
                float elapsedTimeInSecond = (float)timeElapsed.TotalSeconds;
                float springStiffness = 5;
                // A spring step that closes dt * 5 of the remaining gap per frame: at dt = 0.02
                // the camera covers 10% of the distance each frame, easing in as it nears the
                // target.
                cameraPos_.X += (cameraFocusPos.X - cameraPos_.X) * elapsedTimeInSecond * springStiffness;
                cameraPos_.Y += (cameraFocusPos.Y - cameraPos_.Y) * elapsedTimeInSecond * springStiffness;

                // These limits hold even when ConstrainCamera is off, and unlike MoveCamera they
                // leave AutoFocus as it is.
                if (cameraPos_.X < 0)
                {
                    cameraPos_.X = 0;
                }
                else
                {
                    float right = ToolKit.Graphics.ScreenWidth / ScreenScale.X;
                    if (cameraPos_.X > worldWidth_ - right)
                    {
                        cameraPos_.X = worldWidth_ - right;
                    }
                }
                float bottom = ToolKit.Graphics.ScreenHeight / ScreenScale.Y;
                if (cameraPos_.Y > worldHeight_ - bottom)
                {
                    cameraPos_.Y = worldHeight_ - bottom;
                    return;
                }
            }
            else if (AutoFocus && AutoFocusCountDown > 0)
            {
                AutoFocusCountDown -= (float)timeElapsed.TotalSeconds;
                return;
            }
            else if (AutoFocus)
            {
                if (autoFocusTarget == AutoFocusTarget.Wolf)
                {
                    // Speed toward X = 0 is capped by AutoFocusSpeed but shrinks near the end:
                    // from X = 2200 at speed 3000 it moves at 3000 per second, and at X = 100 only
                    // 500 per second. Y eases toward 0 the same way from either side. MoveCamera
                    // turns auto focus off when X reaches 0.
                    float x = System.Math.Max(-cameraPos_.X * 5, -AutoFocusSpeed);
                    float y = System.Math.Max(-cameraPos_.Y * 5, -AutoFocusSpeed);
                    MoveCamera((float)(x * timeElapsed.TotalSeconds), (float)(y * timeElapsed.TotalSeconds));
                }
                else
                {
                    // The mirror image for the stage: the step is five times the distance left to
                    // the right edge, capped at AutoFocusSpeed, so it slows to a stop at
                    // worldWidth_ - screenWidth_.
                    float x = System.Math.Min((worldWidth_ - screenWidth_ - cameraPos_.X) * 5, AutoFocusSpeed);
                    float y = System.Math.Min((worldHeight_ - screenHeight_ - cameraPos_.Y) * 5, AutoFocusSpeed);
                    MoveCamera((float)(x * timeElapsed.TotalSeconds), (float)(y * timeElapsed.TotalSeconds));
                }
            }
            else if (cameraPos_.Y != 0)
            {
                // Without auto focus, a vertical offset decays by 2 * dt of itself per frame,
                // about 4% at dt = 0.02.
                cameraPos_.Y += (float)(-cameraPos_.Y * timeElapsed.TotalSeconds * 2);
            }
        }

        #endregion

        /// <summary>
        /// Checks entities only; the wolf is not in that list.
        /// </summary>
        private bool IsAnythingOnFire()
        {
            foreach (WorldEntity entity in entities)
            {
                if (entity.OnFlame)
                    return true;
            }
            return false;
        }

        public void Update(TimeSpan timeElapsed)
        {
            // Stays true until the entity, wolf and physics updates are done, so removals
            // requested during them are queued.
            updating_ = true;

            isPhysicsStable = physicsSimulator_.IsStable();

            // Auto testing fills the wolf's breath and blows as soon as the scene is still and
            // nothing is being followed, until no breaths remain.
            if (GameData.IsAutoTesting && (Focus == null) && isPhysicsStable)
            {
                if (wolf_.BreathLeft > 0)
                {
                    wolf_.BreathStored = this.Wolf.MAX_BREATH_STORAGE;
                    WolfBlow();
                }
            }

            bool anythingOnFire = IsAnythingOnFire();

            // After a shot the camera waits until physics settles and all fires are out. It then
            // returns to the wolf after a one-second delay at the default speed.
            if (cameraTargetingPuff_ && (Focus == null) && isPhysicsStable && !anythingOnFire)
            {
                AutoFocus = true;
                AutoFocusCountDown = 1.0f;
                AutoFocusSpeed = AutoFocusDefaultSpeed;
                cameraTargetingPuff_ = false;
                autoFocusTarget = AutoFocusTarget.Wolf;
            }

            ProcessFocus(timeElapsed);

            if (pigList_.Count == 0)
            {
                // Subtracts each frame's Milliseconds component from the end timer that
                // ObjectiveCheck reads.
                timerToEndGame_ -= timeElapsed.Milliseconds;
            }
            else
            {
                // A loss needs the scene still for more than a second with no breaths left and
                // pigs remaining. The camera is snapped to the wolf before it dies.
                if (wolf_.BreathLeft <= 0 && isPhysicsStable && !anythingOnFire && pigList_.Count > 0)
                {
                    wolfDieElapsed += (int)timeElapsed.TotalMilliseconds;
                    if (wolfDieElapsed > 1000)
                    {
                        cameraPos_.X = 0;
                        wolf_.Die();
                    }
                }
                if (wolf_.BreathLeft > 0 && wolf_.State == Wolf.WolfState.SUCKING)
                {
                    // Breath gathered this frame is strength times half the maximum per second,
                    // and half as much again on keyboard. If MAX_BREATH_STORAGE were 100, strength
                    // 0.8 over 0.05 s gives 2, or 3 on keyboard.
                    float breath = (float)(blowStrength_ * wolf_.MAX_BREATH_STORAGE * 0.5f * timeElapsed.TotalSeconds);
                    if (GameScreen.Instance.CtrlMode == GameScreen.ControlMode.Keyboard)
                    {
                        breath *= 1.5f;
                    }
                    wolf_.BreathStored += breath;
                    windSuck_.Update(timeElapsed);
                    // A blow fires when the input is released (strength under 0.02) or the store
                    // is full, but only once more than a tenth of the maximum is stored. With a
                    // maximum of 100, releasing at 8 keeps sucking, while releasing at 15 blows.
                    if ((blowStrength_ < 0.02 || (wolf_.BreathStored >= wolf_.MAX_BREATH_STORAGE)) && wolf_.BreathStored > wolf_.MAX_BREATH_STORAGE * 0.1f)
                    {
                        WolfBlow();
                    }
                }
                else if(wolf_.State == Wolf.WolfState.BLOWING)
                {
                    // Blowing drains the full maximum per second, so a full store empties in one
                    // second, and the wolf goes back to sucking when stored breath reads zero.
                    wolf_.BreathStored -= (wolf_.MAX_BREATH_STORAGE * (float)timeElapsed.TotalSeconds);
                    if (wolf_.BreathStored == 0)
                        wolf_.State = Wolf.WolfState.SUCKING;
                }
            }

            foreach (WorldEntity entity in entities)
            {
                entity.Update(timeElapsed);
            }

            // The wolf is not in entities, so it gets its own update after them and before
            // physics.
            wolf_.Update(timeElapsed);

            Profiler.Start("Physics");
            physicsSimulator_.Update(timeElapsed);
            Profiler.Stop("Physics");

            // Cleared before the queue is drained, so RemoveEntity now removes at once. An entity
            // queued twice is removed once; the second call finds it gone and does nothing.
            updating_ = false;

            while (entitiesToBeRemoved.Count != 0)
            {
                RemoveEntity(entitiesToBeRemoved[0]);
                entitiesToBeRemoved.RemoveAt(0);
            }

            // Pending additions join entities only after this frame's updates, so they are first
            // updated next frame.
            foreach (WorldEntity entityToBeAdded in entitiesToBeAdded)
            {
                entities.Add(entityToBeAdded);
            }
            entitiesToBeAdded.Clear();

            if (MetalHit)
            {
                AudioManager.PlayImpactRandom(SurfaceMaterial.STONE, MetalHitForce);
                MetalHit = false;
                MetalHitForce = 0;
            }
            if (StrawHit)
            {
                AudioManager.PlayImpactRandom(SurfaceMaterial.WOOD, StrawHitForce);
                StrawHit = false;
                StrawHitForce = 0;
            }

            textRiserManager_.Update(timeElapsed);
            imageRiserManager_.Update(timeElapsed);

            WindVane.Update(timeElapsed);

            foreach (Quad quad in cloudQuads)
            {
                quad.Position.X += cloudHorizontalVelocity * (float)timeElapsed.TotalSeconds;
                // The wrap limits scale with depth plus one, because screen X is the world X
                // divided by that. At depth 1 in a 3000-wide world, a cloud drifting right past
                // 6000 reappears at -2 times its width.
                if (quad.Position.X < -quad.Width * (quad.Position.Z + 1))
                {
                    quad.Position.X = worldWidth_ * (quad.Position.Z + 1);
                }
                else if (quad.Position.X > worldWidth_ * (quad.Position.Z + 1))
                {
                    quad.Position.X = -quad.Width * (quad.Position.Z + 1);
                }
            }
        }

        /// <summary>
        /// Order matters: AllowFocus must be set before Focus, or the setter ignores the new puff.
        /// Each blow uses one breath, starts following its puff toward the stage and starts a fresh
        /// trail.
        /// </summary>
        private void WolfBlow()
        {
            wolf_.State = Wolf.WolfState.BLOWING;
            wolf_.BreathLeft -= 1;

            Puff puff = wolf_.CreatePuff();
            AllowFocus = true;
            Focus = puff;
            cameraTargetingPuff_ = true;
            AutoFocus = true;
            autoFocusTarget = AutoFocusTarget.Stage;

            trailPos.Clear();

            AudioManager.PlayBlow();
        }

        public Color TrailColor
        {
            get { return trailQuad_.Tint; }
            set { trailQuad_.Tint = value; }
        }

        /// <summary>
        /// The setter keeps the old value in prevBlowStrength before storing the new one.
        /// </summary>
        public float BlowStrength
        {
            get { return blowStrength_; }
            set { prevBlowStrength = blowStrength_; blowStrength_ = value; }
        }

        public Wolf Wolf
        {
            get { return wolf_; }
        }

        void CalcParam(ref float v1, ref float v2, ref float w1, ref float w2, float min, float max)
        {
            float w = w2 / w1;
            if (v1 < min)
            {
                v2 += (-v1) * w;
                w1 += v1;
                w2 = w1 * w;
                v1 = min;
            }
            if (v1 + w1 > max)
            {
                w1 -= (v1 + w1 - max);
                w2 = w1 * w;
            }
        }

        /// <summary>
        /// Draws into a square 1.5 times the larger side, centred on the target rectangle, and
        /// rotates about the square's centre, so rotated corners stay inside. A 40 by 20 target at
        /// (100, 100) becomes a 60-wide square at (90, 80).
        /// </summary>
        void DrawTextureRotated(Texture image, float destX, float destY, float destWidth, float destHeight, float srcX, float srcY, float srcWidth, float srcHeight, Color color, float rotation, float rotCenterX, float rotCenterY, float rotationScale)
        {
            float rotLength = (System.Math.Max(destHeight, destWidth)) * 1.5f;
            float newDestX = destX + destWidth / 2-rotLength / 2;
            float newDestY = destY + destHeight / 2 - rotLength / 2;

            ToolKit.Graphics.DrawTexture(image,
                                              newDestX,
                                              newDestY,
                                              rotLength,
                                              rotLength,
                                              srcX,
                                              srcY,
                                              srcWidth,
                                              srcHeight,
                                              color,
                                              rotation,
                                              new Vector2(rotLength / 2f,
                                                              rotLength / 2f),
                                              GraphicsSystem.FlipFx.None,
                                                              rotationScale
                                              );
        }

        void DrawTexture(Texture image,  float destX, float destY, float destWidth, float destHeight, float srcX, float srcY, float srcWidth, float srcHeight, Color color)
        {
            ToolKit.Graphics.DrawTexture(image, destX, destY, destWidth, destHeight, srcX, srcY, srcWidth, srcHeight, Color.White);
        }

        void DrawTextureFast(Texture image, float destX, float destY, float destWidth, float destHeight, float srcX, float srcY, float srcWidth, float srcHeight, Color color)
        {
            // The source goes in as left, top, right and bottom rather than width and height.
            // White skips the tint argument.
            if (color == Color.White)
            {
                ToolKit.Graphics.DrawTexture(image, new Vector2(destX, destY), new Vector4(srcX, srcY, srcX + srcWidth, srcY + srcHeight));
            }
            else
            {
                ToolKit.Graphics.DrawTexture(image, new Vector2(destX, destY), new Vector4(srcX, srcY, srcX + srcWidth, srcY + srcHeight), color);
            }
        }

        /// <summary>
        /// Only the corner is converted from world to screen; the width and height are used as
        /// given, in screen pixels.
        /// </summary>
        public void DrawRect(float worldX, float worldY, float width, float height, Color color)
        {
            Vector3 pt = WorldToScreen(new Vector3(worldX, worldY, 0));
            ToolKit.Graphics.FillRectangle(color, (int)pt.X, (int)pt.Y, (int)width, (int)height);
        }

        public void DrawQuad(Quad quad)
        {
            // The quad's size passes through ViewToScreen at depth 0, so only ScreenScale changes
            // it, not the quad's depth.
            Vector3 screenPos = WorldToScreen(quad.Position);
            Vector3 scaledScreenSize = ViewToScreen(new Vector3(quad.Width, quad.Height, 0));

            if (quad.DrawRotated)
            {
                DrawTextureRotated(quad.Texture, screenPos.X, screenPos.Y,
                                           scaledScreenSize.X, scaledScreenSize.Y,
                                           quad.SrcX * quad.Texture.Width, quad.SrcY * quad.Texture.Height,
                                           quad.SrcWidth * quad.Texture.Width, quad.SrcHeight * quad.Texture.Height, quad.Tint,
                                           quad.Rotation, quad.Center.X, quad.Center.Y, quad.RotationScale);
                return;
            }
            // SrcX to SrcHeight are fractions of the texture, turned into pixels for the scaled
            // draw. When the rounded pixel source matches the quad's size, the fast path passes
            // the fractions unchanged. A 64-wide texture with SrcWidth 0.5 and a 32-wide quad
            // takes the fast path.
            if ((int)System.Math.Round(quad.SrcWidth * quad.Texture.Width) != quad.Width || (int)System.Math.Round(quad.SrcHeight * quad.Texture.Height) != quad.Height)
            {
                DrawTexture(quad.Texture, screenPos.X, screenPos.Y,
                                   scaledScreenSize.X, scaledScreenSize.Y,
                                   quad.SrcX * quad.Texture.Width, quad.SrcY * quad.Texture.Height,
                                   quad.SrcWidth * quad.Texture.Width, quad.SrcHeight * quad.Texture.Height, quad.Tint);
            }
            else
            {
                DrawTextureFast(quad.Texture, screenPos.X, screenPos.Y,
                                       scaledScreenSize.X, scaledScreenSize.Y,
                                       quad.SrcX, quad.SrcY,
                                       quad.SrcWidth, quad.SrcHeight, quad.Tint);
            }
        }

        /// <summary>
        /// Tiles the whole texture sideways from the quad's screen X, one texture width per tile,
        /// until past the screen's right edge or the quad's width. The zero-width test stops an
        /// endless loop. For an 800 screen, a 256-wide grass texture and the camera at 0, tiles
        /// start at 0, 256, 512 and 768.
        /// </summary>
        public void DrawQuadRepeat(Quad quad)
        {
            Vector3 screenPos = WorldToScreen(quad.Position);
            Vector3 scaledScreenSize = ViewToScreen(new Vector3(quad.Width, quad.Height, 0));

            float targetWidth = quad.Texture.Width;

            for (float x = screenPos.X; (x <= ToolKit.Graphics.ScreenWidth) && (x < screenPos.X + scaledScreenSize.X) && (targetWidth != 0); x += targetWidth)
            {
                DrawTextureFast(quad.Texture, x, screenPos.Y,
                                       targetWidth, scaledScreenSize.Y,
                                       0, 0,
                                       1, 1, quad.Tint);
            }
        }

        public void Draw()
        {
            // The plain sky colour is painted from the top of the screen down to the background
            // layer, capped at the screen height. With the camera at 0 and the background at
            // screen Y 90, that is an 800 by 90 strip.
            Vector3 bgPos = WorldToScreen(backgroundQuad.Position);
            if (bgPos.Y > cameraPos_.Y)
            {
                ToolKit.Graphics.FillRectangle(backgroundColor, 0, 0, ToolKit.Graphics.ScreenWidth, (int)System.Math.Min(bgPos.Y - cameraPos_.Y, ToolKit.Graphics.ScreenHeight));
            }

            // Back to front: backdrop quads in list order, then the ground, the wind suck, the
            // trail, the wind vane, the wolf, the entity lists and finally the risers.
            foreach (Quad quad in quadList_)
            {
                if (quad.IsVisible)
                {
                    if (quad.DrawRepeat)
                        DrawQuadRepeat(quad);
                    else
                        DrawQuad(quad);
                }
            }

            ground_.Draw();

            // The wind suck shows only while the wolf is sucking and the input strength is above
            // zero.
            if (wolf_.State == Wolf.WolfState.SUCKING)
            {
                if (BlowStrength > 0)
                {
                    windSuck_.Draw();
                }
            }

            foreach (Vector3 pos in trailPos)
            {
                trailQuad_.Position = pos;
                DrawQuad(trailQuad_);
            }

            // The vane is hidden in still air.
            if ((WindVelocity.X != 0.0f) || (WindVelocity.Y != 0.0f))
            {
                WindVane.Draw();
            }

            wolf_.Draw();

            foreach (Puff puff in puffs)
            {
                puff.Draw();
            }

            foreach (BuildingPart bp in buildingPartList_)
            {
                bp.Draw();
            }

            foreach (ExplosiveBarrel eb in explosiveBarrelList_)
            {
                eb.Draw();
            }

            foreach (Pig pig in pigList_)
            {
                pig.Draw();
            }

            foreach (ExplodingBuilding eb in explodingBuildings)
            {
                eb.Draw();
            }

            textRiserManager_.Draw();
            imageRiserManager_.Draw();
        }

        public WorldEntity GetEntityAt(Vector2 pos)
        {
            // A hit on the ground body counts as nothing, so callers only get level entities; any
            // other body is expected to hold its WorldEntity in UserData.
            PhysicsBody physicsBody = physicsSimulator_.GetPhysicsBodyAt(pos);
            if (physicsBody == ground_.PhysicsBody)
            {
                return null;
            }
            if (physicsBody != null)
            {
                return (WorldEntity)physicsBody.UserData;
            }
            return null;
        }

        public Vector3 CameraPos
        {
            get { return cameraPos_; }
            // Sets the camera with no limits; the next MoveCamera or ProcessFocus applies them.
            set { cameraPos_ = value; }
        }

        public int WorldWidth
        {
            get { return worldWidth_; }
            // Changes only the field; quads and ground built by InitEnvironment keep the width
            // they were given.
            set { worldWidth_ = value; }
        }

        public int WorldHeight
        {
            get { return worldHeight_; }
        }

        public Vector2 WindVelocity
        {
            get { return WindVane.WindVelocity; }
            set 
            { 
                WindVane.WindVelocity = value;
                // The cloud speed takes the full wind length with the sign of X. Wind (-3, 4)
                // gives -5, and a purely vertical (0, -5) gives +5, a rightward drift.
                if (WindVane.WindVelocity.X < 0)
                {
                    cloudHorizontalVelocity = -WindVane.WindVelocity.Length();
                }
                else
                {
                    cloudHorizontalVelocity = WindVane.WindVelocity.Length();
                }
            }
        }

        public List<WorldEntity> Entities
        {
            get { return entities; }
        }

        public int BuildingPartCount
        {
            get { return buildingPartList_.Count; }
        }

        /// <summary>
        /// False when the level never had a normally destructible part. Otherwise true only once
        /// every remaining part is of a material that cannot be destroyed normally.
        /// </summary>
        public bool HasClearAllDestructibleBuildingParts
        {
            get
            {
                if (hasDestructibleBuildingParts_)
                {
                    foreach (BuildingPart bp in buildingPartList_)
                    {
                        if (bp.BuildingMaterial.CanBeDestroyNormally)
                            return false;
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Starts at 800 so small levels keep a minimum, and truncates each X to an int. Wind, the
        /// wolf and puffs play no part.
        /// </summary>
        public int CalculateRightMostObjectPosition()
        {
            int rightMost = 800;
            foreach (Pig pig in pigList_)
            {
                if (pig.Position.X > rightMost)
                {
                    rightMost = (int)pig.Position.X;
                }
            }
            foreach (BuildingPart bp in buildingPartList_)
            {
                if (bp.Position.X > rightMost)
                {
                    rightMost = (int)bp.Position.X;
                }
            }
            foreach (ExplosiveBarrel eb in explosiveBarrelList_)
            {
                if (eb.Position.X > rightMost)
                {
                    rightMost = (int)eb.Position.X;
                }
            }
            return rightMost;
        }

        /// <summary>
        /// Adds a 300-unit margin and only ever shrinks. A rightmost object at 1900 gives 2200,
        /// below 3000, so the width becomes 2200; one at 2900 gives 3200 and the width stays 3000.
        /// </summary>
        public void UpdateWorldWidth()
        {
            int min = CalculateRightMostObjectPosition();
            min += 300;
            if (min < worldWidth_)
            {
                worldWidth_ = min;
            }
        }

        /// <summary>
        /// Wind is zeroed first through the property, so the cloud speed resets too. Physics bodies
        /// are taken out of the simulator before the lists are emptied, while the entities are
        /// still reachable.
        /// </summary>
        public void Clear()
        {
            WindVelocity = new Vector2(0, 0);
            foreach (WorldEntity worldEntity in entities)
            {
                if (worldEntity.PhysicsBody != null)
                {
                    physicsSimulator_.RemovePhysicsBody(worldEntity.PhysicsBody);
                }
            }
            pigList_.Clear();
            buildingPartList_.Clear();
            explosiveBarrelList_.Clear();

            entities.Clear();
        }

        public bool ContainsHiddenPuffBuildingPart(PuffType puffType)
        {
            foreach (BuildingPart bp in buildingPartList_)
            {
                    // A query for NORMAL matches any part loaded without a bonus, since that is
                    // the loader's default.
                    if (bp.BonusPuff == puffType)
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Writes numbers in en-US, as loading parses them.
        /// </summary>
        private void SaveEntity(WorldEntity we, XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("x");
            xmlWriter.WriteString(we.Position.X.ToString(World.CultureInfo));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("y");
            xmlWriter.WriteString(we.Position.Y.ToString(World.CultureInfo));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("rotation");
            xmlWriter.WriteString(we.Rotation.ToString(World.CultureInfo));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("focus");
            // Booleans are written with plain ToString as "True" or "False", which bool.Parse in
            // WorldEntityData reads back.
            xmlWriter.WriteString(we.IsFocus.ToString());
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("random");
            xmlWriter.WriteString(we.IsRandom.ToString());
            xmlWriter.WriteEndElement();
        }

        private void SavePig(Pig pig, XmlTextWriter xmlWriter)
        {
            SaveEntity(pig, xmlWriter);

            xmlWriter.WriteStartElement("type");
            // The type is stored as its numeric Id and turned back into a PigType by
            // PigType.GetPigType when loading.
            xmlWriter.WriteString("" + pig.Type.Id);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Collects the fields every saved entity shares while a subtree is read. The entity can
        /// only be created once all its elements are seen, so the elements may come in any order.
        /// </summary>
        private class WorldEntityData
        {
            public float X;
            public float Y;
            public float Rotation;
            public bool IsFocus;
            public bool IsRandom;

            /// <summary>
            /// Acts only on the element the reader is on and ignores other names, such as the outer
            /// Pig element that a subtree reader meets first.
            /// </summary>
            public void Parse(XmlReader xmlReader)
            {
                switch (xmlReader.Name)
                {
                    case "x":
                        X = float.Parse(xmlReader.ReadString(), World.CultureInfo.NumberFormat);
                        break;
                    case "y":
                        Y = float.Parse(xmlReader.ReadString(), World.CultureInfo.NumberFormat);
                        break;
                    case "rotation":
                        Rotation = float.Parse(xmlReader.ReadString(), World.CultureInfo.NumberFormat);
                        break;
                    case "focus":
                        IsFocus = bool.Parse(xmlReader.ReadString());
                        break;
                    case "random":
                        IsRandom = bool.Parse(xmlReader.ReadString());
                        break;
                }
            }

            public void Set(WorldEntity we)
            {
                // Applied after creation, so the saved rotation and flags win over anything the
                // create method set.
                we.Position = new Vector2(X, Y);
                we.Rotation = Rotation;
                we.IsRandom = IsRandom;
                we.IsFocus = IsFocus;
            }
        }

        private void LoadPig(XmlReader xmlReader)
        {
            WorldEntityData worldEntityData = new WorldEntityData();
            
            // A pig with no type element loads as BLUE.
            PigType pigType = PigType.BLUE;
            while (xmlReader.Read())
            {
                if (xmlReader.IsStartElement())
                {
                    switch (xmlReader.Name)
                    {
                        case "type":
                            int pigTypeValue = System.Convert.ToInt32(xmlReader.ReadString(), World.CultureInfo.NumberFormat);
                            pigType = PigType.GetPigType(pigTypeValue);
                            break;
                        default:
                            worldEntityData.Parse(xmlReader);
                            break;
                    }
                }
            }

            Pig pig = CreatePig(worldEntityData.X, worldEntityData.Y, pigType);
            worldEntityData.Set(pig);
        }

        private void SaveBuildingPart(BuildingPart bp, XmlTextWriter xmlWriter)
        {
            SaveEntity(bp, xmlWriter);

            xmlWriter.WriteStartElement("material");
            xmlWriter.WriteString("" + bp.BuildingMaterial.ID);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("type");
            xmlWriter.WriteString("" + bp.BuildingPartType);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("bonus");
            xmlWriter.WriteString("" + bp.BonusPuff);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Missing elements fall back to straw, circle and no bonus, and an unrecognised type
        /// string leaves the circle in place.
        /// </summary>
        private void LoadBuildingPart(XmlReader xmlReader)
        {
            WorldEntityData worldEntityData = new WorldEntityData();

            BuildingMaterial buildingMaterial = BuildingMaterial.STRAW;
            BuildingPartType buildingPartType = BuildingPartType.CIRCLE;

            PuffType bonusPuff = PuffType.NORMAL;

            while (xmlReader.Read())
            {
                if (xmlReader.IsStartElement())
                {
                    switch (xmlReader.Name)
                    {
                        case "material":
                            int materialId = System.Convert.ToInt32(xmlReader.ReadString(), World.CultureInfo.NumberFormat);
                            buildingMaterial = BuildingMaterial.GetBuildingMaterial(materialId);
                            break;
                        case "type":
                            string type = xmlReader.ReadString();
                            if (type == BuildingPartType.LONG_STICK.ToString())
                            {
                                buildingPartType = BuildingPartType.LONG_STICK;
                            }
                            else if (type == BuildingPartType.SHORT_STICK.ToString())
                            {
                                buildingPartType = BuildingPartType.SHORT_STICK;
                            }
                            else if (type == BuildingPartType.SQUARE.ToString())
                            {
                                buildingPartType = BuildingPartType.SQUARE;
                            }
                            else if (type == BuildingPartType.TRIANGLE.ToString())
                            {
                                buildingPartType = BuildingPartType.TRIANGLE;
                            }
                            else if (type == BuildingPartType.CIRCLE.ToString())
                            {
                                buildingPartType = BuildingPartType.CIRCLE;
                            }
                            break;
                        case "bonus":
                            bonusPuff = getPuffTypeFromStr(xmlReader.ReadString());
                            break;
                        default:
                            worldEntityData.Parse(xmlReader);
                            break;
                    }
                }
            }

            // The file holds radians while the factory takes degrees, so 1.5708 is passed as about
            // 90; Set then writes the saved radian value back.
            BuildingPart bp = CreateBuildingPart(worldEntityData.X, worldEntityData.Y, (float)(worldEntityData.Rotation / System.Math.PI * 180.0), buildingMaterial, buildingPartType);
            bp.BonusPuff = bonusPuff;
            worldEntityData.Set(bp);
        }

        /// <summary>
        /// Matches the enum names exactly. Anything else, including "NORMAL" or a differently cased
        /// name, gives NORMAL.
        /// </summary>
        private PuffType getPuffTypeFromStr(string str)
        {
            PuffType puffType = PuffType.NORMAL;
            if (str == PuffType.FIRE.ToString())
                puffType = PuffType.FIRE;
            else if (str == PuffType.ICE.ToString())
                puffType = PuffType.ICE;
            else if (str == PuffType.SMELLY.ToString())
                puffType = PuffType.SMELLY;
            return puffType;
        }

        private void SaveExplosiveBarrel(ExplosiveBarrel eb, XmlTextWriter xmlWriter)
        {
            SaveEntity(eb, xmlWriter);
        }

        /// <summary>
        /// Only the shared fields are stored for a barrel. The saved radian value goes into the
        /// degree parameter, and Set then replaces the rotation with the saved value.
        /// </summary>
        private void LoadExplosiveBarrel(XmlReader xmlReader)
        {
            WorldEntityData worldEntityData = new WorldEntityData();
            while (xmlReader.Read())
            {
                if (xmlReader.IsStartElement())
                {
                    switch (xmlReader.Name)
                    {
                        default:
                            worldEntityData.Parse(xmlReader);
                            break;
                    }
                }
            }

            ExplosiveBarrel eb = CreateExplosiveBarrel(worldEntityData.X, worldEntityData.Y, worldEntityData.Rotation);
            worldEntityData.Set(eb);
        }

        private void SavePowerup(Powerup powerup, XmlTextWriter xmlWriter)
        {
            SaveEntity(powerup, xmlWriter);
        }

        /// <summary>
        /// One bonus per element. A NORMAL result, from an empty or unknown name, adds nothing.
        /// </summary>
        private void LoadBonusPuff(XmlReader xmlReader)
        {
            PuffType puff = PuffType.NORMAL;
            while (xmlReader.Read())
            {
                if (xmlReader.IsStartElement())
                {
                    switch (xmlReader.Name)
                    {
                        case BonusPuffTag:
                            puff = getPuffTypeFromStr(xmlReader.ReadString());
                            break;
                    }
                }
            }
            if (puff != PuffType.NORMAL)
                Wolf.BonusPuffs.Add(puff);
        }

        private void SaveBonusPuff(PuffType puff, XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteString(puff.ToString());
        }

        private void LoadMinTriesToWin(XmlReader xmlReader)
        {
            int minTriesToWin = 1;
            while (xmlReader.Read())
            {
                if (xmlReader.IsStartElement())
                {
                    switch (xmlReader.Name)
                    {
                        case MinTriesToWinTag:
                            // Read as a double and truncated, so "2.7" becomes 2; with no
                            // MinTriesToWin element inside, the value stays 1.
                            minTriesToWin = (int)System.Convert.ToDouble(xmlReader.ReadString(), World.CultureInfo.NumberFormat);
                            break;
                    }
                }
            }
            Wolf.MinTriesToWin = minTriesToWin;
        }

        private void LoadStory(XmlReader xmlReader)
        {
            while (xmlReader.Read())
            {
                if (xmlReader.IsStartElement())
                {
                    switch (xmlReader.Name)
                    {
                        case StoryTag:
                            // Every Story element adds one trimmed line, in file order.
                            Story.Add(xmlReader.ReadString().Trim());
                            break;
                    }
                }
            }
        }

        private void LoadWolfBreath(XmlReader xmlReader)
        {
            // Defaults to 3 breaths. Values above 1000 are divided by 1000 with integer division,
            // so 5000 becomes 5 and 1500 becomes 1. The count also refills BreathLeft.
            int breath = 3;
            while (xmlReader.Read())
            {
                if (xmlReader.IsStartElement())
                {
                    switch (xmlReader.Name)
                    {
                        case BreathTag:
                            breath = (int)System.Convert.ToDouble(xmlReader.ReadString(), World.CultureInfo.NumberFormat);
                            break;
                    }
                }
            }
            if (breath > 1000)
            {
                breath /= 1000;
                if (breath < 1)
                    breath = 1;
            }
            Wolf.InitialBreath = breath;
            Wolf.BreathLeft = Wolf.InitialBreath;
        }

        private void SaveWolfBreath(XmlTextWriter xmlWriter)
        {
            // Writes the starting breath count, not the breaths left, so saving mid-level does not
            // carry over used breaths.
            xmlWriter.WriteString("" + Wolf.InitialBreath);
        }

        private void SaveMinTriesToWin(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteString("" + Wolf.MinTriesToWin);
        }

        private void SaveStory(string line, XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteString(line);
        }

        private void SaveWindVelocity(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("x");
            xmlWriter.WriteString(WindVelocity.X.ToString(World.CultureInfo));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("y");
            xmlWriter.WriteString(WindVelocity.Y.ToString(World.CultureInfo));
            xmlWriter.WriteEndElement();
        }

        private void LoadWindVelocity(XmlReader xmlReader)
        {
            // A missing x or y stays 0. The value is assigned through the property, so the cloud
            // drift follows the loaded wind.
            float x = 0f;
            float y = 0f;
            while (xmlReader.Read())
            {
                if (xmlReader.IsStartElement())
                {
                    switch (xmlReader.Name)
                    {
                        case "x":
                            x = (float)System.Convert.ToDouble(xmlReader.ReadString(), World.CultureInfo.NumberFormat);
                            break;
                        case "y":
                            y = (float)System.Convert.ToDouble(xmlReader.ReadString(), World.CultureInfo.NumberFormat);
                            break;
                    }
                }
            }
            WindVelocity = new Vector2(x, y);
        }

        private void LoadFromFile(string filename)
        {
            // Existing entities and wind are cleared first, so loading replaces the level's
            // entities instead of adding to them.
            Clear();

            string filePath = GetLevelFilePath(filename);
            XmlTextReader xmlTextReader = new XmlTextReader(filePath);
            xmlTextReader.WhitespaceHandling = WhitespaceHandling.None;
            // With no resolver, external resources such as a referenced DTD are not fetched while
            // parsing.
            xmlTextReader.XmlResolver = null;
            try
            {
                while (xmlTextReader.Read())
                {
                    switch (xmlTextReader.Name)
                    {
                        case LevelTag:
                            // After the Level element, every later node is checked by name and
                            // each recognised child element is handed to its loader as a subtree;
                            // unknown elements are skipped.
                            while (xmlTextReader.Read())
                            {
                                if (xmlTextReader.Name == PigTag)
                                {
                                    LoadPig(xmlTextReader.ReadSubtree());
                                }
                                else if (xmlTextReader.Name == BuildingPartTag)
                                {
                                    LoadBuildingPart(xmlTextReader.ReadSubtree());
                                }
                                else if (xmlTextReader.Name == ExplosiveBarrelTag)
                                {
                                    LoadExplosiveBarrel(xmlTextReader.ReadSubtree());
                                }
                                else if (xmlTextReader.Name == WindVelocityTag)
                                {
                                    LoadWindVelocity(xmlTextReader.ReadSubtree());
                                }
                                else if (xmlTextReader.Name == BonusPuffTag)
                                {
                                    LoadBonusPuff(xmlTextReader.ReadSubtree());
                                }
                                else if (xmlTextReader.Name == BreathTag)
                                {
                                    LoadWolfBreath(xmlTextReader.ReadSubtree());
                                }
                                else if (xmlTextReader.Name == MinTriesToWinTag)
                                {
                                    LoadMinTriesToWin(xmlTextReader.ReadSubtree());
                                }
                                else if (xmlTextReader.Name == StoryTag)
                                {
                                    LoadStory(xmlTextReader.ReadSubtree());
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                xmlTextReader.Close();
            }
        }

        public static string GetLevelFilePath(string fileName)
        {
            string filePath;
            // A name containing a backslash is used as a path as it stands. Any other name is
            // looked up in the Level folder under ApplicationBase.Path, so "level1.lvl" becomes
            // that folder plus "level1.lvl".
            if (fileName.IndexOf("\\") != -1)
            {
                filePath = fileName;
            }
            else
            {
                filePath = System.IO.Path.Combine(System.IO.Path.Combine(ApplicationBase.Path, "Level"), fileName);
            }
            return filePath;
        }

        /// <summary>
        /// Writes the whole level as indented XML. A failure is shown in an error dialog, and the
        /// writer is not closed on that path.
        /// </summary>
        public void SaveToFile(string filename, bool backupFile)
        {
            try
            {
                string filePath = GetLevelFilePath(filename);

                if (backupFile)
                {
                    // Copies the existing file to levelbackup.lvl in the same folder before
                    // writing, overwriting any earlier backup.
                    if (File.Exists(filePath))
                    {
                        //backup file
                        string backupFilePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filePath), "levelbackup.lvl");
                        File.Copy(filePath, backupFilePath, true);
                    }
                }

                // A null encoding makes XmlTextWriter write UTF-8.
                XmlTextWriter xmlWriter = new XmlTextWriter(filePath, null);
                xmlWriter.Formatting = Formatting.Indented;

                // Settings first (wind, breath, minimum tries, story lines and bonus puffs), then
                // pigs, building parts and barrels. The loader accepts them in any order.
                xmlWriter.WriteStartElement(LevelTag);

                xmlWriter.WriteStartElement(WindVelocityTag);
                SaveWindVelocity(xmlWriter);
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement(BreathTag);
                SaveWolfBreath(xmlWriter);
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement(MinTriesToWinTag);
                SaveMinTriesToWin(xmlWriter);
                xmlWriter.WriteEndElement();

                foreach (String s in Story)
                {
                    xmlWriter.WriteStartElement(StoryTag);
                    SaveStory(s, xmlWriter);
                    xmlWriter.WriteEndElement();
                }

                foreach (PuffType puff in Wolf.BonusPuffs)
                {
                    xmlWriter.WriteStartElement(BonusPuffTag);
                    SaveBonusPuff(puff, xmlWriter);
                    xmlWriter.WriteEndElement();
                }

                foreach (Pig pig in pigList_)
                {
                    xmlWriter.WriteStartElement(PigTag);
                    SavePig(pig, xmlWriter);
                    xmlWriter.WriteEndElement();
                }
                foreach (BuildingPart bp in buildingPartList_)
                {
                    xmlWriter.WriteStartElement(BuildingPartTag);
                    SaveBuildingPart(bp, xmlWriter);
                    xmlWriter.WriteEndElement();
                }
                foreach (ExplosiveBarrel eb in explosiveBarrelList_)
                {
                    xmlWriter.WriteStartElement(ExplosiveBarrelTag);
                    SaveExplosiveBarrel(eb, xmlWriter);
                    xmlWriter.WriteEndElement();
                }

                xmlWriter.WriteEndElement();

                xmlWriter.Close();
            }
            catch (Exception ex)
            {
                Helper.ShowErrorDialog("Could not save " + filename + ": " + ex.Message);
            }
        }
    }
}
