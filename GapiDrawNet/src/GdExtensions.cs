/*
 * P/Invoke entry points into the native GAPIDrawHelper library. Every function takes a native
 * surface handle first. The line and swathe functions pass a drawing colour, width and opacity,
 * and all but DrawLine also pass an array with a separate count, which the caller keeps consistent
 * with the array. Vector2 arrays are marshalled as a pointer to their first element, so Vector2's
 * layout must match the native point type.
 */
using System;
using System.Runtime.InteropServices;
using TDMaths;

namespace GapiDrawNet{
	// ReSharper disable once InconsistentNaming
	internal static class GdExtensions{
		/// <summary>
		/// Resolved when the first function is called; a missing DLL surfaces as
		/// DllNotFoundException at that call.
		/// </summary>
		private const string GapiExtensions = "GAPIDrawHelper.dll";

		#region DrawLine
		/// <summary>
		/// A C# bool is marshalled here as a 4-byte Win32 BOOL by default.
		/// </summary>
		[DllImport(GapiExtensions)]
		public static extern GapiResult DrawLine(IntPtr pSurface, int x1, int y1, int x2,
			int y2, uint dwColor, int width, bool antiAlias, float opacity);
		#endregion

		#region DrawLines
		[DllImport(GapiExtensions)]
		public static extern GapiResult DrawLines(IntPtr pSurface, Vector2[] points, uint length,
			uint dwColor, int width, bool antiAlias, float opacity);

		[DllImport(GapiExtensions)]
		public static extern GapiResult DrawLinesWithScale(IntPtr pSurface, Vector2[] points,
			uint length, uint dwColor, int width, bool antiAlias, float opacity, Vector2 scale);

		/// <summary>
		/// Scale and offset are passed by value, unlike the points array.
		/// </summary>
		[DllImport(GapiExtensions)]
		public static extern GapiResult DrawLinesWithScaleOffset(IntPtr pSurface, Vector2[] points,
			uint length, uint dwColor, int width, bool antiAlias, float opacity, Vector2 scale,
			Vector2 offset);
		#endregion

		#region DrawSwathe
		/// <summary>
		/// Unsafe because the line effect is passed as a raw LineFX pointer.
		/// </summary>
		[DllImport(GapiExtensions)]
		public static extern unsafe GapiResult DrawSwathe(IntPtr pSurface, Vector2[] points,
			Vector2[] offsetArray, uint length, uint dwColor, uint bordercolor, int width,
			DrawLineOptions dwFlags, LineFX* pGDLineFx, int drawlengthlimit, Vector2 offset,
			Vector2 scale);
		#endregion

		#region DrawBltFastBatch
		/// <summary>
		/// Returns void, so no GapiResult is available to check.
		/// </summary>
		[DllImport(GapiExtensions)]
		public static extern void DrawBltFastBatch(IntPtr pSurface, BltFastBatch[] batches,
			uint batchCount);
		#endregion

		#region DrawAlphaBltBatch
		[DllImport(GapiExtensions)]
		public static extern void DrawAlphaBltBatch(IntPtr pSurface, AlphaBltBatch[] batches,
			uint batchCount);
		#endregion
	}
}
