/*
 * Help screen that shows the image help-last.png, reachable through a shared static instance.
 */
using TDMaths;

namespace wolfpuff
{
    class BreathWindHelpScreen : HelpScreen
    {
        public static readonly BreathWindHelpScreen Instance = new BreathWindHelpScreen();

        public BreathWindHelpScreen()
            : base("help-last.png")
        {
        }
    }
}
