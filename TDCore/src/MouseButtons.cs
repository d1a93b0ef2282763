/*
 * Flag set of mouse buttons, each a distinct bit, so combinations join with bitwise OR.
 */
using System;

namespace TDCore
{
	[Flags]
	public enum MouseButtons
	{
		None    = 0x00000000,
		Left    = 0x00100000,
		Right   = 0x00200000,
		Middle  = 0x00400000
	}
}
