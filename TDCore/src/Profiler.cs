using System;
using System.Collections.Generic;

namespace TDCore
{
	/// <summary>
	/// Times named sections in milliseconds. Stop keeps the time since the matching Start; a Stop
	/// with no Start is ignored.
	/// </summary>
	public static class Profiler
	{
		private static Dictionary<string, int> starts_ = new Dictionary<string, int>();
		private static Dictionary<string, int> times_ = new Dictionary<string, int>();

		public static void Start(string name)
		{
			starts_[name] = Environment.TickCount;
		}

		public static void Stop(string name)
		{
			int start;
			if (starts_.TryGetValue(name, out start))
			{
				starts_.Remove(name);
				times_[name] = Environment.TickCount - start;
			}
		}

		/// <summary>
		/// One line per section, "name: ms", down the left of the screen.
		/// </summary>
		public static void Draw(Font font)
		{
			int y = 0;
			foreach (KeyValuePair<string, int> time in times_)
			{
				ToolKit.Graphics.DrawText(time.Key + ": " + time.Value + " ms", Color.White, font, 0, y);
				y += font.Height;
			}
		}
	}
}
