/*
 * Every call draws into one off-screen bitmap through a single Graphics object. Nothing reaches
 * the window until Present, and the OnPaint of FormBase repaints from the same bitmap. Textures
 * come from the tinted, colour-keyed images that BitmapTexture caches. One brush, one pen and one
 * corner array are reused from call to call.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using TDCore;
using TDMaths;
using Color = TDCore.Color;
using Font = TDCore.Font;

namespace TDWM6
{
	/// <summary>
	/// Draws with System.Drawing into a back buffer that Present puts on the window.
	/// Textures are BitmapTextures. A rotated texture (or one with a centre given) keeps the
	/// size of its source part times scale and is centred on center, the destination rectangle
	/// being the room it turns in; otherwise the source part fills the destination rectangle.
	/// </summary>
	public class GdiGraphicsSystem : GraphicsSystem
	{
		private Control window_;
		private Bitmap backBuffer_;
		private System.Drawing.Graphics g_;
		private SolidBrush brush_ = new SolidBrush(System.Drawing.Color.White);
		private Pen pen_ = new Pen(System.Drawing.Color.White);
		/// <summary>
		/// Upper-left, upper-right and lower-left corners of the target parallelogram, the three
		/// points DrawImage takes.
		/// </summary>
		private PointF[] corners_ = new PointF[3];

		public GdiGraphicsSystem(Control window, int width, int height)
		{
			window_ = window;
			// The buffer has no alpha, so it stays opaque and everything drawn on it blends over
			// what is already there.
			backBuffer_ = new Bitmap(width, height, PixelFormat.Format32bppRgb);
			g_ = System.Drawing.Graphics.FromImage(backBuffer_);
			// Scaled textures take the nearest texel instead of blending neighbours.
			g_.InterpolationMode = InterpolationMode.NearestNeighbor;
		}

		public override int ScreenWidth
		{
			get { return backBuffer_.Width; }
		}

		public override int ScreenHeight
		{
			get { return backBuffer_.Height; }
		}

		public override float ScaleX
		{
			// At 400 pixels wide this is 0.5.
			get { return ScreenWidth / 800f; }
		}

		public Bitmap BackBuffer
		{
			get { return backBuffer_; }
		}

		public override void DrawTexture(Texture t, float dx, float dy, float dw, float dh, float sx, float sy, float sw, float sh, Color tint, float rotation, Vector2 center, FlipFx flip, float scale)
		{
			// Any other texture type throws here. Tint and colour key are already in the returned
			// image.
			Bitmap image = ((BitmapTexture)t).GetImage(tint);
			RectangleF src = new RectangleF(sx, sy, sw, sh);
			// A centre or a scale counts as turned even at zero rotation, and that switches to
			// centred, source-sized placement.
			bool turned = rotation != 0 || center.X != 0 || center.Y != 0 || scale != 1;
			if (!turned && flip == FlipFx.None)
			{
				g_.DrawImage(image, new RectangleF(dx, dy, dw, dh), src, GraphicsUnit.Pixel);
				return;
			}
			if (turned)
			{
				// Scale is folded into cos and sin, so the half sizes below grow with it.
				float cos = (float)Math.Cos(rotation) * scale;
				float sin = (float)Math.Sin(rotation) * scale;
				float cx = dx + center.X;
				float cy = dy + center.Y;
				float hw = sw / 2;
				float hh = sh / 2;
				// With sw 20, sh 10, no rotation, scale 1, centre (5, 5) and (dx, dy) = (100,
				// 100), cx and cy are 105 and the corners are (95, 100), (115, 100) and (95, 110).
				corners_[0] = new PointF(cx - hw * cos + hh * sin, cy - hw * sin - hh * cos);
				corners_[1] = new PointF(cx + hw * cos + hh * sin, cy + hw * sin - hh * cos);
				corners_[2] = new PointF(cx - hw * cos - hh * sin, cy - hw * sin + hh * cos);
			}
			else
			{
				corners_[0] = new PointF(dx, dy);
				corners_[1] = new PointF(dx + dw, dy);
				corners_[2] = new PointF(dx, dy + dh);
			}
			if (flip == FlipFx.Horizontal)
			{
				// Swapping the upper corners mirrors the image; lower-left then moves by the same
				// shift, so (0,0), (20,0), (0,10) becomes (20,0), (0,0), (20,10).
				PointF left = corners_[0];
				corners_[0] = corners_[1];
				corners_[1] = left;
				corners_[2] = new PointF(corners_[2].X + corners_[0].X - left.X, corners_[2].Y + corners_[0].Y - left.Y);
			}
			g_.DrawImage(image, corners_, src, GraphicsUnit.Pixel);
		}

		public override void DrawText(string s, Color c, Font f, int x, int y)
		{
			Bitmap image = ((BitmapTexture)f.Glyphs).GetImage(c);
			int w = f.CharWidth;
			foreach (char ch in s)
			{
				if (ch < ' ' || ch > '~')
				{
					continue;
				}
				// Glyph ch sits (ch - 32) cells from the left, so 'A' (65) is cell 33.
				g_.DrawImage(image, new Rectangle(x, y, w, f.Height), (ch - ' ') * w, 0, w, f.Height, GraphicsUnit.Pixel);
				x += w + f.Gap;
			}
		}

		public override void DrawText(string s, Color c, Font f, int x, int y, FontAlignment a)
		{
			if (a == FontAlignment.Center)
			{
				// Integer halving: a text 50 wide centred on 100 starts at 75. Other alignments
				// keep x as the left edge.
				x -= f.GetTextWidth(s) / 2;
			}
			else if (a == FontAlignment.CenterRight)
			{
				x -= f.GetTextWidth(s);
			}
			// A 16-pixel font at y = 100 is drawn from y = 92.
			DrawText(s, c, f, x, y - f.Height / 2);
		}

		public override void DrawLine(Color c, int x1, int y1, int x2, int y2, int width)
		{
			// The shared pen is recoloured and resized on every call.
			pen_.Color = ToGdi(c);
			pen_.Width = width;
			g_.DrawLine(pen_, x1, y1, x2, y2);
		}

		public override void FillRectangle(Color c, int x, int y, int w, int h)
		{
			brush_.Color = ToGdi(c);
			g_.FillRectangle(brush_, x, y, w, h);
		}

		public override void SetClipper(int x, int y, int w, int h)
		{
			// The new rectangle replaces the clip rather than intersecting it.
			g_.SetClip(new Rectangle(x, y, w, h));
		}

		public override void SetClipper()
		{
			g_.ResetClip();
		}

		public override void Present()
		{
			// A new window Graphics is made for each frame and released by the using block.
			using (System.Drawing.Graphics screen = window_.CreateGraphics())
			{
				screen.DrawImageUnscaled(backBuffer_, 0, 0);
			}
		}

		public override void SaveScreenShot(string fileName)
		{
			// Saved as PNG whatever the extension of the file name.
			backBuffer_.Save(fileName, ImageFormat.Png);
		}

		private static System.Drawing.Color ToGdi(Color c)
		{
			// Windows Forms takes alpha first; the channels carry across unchanged.
			return System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);
		}
	}
}
