using System;
using TDCore;
using TDGUI;
using TDMaths;
using Microsoft.WindowsCE.Forms;

namespace wolfpuff
{
    /// <summary>
    /// Credits screen class
    /// </summary>
    class CreditsScreen : Screen
    {
        public static readonly CreditsScreen Instance = new CreditsScreen();

	// The button to go to the main menu
        private UIButton returnBtn;

        /// <summary>
        /// Resource group used by this screen
        /// </summary>
        public override String ResourceGroup { get { return "CreditsScreen"; } }

        /// <summary>
        /// On enter sequence
        /// </summary>
        public override void OnEnter()
        {
            // Call the parent function to setup the scene
            base.OnEnter();

            // Show background
            LoadBackground("images/preview/credit.png", false);

            // Add menu button
            returnBtn = new UIButton(
                new TextureElement(ResourceGroup, "images/LevelSelect/level-menu.png", true),
                new TextureElement(ResourceGroup, "images/LevelSelect/level-menu-click.png", true));
            // Placed at the bottom left, near where the menu buttons appear on the other screens.
            returnBtn.Position = new Vector2(20, 392);
            returnBtn.Click = delegate(Object o, MouseEventArgs e)
            {
                // Goes back by SetScreen, so the main menu runs OnEnter again and reloads its
                // resources.
                WolfGameApplication.Instance.SetScreen(MainMenuScreen.Instance);
            };
            ui.AddElement(returnBtn);
        }

        
    }
}
