using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using TDCore;

namespace TDWM6
{
	/// <summary>
	/// Loads a PNG or JPG into a BitmapTexture. The parameter isAlpha (a bool, false when not
	/// given) keeps the image's alpha channel; without it the image is opaque.
	/// </summary>
	public class TextureLoader : IResourceLoader
	{
		public Resource Load(string id, params object[] parameters)
		{
			bool isAlpha = parameters.Length > 0 && (bool)parameters[0];
			using (FileStream stream = new FileStream(id, FileMode.Open, FileAccess.Read))
			using (Bitmap file = new Bitmap(stream))
			{
				Bitmap bitmap = new Bitmap(file.Width, file.Height, isAlpha ? PixelFormat.Format32bppArgb : PixelFormat.Format32bppRgb);
				using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
				{
					g.DrawImage(file, 0, 0, file.Width, file.Height);
				}
				return new BitmapTexture(bitmap);
			}
		}
	}
}
