/*
 * Draws a panel of its own size: an optional filled background, then named texture elements, then
 * one line of text, then whatever the base element draws. Textures are stored by name in a
 * dictionary, and each one is drawn across the panel's whole rectangle. The text is drawn only
 * when it is non-empty and a font is set.
 */
using System;
using System.Collections.Generic;
using TDCore;
using TDGUI;
using static TDCore.ToolKit;
using TDMaths;

namespace wolfpuff
{
    public class UIPanel : UIElement
    {
        protected Font font_ = null;

        /// <summary>
        /// Textures are drawn in the dictionary's enumeration order, which the type does not
        /// promise to match the order they were added.
        /// </summary>
        protected Dictionary<string, TextureElement> textures_;

        protected string text_;
        protected Color textColor_;
        protected Vector2 textPos_;

        protected bool background_;
        public UIPanel()
            : this(64, 64)
        {
            // The parameterless form has no background; the sized constructor leaves the flag as
            // the default false too.
            background_ = false;
        }

        public UIPanel(float width, float height)
        {
            Width = width;
            Height = height;
            textures_ = new Dictionary<string, TextureElement>();
            text_ = "";
            // The default background colour has alpha 128, so it blends half over whatever is
            // beneath it. It is only used when Background is true.
            backgroundColor_ = new Color(0, 32, 64, 128);
            textColor_ = new Color(255, 255, 255, 255);
        }

        public string Text
        {
            get { return text_; }
            // Draw reads Length on this text, so assigning null makes the next Draw throw; the
            // constructor starts it as empty for this reason.
            set { text_ = value; }
        }

        public Font Font
        {
            get { return font_; }
            set { font_ = value; }
        }

        public Vector2 TextPosition
        {
            get { return textPos_; }
            set { textPos_ = value; }
        }

        public Color TextColor
        {
            get { return textColor_; }
            set { textColor_ = value; }
        }

        public void AddTexture(string name, TextureElement texture)
        {
            // A name already in use is ignored, so calling AddTexture again never replaces an
            // existing texture.
            if (textures_.ContainsKey(name))
            {
                return;
           }
            textures_.Add(name, texture);
        }

        public void RemoveTexture(string name)
        {
            if (textures_.ContainsKey(name))
            {
                textures_.Remove(name);
            }
        }

        public TextureElement Texture(string name)
        {
            if (textures_.ContainsKey(name))
            {
                return textures_[name];
            }
            // An unknown name gives null rather than throwing.
            return null;
        }

        public void ClearTextures()
        {
            textures_.Clear();
        }

        public override void Draw(TimeSpan timeElapsed)
        {
            // draw background
            if (background_)
            {
                Graphics.FillRectangle(backgroundColor_, (int)AbsPosition.X, (int)AbsPosition.Y, (int)Width, (int)Height);
            }
            // draw textures
            foreach (KeyValuePair<string, TextureElement> pair in textures_)
            {
                // Each texture element gets the panel's absolute rectangle with values truncated
                // to whole pixels, e.g. X 10.7 draws at 10.
                pair.Value.Draw((int)AbsPosition.X, (int)AbsPosition.Y, (int)Width, (int)Height);
            }

            // draw text
            if (text_.Length > 0 && font_ != null)
            {
                // The offset is added before truncation, e.g. 10.6 + 5.6 gives 16.2, drawn at 16.
                Graphics.DrawText(text_, textColor_, font_, (int)(AbsPosition.X + textPos_.X), (int)(AbsPosition.Y + textPos_.Y));
            }
            // Base drawing runs last, so anything it renders lands on top of this panel's
            // background, textures and text.
            base.Draw(timeElapsed);
        }

        public bool Background
        {
            get
            {
                return background_;
            }
            set
            {
                background_ = value;
            }
        }
    }
}
