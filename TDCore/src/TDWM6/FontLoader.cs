using TDCore;

namespace TDWM6
{
	/// <summary>
	/// Loads a bitmap font: the image (with its alpha) of the 95 printable ASCII characters in
	/// one row. The parameter (an int, 0 when not given) is the gap in pixels between letters.
	/// </summary>
	public class FontLoader : IResourceLoader
	{
		private TextureLoader textureLoader_ = new TextureLoader();

		public Resource Load(string id, params object[] parameters)
		{
			int gap = parameters.Length > 0 ? (int)parameters[0] : 0;
			return new Font((Texture)textureLoader_.Load(id, true), gap);
		}
	}
}
