/*
 * Overlay telling the player that every pig is beaten and pointing to the full version. The base
 * overlay is drawn first, so the two yellow and two white lines of text appear on top of it.
 */
using System;
using TDCore;
using TDMaths;

namespace wolfpuff
{
    class BuyFullVersionScreen : OverlayMenuScreen
    {
        public static readonly BuyFullVersionScreen Instance = new BuyFullVersionScreen();

        public override void Draw(TimeSpan timeElapsed)
        {
            base.Draw(timeElapsed);
            //Draw text
            ToolKit.Graphics.DrawText("All pigs conquered.", Screen.yellow, Screen.numFont, 260, 100);
            ToolKit.Graphics.DrawText("To kill more pigs,", Screen.yellow, Screen.numFont, 260, 140);
            ToolKit.Graphics.DrawText("Get the", Color.White, Screen.textFont, 345, 185);
            ToolKit.Graphics.DrawText("FULL VERSION!", Color.White, Screen.textFont, 300, 220);
        }

    }
}
