using System;
using System.Runtime.InteropServices;

namespace MSound
{
	/// <summary>
	/// The kernel's local heap, for the sound buffers and headers the wave driver reads and
	/// writes while they play or record.
	/// </summary>
	public class Memory
	{
		[DllImport("coredll.dll")]
		public static extern IntPtr LocalAlloc(int flags, uint size);

		[DllImport("coredll.dll")]
		public static extern IntPtr LocalFree(IntPtr p);
	}
}
