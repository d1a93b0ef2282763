/*
 * Comic page for a bonus puff type. It slides in from the right edge, waits for a tap, then slides
 * out to the left and removes itself. OnEnter picks the image from BonusPuffType, which must be
 * set beforehand, and places the panel just off screen. Update eases the panel in and out, while
 * Draw and OnMouseClick set the flags that drive it.
 */
using System;
using TDCore;
using TDGUI;
using TDMaths;

namespace wolfpuff
{
    class PuffComicScreen : Screen
    {
        public static readonly PuffComicScreen Instance = new PuffComicScreen();

        private TextureElement bg;

        public PuffType BonusPuffType;

        private UIPanel bgPanel;

        private bool removingScreen;
        private bool hasDrawnOnce;

        public override String ResourceGroup { get { return "PuffComicScreen"; } }

        public PuffComicScreen()
        {
        }

        public override void Update(TimeSpan timeElapsed)
        {
            base.Update(timeElapsed);

            // Movement waits until the first Draw after OnEnter has run.
            if (!hasDrawnOnce)
                return;

            if (!removingScreen)
            {
                if (bgPanel.Position.X != 0)
                {
                    // Each step covers ten times the frame time's share of the remaining distance,
                    // capped at 200. From x = 800 at 0.033 s per frame, -200 * 0.33 gives x = 734,
                    // and the steps shrink as the panel nears 0.
                    float dist = 0 - bgPanel.Position.X;
                    if (dist < 0 && dist < -200)
                        dist = -200;
                    dist *= (float)(timeElapsed.TotalSeconds * 10);
                    bgPanel.Position = new Vector2(bgPanel.Position.X + dist, 0);
                }
            }
            else
            {
                // The exit target is 20 pixels beyond a full screen width to the left; once the
                // panel is within one pixel of it, the screen removes itself.
                float bgPanelXEndPosition = -ToolKit.Graphics.ScreenWidth - 20;
                if (bgPanel.Position.X > bgPanelXEndPosition + 1)
                {
                    float dist = bgPanelXEndPosition - bgPanel.Position.X;
                    if (dist < 0 && dist < -200)
                        dist = -200;
                    dist *= (float)(timeElapsed.TotalSeconds * 10);
                    bgPanel.Position = new Vector2(bgPanel.Position.X + dist, 0);
                }
                else
                    WolfGameApplication.Instance.RemoveScreen(PuffComicScreen.Instance);
            }
        }

        public override void Draw(TimeSpan timeElapsed)
        {
            base.Draw(timeElapsed);
            hasDrawnOnce = true;
        }

        public override bool OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            removingScreen = true;
            return true;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Both flags are reset because the single instance is reused for every showing.
            removingScreen = false;

            ui.RemoveAllElements();

            switch (BonusPuffType)
            {
                case PuffType.FIRE:
                    bg = new TextureElement(ResourceGroup, "images/preview/stry-chilly.jpg");
                    break;
                case PuffType.ICE:
                    bg = new TextureElement(ResourceGroup, "images/preview/stry-ice.jpg");
                    break;
                case PuffType.SMELLY:
                    bg = new TextureElement(ResourceGroup, "images/preview/stry-onion.jpg");
                    break;
                default:
                    bg = new TextureElement(ResourceGroup, "images/preview/win-screen.png");
                    break;
            }

            bgPanel = new UIPanel();
            bgPanel.Position = new Vector2(ToolKit.Graphics.ScreenWidth, 0);
            bgPanel.AddTexture("bg", bg);
            bgPanel.Width = bg.Width;
            bgPanel.Height = bg.Height;

            ui.AddElement(bgPanel);

            hasDrawnOnce = false;
        }
    }
}
