/*
 * Runs one level of the game: entering loads the HUD textures and pause button, builds a World
 * from CurrentFileName and resets per-level state. Each Update queues first-time help screens,
 * rebuilds the bonus-puff buttons, coasts the camera, eases the displayed score toward the world
 * score, checks the objective and feeds a blow strength from taps or the microphone into the
 * world. Mouse down sorts a press into tapping the wolf, aiming the blow or dragging the map.
 * Mouse move and mouse up then act on that choice through shared flags. OnEnter must run before
 * Update or Draw, because it creates textRiserManager_ and world_.
 */
using System;
using System.Collections.Generic;

using TDCore;
using TDGUI;
using TDMaths;
using MSound;

namespace wolfpuff
{
    /// <summary>
    /// The shared screen is reached through Instance. The static recorder wavFile and the
    /// first-time flags in GameData.Option outlive any single level.
    /// </summary>
    class GameScreen : Screen
    {
        #region Fields (16) 

        /// <summary>
        /// Horizontal deltas of recent drag moves. They are paired by index with the durations in
        /// the next list and trimmed to a window of about 200 ms.
        /// </summary>
        List<int> mouseMoveDistList = new List<int>();
        /// <summary>
        /// Milliseconds between consecutive drag moves. Each entry is at least 1 because
        /// OnMouseMove adds 1.
        /// </summary>
        List<int> mouseMoveDurationList = new List<int>();
        /// <summary>
        /// Set to 1, 2 or 3 by ComputeMeatEarned on a win and passed to WinScreen.
        /// </summary>
        public int meatEarned_ = 0;
        /// <summary>
        /// Milliseconds Update waits after the objective is decided before it calls
        /// HandleGameComplete.
        /// </summary>
        private float levelEndWaitTime_ = 2000.0f;
        /// <summary>
        /// Collects help screens queued by the CheckFirstTime methods. Update shows and clears it
        /// every frame.
        /// </summary>
        private HelpScreenSequence helpScreenSeq = new HelpScreenSequence();
        /// <summary>
        /// When null, CreateWorld builds a default World. Otherwise this level file is loaded.
        /// </summary>
        public string CurrentFileName = null;
        public bool ShowTextRiser = true;

        /// <summary>
        /// Changed through CtrlMode, which also saves the choice and starts or stops the
        /// microphone.
        /// </summary>
        ControlMode ctrlMode_ = ControlMode.Tap;
        /// <summary>
        /// Option key under which CtrlMode stores the mode's enum name.
        /// </summary>
        public string ControlModeSettingsName = "ControlMode";

        public enum ControlMode
        {
            Blow,
            Tap,
            Keyboard,
        }

        /// <summary>
        /// Running sums of the two lists above, kept equal to their totals so velocity needs no
        /// loop.
        /// </summary>
        float totalIntervalMouseMoveDist = 0;
        float totalMouseMoveInterval = 0;
        /// <summary>
        /// Drag speed in horizontal pixels per second. After release, Update keeps scrolling with
        /// it and decays it.
        /// </summary>
        float mouseMoveVelocity_ = 0.0f;
        /// <summary>
        /// Environment.TickCount of the previous drag sample, in milliseconds.
        /// </summary>
        int lastMouseMoveTime = 0;

        static Font scoreFont;

        /// <summary>
        /// Static microphone recorder shared by every GameScreen. It is created lazily by
        /// StartRecording and dropped by Terminate.
        /// </summary>
        static WavFile wavFile;

        /// <summary>
        /// Null between TerminateWorld and CreateWorld. Update, Draw and the mouse handlers all use
        /// it without a null check.
        /// </summary>
        protected World world_;
        /// <summary>
        /// For score interpolation
        /// </summary>
        int initialScore_ = 0;

        /// <summary>
        /// For score interpolation
        /// </summary>
        int targetScore_ = 0;
        /// <summary>
        /// Score to be drawed
        /// </summary>
        int drawScore_ = 0;

        /// <summary>
        /// For score interpolation
        /// </summary>
        double scoreElapsed = 0;

        /// <summary>
        /// Press position and time, read by HandleCameraWhenMouseUp to size a quick swipe.
        /// </summary>
        protected Vector2 mouseDownPosition_;
        protected int lastMouseDownTime_ = 0;
        /// <summary>
        /// Previous wolf state, used to catch the SUCKING to BLOWING change in HandleWolfBlowing.
        /// </summary>
        Wolf.WolfState prevWolfState = Wolf.WolfState.SUCKING;
        /// <summary>
        /// Smoothed blow strength handed to world_.BlowStrength every Update.
        /// </summary>
        float currAmplitude = 0;
        float drawAmplitude = 0;
        /// <summary>
        /// Milliseconds since the objective check ended the level. PrepareLevel resets it.
        /// </summary>
        protected double levelEndedTimeElapsed_ = 0.0;


        Texture barTexture;
        Texture needleTexture;
        Texture needlePrevTexture;
        Texture needleBaseTexture;
        Texture scoreTexture;
        Texture highscoreTexture;
        Texture wolfHeartTexture;
        TextureElement chillyBtnTexture;
        TextureElement icecreamBtnTexture;
        TextureElement onionBtnTexture;
        TextureElement chillySelectedBtnTexture;
        TextureElement icecreamSelectedBtnTexture;
        TextureElement onionSelectedBtnTexture;

