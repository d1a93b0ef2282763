// Stand-in for Microsoft.WindowsCE.Forms, the phone-only .NET Compact Framework library: only the
// members the game uses. There is no soft keyboard or screen rotation on the desktop, so the
// input panel does nothing and the screen orientation is only kept in memory.
using System.ComponentModel;

namespace Microsoft.WindowsCE.Forms
{
	public enum ScreenOrientation
	{
		Angle0,
		Angle90,
		Angle180,
		Angle270
	}

	public static class SystemSettings
	{
		private static ScreenOrientation screenOrientation_ = ScreenOrientation.Angle0;

		public static ScreenOrientation ScreenOrientation
		{
			get { return screenOrientation_; }
			set { screenOrientation_ = value; }
		}
	}

	/// <summary>
	/// The soft keyboard; Enabled shows or hides it on the phone and does nothing here.
	/// </summary>
	public class InputPanel : Component
	{
		public InputPanel()
		{
		}

		/// <summary>
		/// The panel holds nothing to dispose, so it is not added to the container (which the
		/// settings form leaves null).
		/// </summary>
		public InputPanel(IContainer container)
		{
		}

		public bool Enabled { get; set; }
	}
}
