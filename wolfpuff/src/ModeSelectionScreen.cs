/*
 * A screen that, on entry, builds a background panel and two image buttons for choosing tap or
 * blow control. Picking a mode removes this screen and then sets the game screen's control mode.
 * During automatic menu testing, every update picks tap, so the screen closes without input.
 */
using System;
using TDCore;
using static TDCore.ToolKit;
using TDMaths;

namespace wolfpuff {
    class ModeSelectionScreen : Screen {
        public static readonly ModeSelectionScreen Instance = new ModeSelectionScreen ();

        /// <summary>
        /// Group name under which this screen's textures are loaded.
        /// </summary>
        public override string ResourceGroup {
            get {
                return "ModeSelectionScreen";
            }
        }

        TextureElement bgTexture;
        TextureElement blowModeTexture;
        TextureElement tapModeTexture;

		public override void OnEnter() {
            base.OnEnter();
            bgTexture = new TextureElement(ResourceGroup, "images/ingame/help/help-bg.png", true);
            blowModeTexture = new TextureElement(ResourceGroup, "images/ingame/help/blow-mode.png",false);
            tapModeTexture = new TextureElement(ResourceGroup, "images/ingame/help/tap-mode.png",false);

            // Only the two button images get the color key; the background is drawn as is.
            blowModeTexture.Texture.ColorKey = Config.Drawing.ColorKey;
            tapModeTexture.Texture.ColorKey = Config.Drawing.ColorKey;

            UIPanel bgPanel = new UIPanel();
            bgPanel.AddTexture("bg",bgTexture);
            // The panel takes the background image's size.
            bgPanel.Width = bgTexture.Width;
            bgPanel.Height = bgTexture.Height;
            ui.AddElement(bgPanel);


            // The same texture serves both button states, so a press shows no separate image.
            UIButton tapModeButton = new UIButton(tapModeTexture, tapModeTexture);
            // The tap button sits on the left at x 90 and the blow button on the right at x 409,
            // both at y 137.
            tapModeButton.Position = new Vector2(90f,137.0f);
            tapModeButton.Click += delegate(object o, MouseEventArgs e) {
                SelectMode(GameScreen.ControlMode.Tap);
            };
            ui.AddElement(tapModeButton);

            UIButton blowModeButton = new UIButton(blowModeTexture, blowModeTexture);
            blowModeButton.Position = new Vector2(409.0f, 137.0f);
            blowModeButton.Click += delegate(object o, MouseEventArgs e) {
                SelectMode(GameScreen.ControlMode.Blow);
            };
            ui.AddElement(blowModeButton);
		}

        public void SelectMode(GameScreen.ControlMode controlMode) {
            // The screen is removed before the mode is applied.
            WolfGameApplication.Instance.RemoveScreen(ModeSelectionScreen.Instance, true);

            // Only Blow and Tap are handled; any other value leaves CtrlMode as it was.
            switch (controlMode) {
                case GameScreen.ControlMode.Blow:
                    GameScreen.Instance.CtrlMode = GameScreen.ControlMode.Blow;
                    break;
                case GameScreen.ControlMode.Tap:
                    GameScreen.Instance.CtrlMode = GameScreen.ControlMode.Tap;
                    break;
            }
        }

		public override void Draw(TimeSpan timeElapsed) {
			base.Draw (timeElapsed);

			// The prompt is centred on x 408.
			Graphics.DrawText("Choose your play mode",Screen.gold ,Screen.textFont, 408, 95, FontAlignment.Center);
		}

        public override void Update(TimeSpan timeElapsed) {
            base.Update(timeElapsed);

            // Each update in this mode selects tap, standing in for a player's click.
            if (GameData.IsTestingMenu) {
                SelectMode(GameScreen.ControlMode.Tap);
            }
        }
	}
}