        /// <summary>
        /// Filled by World.ObjectiveCheck through ref. It decides between the win and lose screens.
        /// </summary>
        bool playerWin = false;

        #endregion Fields 

        #region Properties (12) 

        /// <summary>
        /// Resource group under which all of this screen's textures and button images are loaded.
        /// </summary>
        public override string ResourceGroup
        {
            get
            {
                return "GameScreen";
            }
        }

        public World World
        {
            get { return world_; }
        }

        protected TextRiserManager textRiserManager_;

        protected UIButton PauseBtn;
        /// <summary>
        /// Shared by every bonus-puff option button, so their toggles act as one group.
        /// </summary>
        UIOptionGroup wolfPowerupBtnGrp;
        /// <summary>
        /// Mirrors world_.Wolf.BonusPuffs. A change in count triggers a full rebuild in
        /// UpdateBonusPuffButtons.
        /// </summary>
        List<UIOptionButton> bonusPuffOptionBtns;
        protected bool gameEnded = false;
        /// <summary>
        /// True only until the first Update, which pushes the mode selection screen. That frame
        /// skips the help and button work.
        /// </summary>
        protected bool loadModeSelectionScreen = true;

        private static GameScreen instance_;
        /// <summary>
        /// Creates the screen on first access and returns the same object after that.
        /// </summary>
        public static GameScreen Instance
        {
            get
            {
                if (instance_ == null)
                {
                    instance_ = new GameScreen();
                }
                return instance_;
            }
        }


        #endregion Properties 

        


        #region Enter / Exit Functions (4) 

        /// <summary>
        /// Setting any value saves it to options. Blow restarts microphone recording, even if it
        /// was already Blow. Any other mode stops recording.
        /// </summary>
        public ControlMode CtrlMode
        {
            get
            {
                return ctrlMode_;
            }
            set
            {
                GameData.Option.SetString(ControlModeSettingsName, value.ToString());
                ctrlMode_ = value;

                if (value == ControlMode.Blow)
                {
                    StartRecording();
                }
                else
                {
                    StopRecording();
                }
            }
        }

        /// <summary>
        /// Does nothing if no recorder has been created yet.
        /// </summary>
        public void StopRecording()
        {
            if (wavFile != null)
            {
                wavFile.StopRecording();
            }
        }

        /// <summary>
        /// Reuses the static recorder when one exists. PreLoad(1000) is called again before every
        /// start.
        /// </summary>
        public void StartRecording()
        {
            if (wavFile == null)
            {
                wavFile = new WavFile();
            }
            wavFile.PreLoad(1000);
            wavFile.StartRecording();
        }

        /// <summary>
        /// The order matters here. textRiserManager_, the button textures and bonusPuffOptionBtns
        /// must exist before CreateWorld, because PrepareLevel clears both the riser manager and
        /// the button list.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            textRiserManager_ = new TextRiserManager();
            textRiserManager_.Init();
            textRiserManager_.TextLife = 3000;
            textRiserManager_.Font = FontManager.Instance.TextFont;
            textRiserManager_.Color = new Color(253, 221, 64);
            // Evaluates to about 0.0333, that is, 33.3 divided by 1000.
            textRiserManager_.RiseSpeed = (1000/30.0f)/1000;


            TextureElement pauseBtnSnappedDown = new TextureElement(
                ResourceGroup, Config.IngameImageFolderName + "round-mainmenu-click.png", true);
            TextureElement pauseBtn = new TextureElement(
                ResourceGroup, Config.IngameImageFolderName + "round-mainmenu.png", true);
            PauseBtn = new UIButton(pauseBtn, pauseBtnSnappedDown);
            // Anchors the pause button 7 pixels from the right and bottom edges. For example, an
            // 800-pixel-wide screen and a 64-pixel button give x = 729.
            PauseBtn.Position = new Vector2(
                ToolKit.Graphics.ScreenWidth - pauseBtn.Width - 7, 
                ToolKit.Graphics.ScreenHeight - pauseBtn.Height - 7);
            PauseBtn.Click = new MouseEventHandler(PauseGame);
            ui.AddElement(PauseBtn);

            chillyBtnTexture = new TextureElement(
                ResourceGroup, Config.IngameImageFolderName + "btn-chilly.png", true);
            icecreamBtnTexture = new TextureElement(
                ResourceGroup, Config.IngameImageFolderName + "btn-icecream.png", true);
            onionBtnTexture = new TextureElement(
                ResourceGroup, Config.IngameImageFolderName + "btn-onion.png", true);
            chillySelectedBtnTexture = new TextureElement(
                ResourceGroup, Config.IngameImageFolderName + "btn-chilly-selected.png", true);
            icecreamSelectedBtnTexture = new TextureElement(
                ResourceGroup, Config.IngameImageFolderName + "btn-icecream-select.png", true);
            onionSelectedBtnTexture = new TextureElement(
                ResourceGroup, Config.IngameImageFolderName + "btn-onion-select.png", true);

            // Created before CreateWorld, because PrepareLevel iterates this list.
            wolfPowerupBtnGrp = new UIOptionGroup();
            bonusPuffOptionBtns = new List<UIOptionButton>();

            #region Initialize GUI Element Textures

