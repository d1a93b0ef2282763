using System;
using Microsoft.WindowsCE.Forms;
using TDCore;
using TDGUI;
using TDMaths;

namespace wolfpuff
{
    /// <summary>
    /// Pause screen mainly contains the(audio, graphics, number of puffs) options
    /// </summary>
    class PauseScreen : Screen
    {
        /// <summary>
        /// Singleton implementation
        /// </summary>
        public static readonly PauseScreen Instance = new PauseScreen();

        /// <summary>
        /// Buttons and others
        /// </summary>
        private UIButton restartBtn, returnBtn, homeBtn, quitBtn;
        private UIButton helpBtn;
        private UIPanel modeBtn;
        private UIPanel soundBtn;

        /// <summary>
        /// Texture options for creating texture
        /// </summary>
        public enum TextureOption
        {
            None,
            ColorKey,
            Alpha
        };

        /// <summary>
        /// Resource group used by this screen
        /// </summary>
        public override String ResourceGroup { get { return "PauseScreen"; } }

        /// <summary>
        /// On enter
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            //Static elements
            CreateTexture("paused-bg.png", TextureOption.ColorKey)// PAUSE BACKGROUND
                .AbsCenter = new Vector2(400, 240);
            CreateTexture("tap-to-resume.png", TextureOption.Alpha)//RESUME TEXT
                .AbsPosition = new Vector2(400, 432);
            CreateTexture("graphics.png", TextureOption.Alpha)// GRAPHICS
                .AbsPosition = new Vector2(307, 108);
            CreateTexture("playmode.png", TextureOption.Alpha)// PLAY MODE
                .AbsPosition = new Vector2(275, 37);
            CreateTexture("music.png", TextureOption.Alpha)// MUSIC
                .AbsPosition = new Vector2(329, 180);
            CreateTexture("paused-sound.png", TextureOption.Alpha)// SOUND
                .AbsPosition = new Vector2(322, 252);
            // Toggles
            int x = 442;
            CreateToggleButton("on.png", "off.png",//music
                AudioManager.MusicOn, x, 157).Click +=
                delegate(Object o, MouseEventArgs e)
                {
                    // The toggle's own click handler runs first, since it is attached when the
                    // panel is made, so the ID read here is already the new state: "1" means the
                    // first image (on).
                    AudioManager.MusicOn = ((UIElement)o).ID == "1";
                };
            CreateToggleButton("on.png", "off.png",//sound
                AudioManager.SoundOn, x, 229).Click +=
                delegate(Object o, MouseEventArgs e)
                {
                    AudioManager.SoundOn = ((UIElement)o).ID == "1";
                };
            CreateToggleButton("tap.png", "mic.png",//play mode
                GameScreen.Instance.CtrlMode == GameScreen.ControlMode.Tap, x, 13).Click +=
                delegate(Object o, MouseEventArgs e)
                {
                    // "1" is the tap image, so any other state means blow control.
                    GameScreen.Instance.CtrlMode = ((UIElement)o).ID == "1" ? GameScreen.ControlMode.Tap : GameScreen.ControlMode.Blow;
                };
            CreateToggleButton("high.png", "low.png",//quality
                GameScreen.Instance.World.IsHighQualityGraphics, x, 84).Click +=
                delegate(Object o, MouseEventArgs e)
                {
                    GameScreen.Instance.World.IsHighQualityGraphics = ((UIElement)o).ID == "1";
                };
            // Help button 
            CreateButton("help.png", "help-click.png",//help
                256, 326).Click +=
            delegate(Object o, MouseEventArgs e)
            {
                // The first help page depends on the current control mode; the pages after it are
                // always the same.
                HelpScreenSequence helpSequence = new HelpScreenSequence();
                if (GameScreen.Instance.CtrlMode == GameScreen.ControlMode.Tap)
                {
                    helpSequence.AddHelpScreen(TapHelpScreen.Instance);
                }
                else
                {
                    helpSequence.AddHelpScreen(BlowHelpScreen.Instance);
                }
                helpSequence.AddHelpScreen(ObjectiveHelpScreen.Instance);
                helpSequence.AddHelpScreen(UIHelpScreen.Instance);
                helpSequence.AddHelpScreen(WindHelpScreen.Instance);
                helpSequence.AddHelpScreen(FireHelpScreen.Instance);
                HelpScreen.Show(helpSequence);
            };
            // Restart
            CreateButton("restart.png", "restart-click.png",//restart
                513, 318).Click +=
            delegate(Object o, MouseEventArgs e)
            {
                // The world is rebuilt before switching, so the restart begins from a new world
                // and not from the paused one.
                GameScreen.Instance.CreateWorld();
                WolfGameApplication.Instance.SetScreen(GameScreen.Instance);
            };
            // Return
            CreateButton("mainmenu.png", "mainmenu-click.png",//Main Menu
                380, 313).Click +=
            delegate(Object o, MouseEventArgs e)
            {
                WolfGameApplication.Instance.SetScreen(LevelSelectScreen.Instance);
            };
        }

