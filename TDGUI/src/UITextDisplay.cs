using System;
using System.Collections.Generic;
using TDCore;
using TDMaths;

namespace TDGUI
{
    public enum Alignment
    {
        Left,
        Center,
        Right
    }

    public class UITextDisplay : UIElement
    {
        public string Text
        {
            get { return text_; }
            set
            {
                text_ = value;
            }
        }

        public Font Font;
        public Color Color;
        public int Padding = 5;
        public FontAlignment FontAlignment;

        private string text_ = "";
        private int scroll_;

        public UITextDisplay()
        {
        }

        public override void Draw(TimeSpan timeElapsed)
        {
            base.Draw(timeElapsed);

            int x = (int)(AbsPosition.X + Padding);
            // Padding applies on both sides: a width of 200 with padding 5 leaves 190 for text,
            // starting 5 from the left.
            int width = (int)(Width - 2 * Padding);
            List<string> strings = Wrap(Text, width);

            int y = (int)(AbsPosition.Y + Padding + scroll_);
            for (int i = 0; i < strings.Count; ++i)
            {
                TDCore.ToolKit.Graphics.DrawText(strings[i], Color, Font, x, y);
                // Uses integer division, so a font height of 13 advances each line by 13 + 6 = 19.
                y += Font.Height + Font.Height / 2;
            }
        }

        public List<string> Wrap(string text, int maxLength)
        {
            if (text.Length == 0)
            {
                return new List<string>();
            }

            string[] terms = text.Split(' ');
            List<string> lines = new List<string>();
            string currentText = "";
            float scalex = TDCore.ToolKit.Graphics.ScaleX;
            foreach (string term in terms)
            {
                int width = (int)(Font.GetTextWidth(currentText) / scalex);

                if (currentText.Length > 0 && (width > maxLength ||
                    width + Font.GetTextWidth(" " + term) / scalex > maxLength))
                {
                    lines.Add(currentText);
                    currentText = "";
                }
                if (currentText.Length > 0)
                {
                    currentText += " " + term;
                }
                else
                {
                    currentText += term;
                }
            }

            if (currentText.Length > 0)
            {
                lines.Add(currentText);
            }

            return lines;
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
        }
        public override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Reached only while the pointer is over this element.
            scroll_ += e.DeltaY;
        }
    }
}
