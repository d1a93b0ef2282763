/*
 * A single-line text field that appends each typed character, removes the last one on backspace
 * and keeps the cursor after the last character. Every Text change resets CursorIndex to the end
 * of the text. That recomputes the cursor's screen x and how far the text must shift left to keep
 * the cursor inside the box. Draw then paints the shifted text and a cursor line that blinks every
 * 500 ms.
 */
using System;
using System.Collections.Generic;
using TDCore;
using TDMaths;

namespace TDGUI
{
    public class UITextBox : UIElement
    {
        /// <summary>
        /// Starts empty rather than null, so Length and Remove in OnKeyPress work before any text
        /// is set.
        /// </summary>
        private string text_ = "";
        public string Text
        {
            get { return text_; }
            set
            {
                text_ = value;
                CursorIndex = text_.Length;
            }
        }
        public Font Font;
        public Color ForegroundColor = Color.Black;
        
        private int cursorHeight_;
        private int cursorY_;
        private int cursorX_;
        private int cursorOffset_;
        
        private int cursorIndex_;
        /// <summary>
        /// The cursor x is worked out in screen space. The font width is divided by
        /// Graphics.ScaleX. Font is read without a check whenever the index is above 0. Once the
        /// cursor passes Width minus 2, the text shifts left by the overflow, and back once the text
        /// fits again. Example: x at 0, width 100, text 110 wide gives an offset of 12.
        /// </summary>
        public int CursorIndex
        {
            get { return cursorIndex_; }
            set
            {
                cursorIndex_ = value;
                cursorX_ = (int)(AbsPosition.X);
                if (CursorIndex > 0)
                {
                    cursorX_ += (int)(Font.GetTextWidth(Text.Substring(0, CursorIndex)) / TDCore.ToolKit.Graphics.ScaleX);
                }
                float maxX = AbsPosition.X + Width - 2;
                if (cursorX_ > maxX)
                {
                    cursorOffset_ = (int)(cursorX_ - maxX);
                }
                else
                {
                    cursorOffset_ = 0;
                }
            }
        }

        public override float Height 
        {
            get
            {
                return base.Height;
            }
            set
            {
                base.Height = value;
                // Example: a height of 30 gives a cursor 24 high, starting 6 below the top. Draw
                // overwrites both values with 75% of the height from the top edge whenever it
                // shows the cursor.
                cursorHeight_ = (int)(0.8 * value);
                cursorY_ = (int)(AbsPosition.Y + (0.2 * value));
            }
        }

        private bool isDrawingCursor_;
        private int timer_;
        private int textOffset_;

        public UITextBox()
        {
        }

        public override void Init()
        {
            base.Init();
            // Placing the cursor reads AbsPosition, so for a child this relies on AddChild having
            // set Parent before Init.
            CursorIndex = 0;
        }

        public override void Draw(TimeSpan timeElapsed)
        {
            base.Draw(timeElapsed);
            // Fills the box whatever DrawBackgroundFlag says, then draws the text shifted left by
            // cursorOffset_.
            TDCore.ToolKit.Graphics.FillRectangle(BackgroundColor, (int)AbsPosition.X, (int)AbsPosition.Y, (int)Width, (int)Height);
            TDCore.ToolKit.Graphics.DrawText(Text, ForegroundColor, Font, (int)AbsPosition.X - cursorOffset_, (int)AbsPosition.Y);

            // Adds only the milliseconds component of each frame's time. At 16 ms per frame the
            // total reaches 512 on the 32nd frame, which toggles the cursor and restarts the count
            // from 0.
            timer_ += timeElapsed.Milliseconds;
            if (timer_ >= 500)
            {
                timer_ = 0;
                isDrawingCursor_ = !isDrawingCursor_;
            }

            if (isDrawingCursor_)
            {
                cursorY_ = (int)AbsPosition.Y;
                cursorHeight_ = (int)(Height * 0.75f);
                TDCore.ToolKit.Graphics.DrawLine(ForegroundColor, cursorX_ - cursorOffset_, cursorY_, cursorX_ - cursorOffset_, cursorY_ + cursorHeight_);
            }
        }

        public override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            // Character 8 is backspace; any other character, control characters included, is
            // appended.
            if (e.KeyChar == 8)
            {
                if (Text.Length > 0)
                {
                    Text = Text.Remove(Text.Length - 1, 1);
                }
            }
            else
            {
                Text += e.KeyChar;
            }


        }
    }
}
