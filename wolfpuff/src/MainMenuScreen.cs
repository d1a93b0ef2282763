/*
 * Main menu reached after the splash screen. It starts background music, draws a background and a
 * banner, and offers buttons for play, credits, quit and buying the full version, plus a sound
 * toggle. OnEnter builds every element. OnExit removes them, unloads the screen's resource group
 * and stops the music, so each visit rebuilds and reloads everything. Button handlers only switch
 * screens or flip audio flags, and in menu-testing mode Update moves to level select on its own
 * after 30 updates.
 */
using System;
using System.Timers;
using Microsoft.WindowsCE.Forms;
using TDMaths;
using TDCore;
using TDGUI;

namespace wolfpuff
{
    /// <summary>
    /// The main menu after the splash screen
    /// </summary>
    class MainMenuScreen : Screen
    {
        public static readonly MainMenuScreen Instance = new MainMenuScreen();
        /// <summary>
        /// Buttons on the menu
        /// </summary>
        private UIButton playBtn, quitBtn, creditsBtn;
        private UIPanel soundBtn;

        private int testingTimer_ = 30;

        private Texture lite_;
        private UIButton buyBtn_;

        /// <summary>
        /// Resource group used by this screen
        /// </summary>
        public override String ResourceGroup { get { return "MainMenuScreen"; } }

        /// <summary>
        /// On enter
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            AudioManager.PlayBGMusic(0);

            // Static properites
            int space = 120;
            int startY = 80;

            LoadBackground("images/menu/ingamepig.png", false);

            lite_ = ToolKit.ResourceManager.Load<Texture>(ResourceGroup, "images/menu/lite-banner.png", true);

            buyBtn_ = new UIButton(
                    new TextureElement(ResourceGroup, "images/Buy-now/buy-full.png", true),
                    new TextureElement(ResourceGroup, "images/Buy-now/buy-full-click.png", true));
            buyBtn_.Position = new Vector2(607, 112);
            buyBtn_.Click = delegate(object o, MouseEventArgs e) { 
                BuyNowScreen.BuyNow();
            };
            ui.AddElement(buyBtn_);

            // load buttons
            playBtn = new UIButton(
                    new TextureElement(ResourceGroup, "images/menu/start.png", true),
                    new TextureElement(ResourceGroup, "images/menu/start-click.png", true));
            // The main buttons form a column at x 20, spaced 120 apart from y 80: play at 80,
            // credits at 200 and quit at 320.
            playBtn.Position = new Vector2(20, startY);
            playBtn.Click = delegate(Object o, MouseEventArgs e)
            {
                LevelSelectScreen.Instance.UseEditor = false;
                WolfGameApplication.Instance.SetScreen(LevelSelectScreen.Instance);
            };
            ui.AddElement(playBtn);

            quitBtn = new UIButton(
                    new TextureElement(ResourceGroup, "images/menu/quit.png", true),
                    new TextureElement(ResourceGroup, "images/menu/quit-click.png", true));
            quitBtn.Position = new Vector2(20, startY + 2 * space);
            // The quit button does not exit; it opens the buy-now screen.
            quitBtn.Click = delegate(Object o, MouseEventArgs e)
            {
                WolfGameApplication.Instance.SetScreen(BuyNowScreen.Instance);
            };
            ui.AddElement(quitBtn);

            creditsBtn = new UIButton(
                    new TextureElement(ResourceGroup, "images/menu/credits.png", true),
                    new TextureElement(ResourceGroup, "images/menu/credit-click.png", true));
            creditsBtn.Position = new Vector2(20, startY + space);
            creditsBtn.Click = delegate(Object o, MouseEventArgs e)
            {
                // With the editor option set, the credits button opens level select in editor mode
                // instead; the option counts as false when it is missing.
                if (GameData.Option.GetBool("editor", false))
                {
                    LevelSelectScreen.Instance.UseEditor = true;
                    WolfGameApplication.Instance.SetScreen(LevelSelectScreen.Instance);
                }
                else
                    WolfGameApplication.Instance.SetScreen(CreditsScreen.Instance);
            };
            ui.AddElement(creditsBtn);

            //Sound buttons
            TextureElement sndOn = new TextureElement(ResourceGroup, "images/menu/sound.png", true);
            TextureElement sndOff = new TextureElement(ResourceGroup, "images/menu/sound-off.png", true);
            this.soundBtn = new UIPanel();
            this.soundBtn.Width = sndOn.Width;
            this.soundBtn.Height = sndOn.Height;
            // The button is placed half a button width from the top and right edges. On an
            // 800-pixel-wide screen with a 64-pixel button, x = 800 - 96 = 704 and y = 32.
            this.soundBtn.Position = new Vector2(
                    ToolKit.Graphics.ScreenWidth - this.soundBtn.Width * 1.5f,
                    this.soundBtn.Width * 0.5f);
            this.soundBtn.Click = delegate(Object o, MouseEventArgs e)
            {
                // Music always follows the sound flag here, so one tap turns both on or off
                // together. The image is swapped by adding the new key and removing the old one.
                AudioManager.SoundOn = !AudioManager.SoundOn;
                AudioManager.MusicOn = AudioManager.SoundOn;
                AudioManager.PlayButtonPress();
                if (AudioManager.SoundOn)
                {
                    this.soundBtn.AddTexture("sndOn", sndOn);
                    this.soundBtn.RemoveTexture("sndOff");
                }
                else
                {
                    this.soundBtn.AddTexture("sndOff", sndOff);
                    this.soundBtn.RemoveTexture("sndOn");
                }
            };

            // The starting image matches the current sound setting, which may have been changed
            // elsewhere, such as on the pause screen.
            if (AudioManager.SoundOn)
            {
                this.soundBtn.AddTexture("sndOn", sndOn);
                this.soundBtn.RemoveTexture("sndOff");
            }
            else
            {
                this.soundBtn.AddTexture("sndOff", sndOff);
                this.soundBtn.RemoveTexture("sndOn");
            }
            ui.AddElement(this.soundBtn);
        }

        /// <summary>
        /// On exit
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();

            // Elements are removed before the resource group is unloaded, and OnEnter creates them
            // again on the next visit.
            ui.RemoveAllElements();

            // remove all resource
            ToolKit.ResourceManager.UnloadResourceGroup(ResourceGroup);
            AudioManager.StopBGMusic();
        }

        /// <summary>
        /// Draw the backdrop of world and UI.
        /// </summary>
        /// <param name="timeElapsed">Time between two frames</param>
        public override void Draw(TimeSpan timeElapsed)
        {
            base.Draw(timeElapsed);

            // The lite banner sits flush with the bottom-right corner of the screen.
            ToolKit.Graphics.DrawTexture(lite_, new Vector2(ToolKit.Graphics.ScreenWidth - lite_.Width,
                                                            ToolKit.Graphics.ScreenHeight - lite_.Height));
        }

        public override void Update(TimeSpan timeElapsed)
        {
            base.Update(timeElapsed);

            if (GameData.IsTestingMenu)
            {
                // The timer counts Update calls, not seconds, and is reset to 30 after each switch
                // so that a later return waits again.
                testingTimer_--;
                if (testingTimer_ <= 0)
                {
                    WolfGameApplication.Instance.SetScreen(LevelSelectScreen.Instance);
                    testingTimer_ = 30;
                }
            }
        }
    }
}