        /// <summary>
        /// On mouse up
        /// </summary>
        /// <param name="e">Parameters of the event</param>
        /// <returns>Bool: Event processed by UI</returns>
        public override Boolean OnMouseUp(MouseEventArgs e)
        {
            // Taps the UI does not handle close the pause screen, so tapping anywhere else resumes
            // the game.
            if (base.OnMouseUp(e)) return true;

            // Default behaviour
            WolfGameApplication.Instance.RemoveScreen(PauseScreen.Instance);

            return true;
        }

        /// <summary>
        /// Create a static (not clickable) image
        /// </summary>
        /// <param name="image1Path">Image file in the pause folder</param>
        /// <param name="option">How transparency is handled</param>
        /// <returns>Panel holding the image</returns>
        public UIPanel CreateTexture(string image1Path, TextureOption option)
        {
            image1Path = "images/ingame/paused/" + image1Path;
            // Only the Alpha option asks for alpha loading; ColorKey and None load without it, and
            // ColorKey also gets the configured key colour.
            TextureElement image = new TextureElement(ResourceGroup, image1Path, option == TextureOption.Alpha);
            if (option == TextureOption.ColorKey)
            {
                image.Texture.ColorKey = Config.Drawing.ColorKey;
            }
            UIPanel panel = new UIPanel(image.Width, image.Height);
            panel.AddTexture("1", image);
            // Disabled so the image takes no taps and they pass through to the tap-to-resume
            // behaviour.
            panel.IsEnable = false;
            ui.AddElement(panel);
            return panel;
        }

        /// <summary>
        /// Create a button
        /// </summary>
        /// <param name="image1Path">Image when up</param>
        /// <param name="image2Path">Image when pressed</param>
        /// <param name="x">Position x</param>
        /// <param name="y">Position y</param>
        /// <returns>The button</returns>
        public UIButton CreateButton(string image1Path, string image2Path, int x, int y)
        {
            image1Path = "images/ingame/paused/" + image1Path;
            image2Path = "images/ingame/paused/" + image2Path;
            TextureElement upImage = new TextureElement(ResourceGroup, image1Path, true);
            TextureElement downImage = new TextureElement(ResourceGroup, image2Path, true);
            UIButton button = new UIButton(upImage, downImage);
            button.Position = new Vector2(x, y);
            ui.AddElement(button);
            return button;
        }

        /// <summary>
        /// Create a button that switches between two images, ID is "1" or "2"
        /// </summary>
        /// <param name="image1Path">Image of the first state</param>
        /// <param name="image2Path">Image of the second state</param>
        /// <param name="state">True to start in the first state</param>
        /// <param name="x">Position x</param>
        /// <param name="y">Position y</param>
        /// <returns>The toggle button</returns>
        public UIPanel CreateToggleButton(string image1Path, string image2Path, bool state, int x, int y)
        {
            image1Path = "images/ingame/paused/" + image1Path;
            image2Path = "images/ingame/paused/" + image2Path;
            TextureElement image1 = new TextureElement(ResourceGroup, image1Path, true);
            TextureElement image2 = new TextureElement(ResourceGroup, image2Path, true);
            // The panel is sized from the first image, so both images should share the same size.
            UIPanel panel = new UIPanel(image1.Width, image1.Height);
            if (state)
            {
                panel.AddTexture("1", image1);
                // ID records which image is showing; the click handlers outside this method read
                // it to learn the new state.
                panel.ID = "1";
            }
            else
            {
                panel.AddTexture("2", image2);
                panel.ID = "2";
            }
            panel.Position = new Vector2(x, y);
            panel.Click += delegate(Object o, MouseEventArgs e)
            {
                AudioManager.PlayButtonPress();
                // One image is removed and the other added, so the panel only ever holds one
                // texture.
                if (panel.ID == "1")
                {
                    panel.ID = "2";
                    panel.RemoveTexture("1");
                    panel.AddTexture("2", image2);
                }
                else
                {
                    panel.ID = "1";
                    panel.RemoveTexture("2");
                    panel.AddTexture("1", image1);
                }
            };
            ui.AddElement(panel);
            return panel;
        }
    }
}
