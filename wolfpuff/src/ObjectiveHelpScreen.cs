/*
 * Help page that shows the objective image through the base HelpScreen and draws the centred title
 * Objective at (408, 95) on top of it.
 */
using System;
using TDMaths;
using TDCore;

namespace wolfpuff
{
    class ObjectiveHelpScreen : HelpScreen
    {
        public static ObjectiveHelpScreen Instance = new ObjectiveHelpScreen();

        public ObjectiveHelpScreen()
            : base("help-objective.png")
        {
        }

        public override void Draw(TimeSpan timeElapsed)
        {
            base.Draw(timeElapsed);
            ToolKit.Graphics.DrawText("Objective", gold, textFont, 408, 95, FontAlignment.Center);
        }
    }
}
