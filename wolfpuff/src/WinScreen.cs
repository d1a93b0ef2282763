/*
 * Overlay shown after a level is cleared. OnEnter loads the badge and meat textures and builds the
 * stage-clear label and the replay and next buttons. UpdateLevelStats stores the results that Draw
 * renders each frame. Replay rebuilds the game world and returns to the game screen, while next
 * marks the level-select screen as just won and switches to it. During automatic menu testing,
 * each update advances to the next level and leaves.
 */
using System;
using TDMaths;
using TDCore;
using TDGUI;
using static TDCore.ToolKit;

namespace wolfpuff {
    class WinScreen : OverlayMenuScreen {

        public static readonly WinScreen Instance = new WinScreen ();
		TDCore.Texture badgeTexture;

        /// <summary>
        /// These keep their initial values until UpdateLevelStats is called, so Draw shows zeros
        /// before that.
        /// </summary>
        int score_ = 0;
        int highScore_ = 0;
        string levelName_ = "";
        bool newhighscore_ = false;
        bool hasNewBadge_ = false;

		UIButton playBtn;
		TextureElement playBtnUp;
		TextureElement playBtnDown;

        UIButton contBtn;
        TextureElement contBtnUp;
        TextureElement contBtnDown;

        UIPanel winLbl;

		int meatEarned_;

        Texture meatIconTexture_;
        Texture blowBadgeTexture_;
        Texture highScoreBadgeTexture_;

		public override void OnEnter() {
			base.OnEnter ();
			// Reloaded each time the screen is entered, into this screen's resource group.
			blowBadgeTexture_ = ResourceManager.Load<Texture>(ResourceGroup, "images/menu/blowmode-badge.png", true);
			highScoreBadgeTexture_ = ResourceManager.Load<Texture>(ResourceGroup , "images/menu/highscore-badge.png", true);
			meatIconTexture_ = ResourceManager.Load<Texture>(ResourceGroup, "images/LevelSelect/meat-score.png", false);
			meatIconTexture_.ColorKey = Config.Drawing.ColorKey;
			badgeTexture = ResourceManager.Load<Texture>(ResourceGroup, "images/LevelSelect/batch.png", false);
			badgeTexture.ColorKey = Config.Drawing.ColorKey;
			
			//UI label
			winLbl = new UIPanel ();
			winLbl.AddTexture("img", new TextureElement(ResourceGroup, "images/menu/stageclear.png", true));
			// The label has a fixed 315x43 size at (260, 210).
			winLbl.Width = 315.0f;
			winLbl.Height = 43.0f;
			winLbl.Position = new Vector2(260.0f, 210.0f);
			ui.AddElement (winLbl);
			
			//Play again button
			playBtnUp = new TextureElement(ResourceGroup, "images/menu/replay.png", true);
			// Shown while the button is pressed.
			playBtnDown = new TextureElement(ResourceGroup, "images/menu/repla-clicky.png", true);
			playBtn = new UIButton(playBtnUp, playBtnDown);
		    playBtn.Position = new Vector2(355.0f, 276.0f);
		    playBtn.Click += delegate(object o, MouseEventArgs e) {
				
				// The world is rebuilt before the switch, so the game screen starts on a fresh
				// world.
				GameScreen.Instance.CreateWorld();
				WolfGameApplication.Instance.SetScreen (GameScreen.Instance);
		    };
			ui.AddElement (playBtn);

            //Back button
            contBtnUp = new TextureElement(ResourceGroup, "images/menu/next.png", true);
            contBtnDown = new TextureElement(ResourceGroup, "images/menu/next-click.png", true);
            contBtn = new UIButton(contBtnUp, contBtnDown);
            contBtn.Position = new Vector2(476.0f, 272.0f);
            contBtn.Click += delegate(object o, MouseEventArgs ev) {
                // Set before switching, so the flag is already in place when level select takes
                // over.
                LevelSelectScreen.Instance.HadJustWinLevel = true;
                WolfGameApplication.Instance.SetScreen(LevelSelectScreen.Instance);
            };
            ui.AddElement(contBtn);
		}

        /// <summary>
        /// Must be called before the screen is shown for Draw to display this level's results.
        /// </summary>
        public void UpdateLevelStats(string levelName, int score, int highScore, bool newHighScore, bool hasNewBadge, int meatEarned) {
            levelName_ = levelName;
            score_ = score;
            highScore_ = highScore;
            newhighscore_ = newHighScore;
            hasNewBadge_ = hasNewBadge;
            meatEarned_ = meatEarned;
        }

        public override void Draw(TimeSpan timeElapsed) {
            base.Draw(timeElapsed);

            //draw highscore amount
            Graphics.DrawText("HIGHSCORE: " + highScore_, Screen.gold, Screen.textFont,   240,30 );

            //draw score amount
            Graphics.DrawText("SCORE: " + score_, Screen.gold, Screen.textFont,  240, 70 );

            //draw current level meats
            for (int i = LevelSelectScreen.Instance.CurrentLevel.MeatEarned; i > 0; i--) {
                // Icons are drawn from the current level's MeatEarned, so the cheat option shows
                // 3. Icon i lands at 260 + (i-1) x 1.2 x width; with a 20-pixel icon and 3 meat, x
                // is 308, 284, then 260.
                Graphics.DrawTexture(meatIconTexture_, 260 + (i-1)*meatIconTexture_.Width*1.2f, 140);
            }

            // Anchor for the badge row.
            Vector2 position = new Vector2(600, 62);

            //high score badge
            if(newhighscore_) {
                Graphics.DrawTexture(highScoreBadgeTexture_, position);
            }

            // blow mode badge
            if(hasNewBadge_) {
                // Placed 1.5 high-score badge widths right of the anchor and 8 pixels lower, even
                // when the high-score badge itself is not drawn; a 40-pixel badge puts it at (660,
                // 70).
                Graphics.DrawTexture(blowBadgeTexture_, new Vector2(position.X + highScoreBadgeTexture_.Width*1.5f, position.Y + 8.0f));
            }
        }

        public override void Update(System.TimeSpan timeElapsed) {
            base.Update(timeElapsed);

            // Every update here advances the level and leaves, with no player input.
            if (GameData.IsTestingMenu) {
                LevelSelectScreen.Instance.AdvanceNextLevel();
                WolfGameApplication.Instance.SetScreen(LevelSelectScreen.Instance);
            }
        }
    }
}
