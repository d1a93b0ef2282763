/*
 * Help screen for tapping mode: the base screen draws help-tap.png, then a gold title is written
 * over it.
 */
using System;
using TDCore;

namespace wolfpuff
{
    class TapHelpScreen : HelpScreen
    {
		public static readonly TapHelpScreen Instance = new TapHelpScreen();

        public TapHelpScreen() :
            base("help-tap.png")
        {
           
        }

        public override void Draw(TimeSpan timeElapsed)
        {
            // The base draw comes first so the title text lands on top of the image.
            base.Draw(timeElapsed);

            ToolKit.Graphics.DrawText("TAPPING MODE", Screen.gold, Screen.textFont, 270, 90);
        }
    }
}
