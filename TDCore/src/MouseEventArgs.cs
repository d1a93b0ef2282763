/*
 * Mouse data that FormBase copies from the Windows Forms event, plus a movement it works out
 * itself from the last position it saw.
 */
using System;

namespace TDCore
{
	/// <summary>
	/// DeltaX and DeltaY are the movement since the previous mouse event.
	/// </summary>
	public class MouseEventArgs : EventArgs
	{
		private MouseButtons button_;
		private int clicks_;
		private int x_;
		private int y_;
		/// <summary>
		/// The wheel amount as Windows Forms reports it, apart from DeltaX and DeltaY.
		/// </summary>
		private int delta_;
		private int deltaX_;
		private int deltaY_;

		/// <summary>
		/// Every value is stored as given, with nothing checked.
		/// </summary>
		public MouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta, int deltaX, int deltaY)
		{
			button_ = button;
			clicks_ = clicks;
			x_ = x;
			y_ = y;
			delta_ = delta;
			deltaX_ = deltaX;
			deltaY_ = deltaY;
		}

		/// <summary>
		/// FormBase casts this from the Windows Forms button value, so it has the same numeric
		/// values.
		/// </summary>
		public MouseButtons Button { get { return button_; } }
		public int Clicks { get { return clicks_; } }
		public int X { get { return x_; } }
		public int Y { get { return y_; } }
		public int Delta { get { return delta_; } }
		public int DeltaX { get { return deltaX_; } }
		public int DeltaY { get { return deltaY_; } }
	}
}
