/*
 * Base for the game's screens. It passes updates, drawing and mouse input to its UIManager and
 * draws an optional background at the top-left, beneath the UI. After everything else is drawn, it
 * fades the screen in from black. On exit it unloads the background from the General group, clears
 * the UI and unloads the group that the subclass names in ResourceGroup.
 */
using System;

using TDCore;
using static TDCore.ToolKit;
using TDWM6;
using TDGUI;
using TDMaths;

namespace wolfpuff
{
    abstract internal class Screen : ScreenBase
    {
        /// <summary>
        /// Static, so every screen shares the fonts fetched by the most recent Init.
        /// </summary>
        protected static Font numFont;
        protected static Font textFont;

        // ui
        public UIManager ui = new UIManager();
        protected Texture bgTexture_;
        /// <summary>
        /// Setting FadeTimer to MaxFadeTimer starts a fade, and PostDraw counts it down to zero.
        /// </summary>
        public float FadeTimer = 0;
        public float MaxFadeTimer = 1;
        public abstract string ResourceGroup
        {
            get;
        }
        protected Screen() : base() { }

        public override void Init(ApplicationBase game)
        {
            base.Init(game);
            numFont = FontManager.Instance.NumberFont;
            textFont = FontManager.Instance.TextFont;
        }

        public override void Update(TimeSpan timeElapsed)
        {
            base.Update(timeElapsed);
            ui.Update(timeElapsed);
        }

        public override void Draw(TimeSpan timeElapsed)
        {
            base.Draw(timeElapsed);
            if (bgTexture_ != null)
            {
                Graphics.DrawTexture(bgTexture_, 0, 0);
            }
            ui.Draw(timeElapsed);
        }

        public override void PostDraw(TimeSpan timeElapsed)
        {
            base.PostDraw(timeElapsed);
            if (FadeTimer > 0)
            {
                FadeTimer -= (float)timeElapsed.TotalSeconds;
                // Alpha is the remaining fraction times 255: with MaxFadeTimer 1 and 0.5 left, the
                // overlay has alpha 127.
                byte alpha = (byte)(MathHelper.Clamp(FadeTimer / MaxFadeTimer, 0, 1) * 255);
                Graphics.FillRectangle(new Color(0, 0, 0, alpha), 0, 0, Graphics.ScreenWidth, Graphics.ScreenHeight);
            }
        }

        public override bool OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // The base result is ignored; the UI's answer decides whether the event counts as
            // handled.
            return ui.OnMouseDoubleClick(e);
        }

        public override bool OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            return ui.OnMouseDown(e);
        }

        public override bool OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            return ui.OnMouseUp(e);
        }

        public override bool OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            return ui.OnMouseMove(e);
        }

        public override void OnExit()
        {
            base.OnExit();
            // unload the bgTexture since we loaded it with ResourceGroup General
            if (bgTexture_ != null)
            {
                ResourceManager.Unload(TDCore.ResourceGroup.General, bgTexture_);
                // Clearing the field afterwards stops Draw from using the unloaded texture.
                bgTexture_ = null;
            }
            ui.RemoveAllElements();
            ResourceManager.UnloadResourceGroup(ResourceGroup);
        }

        protected void LoadBackground(string fileName, bool isAlpha)
        {
            bgTexture_ = ResourceManager.Load<Texture>(TDCore.ResourceGroup.General, fileName, isAlpha);
        }

        protected static Color darkPurple = new Color(135, 48, 129);
        protected static Color gold = new Color(253, 221, 64);
        protected static Color yellow = new Color(252, 243, 0);
    }
}
