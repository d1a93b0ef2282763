using System;

namespace TDMaths
{
	/// <summary>
	/// Two floats and nothing else, so arrays of it can be handed to native code as they are.
	/// </summary>
	public struct Vector2
	{
		public float X;
		public float Y;

		public static readonly Vector2 Zero = new Vector2(0, 0);

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}

		public float Length()
		{
			return (float)Math.Sqrt(X * X + Y * Y);
		}

		public float LengthSq()
		{
			return X * X + Y * Y;
		}

		/// <summary>
		/// A zero vector stays zero.
		/// </summary>
		public void Normalize()
		{
			float length = Length();
			if (length != 0)
			{
				X /= length;
				Y /= length;
			}
		}

		public static float Dot(Vector2 a, Vector2 b)
		{
			return a.X * b.X + a.Y * b.Y;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b)
		{
			return new Vector2(a.X + b.X, a.Y + b.Y);
		}

		public static Vector2 operator -(Vector2 a, Vector2 b)
		{
			return new Vector2(a.X - b.X, a.Y - b.Y);
		}

		public static Vector2 operator *(Vector2 a, float s)
		{
			return new Vector2(a.X * s, a.Y * s);
		}
	}
}
