/*
 * Draws Text in FontColor, passing the label's absolute centre as the text coordinates, after the
 * usual background and children, and only when both Text and Font are set.
 */
using System;
using TDCore;
using TDMaths;

namespace TDGUI
{
    public class UILabel : UIElement
    {
        public string Text;
        public Font Font;
        public Color FontColor = Color.White;

        public UILabel()
        {
        }

        public override void Draw(TimeSpan timeElapsed)
        {
            base.Draw(timeElapsed);
            if (Text != null && Font != null)
            {
                TDCore.ToolKit.Graphics.DrawText(Text, FontColor, Font, (int)AbsCenter.X, (int)AbsCenter.Y);
            }
        }
    }
}
