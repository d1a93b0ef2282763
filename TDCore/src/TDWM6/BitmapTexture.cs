using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using TDCore;
using Color = TDCore.Color;

namespace TDWM6
{
	/// <summary>
	/// A texture held in a System.Drawing bitmap (32 bits a pixel, with or without alpha).
	/// </summary>
	public class BitmapTexture : Texture
	{
		private const int MaxImages = 16;

		private Bitmap bitmap_;
		private Color imagesKey_;
		private Dictionary<Color, Bitmap> images_ = new Dictionary<Color, Bitmap>();

		public BitmapTexture(Bitmap bitmap) : base(bitmap.Width, bitmap.Height)
		{
			bitmap_ = bitmap;
		}

		/// <summary>
		/// The bitmap with the colour key made transparent and every pixel multiplied by the tint.
		/// Each tint is worked out once and kept (up to MaxImages of them), until the colour key
		/// changes; with no key and a white tint the bitmap itself is drawn.
		/// </summary>
		public Bitmap GetImage(Color tint)
		{
			if (ColorKey.A == 0 && tint == Color.White)
			{
				return bitmap_;
			}
			if (ColorKey != imagesKey_ || images_.Count >= MaxImages)
			{
				DisposeImages();
				imagesKey_ = ColorKey;
			}
			Bitmap image;
			if (!images_.TryGetValue(tint, out image))
			{
				image = MakeImage(tint);
				images_[tint] = image;
			}
			return image;
		}

		private unsafe Bitmap MakeImage(Color tint)
		{
			Bitmap image = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);
			Rectangle rect = new Rectangle(0, 0, Width, Height);
			BitmapData src = bitmap_.LockBits(rect, ImageLockMode.ReadOnly, bitmap_.PixelFormat);
			BitmapData dst = image.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			// A bitmap without alpha may hold anything in the alpha byte: it counts as opaque.
			uint opaque = bitmap_.PixelFormat == PixelFormat.Format32bppArgb ? 0 : 0xFF000000;
			uint key = ColorKey.A == 0 ? 1 : 0xFF000000 | (uint)(ColorKey.R << 16 | ColorKey.G << 8 | ColorKey.B);
			for (int y = 0; y < Height; y++)
			{
				uint* s = (uint*)((byte*)src.Scan0 + y * src.Stride);
				uint* d = (uint*)((byte*)dst.Scan0 + y * dst.Stride);
				for (int x = 0; x < Width; x++)
				{
					uint c = s[x] | opaque;
					if ((c | 0xFF000000) == key)
					{
						d[x] = 0;
						continue;
					}
					d[x] = ((c >> 24) * tint.A / 255) << 24 | ((c >> 16 & 0xFF) * tint.R / 255) << 16 |
						((c >> 8 & 0xFF) * tint.G / 255) << 8 | (c & 0xFF) * tint.B / 255;
				}
			}
			bitmap_.UnlockBits(src);
			image.UnlockBits(dst);
			return image;
		}

		private void DisposeImages()
		{
			foreach (Bitmap image in images_.Values)
			{
				image.Dispose();
			}
			images_.Clear();
		}

		public override void Dispose()
		{
			DisposeImages();
			bitmap_.Dispose();
		}
	}
}
