/*
 * Draws one texture into a box given by the caller. The texture can be drawn at natural size with
 * horizontal alignment, stretched along one or both axes, or rotated inside a square centred on
 * the box. Every constructor enables the element and sets scaling to none; the file-based
 * constructors load the texture through the resource manager. AnimTextureElement swaps Texture
 * between stored frames, counting Draw calls rather than time, and raises AnimDone whenever the
 * sequence wraps back to its first frame.
 */
using System;
using System.Collections.Generic;
using TDCore;
using TDGUI;
using TDMaths;

namespace wolfpuff
{
	public class TextureElement
	{
		public TextureElement()
		{
			enable_ = true;
			scale_ = Scale.None;
		}

		public TextureElement(Texture texture)
		{
			enable_ = true;
			scale_ = Scale.None;
			Texture = texture;
		}

		public TextureElement(string resourceGroup, string filename)
		{
			enable_ = true;
			scale_ = Scale.None;
			Texture = ToolKit.ResourceManager.Load<Texture>(resourceGroup, filename);
		}

		public TextureElement(string resourceGroup, string filename, bool alpha)
		{
			enable_ = true;
			scale_ = Scale.None;
			Texture = ToolKit.ResourceManager.Load<Texture>(resourceGroup, filename, alpha);
		}


		public TextureElement(string resourceGroup, string filename, Color keySource)
		{
			enable_ = true;
			scale_ = Scale.None;
			Texture = ToolKit.ResourceManager.Load<Texture>(resourceGroup, filename, false);
			Texture.ColorKey = keySource;
		}

		private Texture texture_;
		bool enable_;

		Scale scale_;

		Alignment alignment_;

		bool flip_;

		/// <summary>
		/// Width and Height report 0 while no texture is assigned.
		/// </summary>
		public float Width
		{
			get
			{
				if (texture_ == null)
					return 0;
				return texture_.Width;
			}
		}

		public float Height
		{
			get
			{
				if (texture_ == null)
					return 0;
				return texture_.Height;
			}
		}

		public Alignment Alignment
		{
			get { return alignment_; }
			set { alignment_ = value; }
		}

		public bool Enable
		{
			get { return enable_; }
			set { enable_ = value; }
		}

		public Scale ScaleType
		{
			get { return scale_; }
			set { scale_ = value; }
		}

		public Texture Texture
		{
			get { return texture_; }
			set { texture_ = value; }
		}

		public bool Flip
		{
			get { return flip_; }
			set { flip_ = value; }
		}

		/// <summary>
		/// Clips the span v1..v1+w1 to min..max and shrinks the paired span v2/w2 in the same
		/// proportion. For example, v1 = -10, w1 = 100, v2 = 0, w2 = 50 and min 0 give a ratio of
		/// 0.5, so v2 becomes 5, w1 90, w2 45 and v1 0. The ratio is taken before clipping, so a w1
		/// of zero yields an infinite or NaN ratio.
		/// </summary>
		void CalcParam(ref float v1, ref float v2, ref float w1, ref float w2, float min, float max)
		{
			float ratio = w2 / w1;
			if (v1 < min)
			{
				v2 += (-v1) * ratio;
				w1 += v1;
				w2 = w1 * ratio;
				v1 = min;
			}
			if (v1 + w1 > max)
			{
				w1 -= ((v1 + w1) - max);
				w2 = w1 * ratio;
			}
		}

		void DrawTexture(int X, int Y, int Width, int Height)
		{
			float x = X;
			float y = Y;

			float w = Width;
			float h = Height;

			// The whole texture (source 0,0 to 1,1) is drawn first, mirrored horizontally when
			// Flip is set.
			if (flip_)
				ToolKit.Graphics.DrawTexture(texture_, (int)x, (int)y, (int)w, (int)h, new Vector4(0.0f, 0.0f, 1.0f, 1.0f), Color.White, 0, Vector2.Zero, GraphicsSystem.FlipFx.Horizontal);
			else
				ToolKit.Graphics.DrawTexture(texture_, (int)x, (int)y, (int)w, (int)h, new Vector4(0.0f, 0.0f, 1.0f, 1.0f), Color.White, 0, Vector2.Zero, GraphicsSystem.FlipFx.None);

			// A nonzero Rotation adds a second, rotated draw inside a square 1.5 times the larger
			// side, centred on the same point; 40 by 20 at X gives a 60-unit square starting at X
			// - 10. Since realx equals x, the rotation origin is the square's centre.
			if (Rotation != 0.0f)
			{
				float squareSize = Math.Max(w, h) * 1.5f;
				x = X + w / 2 - squareSize / 2;
				y = Y + h / 2 - squareSize / 2;

				float realx = x;
				float realy = y;

				w = squareSize;
				h = squareSize;

				ToolKit.Graphics.DrawTexture(texture_, (int)x, (int)y, (int)w, (int)h, 0.0f, 0.0f, (int)w, (int)h, Color.White, Rotation, new Vector2((int)((squareSize / 2) - (x - realx)), (int)((squareSize / 2) - (y - realy))), GraphicsSystem.FlipFx.None);
			}
		}

		public float Rotation = 0;
		
		public bool DrawRotated = false;

