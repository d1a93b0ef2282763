/*
 * Shows one cell at a time from a grid-shaped sprite sheet. The constructor sizes the quad to one
 * cell. Each write to AnimationState folds the value into the 0..1 range, using the current Wrap
 * style, and moves the source rectangle onto the matching cell.
 */
using System;
using TDCore;
using TDMaths;

namespace wolfpuff
{
    class AnimatedQuad : Quad
    {
        public readonly int TEXTURE_HORIZONAL_SPRITE_COUNT;
        public readonly int TEXTURE_VERTICAL_SPRITE_COUNT;
        public readonly int TEXTURE_SPRITE_NUM;

        public enum WrapStyle
        {
            REPEAT,
            CLAMP
        }

        protected float animationState_;

        public float AnimationState
        {
            get { return animationState_; }
            set
            {
                // REPEAT keeps the fractional position, so -0.25 and -1.25 both become 0.75, while
                // an exact negative whole number such as -1 becomes 1.
                if (value < 0)
                {
                    if (Wrap == WrapStyle.REPEAT)
                        value = 1 + (value + Math.Abs((int)value));
                    else
                        value = 0;
                }
                else if (value >= 1)
                {
                    // REPEAT keeps only the fraction, so 2.3 becomes 0.3 and 1.0 becomes 0; CLAMP
                    // pins the value to 1.
                    if (Wrap == WrapStyle.REPEAT)
                        value -= (int)value;
                    else
                        value = 1;
                }

                animationState_ = value;
                // A state of exactly 1 would index one past the last cell, so the source rectangle
                // stays on the previous frame.
                if (animationState_ != 1)
                {
                    int spriteIdx = 0;
                    // On a 6 by 2 sheet, state 0.5 gives index 6, row 1, column 0, so SrcX is 0,
                    // SrcY is 0.5 and the cell is 1/6 by 1/2.
                    spriteIdx = (int)(AnimationState * TEXTURE_SPRITE_NUM);
                    int row = spriteIdx / TEXTURE_HORIZONAL_SPRITE_COUNT;
                    int col = spriteIdx - row * TEXTURE_HORIZONAL_SPRITE_COUNT;

                    SrcX = col * (1.0f / TEXTURE_HORIZONAL_SPRITE_COUNT);
                    SrcY = row * (1.0f / TEXTURE_VERTICAL_SPRITE_COUNT);
                    SrcWidth = 1.0f / TEXTURE_HORIZONAL_SPRITE_COUNT;
                    SrcHeight = 1.0f / TEXTURE_VERTICAL_SPRITE_COUNT;
                }
            }
        }

        public WrapStyle Wrap = WrapStyle.CLAMP;

        /// <summary>
        ///     Construct a new Animated Quad
        /// </summary>
        /// <param name="texture">Sprite to use.</param>
        /// <param name="horiSpriteNum">Number of sprite per row</param>
        /// <param name="vertSpriteNum">Number of sprite per column</param>
        public AnimatedQuad(Texture texture, int horiSpriteNum, int vertSpriteNum)
            : base(texture, texture.Width / horiSpriteNum, texture.Height / vertSpriteNum)
        {
            this.TEXTURE_HORIZONAL_SPRITE_COUNT = horiSpriteNum;
            this.TEXTURE_VERTICAL_SPRITE_COUNT = vertSpriteNum;
            this.TEXTURE_SPRITE_NUM = horiSpriteNum * vertSpriteNum;
            // Wrap is still CLAMP here, so this selects the first cell.
            AnimationState = 0.0f;
        }

    }
}
