/*
 * Plain-data structs that are shared with native code.
 */
using System.Runtime.InteropServices;
using TDMaths;

namespace GapiDrawNet{
	/// <summary>
	/// Sequential layout keeps the field order for native marshalling.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct KeyList{
		public uint Up;
		public uint Down;
		public uint Left;
		public uint Right;
		public uint Start;
		public uint A;
		public uint B;
		public uint C;
	}

	public struct Pixel{
		public int X;
		public int Y;
		public uint ColorRef;
		public SetPixelOptions dwFlags;
		public PixelFX pixelfx;
	}
	public struct PixelFX{
		public uint Opacity;
	}
	[StructLayout(LayoutKind.Sequential)]
	public struct LineFX{
		public uint Opacity;
	}
	/// <summary>
	/// The pNext pointer chains pixels into a linked list; reading or writing it needs an unsafe
	/// context.
	/// </summary>
	public unsafe struct PixelNode{
		public Pixel pixel;
		public PixelNode* pNext;
	}
}