		public virtual void Draw(int X, int Y, int Width, int Height)
		{
			if (texture_ == null) 
				return;
			if (enable_)
			{
				// Rotated drawing ignores ScaleType and Alignment and returns early. The square is
				// 1.5 times the texture's larger side and is centred in the box: a 40 by 20
				// texture in a 100 by 50 box at (0, 0) gives a 60-unit square at (20, -5), whose
				// centre (50, 25) is the box centre.
				if(DrawRotated)
				{
					float textureWidth = Texture.Width;
					float textureHeight = Texture.Height;
					
					float squareSize = Math.Max(textureWidth, textureHeight) * 1.5f;

					float x = X + textureWidth / 2 - squareSize / 2 + (Width - textureWidth) / 2;
					float y = Y + textureHeight / 2 - squareSize / 2 + (Height - textureHeight) / 2;

					float realx = x;
					float realy = y;

					float w = squareSize;
					float h = squareSize;

					ToolKit.Graphics.DrawTexture(Texture, (int)x, (int)y, (int)w, (int)h, 0.0f, 0.0f, (int)textureWidth, (int)textureHeight, Color.White, Rotation, new Vector2((int)((squareSize / 2) - (x - realx)), (int)((squareSize / 2) - (y - realy))), GraphicsSystem.FlipFx.None, 0.5f);
					return;
				}

				// Both stretches the texture to the box, Width stretches only horizontally, and
				// any other non-None value stretches only vertically; the unstretched axis keeps
				// the texture size.
				if (scale_ == Scale.None)
				{
					int tx;
					// Center uses integer halves, Left uses X, and every other alignment
					// right-aligns. A 30-wide texture in a 100-wide box at 0 lands at 35 when
					// centred or 70 when right-aligned; Y is always the box top.
					if (alignment_ == Alignment.Center)
						tx = X + Width / 2 - texture_.Width / 2;
					else if (alignment_ == Alignment.Left)
						tx = X;
					else
						tx = X + Width - texture_.Width;

					ToolKit.Graphics.DrawTexture(texture_, tx, Y);
				}
				else if (scale_ == Scale.Both)
					ToolKit.Graphics.DrawTexture(texture_, X, Y, Width, Height, new Vector4(0.0f, 0.0f, 1.0f, 1.0f), Color.White, 0, Vector2.Zero, GraphicsSystem.FlipFx.None);
				else if (scale_ == Scale.Width)
					ToolKit.Graphics.DrawTexture(texture_, X, Y, Width, texture_.Height, new Vector4(0.0f, 0.0f, 1.0f, 1.0f), Color.White, 0, Vector2.Zero, GraphicsSystem.FlipFx.None);
				else
					ToolKit.Graphics.DrawTexture(texture_, X, Y, texture_.Width, Height, new Vector4(0.0f, 0.0f, 1.0f, 1.0f), Color.White, 0, Vector2.Zero, GraphicsSystem.FlipFx.None);
			}
		}
	}

	/// <summary>
	/// Frames advance once every FrameRate Draw calls while running. With 3 frames and rate 2,
	/// frames 1 and 2 appear on the 2nd and 4th Draw after Start, and the 6th Draw wraps to frame 0
	/// and raises AnimDone.
	/// </summary>
	public class AnimTextureElement : TextureElement
	{
		public delegate void OnAnimDone(object sender, EventArgs e);
		public OnAnimDone AnimDone;

		List<Texture> textures_ = new List<Texture>();
		int rate_ = 10;
		int curFrame_;
		int curRateCount_;

		bool loop_;
		bool running_;

		public void AddTexture(Texture texture)
		{
			textures_.Add(texture);
		}

		public void Start()
		{
			curFrame_ = 0;
			// Start does not assign Texture, so the previously set texture stays visible until the
			// first advance.
			curRateCount_ = rate_;
			running_ = true;
		}

		public void SetFrame(int frame)
		{
			if(frame > -1 && frame < textures_.Count)
			{
				curFrame_ = frame;
				Texture = textures_[curFrame_]; 
			}
		}

		public void Stop()
		{
			running_ = false;
			curFrame_ = 0;
		}

		public void Pause()
		{
			running_ = false;
		}

		public void Reset()
		{
			curFrame_ = 0;
		}

		public void Resume()
		{
			running_ = true;
		}

		public void Next()
		{
			if (textures_.Count == 0)
				return;
			// Stepping by hand stops automatic advancing, and AnimDone fires when the step wraps
			// to frame 0.
			running_ = false;
			curFrame_ = (curFrame_ + 1) % textures_.Count;
			if(curFrame_ == 0 && AnimDone != null) AnimDone(this, new EventArgs());
			Texture = textures_[curFrame_]; 
		}

		public int FrameRate
		{
			get { return rate_; }
			set { rate_ = value; }
		}

		public bool Loop
		{
			get { return loop_; }
			set { loop_ = value; }
		}

		public bool Running
		{
			get { return running_; }
		}

		public override void Draw(int X, int Y, int Width, int Height)
		{
			// A non-looping run that wraps leaves the counter at 0, so Resume alone will not
			// advance frames again; Start must reset the counter. The base draw still happens on
			// calls where no frame advances.
			if (textures_.Count > 0 && Enable && running_ && curRateCount_ > 0)
			{
				curRateCount_--;
				if (curRateCount_ == 0)
				{
					curFrame_ = (curFrame_ + 1) % textures_.Count;
					if (curFrame_ == 0)
					{
						if (AnimDone != null) AnimDone(this, new EventArgs());
						if (loop_) curRateCount_ = rate_;
						else running_ = false;
					}
					else curRateCount_ = rate_;
					Texture = textures_[curFrame_]; 
				}
			}
			base.Draw(X, Y, Width, Height);
		}
	}
}
