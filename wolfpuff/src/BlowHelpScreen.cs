/*
 * Help page for blowing mode: one shared instance shows the help-blow.png screen, with a gold
 * heading drawn over the base content.
 */
using System;
using TDCore;
using TDMaths;

namespace wolfpuff
{
    class BlowHelpScreen : HelpScreen
    {
        public static readonly BlowHelpScreen Instance = new BlowHelpScreen();
        public BlowHelpScreen() : base("help-blow.png") { }

        public override void Draw(TimeSpan timeElapsed)
        {
            base.Draw(timeElapsed);
            ToolKit.Graphics.DrawText("BLOWING MODE", Screen.gold, Screen.textFont, 270, 90);
        }
    }
}
