/*
 * Help screen that shows help-onion.png, reachable through its shared Instance.
 */
namespace wolfpuff
{
	class SmellyHelpScreen : HelpScreen
	{
		public static SmellyHelpScreen Instance = new SmellyHelpScreen();

		public SmellyHelpScreen()
			: base("help-onion.png")
		{
		}

	}
}