            barTexture = ToolKit.ResourceManager.Load<Texture>(
                ResourceGroup,
                Config.IngameImageFolderName + "bar.png", false);
            needleTexture = ToolKit.ResourceManager.Load<Texture>(
                ResourceGroup,
                Config.IngameImageFolderName + "needle.png", false);
            needlePrevTexture = ToolKit.ResourceManager.Load<Texture>(
                ResourceGroup,
                Config.IngameImageFolderName + "needle-prev.png", false);
            needleBaseTexture = ToolKit.ResourceManager.Load<Texture>(
                ResourceGroup,
                Config.IngameImageFolderName + "needleBase.png", false);

            scoreTexture = ToolKit.ResourceManager.Load<Texture>(
                ResourceGroup,
                Config.IngameImageFolderName + "score.png", false);
            highscoreTexture = ToolKit.ResourceManager.Load<Texture>(
                ResourceGroup,
                Config.IngameImageFolderName + "highscore.png", false);

            // Every HUD texture uses the same color key, so that color is drawn as transparent.
            barTexture.ColorKey = Config.Drawing.ColorKey;
            needleTexture.ColorKey = Config.Drawing.ColorKey;
            needleBaseTexture.ColorKey = Config.Drawing.ColorKey;
            needlePrevTexture.ColorKey = Config.Drawing.ColorKey;
            scoreTexture.ColorKey = Config.Drawing.ColorKey;
            highscoreTexture.ColorKey = Config.Drawing.ColorKey;
            #endregion

            #region Initialize wolf textures
            wolfHeartTexture = ToolKit.ResourceManager.Load<Texture>(
                                            ResourceGroup,
                                            Config.IngameImageFolderName + "wolf-breath.png", true);
            #endregion

            #region Initialize Font
            scoreFont = FontManager.Instance.NumberFont;
            #endregion

            // Also runs PrepareLevel, which resets the score and queues the level's story text.
            CreateWorld();

            AudioManager.PlayBGMusic(MathHelper.Random(5));

            // Starting FadeTimer at its maximum begins the screen's fade from full.
            MaxFadeTimer = 1.0f;
            FadeTimer = MaxFadeTimer;

        }

        /// <summary>
        /// Discards the world and stops the music. The microphone keeps recording until CtrlMode
        /// changes or Terminate runs.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            TerminateWorld();

