using TDMaths;

namespace TDCore
{
	/// <summary>
	/// The drawing API the game sees through ToolKit.Graphics. Positions and sizes are screen
	/// pixels. Rotation is in radians about center, which is measured from the top-left corner of
	/// the destination rectangle. A Vector4 source is (left, top, right, bottom) as fractions of
	/// the texture, so (0, 0, 1, 1) is the whole image. The shorter overloads forward to the
	/// fuller ones.
	/// </summary>
	public abstract class GraphicsSystem
	{
		public enum FlipFx
		{
			None,
			Horizontal
		}

		public abstract int ScreenWidth { get; }
		public abstract int ScreenHeight { get; }
		/// <summary>
		/// 1 at 800 pixels wide.
		/// </summary>
		public abstract float ScaleX { get; }

		/// <summary>
		/// Draws the source rectangle (sx, sy, sw, sh in texture pixels), tinted and flipped. With
		/// no rotation and no center it is stretched into the destination rectangle; otherwise it
		/// keeps its own size times scale, centred on the destination's corner plus center, and
		/// turns there.
		/// </summary>
		public abstract void DrawTexture(Texture t, float dx, float dy, float dw, float dh, float sx, float sy, float sw, float sh, Color tint, float rotation, Vector2 center, FlipFx flip, float scale);

		public virtual void DrawTexture(Texture t, float dx, float dy, float dw, float dh, float sx, float sy, float sw, float sh, Color tint, float rotation, Vector2 center, FlipFx flip)
		{
			DrawTexture(t, dx, dy, dw, dh, sx, sy, sw, sh, tint, rotation, center, flip, 1);
		}

		public virtual void DrawTexture(Texture t, float dx, float dy, float dw, float dh, float sx, float sy, float sw, float sh, Color tint)
		{
			DrawTexture(t, dx, dy, dw, dh, sx, sy, sw, sh, tint, 0, Vector2.Zero, FlipFx.None);
		}

		public virtual void DrawTexture(Texture t, float dx, float dy, float dw, float dh, Vector4 src, Color tint, float rotation, Vector2 center, FlipFx flip)
		{
			DrawTexture(t, dx, dy, dw, dh, src.X * t.Width, src.Y * t.Height, (src.Z - src.X) * t.Width, (src.W - src.Y) * t.Height, tint, rotation, center, flip);
		}

		public virtual void DrawTexture(Texture t, float dx, float dy, float dw, float dh, Vector4 src, Color tint, float rotation)
		{
			DrawTexture(t, dx, dy, dw, dh, src, tint, rotation, Vector2.Zero, FlipFx.None);
		}

		/// <summary>
		/// The source part is drawn at its own size.
		/// </summary>
		public virtual void DrawTexture(Texture t, Vector2 pos, Vector4 src, Color tint)
		{
			float sw = (src.Z - src.X) * t.Width;
			float sh = (src.W - src.Y) * t.Height;
			DrawTexture(t, pos.X, pos.Y, sw, sh, src.X * t.Width, src.Y * t.Height, sw, sh, tint);
		}

		public virtual void DrawTexture(Texture t, Vector2 pos, Vector4 src)
		{
			DrawTexture(t, pos, src, Color.White);
		}

		public virtual void DrawTexture(Texture t, Vector2 pos, Color tint)
		{
			DrawTexture(t, pos, new Vector4(0, 0, 1, 1), tint);
		}

		public virtual void DrawTexture(Texture t, Vector2 pos)
		{
			DrawTexture(t, pos, Color.White);
		}

		public virtual void DrawTexture(Texture t, float x, float y)
		{
			DrawTexture(t, new Vector2(x, y));
		}

		/// <summary>
		/// (x, y) is the top-left corner of the text.
		/// </summary>
		public abstract void DrawText(string s, Color c, Font f, int x, int y);

		/// <summary>
		/// The text is centred vertically on y; alignment places it left of, around or right of x.
		/// </summary>
		public abstract void DrawText(string s, Color c, Font f, int x, int y, FontAlignment a);

		public abstract void DrawLine(Color c, int x1, int y1, int x2, int y2, int width);

		public virtual void DrawLine(Color c, int x1, int y1, int x2, int y2)
		{
			DrawLine(c, x1, y1, x2, y2, 1);
		}

		/// <summary>
		/// The alpha of the colour makes the fill translucent.
		/// </summary>
		public abstract void FillRectangle(Color c, int x, int y, int w, int h);

		public virtual void FillRectangle(Color c)
		{
			FillRectangle(c, 0, 0, ScreenWidth, ScreenHeight);
		}

		/// <summary>
		/// Later drawing is limited to this rectangle.
		/// </summary>
		public abstract void SetClipper(int x, int y, int w, int h);

		/// <summary>
		/// Drawing reaches the whole screen again.
		/// </summary>
		public abstract void SetClipper();

		/// <summary>
		/// Shows what was drawn since the last call.
		/// </summary>
		public abstract void Present();

		public abstract void SaveScreenShot(string fileName);
	}
}
