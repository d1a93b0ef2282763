/*
 * Animates a wind effect from a sprite sheet of 4 columns by 2 rows. Update advances a stage from
 * 0 to 1 twice per second and wraps it to 0. Draw maps the stage to one of 8 tiles and points the
 * quad's source rectangle at that tile.
 */
using TDCore;
using System;
using TDMaths;
using static TDCore.ToolKit;

namespace wolfpuff {
    class WindSuck {
        public static readonly int TEXTURE_HORIZONAL_TILE_NUM = 4;
        public static readonly int TEXTURE_VERTICAL_TILE_NUM = 2;
        public static readonly int TEXTURE_TILES_NUM = TEXTURE_VERTICAL_TILE_NUM * TEXTURE_HORIZONAL_TILE_NUM;
        private static Texture windSuckTexture_;

        /// <summary>
        /// Clamps to the 0 to 1 range, so 1.3 is stored as 1.0 and -0.2 as 0.
        /// </summary>
        public float Stage {
            set {
                if (value < 0.0f) {
                    stage_ = 0.0f;
                }
                else if (value > 1.0f) {
                    stage_ = 1.0f;
                }
                else {
                    stage_ = value;
                }
            }
            get {
                return stage_;
            }
        }

        float stage_ = 1.0f;
        World world_;
        Quad quad;


        public WindSuck(Texture windTexture, int x, int y, World world) {
            windSuckTexture_ = windTexture;
            world_ = world;
            // The quad is one tile in size, so a 256x128 sheet gives a 64x64 quad.
            quad = new Quad(windSuckTexture_, windSuckTexture_.Width / TEXTURE_HORIZONAL_TILE_NUM, windSuckTexture_.Height / TEXTURE_VERTICAL_TILE_NUM);
            quad.Position = new Vector3(x, y, 0.0f);
        }

        public void Update(TimeSpan timeElapsed) {
            // At 2 per second, one pass from 0 to 1 takes half a second.
            stage_ += (float)(2.0 * timeElapsed.TotalSeconds);
            if (stage_ >= 1.0f) {
                // Wraps to exactly 0, dropping any overshoot past 1.
                stage_ = 0.0f;
            }
        }

        public void Draw() {

            if(stage_<0.0f){
                return;
            }

            if (stage_ == 1.0f) {
                // A stage of exactly 1 would map to tile 8, one past the last, so it is nudged
                // down to land on tile 7.
                stage_ = 0.99f;
            }

            // For example, stage 0.6 gives 4.8, so tile 4 is row 1, column 0, and the source
            // origin is (0, 0.5) in texture fractions.
            int tileIndex =(int) (stage_ * TEXTURE_TILES_NUM);
            int row = tileIndex / TEXTURE_HORIZONAL_TILE_NUM;
            int col = tileIndex - row * TEXTURE_HORIZONAL_TILE_NUM;
            quad.SrcX = col*(1.0f / TEXTURE_HORIZONAL_TILE_NUM);
            quad.SrcY = row*(1.0f / TEXTURE_VERTICAL_TILE_NUM);
            quad.SrcWidth = 1.0f / TEXTURE_HORIZONAL_TILE_NUM;
            quad.SrcHeight = 1.0f / TEXTURE_VERTICAL_TILE_NUM;          

            world_.DrawQuad(quad);
        }
    }
}
