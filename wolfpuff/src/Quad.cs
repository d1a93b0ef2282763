using System.Linq;
using Microsoft.WindowsCE.Forms;
using TDMaths;
using TDCore;
using TDGUI;

namespace wolfpuff
{
    /// <summary>
    /// A quad (always drawn facing the camera)
    /// Used to draw many 2d objects in a 3d world
    /// </summary>
    class Quad
    {
        /// <summary>
        /// Center of the quad
        /// </summary>
        public Vector3 Center = new Vector3(0, 0, 0);

        /// <summary>
        /// Position of the quad
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// Scale of rotation
        /// </summary>
        public float RotationScale = 1.0f;

        /// <summary>
        /// Tint(color) of this object
        /// </summary>
        public Color Tint = Color.White;

        /// <summary>
        /// Pixels are drawn as a 2D grid that goes from (0, 0) at the top left to (1, 1) at the bottom right.
        /// The SrcWidth and SrcHeight parameters control how much of the texture you wish
        /// to display. For instance, if you wish to render the top-left quarter of a texture 
        /// map, you would define the srcWidth and srcHeight parameters as (0.5, 0.5).
        /// </summary>
        public float SrcWidth = 1.0f;

        /// <summary>
        /// Pixels are drawn as a 2D grid that goes from (0, 0) at the top left to (1, 1) at the bottom right.
        /// The SrcX and SrcY parameters control how much of the texture you wish
        /// to display. For instance, if you wish to render the top-right quarter of a texture 
        /// map, you would define the SrcX and SrcY parameters as (0.5, 0).
        /// </summary>
        public float SrcX;

        /// <summary>
        /// Vertical start of the displayed part of the texture (see SrcX)
        /// </summary>
        public float SrcY;

        /// <summary>
        /// Pixels are drawn as a 2D grid that goes from (0, 0) at the top left to (1, 1) at the bottom right.
        /// The SrcWidth and SrcHeight parameters control how much of the texture you wish
        /// to display. For instance, if you wish to render the top-right quarter of a texture 
        /// map, you would define the SrcWidth and SrcHeight parameter as (0.5, 0.5).
        /// </summary>
        public float SrcHeight = 1.0f;

        /// <summary>
        /// Visibility
        /// </summary>
        public bool IsVisible = true;

        /// <summary>
        /// Width
        /// </summary>
        public int Width;

        /// <summary>
        /// Height
        /// </summary>
        public int Height;

        /// <summary>
        /// Rotation (radian, clockwise)
        /// </summary>
        public float Rotation;

        /// <summary>
        /// Whether this Quad is repeated to fill the area
        /// </summary>
        public bool DrawRepeat;

        /// <summary>
        /// Whether DX needs to rotate to draw
        /// </summary>
        public bool DrawRotated;

        /// <summary>
        /// Texture
        /// </summary>
        private Texture texture_;

        /// <summary>
        /// Texture
        /// </summary>
        public Texture Texture
        {
            get
            {
                return texture_;
            }
            set
            {
                texture_ = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="texture">Texture</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        public Quad(Texture texture, int width, int height)
        {
            // The texture is only stored, so a null texture is accepted here and only matters when
            // the quad is drawn.
            texture_ = texture;
            Width = width;
            Height = height;

            // These match the field defaults, so a new quad is never rotated or tiled until a
            // caller asks for it.
            DrawRotated = false;
            DrawRepeat = false;
            Rotation = 0;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="texture">Texture</param>
        public Quad(Texture texture)
        {
            texture_ = texture;
            // Takes its size from the texture, so the texture must not be null here; the other
            // constructor lets the caller choose a size.
            Width = texture_.Width;
            Height = texture_.Height;

            DrawRotated = false;
            DrawRepeat = false;
            Rotation = 0;
        }
    }
}
