using System;

namespace TDMaths
{
	public static class MathHelper
	{
		private static readonly System.Random random_ = new System.Random();

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
			{
				return min;
			}
			if (value > max)
			{
				return max;
			}
			return value;
		}

		/// <summary>
		/// The angle of the vector in radians, from +X towards +Y (clockwise on a screen whose y
		/// grows downwards).
		/// </summary>
		public static float GetDirection(Vector2 v)
		{
			return (float)Math.Atan2(v.Y, v.X);
		}

		/// <summary>
		/// A whole number from 0 up to max - 1.
		/// </summary>
		public static int Random(int max)
		{
			return random_.Next(max);
		}

		/// <summary>
		/// A number in [0, 1): 24 random bits, so the float never rounds up to 1.
		/// </summary>
		public static float RandomFloat()
		{
			return random_.Next(1 << 24) / (float)(1 << 24);
		}
	}
}
