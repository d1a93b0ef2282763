/*
 * Option and format constants passed to the native graphics API. Every enum except PixelFormat is
 * a flag set whose values combine with bitwise OR.
 */
using System;

namespace GapiDrawNet{
	[Flags]
	public enum OpenDisplayOptions : uint{
		FullScreen = 0x00000010,
		Window = 0x00000020,
		BackBufferSystemMemory = 0x00000040,
		BackBufferVideoMemory = 0x00000080,
		QuarterSize = 0x00000100,
		VSync = 0x00001000,
	}

	[Flags]
	public enum RgbaSurfaceOptions : uint{
		Clear = 0x00000001,
		Surface12Bit = 0x00000010,
		Surface32Bit = 0x00000020,
		SystemMemory = 0x00000100,
	}

	[Flags]
	public enum SaveSurfaceOptions : uint{
		Bmp = 0x00000001,
		Png = 0x00000002,
	}

	/// <summary>
	/// The values are not declared in ascending order, but each one is still a distinct bit.
	/// </summary>
	[Flags]
	public enum SurfaceOptions : uint{
		Clear = 0x00000001,
		Alpha = 0x00000002,
		NoCoordsCheck = 0x00000004,
		SystemMemory = 0x00000100,
		VideoMemory = 0x00000200,
		LocalVideoMemory = 0x00000400,
		NonLocalVideoMemory = 0x00000800,
		Gdi = 0x00008000,
		Locked = 0x00001000,
		VideoLocked = 0x00002000,
		Primary = 0x00004000,
	}

	[Flags]
	public enum VideoHardwareFlags : uint{
		VideoMemoryEnabled = 0x00000001,
		VSync = 0x00000010,
	}

	[Flags]
	public enum SetPixelOptions : uint{
		Opacity = 0x00000001,
		Disabled = 0x00000100,
		FixedPoint = 0x00001000,
	}

	/// <summary>
	/// Without [Flags], each value names exactly one format.
	/// </summary>
	public enum PixelFormat : uint{
		Rgb444 = 0x00000001,
		Rgb555 = 0x00000002,
		Rgb565 = 0x00000004,
		/// <summary>
		/// Each alpha variant is its base format shifted left by four bits, e.g. Rgb444 (0x1)
		/// becomes Rgb444A (0x10).
		/// </summary>
		Rgb444A = 0x00000010,
		Rgb555A = 0x00000020,
		Rgb565A = 0x00000040,
	}
}
