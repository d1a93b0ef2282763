/*
 * Provides the wind help page as a single shared instance.
 */
namespace wolfpuff {
    class WindHelpScreen : HelpScreen
    {
        public WindHelpScreen() : base("help-wind.png")
        {
        }

        public static WindHelpScreen Instance = new WindHelpScreen();
    }
}
