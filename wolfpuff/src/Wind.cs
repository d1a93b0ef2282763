/*
 * Animated wind sprite drawn from a sheet of 3 by 4 tiles, cycling through all 12 frames once per
 * second of Update time. The quad is one tile in size, and Draw points its source rectangle at the
 * tile for the current stage.
 */
using System;
using TDCore;
using Microsoft.WindowsCE.Forms;
using TDMaths;

namespace wolfpuff
{
    /// <summary>
    /// Wind
    /// </summary>
    class Wind
    {
        /// <summary>
        /// Static, so every Wind constructor replaces the texture shared by all instances.
        /// </summary>
        private static Texture windTexture_;

        public static readonly int TEXTURE_HORIZONAL_TILE_NUM = 3;
        public static readonly int TEXTURE_VERTICAL_TILE_NUM = 4;
        public static readonly int TEXTURE_TILES_NUM =
            TEXTURE_VERTICAL_TILE_NUM * TEXTURE_HORIZONAL_TILE_NUM;

        private World world_;
        private Quad quad;

        private float stage_;

        public float Stage
        {
            set
            {
                // Values set from outside are clamped to the range 0 to 1.
                if (value < 0)
                    stage_ = 0;
                else if (value > 1)
                    stage_ = 1;
                else
                    stage_ = value;
            }
            get
            {
                return stage_;
            }
        }

        public Wind(Texture windTexture, int x, int y, World world)
        {
            windTexture_ = windTexture;
            world_ = world;
            quad = new Quad(windTexture_, windTexture_.Width / TEXTURE_HORIZONAL_TILE_NUM,
                windTexture_.Height / TEXTURE_VERTICAL_TILE_NUM);
            quad.Position = new Vector3((float)x, (float)y, 0.0f);
        }

        public void Update(TimeSpan timeElapsed)
        {
            stage_ += (float)timeElapsed.TotalSeconds;
            if (stage_ >= 1)
                stage_ = 0;
        }

        public void Draw()
        {
            if (stage_ < 0)
                return;

            // Keeps the index below 12 when the stage is exactly 1.
            if (stage_ == 1)
                stage_ = .99f;

            // Tiles are read row by row: stage 0.5 gives index 6, which is row 2, column 0, so
            // SrcX = 0 and SrcY = 0.5.
            int index = (int)(stage_ * TEXTURE_TILES_NUM);
            int vOffset = index / TEXTURE_HORIZONAL_TILE_NUM;
            int hOffset = index - vOffset * TEXTURE_HORIZONAL_TILE_NUM;
            quad.SrcX = hOffset * (1 / (float)TEXTURE_HORIZONAL_TILE_NUM);
            quad.SrcY = vOffset * (1 / (float)TEXTURE_VERTICAL_TILE_NUM);
            quad.SrcWidth = (1 / (float)TEXTURE_HORIZONAL_TILE_NUM);
            quad.SrcHeight = (1 / (float)TEXTURE_VERTICAL_TILE_NUM);
            world_.DrawQuad(quad);
        }


    }


}
