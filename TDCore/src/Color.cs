/*
 * An RGBA colour of four bytes, compared channel by channel, so it can key a dictionary such as
 * the tint cache in BitmapTexture.
 */
namespace TDCore
{
	public struct Color
	{
		public byte R;
		public byte G;
		public byte B;
		public byte A;

		public static readonly Color White = new Color(255, 255, 255);
		public static readonly Color Black = new Color(0, 0, 0);
		public static readonly Color Blue = new Color(0, 0, 255);
		public static readonly Color Green = new Color(0, 128, 0);

		/// <summary>
		/// Without an alpha the colour is opaque, with A = 255.
		/// </summary>
		public Color(byte r, byte g, byte b) : this(r, g, b, 255)
		{
		}

		public Color(byte r, byte g, byte b, byte a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}

		public static bool operator ==(Color a, Color b)
		{
			return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A;
		}

		public static bool operator !=(Color a, Color b)
		{
			return !(a == b);
		}

		public override bool Equals(object o)
		{
			return o is Color && (Color)o == this;
		}

		public override int GetHashCode()
		{
			// Each channel has its own byte, so distinct colours hash apart; White hashes to
			// 0xFFFFFFFF, which is -1.
			return (R << 24) | (G << 16) | (B << 8) | A;
		}
	}
}
