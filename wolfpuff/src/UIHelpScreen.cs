using TDCore;
using TDMaths;

namespace wolfpuff
{
    /// <summary>
    /// Shared single instance, built when the class is first used.
    /// </summary>
    class UIHelpScreen : HelpScreen
    {
        public static UIHelpScreen Instance = new UIHelpScreen();
        
        public UIHelpScreen() :
            base("help-last.png")
        {
        }
    }
}
