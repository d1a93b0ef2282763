/*
 * Help screen that shows help-ice-cream.png, reachable through its shared Instance.
 */
namespace wolfpuff
{
	class IceHelpScreen : HelpScreen
	{
		public static IceHelpScreen Instance = new IceHelpScreen();

		public IceHelpScreen()
			: base("help-ice-cream.png")
		{

		}

	}
}
