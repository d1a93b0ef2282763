/*
 * Radio-style image buttons. Each UIOptionButton registers itself in a shared UIOptionGroup.
 * Toggling one on swaps it to its selected image and resets every other button in the group to
 * unselected. Clicking a button that is already on turns it off, so a group can end with none
 * selected. Setting jumpTimes starts a series of hops around the last set position that get lower
 * and quicker, and they begin only after the first draw.
 */
using TDCore;
using TDGUI;
using TDMaths;
using System;
using System.Collections.Generic;

namespace wolfpuff
{
    // Container class for holding multiple UIButtons
    // and toggling between them
    //
    public class UIOptionGroup
    {
        /// <summary>
        /// Each button's constructor fills this list, and OnClick walks it to switch the other
        /// buttons off.
        /// </summary>
        public List<UIOptionButton> toggleBtns = new List<UIOptionButton>();
    }

    public class UIOptionButton : UIPanel
    {
        TextureElement btnUp;
        TextureElement btnDown;
        UIOptionGroup optionGrp_;
        bool firstDrawDone = false;
        Vector2 originalPos;

        /// <summary>
        /// Setting Position also records originalPos, the resting point of the bounce. Update
        /// writes base.Position directly, so the bounce never moves that resting point.
        /// </summary>
        public override Vector2 Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                base.Position = value;
                originalPos = value;
            }
        }

        // Member
        public bool Toggled = false;

        // Button animation when pressed
        public float jumpCounter = 0.0f;
        /// <summary>
        /// After each completed hop, the cycle shrinks to 90% and the height to 70%. These reduced
        /// values are kept for later jumps.
        /// </summary>
        public float jumpCycleTime = 500.0f;
        public float jumpHeight = 150.0f;
        public int jumpTimes = 0;

        public UIOptionButton(TextureElement unselectedImage,
            TextureElement selectedImage,
            UIOptionGroup optionGrp)
        {
            optionGrp_ = optionGrp;
            // add this guy into collection
            optionGrp_.toggleBtns.Add(this);

            // reserve space for textures. The textures will be set up 
            // and destroyed by ResourceManager.
            btnUp = unselectedImage;
            btnDown = selectedImage;
            // Only the unselected image is attached at first, and the button's size is taken from
            // it.
            this.AddTexture("btnUp", btnUp);

            Width = btnUp.Width;
            Height = btnUp.Height;
        }

        public override void Draw(TimeSpan timeElapsed)
        {
            base.Draw(timeElapsed);
            firstDrawDone = true;
        }

        public override void Update(TimeSpan timeElapsed)
        {
            base.Update(timeElapsed);
            // No animation runs until Draw has run at least once.
            if (!firstDrawDone) return;
            if (jumpTimes > 0)
            {
                jumpCounter += (float)timeElapsed.TotalMilliseconds;
                if (jumpCounter > jumpCycleTime)
                {
                    jumpCounter -= jumpCycleTime;
                    jumpTimes--;
                    jumpHeight *= 0.7f;
                    jumpCycleTime *= 0.9f;
                    if (jumpTimes == 0)
                    {
                        jumpCounter = 0;
                    }
                }
                // Each hop is a half sine over one cycle. With a 500 ms cycle and height 150, the
                // Y offset at 250 ms is about -150. The next hop uses 450 ms and 105. When the
                // last hop ends, the counter is zeroed, so that frame puts the button back at
                // originalPos.
                base.Position = originalPos + new Vector2(0, -(float)Math.Sin(jumpCounter / jumpCycleTime * 3.14f) * jumpHeight);
            }
        }

        public override void OnClick(MouseEventArgs e)
        {
            AudioManager.PlayButtonPress();
            Toggled = !Toggled;
            if (Toggled)
            {
                AddTexture("btnDown", btnDown);
                RemoveTexture("btnUp");
                // switch off other buttons
                foreach (UIOptionButton btn in optionGrp_.toggleBtns)
                {
                    if (btn != this)
                    {
                        btn.Toggled = false;
                        btn.AddTexture("btnUp", btn.btnUp);
                        btn.RemoveTexture("btnDown");
                    }

                }
            }
            else
            {
                AddTexture("btnUp", btnUp);
                RemoveTexture("btnDown");
            }
            // Runs after the state change, so anything base.OnClick triggers sees the new Toggled
            // value.
            base.OnClick(e);
        }

        public override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
        }
    }
}
