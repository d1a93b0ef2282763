/*
 * Overlay shown when a level is lost, with a replay button over a lose banner and the score and
 * high score passed in through UpdateLevelStats. OnEnter builds the UI, and Draw adds the two text
 * lines on top of the base overlay. In menu-testing mode Update skips straight to the next level.
 */
using System;
using TDCore;
using TDMaths;
using TDGUI;

namespace wolfpuff
{
    /// <summary>
    /// Lose screen class
    /// </summary>
    class LoseScreen : OverlayMenuScreen
    {
        public static readonly LoseScreen Instance = new LoseScreen();

        /// <summary>
        /// Score values are only set by UpdateLevelStats, so it has to be called before the screen
        /// is shown, or Draw prints the values from the previous call (zero at first).
        /// </summary>
        int score_;

        /// <summary>
        /// Buttons on the lose screen
        /// </summary>
        private UIButton playBtn;
        private TextureElement playBtnUp, playBtnDown;

        private string levelName_ = "";
        private int highScore_;
        public Boolean newhighscore_ = false; 
        private UIPanel loseLbl;
        private Texture loseAnimationTexture_;
        private Vector2 loseAnimationPosition_;
        private int loseAnimationFrame_;
        private float loseAnimationTimer_;

        /// <summary>
        /// On enter
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            // Add buttons
            playBtnUp = new TextureElement(ResourceGroup, "images/menu/replay.png", true);
            playBtnDown = new TextureElement(ResourceGroup, "images/menu/repla-clicky.png", true);
            playBtn = new UIButton(playBtnUp, playBtnDown);
            playBtn.Position = new Vector2(355, 276);

            // The world is rebuilt before switching back so the replay starts from a fresh level
            // state rather than the lost one.
            playBtn.MouseUp = delegate(Object o, MouseEventArgs e)
            {
                GameScreen.Instance.CreateWorld();

                WolfGameApplication.Instance.SetScreen(GameScreen.Instance);
            };
            ui.AddElement(playBtn);

            // Lose texture
            loseLbl = new UIPanel();
            loseLbl.AddTexture("img", new TextureElement(ResourceGroup, "images/menu/lose.png", true));
            // The banner panel is sized by hand to 230 by 43 instead of taking its size from the
            // texture.
            loseLbl.Width = 230;
            loseLbl.Height = 43;
            loseLbl.Position = new Vector2(300, 180);
            ui.AddElement(loseLbl);
        }

        /// <summary>
        /// Update level stats
        /// </summary>
        /// <param name="levelName">Level name</param>
        /// <param name="score">Score</param>
        /// <param name="highScore">High score</param>
        /// <param name="newHighScore">Whether is a new high score</param>
        public void UpdateLevelStats(string levelName, int score, int highScore, Boolean newHighScore)
        {
            levelName_ = levelName;
            score_ = score;
            highScore_ = highScore;
            newhighscore_ = newHighScore;
        }

        /// <summary>
        /// Draw the lose screen
        /// </summary>
        /// <param name="timeElapsed">Time between two frames</param>
        public override void Draw(TimeSpan timeElapsed)
        {
            base.Draw(timeElapsed);

            // Draw score
            ToolKit.Graphics.DrawText("HIGHSCORE: " + highScore_, gold, textFont, 240, 30);
            ToolKit.Graphics.DrawText("SCORE: " + score_, gold, textFont, 240, 70);
        }

        public override void Update(TimeSpan timeElapsed)
        {
            base.Update(timeElapsed);

            // In testing mode every Update advances the level list and leaves for level select, so
            // this screen never waits for input.
            if (GameData.IsTestingMenu)
            {
                LevelSelectScreen.Instance.AdvanceNextLevel();
                WolfGameApplication.Instance.SetScreen(LevelSelectScreen.Instance);
            }
        }
    }
}
