/*
 * Options and effect data for gradient-filled rectangles.
 */
using System;

namespace GapiDrawNet{
	[Flags]
	public enum GradientRectOptions : uint{
		Opacity = 1,
		TopToBottom = 16,
		BottomToTop = 32,
		LeftToRight = 64,
		RightToLeft = 128,
	}

	public struct GradientRectFX{
		public uint Opacity;
	}
}
