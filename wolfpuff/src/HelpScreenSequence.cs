/*
 * Keeps an ordered list of help screens, appended in call order and emptied by Clear.
 */
using System.Collections.Generic;

namespace wolfpuff
{
    class HelpScreenSequence
    {
        internal List<HelpScreen> helpScreens = new List<HelpScreen>();
        public void AddHelpScreen(HelpScreen screen)
        {
            helpScreens.Add(screen);
        }
        public void Clear()
        {
            helpScreens.Clear();
        }
    }
}
