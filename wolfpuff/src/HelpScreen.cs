/*
 * Runs a chain of tap-to-advance help pages. Show links the screens of a sequence into a singly
 * linked list and adds the first one. Each tap removes the current page and adds its successor.
 * Each page draws a full-screen background with a color-keyed help image on top.
 */
using System;
using TDCore;
using TDMaths;
using TDGUI;

namespace wolfpuff
{
    abstract class HelpScreen : Screen
    {
        /// <summary>
        /// Set by Show; null marks the last page.
        /// </summary>
        public HelpScreen NextHelpScreen;

        public HelpScreen(string helpTextureFilename)
        {
            helpTextureFilename_ = helpTextureFilename;
        }

        /// <summary>
        /// The current page is removed before its successor is added, so pages replace one another;
        /// the tap is always reported as handled.
        /// </summary>
        public override bool  OnMouseDown(MouseEventArgs e)
        {
        	base.OnMouseDown(e);
            AudioManager.PlayButtonPress();
            WolfGameApplication.Instance.RemoveScreen(this, true);
            if (NextHelpScreen != null)
            {
                WolfGameApplication.Instance.AddScreen(NextHelpScreen);
            }
            return true;
        }

        public static void Show(HelpScreenSequence screenSequence)
        {
            if (screenSequence.helpScreens.Count > 0)
            {
                // With three screens this links 0 to 1 and 1 to 2, and screen 2 then gets null,
                // which clears any link left by an earlier sequence.
                for (int index = 0; index < screenSequence.helpScreens.Count - 1; index++)
                {
                    screenSequence.helpScreens[index].NextHelpScreen = screenSequence.helpScreens[index + 1];
                }
                screenSequence.helpScreens[screenSequence.helpScreens.Count - 1].NextHelpScreen = null;
                WolfGameApplication.Instance.AddScreen(screenSequence.helpScreens[0]);
            }
        }

        public override void OnEnter()
        {
        	base.OnEnter();

            helpBg = new TextureElement(ResourceGroup, Config.IngameImageFolderName + "help/help-bg.png", true);
            helpTexture = new TextureElement(ResourceGroup, Config.IngameImageFolderName + "help/" + helpTextureFilename_, false);

            UIPanel panel = new UIPanel();
            panel.AddTexture("bg", helpBg);
            panel.Width = 800;
            panel.Height = 480;
            ui.AddElement(panel);

            helpTexture.Texture.ColorKey = Config.Drawing.ColorKey;

            panel = new UIPanel();
            panel.AddTexture("bg", helpTexture);
            panel.Width = helpTexture.Width;
            panel.Height = helpTexture.Height;
            panel.Position = new Vector2(90, 130);
            ui.AddElement(panel);
        }

        public override void Update(TimeSpan timeElapsed)
        {
            base.Update(timeElapsed);

            // In menu-testing mode a synthetic tap on each update moves through the pages without
            // input.
            if (GameData.IsTestingMenu) {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 0, 0, 0, 0, 0, 0));
            }
        }

        public override string ResourceGroup
        {
            get { return "HelpScreen"; }
        }

        private TextureElement helpBg;
        private TextureElement helpTexture;
        private string helpTextureFilename_;
    }
}
