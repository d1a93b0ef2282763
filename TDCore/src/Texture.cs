namespace TDCore
{
	/// <summary>
	/// The size of an image; the platform layer subclasses it to hold the pixels.
	/// </summary>
	public class Texture : Resource
	{
		private int width_;
		private int height_;

		public Texture(int width, int height)
		{
			width_ = width;
			height_ = height;
		}

		public int Width
		{
			get { return width_; }
		}

		public int Height
		{
			get { return height_; }
		}

		/// <summary>
		/// Pixels of this colour are not drawn. The default (A == 0) means no colour key.
		/// </summary>
		public Color ColorKey { get; set; }
	}
}
