/*
 * Three floats with arithmetic done one component at a time, plus a squared length.
 */
namespace TDMaths
{
	public struct Vector3
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>
		/// A 2D point, with Z left at 0.
		/// </summary>
		public Vector3(float x, float y) : this(x, y, 0)
		{
		}

		/// <summary>
		/// Avoids a square root when comparing distances; (3, 4, 0) gives 25.
		/// </summary>
		public float LengthSq()
		{
			return X * X + Y * Y + Z * Z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		public static Vector3 operator *(Vector3 a, float s)
		{
			return new Vector3(a.X * s, a.Y * s, a.Z * s);
		}

		/// <summary>
		/// Component by component, as World scales a view position by the screen scale.
		/// </summary>
		public static Vector3 operator *(Vector3 a, Vector3 b)
		{
			// Unlike the scalar overload, each axis has its own factor: (2, 3, 4) * (10, 1, 0) is
			// (20, 3, 0).
			return new Vector3(a.X * b.X, a.Y * b.Y, a.Z * b.Z);
		}
	}
}
