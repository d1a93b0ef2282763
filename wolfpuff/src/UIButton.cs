/*
 * A two-image push button. Pressing swaps the up image, stored under key btnUp, for the down image
 * under btnDn, and releasing or leaving swaps them back. A click also plays the button sound.
 */
using TDGUI;
using TDCore;

namespace wolfpuff
{
    public class UIButton : UIPanel
    {
        TextureElement btnUp;
        TextureElement btnDown;

        public UIButton(TextureElement btnUpImage, TextureElement btnDownImage)
            :base()
        {
            btnUp = btnUpImage;
            btnDown = btnDownImage;
            AddTexture("btnUp", btnUp);

            // The button's size comes from the up image alone.
            Width = btnUp.Width;
            Height = btnUp.Height;
        }

        public override void OnClick(MouseEventArgs e)
        {
            base.OnClick(e);
            AudioManager.PlayButtonPress();
        }

        public override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            AddTexture("btnUp", btnUp);
            RemoveTexture("btnDn");
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            AddTexture("btnUp", btnUp);
            RemoveTexture("btnDn");
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            AddTexture("btnDn", btnDown);
            RemoveTexture("btnUp");
        }
    }
}
