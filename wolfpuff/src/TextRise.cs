/*
 * Draws floating text labels that rise and expire. TextRiserManager stamps each new label with its
 * current font, colour, life and rise speed, updates all of them each frame and drops the ones
 * whose life has run out. Labels are positioned in world coordinates when a world is given and
 * drawn at raw screen positions otherwise.
 */
using System;
using System.Collections.Generic;
using TDGUI;
using TDCore;
using TDMaths;

namespace wolfpuff
{
	class TextRise
	{
		public string Caption;
		public Vector3 Position; //in world coordinates!
		public int Life;
		public Color Colour;
		public Font Font;
		public float RiseSpeed;
		private World world_;
		public FontAlignment alignment = FontAlignment.Center;


		public TextRise (World world)
		{
			world_ = world;
		}
		public void Init ()
		{
		}
		
		public void Update (TimeSpan timeelapsed)
		{
			if (Life > 0)
			{
				// Uses the Milliseconds component, which only covers 0 to 999; the manager's clamp
				// keeps frame times under a second. Subtracting from Y moves the text up the
				// screen.
				Life -= timeelapsed.Milliseconds;
				Position.Y -= timeelapsed.Milliseconds * RiseSpeed;
			}
		}



		/// <summary>
		/// Without a world, Position is used directly as screen pixels.
		/// </summary>
		public void Draw()
		{
			if (world_ != null)
			{
				Vector3 pos;
				pos = world_.WorldToScreen(Position);
				ToolKit.Graphics.DrawText(Caption, Colour, Font, (int)pos.X, (int)pos.Y, alignment);
			}
			else
			{
				ToolKit.Graphics.DrawText(Caption, Colour, Font, (int)Position.X, (int)Position.Y, alignment);
			}
		}

		public void Terminate()
		{
		}
	}

	class TextRiserManager
	{
		public List<TextRise> TextRiseList = new List<TextRise> ();
		public Font Font;
		World world_;

		public int TextLife = 1000;
		public Color Color = Color.White;
		/// <summary>
		/// With the default 1000 ms life, a label rises about 1000 / 15 ≈ 67 pixels before it is
		/// removed.
		/// </summary>
		public float RiseSpeed = 1.0f/15.0f; //pixels per millisecond

		public TextRiserManager (World world)
		{
			world_ = world;
		}

		public TextRiserManager ()
		{
		}

		public TextRise AddText (Vector3 position, string caption, FontAlignment alignment)
		{
			TextRise textRise;
			textRise               = new TextRise (world_);
			textRise.Position      = position;
			textRise.Caption       = caption;
			textRise.Life          = TextLife;
			textRise.Colour        = Color;
			textRise.alignment     = alignment;
			textRise.Font          = Font;
			textRise.RiseSpeed     = RiseSpeed;
			textRise.Init         ();
			TextRiseList.Add(textRise);
			return textRise;
		}

		public void Init ()
		{
			Font = FontManager.Instance.NumberFont;
		}

		public void Update (TimeSpan timeelapsed)
		{
			// A gap over one second is replaced by a single tick, whose Milliseconds is 0, so the
			// labels simply hold still for that frame.
			if (timeelapsed.TotalMilliseconds > 1000)
			{
				//Suspended probably
				timeelapsed = new TimeSpan (1);
			}

			// Dead labels are collected first and removed afterwards, because a List cannot be
			// modified while foreach is enumerating it.
			List<TextRise> deadTextList = new List<TextRise> ();
			foreach (TextRise textrise in TextRiseList)
			{
				textrise.Update (timeelapsed);
				if (textrise.Life <= 0)
				{
					deadTextList.Add (textrise);
				}
			}
			
			foreach (TextRise textrise in deadTextList)
			{
				TextRiseList.Remove (textrise);
				textrise.Terminate ();
			}
		}
		
		public void Clear ()
		{
			TextRiseList.Clear ();
		}
		
		public void Draw ()
		{
			foreach (TextRise textrise in TextRiseList)
			{
				textrise.Draw ();
			}
		}
		public void Terminate ()
		{
			foreach (TextRise textrise in TextRiseList)
			{
				textrise.Terminate ();
			}
			TextRiseList.Clear ();
		}
	}
}