            AudioManager.StopBGMusic();
        }

        /// <summary>
        /// Stops and releases the shared recorder, so a later StartRecording creates a new one.
        /// </summary>
        public override void Terminate()
        {
            base.Terminate();
            if (wavFile != null)
            {
                wavFile.StopRecording();
                wavFile = null;
            }
        }

        #endregion Enter / Exit Functions 

        #region HelpScreen Functions (4) 

        /// <summary>
        /// Each CheckFirstTime method reads an option that defaults to true and clears it at once.
        /// The help is therefore queued at most once, even if the player leaves before it is shown.
        /// </summary>
        protected void CheckFirstTimeTap()
        {
            // Check help screen for first time tap mode
            if (ctrlMode_ == ControlMode.Tap &&
                GameData.Option.GetBool("firstTimeTap", true))
            {
                helpScreenSeq.AddHelpScreen(TapHelpScreen.Instance);
                GameData.Option.SetBool("firstTimeTap", false);
            }
        }

        protected void CheckFirstTimeBlow()
        {
            // Check help screen for first time blow mode
            if (ctrlMode_ == ControlMode.Blow &&
                GameData.Option.GetBool("firstTimeBlow", true))
            {
                helpScreenSeq.AddHelpScreen(BlowHelpScreen.Instance);
                GameData.Option.SetBool("firstTimeBlow", false);
            }
        }

        protected void CheckFirstTimePlay()
        {
            // Check help screen for first time playing the game
            if (GameData.Option.GetBool("firstTimePlay", true))
            {
                helpScreenSeq.AddHelpScreen(UIHelpScreen.Instance);
                helpScreenSeq.AddHelpScreen(ObjectiveHelpScreen.Instance);
                GameData.Option.SetBool("firstTimePlay", false);
            }
        }

        /// <summary>
        /// Unlike the other checks, this one pushes the comic screen straight onto the application,
        /// not into helpScreenSeq. The key is "comic" followed by the puff's enum name.
        /// </summary>
        protected void CheckFirstTimeBonusPuff(PuffType puffType)
        {            
            if (GameData.Option.GetBool("comic" + puffType.ToString(), true))
            {
                PuffComicScreen.Instance.BonusPuffType = puffType;
                WolfGameApplication.Instance.AddScreen(PuffComicScreen.Instance);
                GameData.Option.SetBool("comic" + puffType.ToString(), false);
            }
        }

        /// <summary>
        /// Windy means any nonzero wind component. Calm levels never read or clear the flag.
        /// </summary>
        protected void CheckFirstTimeWind()
        {
            // Check help screen for first time windy level
            if (world_.WindVelocity.X != 0 || world_.WindVelocity.Y != 0)
            {
                if (GameData.Option.GetBool("firstWindLevel", true))
                {
                    helpScreenSeq.AddHelpScreen(WindHelpScreen.Instance);
                    GameData.Option.SetBool("firstWindLevel", false);
                }
            }
        }

        /// <summary>
        /// Only FIRE, ICE and SMELLY queue a screen. Any other type still has its flag cleared.
        /// </summary>
        protected void CheckFirstTimePuff(PuffType puffType)
        {
            // Check help screen for first time using this puff type
            if (GameData.Option.GetBool("firstTime" + puffType.ToString(), true))
            {
                switch (puffType)
                {
                    case PuffType.FIRE:
                        helpScreenSeq.AddHelpScreen(FireHelpScreen.Instance);
                        break;
                    case PuffType.ICE:
                        helpScreenSeq.AddHelpScreen(IceHelpScreen.Instance);
                        break;
                    case PuffType.SMELLY:
                        helpScreenSeq.AddHelpScreen(SmellyHelpScreen.Instance);
                        break;
                }
                GameData.Option.SetBool("firstTime" + puffType.ToString(), false);
            }
        }
        #endregion HelpScreen Functions 

        #region Init Funtions (6) 
        /// <summary>
        /// Resets everything a level tracks, including the score animation, the end timer and the
        /// gesture tap flag. It removes the old bonus buttons from the UI and reloads the story
        /// text. Clearing hasCheckedHelpScreen lets the next Update re-run the first-time checks
        /// for this level.
        /// </summary>
        protected void PrepareLevel()
        {
            helpScreenSeq.Clear();
            TappingWolf = false;
            prevWolfState = Wolf.WolfState.SUCKING;
            initialScore_ = 0;
            targetScore_ = 0;
            drawScore_ = 0;
            levelEndedTimeElapsed_ = 0.0;
            gameEnded = false;

            // Clear option buttons
            foreach (UIOptionButton optionBtn in bonusPuffOptionBtns)
            {
                ui.RemoveElement(optionBtn);
            }
            bonusPuffOptionBtns.Clear();

            textRiserManager_.Clear();

            AddStory();
            hasCheckedHelpScreen = false;
        }

        protected void AddStory()
        {
            int screenMidWidth = ToolKit.Graphics.ScreenWidth / 2;
            int y = 400;
            int addedLife = 5000;
            foreach (string str in World.Story)
            {
                TextRise txtRiser = textRiserManager_.AddText(
                    new Vector3(screenMidWidth, y), str, FontAlignment.Center);
                txtRiser.Life = addedLife;
                y += 40;
                addedLife += 1000;
            }
        }

        /// <summary>
        /// Safe to call repeatedly, since it only acts while world_ is set.
        /// </summary>
        public void TerminateWorld()
        {
            if (world_ != null)
            {
                world_.Terminate();
                world_ = null;
            }
        }

        public void CreateWorld()
        {
            CreateWorld(true);
        }

        /// <summary>
        /// Always terminates the previous world first. updateWorldWidth is passed only to the
        /// file-loading World constructor.
        /// </summary>
        public void CreateWorld(bool updateWorldWidth)
        {
            TerminateWorld();

            if (CurrentFileName == null)
            {
                world_ = new World();
            }
            else
            {
                world_ = new World(CurrentFileName, GetBackgroundStyle(), updateWorldWidth);
            }

            PrepareLevel();
        }

        /// <summary>
        /// Picks the background from the level-select page. For example, page 7 gives style 2.
        /// </summary>
        int GetBackgroundStyle()
        {
            return LevelSelectScreen.Instance.CurrentPageNumber % 5;

        }
        #endregion Init Funtions 

        #region Utility Functions (8) 

        private void PauseGame(object sender, MouseEventArgs args)
        {
            WolfGameApplication.Instance.AddScreen(PauseScreen.Instance);
        }

        /// <summary>
        /// Only a release within 500 ms of the press counts as a swipe. Its speed is pixels per
        /// millisecond times 600, and a zero duration becomes 1 to avoid dividing by zero. For
        /// example, moving 100 px left in 200 ms gives 0.5 × 600 = 300 toward Stage. The same move
        /// rightwards gives -300, which is negated to 300 toward Wolf.
        /// </summary>
        protected void HandleCameraWhenMouseUp(MouseEventArgs e)
        {
            int deltaTime = System.Environment.TickCount - lastMouseDownTime_;
            if (deltaTime < 500)
            {
                float deltaX = mouseDownPosition_.X - e.X;
                if (deltaTime == 0)
                {
                    deltaTime = 1;
                }
                float autoFocusSpeed = (deltaX / deltaTime) * 600;
                world_.AutoFocus = true;
                world_.AutoFocusCountDown = -1.0f;
                if (e.X < mouseDownPosition_.X)
                {
                    world_.AutoFocusSpeed = autoFocusSpeed;
                    world_.autoFocusTarget = World.AutoFocusTarget.Stage;
                }
                else
                {
                    world_.AutoFocusSpeed = -autoFocusSpeed;
                    world_.autoFocusTarget = World.AutoFocusTarget.Wolf;
                }
            }
        }


        /// <summary>
        /// Rebuilds every button whenever the wolf's bonus-puff count changes. Only buttons at
        /// indices past the old count get the jump animation: a random start counter of 0 to 500
        /// and 10 jumps. Buttons sit 75 pixels apart on the row at y = 414.
        /// </summary>
        private void UpdateBonusPuffButtons()
        {
            if (world_.Wolf.BonusPuffs.Count != bonusPuffOptionBtns.Count)
            {
                // Old count
                int oldButtonCount = bonusPuffOptionBtns.Count;

                // Clear previous buttons
                foreach (UIOptionButton optionBtn in bonusPuffOptionBtns)
                {
                    this.ui.RemoveElement(optionBtn);
                }
                bonusPuffOptionBtns.Clear();

                #region Initize options buttons on the toolbar
                // Add (Wolf) Power-ups Selection Buttons
                for (int i = 0; i < world_.Wolf.BonusPuffs.Count; i++)
                {
                    // Queues that puff's first-time help during a rebuild. The option flag keeps
                    // it from repeating.
                    CheckFirstTimePuff(world_.Wolf.BonusPuffs[i]);

                TextureElement icon;
                TextureElement selectedIcon;
                    switch (world_.Wolf.BonusPuffs[i])
                    {
                        case PuffType.FIRE:
                            icon = chillyBtnTexture;
                            selectedIcon = chillySelectedBtnTexture;
							break;
                        case PuffType.ICE:
                            icon = icecreamBtnTexture;
                            selectedIcon = icecreamSelectedBtnTexture;
							break;
                        case PuffType.SMELLY:
                            icon = onionBtnTexture;
                            selectedIcon= onionSelectedBtnTexture;
							break;
                        // Any other puff type falls back to the chilly images.
                        default:
                            icon = chillyBtnTexture;
                            selectedIcon = chillySelectedBtnTexture;
							break;
                    }

                    // Add option buttons
                    UIOptionButton optionBtn = new UIOptionButton(icon, selectedIcon, wolfPowerupBtnGrp); 
		    
                    if (i >= oldButtonCount)
                    {
                        optionBtn.jumpCounter = MathHelper.RandomFloat() * 500.0f;
                        optionBtn.jumpTimes = 10;
                    }

                    // Copies i into a fresh variable per iteration, because the click delegate
                    // would otherwise capture the single loop variable and see its final value.
                    int btn_num = i;
                            
                    optionBtn.Position = new Vector2(75 *i + 5, 414);
                    optionBtn.Click = delegate(object o, MouseEventArgs e)
                    {
                        // Toggling on selects this slot's bonus puff and may show its comic once.
                        // Toggling off returns the wolf to NORMAL.
                        if (optionBtn.Toggled)
                        {
                            world_.Wolf.PuffType = world_.Wolf.BonusPuffs[btn_num];
							CheckFirstTimeBonusPuff(world_.Wolf.PuffType);
                        }
                        else
                        {
                            world_.Wolf.PuffType = PuffType.NORMAL;
                        }
                    };
                    this.ui.AddElement(optionBtn);
                    bonusPuffOptionBtns.Add(optionBtn);
                }
                #endregion
            }

        }
        #endregion Utility Functions 

        #region Update and Draw Functions (6) 

        bool hasCheckedHelpScreen = false;

        /// <summary>
        /// Text risers update every frame. The mode selection screen is pushed on the first frame.
        /// Help checks run once per level, after the mode is known. Momentum, the score animation,
        /// the UI and the end-of-level timer follow, and the world update and blow strength come
        /// last.
        /// </summary>
        public override void Update(TimeSpan timeElapsed)
        {
            // Update Text Riser
            textRiserManager_.Update(timeElapsed);

            if (loadModeSelectionScreen)
            {
                WolfGameApplication.Instance.AddScreen(ModeSelectionScreen.Instance);
                loadModeSelectionScreen = false;
            }
            else
            {
                #region Update Help Screens
                if (!hasCheckedHelpScreen)
                {
                    CheckFirstTimeTap();

                    CheckFirstTimeBlow();

                    CheckFirstTimeWind();

                    CheckFirstTimePlay();

                    hasCheckedHelpScreen = true;
                }

                HelpScreen.Show(helpScreenSeq);
                helpScreenSeq.Clear();
                #endregion

                // Update Bonus Puff Buttons
                UpdateBonusPuffButtons();
            }

            #region Update camera scroll momentum
            // Momentum applies only when no drag is in progress and the camera is not focused.
            // Each frame scrolls by -v·dt and removes 2·v·dt from the velocity. For example, v =
            // 1000 and dt = 0.016 scroll by -16 and leave 968. A step of 0.5 s or more stops the
            // velocity outright.
            if (!IsMovingScreen && world_.Focus == null && mouseMoveVelocity_ != 0)
            {
                world_.Scroll((float)(-mouseMoveVelocity_ * timeElapsed.TotalSeconds), 0);
                float deltaVelocity = (float)(mouseMoveVelocity_ * 2 * timeElapsed.TotalSeconds);
                if (Math.Abs(deltaVelocity) < Math.Abs(mouseMoveVelocity_))
                {
                    mouseMoveVelocity_ -= deltaVelocity;
                }
                else
                {
                    mouseMoveVelocity_ = 0;
                }
            }
            #endregion

            #region Update smooth score interpolation
            // A new world score restarts the animation from the currently drawn value, so counting
            // never jumps back.
            if (targetScore_ != world_.Score)
            {
                targetScore_ = world_.Score;
                scoreElapsed = 0;
                initialScore_ = drawScore_;
            }

            if (drawScore_ < world_.Score)
            {
                scoreElapsed += timeElapsed.TotalSeconds;
                // Climbs linearly and reaches the target after 0.5 s. For example, going from 0 to
                // 1000, a quarter second in draws 500. A frame that overshoots is snapped to the
                // score by the else branch on the next update. A lower score is shown at once.
                drawScore_ = initialScore_ + (int)((targetScore_ - initialScore_) * scoreElapsed * 2);
            }
            else
            {
                initialScore_ = world_.Score;
                scoreElapsed = 0;
                drawScore_ = world_.Score;
            }
            #endregion

            // Update GUI
            ui.Update(timeElapsed);

            #region Check win/lose condition
            if (!gameEnded)
            {
                // The gameEnded guard means the win bonuses and meat are computed once, on the
                // frame the objective resolves.
                if (world_.ObjectiveCheck(ref playerWin))
                {
                    gameEnded = true;
                    if (playerWin)
                    {
                        ComputeScore();
                        ComputeMeatEarned();
                    }
                }
            }
            else
            {
                // Once the elapsed time passes 2000 ms, HandleGameComplete runs on this and every
                // later update until PrepareLevel clears gameEnded.
                levelEndedTimeElapsed_ += timeElapsed.TotalMilliseconds;
                if (levelEndedTimeElapsed_ > levelEndWaitTime_)
                {
                    HandleGameComplete();
                }
            }
            #endregion

            #region Update world
            Profiler.Start("update");
            world_.Update(timeElapsed);
            Profiler.Stop("update");
            #endregion

            // Update wolf blow
            HandleWolfBlowing();
        }

        private void HandleWolfBlowing()
        {
            #region Handle wolf blowing
            // When the wolf starts blowing, the breath it had stored is recorded. The HUD draws it
            // as the previous needle.
            if (world_.Wolf.State == Wolf.WolfState.BLOWING &&
                prevWolfState == Wolf.WolfState.SUCKING)
            {
                world_.Wolf.LastBreathStored = world_.Wolf.BreathStored;
            }

            prevWolfState = world_.Wolf.State;

            if (CtrlMode == ControlMode.Tap)
            {
                // A tap blows at full strength until the wolf is blowing. The flag is then
                // cleared, so one tap gives one blow.
                if (TappingWolf)
                {
                    currAmplitude = 1.0f;
                    if (world_.Wolf.State == Wolf.WolfState.BLOWING)
                    {
                        TappingWolf = false;
                    }
                }
                else
                {
                    currAmplitude = 0.0f;
                }
            }
            else
            {
                // Outside Tap mode, the microphone peak above 26000 is clamped to 0 through 32768
                // and divided by 6768. It is then blended into the previous value at 20/80. For
                // example, a peak of 29384 gives 3384 / 6768 = 0.5, which moves a strength of 0 to
                // 0.1.
                int WaveThreshold = 26000;
                int WaveRange = 0x10000 / 2;
                int newAmplitude = wavFile.LargestAmplitude - WaveThreshold;
                if (newAmplitude > WaveRange)
                {
                    newAmplitude = WaveRange;
                }
                if (newAmplitude < 0)
                {
                    newAmplitude = 0;
                }

                currAmplitude = ((float)newAmplitude / (WaveRange - WaveThreshold)) * 0.2f 
                    + currAmplitude * 0.8f;
            }
            
            world_.BlowStrength = currAmplitude;
            #endregion
        }



        /// <summary>
        /// A new high score needs to be strictly greater. HighScore is read after the update, so on
        /// a new record it equals the current score. Automated test runs rebuild the world and skip
        /// both result screens.
        /// </summary>
        private void HandleGameComplete()
        {
            bool isHighScore = false;
            isHighScore = (Instance.World.Score > LevelSelectScreen.Instance.CurrentLevel.HighScore);
            if (isHighScore)
            {
                LevelSelectScreen.Instance.CurrentLevel.HighScore = Instance.World.Score;
            }

            int HighScore = LevelSelectScreen.Instance.CurrentLevel.HighScore;

            if (GameData.IsAutoTesting && GameData.IsTestingMenu == false)
            {
                Instance.CreateWorld();
                return;
            }
            if (playerWin)
            {
                // The blow badge is granted only for a win played in Blow mode.
                if (CtrlMode == ControlMode.Blow)
                {
                    LevelSelectScreen.Instance.CurrentLevel.HasBlowBadge = true;
                }

                WinScreen.Instance.UpdateLevelStats(CurrentFileName, 
                    world_.Score, HighScore, isHighScore, CtrlMode == ControlMode.Blow, meatEarned_);
                WolfGameApplication.Instance.AddScreen(WinScreen.Instance);
            }
            else
            {
                LoseScreen.Instance.UpdateLevelStats(CurrentFileName, 
                    world_.Score, HighScore, isHighScore);
                WolfGameApplication.Instance.AddScreen(LoseScreen.Instance);
            }
        }

        /// <summary>
        /// Tries are the breaths used. At or below the minimum earns 3 meat. At or below the
        /// midpoint between the minimum and the starting breath earns 2, and above that earns 1.
        /// For example, with InitialBreath 5 and MinTriesToWin 1 the midpoint is 1 + 4/2 = 3, so 1
        /// try earns 3, 2 or 3 tries earn 2, and 4 or 5 tries earn 1.
        /// </summary>
        private void ComputeMeatEarned()
        {

            int numTriesNeeded = world_.Wolf.InitialBreath - world_.Wolf.BreathLeft;

            int MeatEarned = 1;
            if (numTriesNeeded <= world_.Wolf.MinTriesToWin)
            {
                MeatEarned = 3;                    
            }
            else
            {
                int middlePoint = world_.Wolf.MinTriesToWin + (world_.Wolf.InitialBreath - world_.Wolf.MinTriesToWin) / 2;
                if (numTriesNeeded <= middlePoint)
                {
                    MeatEarned = 2;
                }
            }

            meatEarned_ = MeatEarned;
            LevelSelectScreen.Instance.CurrentLevel.MeatEarned = MeatEarned;

        }

        /// <summary>
        /// Adds the win bonuses to the world score and stacks their messages upward from y = 200 in
        /// 40-pixel steps. The first two bonuses are exclusive: +100000 for beating the minimum
        /// tries and +20000 for matching it. Total destruction adds +10000. Each unused breath adds
        /// 10000, so 2 left gives +20000. The HUD then counts up to the new total.
        /// </summary>
        private void ComputeScore()
        {
            int x = ToolKit.Graphics.ScreenWidth / 2;
            int y = 200;
            int numTriesNeeded = world_.Wolf.InitialBreath - world_.Wolf.BreathLeft;


            if (numTriesNeeded < world_.Wolf.MinTriesToWin)
            {
                int bonus = 100000;
                world_.Score += bonus;
                TextRise riser =
                    textRiserManager_.AddText(new Vector3(x, y),
                    "Impossible!!! +" + bonus, FontAlignment.Center);
                y -= 40;
            }
            else if (numTriesNeeded == world_.Wolf.MinTriesToWin)
            {
                int bonus = 20000;
                world_.Score += bonus;
                TextRise riser =
                    textRiserManager_.AddText(new Vector3(x, y),
                    "Perfect!!! +" + bonus, FontAlignment.Center);
                y -= 40;
            }

            if (world_.HasClearAllDestructibleBuildingParts)
            {
                int bonus = 10000;
                world_.Score += bonus;
                TextRise riser =
                    textRiserManager_.AddText(new Vector3(x, y),
                    "Total Destruction! +" + bonus, FontAlignment.Center);
                y -= 40;
            }

            if (world_.Wolf.BreathLeft > 0)
            {
                int bonus = world_.Wolf.BreathLeft * 10000;
                world_.Score += bonus;
                TextRise riser =
                    textRiserManager_.AddText(new Vector3(x, y),
                    "Breath Left Bonus +" + bonus, FontAlignment.Center);
                y -= 40;
            }
        }

        /// <summary>
        /// The HUD, including the UI buttons, is drawn only while the world has no focus target.
        /// Text risers are drawn last, so they appear above everything whenever ShowTextRiser is
        /// set.
        /// </summary>
        public override void Draw(TimeSpan timeElapsed)
        {
            // Only draw the visible world
            Profiler.Start("draw");

            world_.Draw();

            // if we're not zoomed in
            if (world_.Focus == null)
            {
                DrawGUIOverlay(timeElapsed);
            }
            Profiler.Stop("draw");

            if (ShowTextRiser)
            {

                textRiserManager_.Draw();
            }
            
        }

        /// <summary>
        /// Both needles turn about the point (width/2, width/2) by the breath ratio to
        /// MAX_BREATH_STORAGE, scaled by π/2. A full store is therefore a quarter turn.
        /// </summary>
        protected virtual void DrawGUIOverlay(TimeSpan timeElapsed)
        {
            // Draw HUD
            ToolKit.Graphics.DrawTexture(barTexture, 0, 0);

            ToolKit.Graphics.DrawTexture(needlePrevTexture, 0, 0, needlePrevTexture.Width / 2, needlePrevTexture.Width / 2,
                new Vector4(0, 0, 1, 1), Color.White, (world_.Wolf.LastBreathStored / world_.Wolf.MAX_BREATH_STORAGE) * (float)(Math.PI / 2));
            ToolKit.Graphics.DrawTexture(needleTexture, 0, 0, needleTexture.Width / 2, needleTexture.Width / 2,
                new Vector4(0, 0, 1, 1), Color.White, (world_.Wolf.BreathStored / world_.Wolf.MAX_BREATH_STORAGE) * (float)(Math.PI / 2));
            ToolKit.Graphics.DrawTexture(needleBaseTexture, 0, 0);

            int offsetX = 500;
            int offsetY = 9;
            ToolKit.Graphics.DrawTexture(highscoreTexture, 
                offsetX, offsetY);



            // The high score slot shows whichever is larger, the animated score or the stored
            // level record. A record being set is therefore visible while the level is played.
            if (drawScore_ > LevelSelectScreen.Instance.CurrentLevel.HighScore)
            {
                ToolKit.Graphics.DrawText(drawScore_.ToString(), Color.White, scoreFont,
                    offsetX + highscoreTexture.Width + 5, offsetY - 10);
            }
            else
            {
                ToolKit.Graphics.DrawText(LevelSelectScreen.Instance.CurrentLevel.HighScore.ToString(),
                    Color.White, scoreFont, offsetX + highscoreTexture.Width + 5, offsetY - 10);
            }
            

            ToolKit.Graphics.DrawTexture(scoreTexture,
                offsetX + 60, offsetY + 30);
            ToolKit.Graphics.DrawText(drawScore_.ToString(), Color.White, scoreFont,
                offsetX + scoreTexture.Width + 5 + 60, offsetY + 22);

            // Draws one heart per breath left, starting at x = 80. Each heart overlaps the
            // previous one by 10 pixels.
            for (int i = 0; i < world_.Wolf.BreathLeft; i++)
            {
                ToolKit.Graphics.DrawTexture(wolfHeartTexture, 80 + i * (wolfHeartTexture.Width - 10), 5);
            }

            ui.Draw(timeElapsed);

        }

        #endregion Update and Draw Functions

        #region Mouse Functions (5) 

        protected void HandleMouseFlick()
        {
            
        }

        /// <summary>
        /// Gesture flags are set in OnMouseDown, read in OnMouseMove and HandleWolfBlowing, and
        /// cleared in OnMouseUp.
        /// </summary>
        bool AdjustingBlowTrajectory = false;
        bool TappingWolf = false;
        bool IsMovingScreen = false;

        /// <summary>
        /// Presses consumed by the base UI, such as the buttons, stop here. Auto focus is suspended
        /// while the press lasts. In Tap mode a press within 100 world units of the wolf is a tap.
        /// Any press that is neither a tap nor aiming starts a map drag.
        /// </summary>
        public override bool OnMouseDown(MouseEventArgs e)
        {
            if (base.OnMouseDown(e))
            {
                return true;
            }

            mouseDownPosition_ = new Vector2(e.X, e.Y);
            lastMouseDownTime_ = System.Environment.TickCount;
            Vector3 pos = world_.ScreenToWorld(new Vector3(e.X, e.Y, 0));


            world_.AutoFocus = false;
            world_.PreventAutoFocus = true;
            if (CtrlMode == ControlMode.Tap && IsTappingOnWolf(pos))
            {
                TappingWolf = true;
            }

            // && binds tighter than ||. The blow-radius test, for a point right of the blow point,
            // applies only when not tapping. Being within 90 units of the arrow head starts aiming
            // even during a tap.
            if (!TappingWolf && pos.X > world_.Wolf.BlowPoint.X && (new Vector2(pos.X, pos.Y) - world_.Wolf.BlowPoint).LengthSq() < world_.Wolf.BlowRadiusSquare ||
                 (pos - world_.Wolf.ArrowHeadPosition).LengthSq() < 90 * 90)
            {
                AdjustingBlowTrajectory = true;
            }

            if (CtrlMode == ControlMode.Tap && IsTappingOnWolf(pos))
            {
                TappingWolf = true;
            }

            if (!AdjustingBlowTrajectory && !TappingWolf)
            {
                // Moving the map
                IsMovingScreen = true;

                mouseMoveDistList.Clear();
                mouseMoveDurationList.Clear();
                totalIntervalMouseMoveDist = 0;
                totalMouseMoveInterval = 0;

                mouseMoveVelocity_ = 0.0f;
                // Backdating the last move by 10 ms makes the first move sample's duration at
                // least 11 ms, which keeps the first velocity estimate bounded.
                lastMouseMoveTime = System.Environment.TickCount - 10;
            }

            return true;
        }

        /// <summary>
        /// Compares squared distances, 10000 for 100 units, so no square root is needed. The wolf
        /// is treated as lying at z = 0.
        /// </summary>
        private bool IsTappingOnWolf(Vector3 worldPos)
        {
            return (worldPos - new Vector3(world_.Wolf.Position.X, world_.Wolf.Position.Y, 0)).LengthSq() < 100 * 100;
        }

        /// <summary>
        /// Always reports the event as handled. mouseMoveVelocity_ is left unchanged, so Update
        /// keeps coasting the map after release.
        /// </summary>
        public override bool OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            world_.PreventAutoFocus = false;
            AdjustingBlowTrajectory = false;

            if (TappingWolf)
            {
                TappingWolf = false;
            }

            IsMovingScreen = false;
            
            return true;
        }

        public override bool OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Vector3 pos = world_.ScreenToWorld(new Vector3(e.X, e.Y, 0));
            // Aiming follows the pointer only while it stays right of the blow point. In Tap mode,
            // a pointer over the wolf does not retarget.
            if (AdjustingBlowTrajectory && pos.X > world_.Wolf.BlowPoint.X)
            {
                if (CtrlMode != ControlMode.Tap || !IsTappingOnWolf(pos))
                {
                    world_.Wolf.AimAt(pos);
                }
            }
            else if (!TappingWolf && IsMovingScreen)
            {
                #region Move the map screen
                // Scrolls opposite to the pointer's movement and logs the sample for the velocity
                // window.
                world_.Scroll(-e.DeltaX, 0);
                int duration = System.Environment.TickCount - lastMouseMoveTime + 1;
                mouseMoveDistList.Add(e.DeltaX);
                mouseMoveDurationList.Add(duration);
                totalIntervalMouseMoveDist += e.DeltaX;
                totalMouseMoveInterval += duration;

                // At most one oldest sample is dropped per move, and at least one is always kept.
                // The window can therefore run past 200 ms for a few moves.
                if (totalMouseMoveInterval > 200 && mouseMoveDurationList.Count > 1)
                {
                    totalMouseMoveInterval -= mouseMoveDurationList[0];
                    mouseMoveDurationList.RemoveAt(0);
                    totalIntervalMouseMoveDist -= mouseMoveDistList[0];
                    mouseMoveDistList.RemoveAt(0);
                }

                // Pixels per second over the window. For example, four samples of 30 px over 50 ms
                // each total 120 px in 200 ms, which gives 120 / 0.2 = 600.
                mouseMoveVelocity_ = totalIntervalMouseMoveDist / (totalMouseMoveInterval / 1000);
                lastMouseMoveTime = System.Environment.TickCount;
                #endregion Move the map screen
            }

            return true;
        }
        #endregion Mouse Functions 
    }
}
