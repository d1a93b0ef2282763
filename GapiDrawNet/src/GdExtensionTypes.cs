using System;
using System.Runtime.InteropServices;

namespace GapiDrawNet{
	/// <summary>
	/// What the GdExtensions calls return; 0 is success.
	/// </summary>
	public enum GapiResult : uint{
		Ok = 0,
	}

	[Flags]
	public enum DrawLineOptions : uint{
		None = 0,
	}

	/// <summary>
	/// Element types of the batch arrays GdExtensions hands to native code; blittable, with no
	/// fields until a caller needs them.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct BltFastBatch{
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct AlphaBltBatch{
	}
}
