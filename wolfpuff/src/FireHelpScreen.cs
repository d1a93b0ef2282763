/*
 * A help screen that shows a single image, exposed through a static shared instance.
 */
using TDCore;
using TDGUI;
using TDMaths;

namespace wolfpuff {
    class FireHelpScreen : HelpScreen {
        public static FireHelpScreen Instance = new FireHelpScreen();

        public FireHelpScreen()
            : base("help-chilly.png") {
        }
    }
}
