namespace TDCore
{
	/// <summary>
	/// A bitmap font: one row of the 95 printable ASCII characters ' ' (32) to '~' (126) in cells
	/// of equal width, as high as the image. Gap pixels stand between letters. A character
	/// outside that range is not drawn and is 0 wide.
	/// </summary>
	public class Font : Resource
	{
		private const char FirstChar = ' ';
		private const char LastChar = '~';

		private Texture glyphs_;
		private int gap_;

		public Font(Texture glyphs, int gap)
		{
			glyphs_ = glyphs;
			gap_ = gap;
		}

		public Texture Glyphs
		{
			get { return glyphs_; }
		}

		public int Gap
		{
			get { return gap_; }
		}

		public int CharWidth
		{
			get { return glyphs_.Width / 95; }
		}

		public int Height
		{
			get { return glyphs_.Height; }
		}

		/// <summary>
		/// n printable characters are n * CharWidth + (n - 1) * Gap wide.
		/// </summary>
		public int GetTextWidth(string text)
		{
			int count = 0;
			foreach (char c in text)
			{
				if (c >= FirstChar && c <= LastChar)
				{
					count++;
				}
			}
			if (count == 0)
			{
				return 0;
			}
			return count * CharWidth + (count - 1) * gap_;
		}

		public override void Dispose()
		{
			glyphs_.Dispose();
		}
	}
}
