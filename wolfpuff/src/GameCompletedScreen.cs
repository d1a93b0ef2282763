/*
 * End-of-game screen: entering it loads the win background, Draw places five lines of thanks over
 * the base screen, and any mouse click returns to the main menu.
 */
using System;
using TDCore;
using TDMaths;

namespace wolfpuff
{
    class GameCompletedScreen : Screen
    {
        public static readonly GameCompletedScreen Instance = new GameCompletedScreen();

        public override string ResourceGroup
        {
            get
            {
                return "GameCompletedScreen";
            }
        }
        public GameCompletedScreen()
        {
        }

        public override void Draw(TimeSpan timeElapsed)
        {
            base.Draw(timeElapsed);
            // All lines share x = 365 and step down 35 pixels each, from 75 to 215.
            ToolKit.Graphics.DrawText("Mrs Wolf", Color.White, textFont, 365, 75);
            ToolKit.Graphics.DrawText("and her puppies,", Color.White, textFont, 365, 110);
            ToolKit.Graphics.DrawText("are grateful to you", Color.White, textFont, 365, 145);
            ToolKit.Graphics.DrawText("for the", Color.White, textFont, 365, 180);
            ToolKit.Graphics.DrawText("sumptuous meal!", Color.White, textFont, 365, 215);
        }

        public override bool OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            WolfGameApplication.Instance.SetScreen(MainMenuScreen.Instance);
            return true;
        }
        public override void OnEnter()
        {
            base.OnEnter();
            // The background is loaded on each entry rather than in the constructor, so it is
            // fetched only when the screen is shown.
            LoadBackground("images/preview/win-screen.png", false);
        }

    }
}
