/*
 * Carries the character of a key press from the window to the screens.
 */
using System;

namespace TDCore
{
	public class KeyPressEventArgs : EventArgs
	{
		private char keyChar_;

		public KeyPressEventArgs(char keyChar)
		{
			keyChar_ = keyChar;
		}

		public char KeyChar
		{
			get { return keyChar_; }
		}
	}
}
