/*
 * Tests the framework beneath the game: ApplicationBase's screen stack, the ResourceManager cache,
 * GDI drawing of textures and bitmap fonts, and the text UI elements. Drawing tests create a
 * FormBase so ToolKit.Graphics exists, write small PNGs under testimages, draw into the back
 * buffer, save a screenshot and read pixels from it. Each test unloads its resource group, because
 * the ResourceManager is static and would hand the next Form an object loaded under the old one.
 * The screen tests use a Screen subclass that logs "name.event" for each call into a shared list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using TDCore;
using TDGUI;
using TDMaths;
using TDWM6;
using Xunit;
using Color = TDCore.Color;
using Font = TDCore.Font;
using RM = TDCore.ToolKit.ResourceManager;

namespace Wolfpuff.Tests
{
	public class FrameworkTests
	{
		class App : ApplicationBase
		{
		}

		class Screen : ScreenBase
		{
			public string Name;
			public List<string> Log;
			/// <summary>
			/// Calls base.Init first, then logs; the input overrides return true to report the
			/// event as handled.
			/// </summary>
			public override void Init(ApplicationBase game) { base.Init(game); Log.Add(Name + ".init"); }
			public override void OnEnter() { Log.Add(Name + ".enter"); }
			public override void OnExit() { Log.Add(Name + ".exit"); }
			public override void Update(TimeSpan t) { Log.Add(Name + ".update"); }
			public override void Draw(TimeSpan t) { Log.Add(Name + ".draw"); }
			public override void PostDraw(TimeSpan t) { Log.Add(Name + ".post"); }
			public override bool OnMouseDown(TDCore.MouseEventArgs e) { Log.Add(Name + ".down"); return true; }
			public override bool OnMouseClick(TDCore.MouseEventArgs e) { Log.Add(Name + ".click"); return true; }
			public override bool OnKeyPress(TDCore.KeyPressEventArgs e) { Log.Add(Name + ".key"); return true; }
		}

		// FormBase sets ToolKit.Graphics (an 800x480 back buffer) and registers the loaders, as Program does.
		static FormBase Form()
		{
			return new FormBase(new App(), false, 800, 480);
		}

		// A PNG under the program folder whose column x has the colour argb(x); returns its path for the ResourceManager.
		static string Png(string name, int w, int h, Func<int, int> argb)
		{
			// Every row of column x gets argb(x), so each test builds an image column by column.
			Directory.CreateDirectory(Path.Combine(ApplicationBase.Path, "testimages"));
			using (var b = new Bitmap(w, h, PixelFormat.Format32bppArgb))
			{
				for (int x = 0; x < w; x++)
					for (int y = 0; y < h; y++)
						b.SetPixel(x, y, System.Drawing.Color.FromArgb(argb(x)));
				b.Save(Path.Combine(ApplicationBase.Path, "testimages", name), ImageFormat.Png);
			}
			// A relative path with a forward slash, because the ResourceManager combines it with
			// ApplicationBase.Path itself.
			return "testimages/" + name;
		}

		// A font of white cells 3 wide and 6 high with a gap of 2, in the given group.
		static Font CellFont(string group)
		{
			// All white (−1 is 0xFFFFFFFF), 285 wide and 6 high; the trailing 2 goes to the font
			// loader unchanged. Every call rewrites font.png, and the separate groups keep fonts
			// from being shared across tests.
			return RM.Load<Font>(group, Png("font.png", 95 * 3, 6, x => -1), 2);
		}

		static Bitmap Shot()
		{
			Directory.CreateDirectory(Path.Combine(ApplicationBase.Path, "testimages"));
			string file = Path.Combine(ApplicationBase.Path, "testimages", "shot.png");
			ToolKit.Graphics.SaveScreenShot(file);
			// A Bitmap made from a file keeps that file open until disposed, so callers wrap it in
			// using.
			return new Bitmap(file);
		}

		// The middles of the three colour pairs of a strip drawn ten times larger (Mono's GDI+ blends scaled pixels).
		static int[] Row(Bitmap b, int y)
		{
			var row = new int[3];
			for (int i = 0; i < 3; i++)
				row[i] = b.GetPixel(10 + 20 * i, y).ToArgb() & 0xFFFFFF;
			return row;
		}

		// The box around the red pixels within 60 pixels of (x, y).
		static Rectangle RedBounds(Bitmap b, int x, int y)
		{
			// Scans x ± 60 and y ± 30 for pure red and widens the box to the smallest and largest
			// hits.
			int x0 = int.MaxValue, y0 = int.MaxValue, x1 = -1, y1 = -1;
			for (int i = x - 60; i < x + 60; i++)
				for (int j = y - 30; j < y + 30; j++)
					if ((b.GetPixel(i, j).ToArgb() & 0xFFFFFF) == 0xFF0000)
					{
						x0 = Math.Min(x0, i); y0 = Math.Min(y0, j); x1 = Math.Max(x1, i); y1 = Math.Max(y1, j);
					}
			return new Rectangle(x0, y0, x1 - x0 + 1, y1 - y0 + 1);
		}

		[Fact]
		public void TopScreenAloneTakesInputAndUpdateWhileAllDrawBottomUp()
		{
			var log = new List<string>();
			var app = new App();
			app.SetScreen(new Screen { Name = "a", Log = log });
			app.AddScreen(new Screen { Name = "b", Log = log });
			// Clears the init and enter entries that the setup calls logged.
			log.Clear();
			var at = new TDCore.MouseEventArgs(TDCore.MouseButtons.Left, 1, 5, 5, 0, 0, 0);
			app.Update(TimeSpan.Zero);
			app.Draw(TimeSpan.Zero);
			app.PostDraw(TimeSpan.Zero);
			Assert.True(app.OnMouseDown(at));
			app.OnMouseClick(at);
			app.OnKeyPress(new TDCore.KeyPressEventArgs('x'));
			// Only the top screen b gets update and input; drawing and post-drawing run bottom to
			// top, a then b.
			Assert.Equal(new[] { "b.update", "a.draw", "b.draw", "a.post", "b.post", "b.down", "b.click", "b.key" }, log);
		}

		[Fact]
		public void InitRunsOnceAndOnlySetScreenOrRemoveScreenWithTrueCallOnExit()
		{
			var log = new List<string>();
			var app = new App();
			var a = new Screen { Name = "a", Log = log };
			var b = new Screen { Name = "b", Log = log };
			app.SetScreen(a);
			app.AddScreen(b);
			app.RemoveScreen(b);
			app.Update(TimeSpan.Zero);
			app.AddScreen(b);
			app.RemoveScreen(b, true);
			app.AddScreen(b);
			app.SetScreen(a);
			// Re-adding b enters it without a second init; plain RemoveScreen logs no exit,
			// RemoveScreen(b, true) does, and SetScreen exits b then a before entering a again.
			Assert.Equal(new[] { "a.init", "a.enter", "b.init", "b.enter", "a.update", "b.enter", "b.exit",
				"b.enter", "b.exit", "a.exit", "a.enter" }, log);
		}

		[Fact]
		public void ResourcesAreCachedPerGroupAndReleasedByGroupOrOneByOne()
		{
			using (Form())
			{
				const string sound = "images/menu/sound.png", home = "images/menu/home.png";
				var a = RM.Load<Texture>("TestA", sound);
				var b = RM.Load<Texture>("TestB", sound);
				var h = RM.Load<Texture>("TestB", home);
				Assert.Same(a, RM.Load<Texture>("TestA", sound));
				// The same file in two groups loads as two objects.
				Assert.NotSame(a, b);

				RM.Unload("TestB", b);
				// After Unload the next Load reads the file again, while the other file in the
				// group stays cached.
				Assert.NotSame(b, RM.Load<Texture>("TestB", sound));
				Assert.Same(h, RM.Load<Texture>("TestB", home));

				RM.UnloadResourceGroup("TestA");
				Assert.NotSame(a, RM.Load<Texture>("TestA", sound));
				Assert.Same(h, RM.Load<Texture>("TestB", home));
				// Cleans up both groups, since the static cache outlives this Form.
				RM.UnloadResourceGroup("TestA");
				RM.UnloadResourceGroup("TestB");
			}
		}

		[Fact]
		public void TextureDrawsWithColourKeyTintFlipAndClipper()
		{
			using (Form())
			{
				// Two columns red, two blue, two magenta (the key), drawn ten times larger.
				string file = Png("strip.png", 6, 2, x => x < 2 ? unchecked((int)0xFFFF0000) : x < 4 ? unchecked((int)0xFF0000FF) : unchecked((int)0xFFFF00FF));
				var t = RM.Load<Texture>("TestDraw", file);
				// Magenta becomes the colour key, so those columns are not drawn and the green
				// background shows through.
				t.ColorKey = new Color(255, 0, 255);
				var g = ToolKit.Graphics;
				g.FillRectangle(new Color(0, 255, 0));
				// The tint (128, 255, 255) halves red: pure red draws as 0x800000, blue is
				// unchanged.
				g.DrawTexture(t, 0, 0, 60, 20, 0, 0, 6, 2, new Color(128, 255, 255));
				// A horizontal flip reverses the bands: key, blue, red.
				g.DrawTexture(t, 0, 40, 60, 20, 0, 0, 6, 2, Color.White, 0, Vector2.Zero, GraphicsSystem.FlipFx.Horizontal);
				// The clipper keeps only x 0–20 of this draw, so only the first red band shows.
				g.SetClipper(0, 80, 20, 20);
				g.DrawTexture(t, 0, 80, 60, 20, 0, 0, 6, 2, Color.White);
				g.SetClipper();
				RM.UnloadResourceGroup("TestDraw");

				using (Bitmap shot = Shot())
				{
					// The rows sampled are the middles of the three strips drawn at y 0, 40 and
					// 80.
					Assert.Equal(new[] { 0x800000, 0x0000FF, 0x00FF00 }, Row(shot, 10));
					Assert.Equal(new[] { 0x00FF00, 0x0000FF, 0xFF0000 }, Row(shot, 50));
					Assert.Equal(new[] { 0xFF0000, 0x00FF00, 0x00FF00 }, Row(shot, 90));
				}
			}
		}

		[Fact]
		public void BitmapFontMeasuresWithGapsAndPlacesTextByAlignment()
		{
			using (Form())
			{
				// Cells 3 wide and 6 high, gap 2: "ab" is 3 + 2 + 3 = 8 wide; tab and 'é' are nothing.
				Font f = CellFont("TestFont");
				// Tab and 'é' add neither width nor gap, so only a, gap and b count.
				Assert.Equal(8, f.GetTextWidth("a\tb\u00e9"));
				Assert.Equal(0, f.GetTextWidth("\n"));

				var g = ToolKit.Graphics;
				var red = new Color(255, 0, 0);
				g.FillRectangle(Color.Black);
				// Text is centred vertically on y: 6 high at y 100 spans 97 to 102; horizontally
				// CenterLeft starts at x, Center at 400 − 4 and CenterRight at 400 − 8.
				g.DrawText("ab", red, f, 400, 100, FontAlignment.CenterLeft);
				g.DrawText("ab", red, f, 400, 200, FontAlignment.Center);
				g.DrawText("a\tb", red, f, 400, 300, FontAlignment.CenterRight);
				RM.UnloadResourceGroup("TestFont");

				using (Bitmap shot = Shot())
				{
					Assert.Equal(new Rectangle(400, 97, 8, 6), RedBounds(shot, 400, 100));
					// x 403 falls in the gap between 'a' (400–402) and 'b' (405–407), so it stays
					// black.
					Assert.Equal(0, shot.GetPixel(403, 100).ToArgb() & 0xFFFFFF);
					Assert.Equal(new Rectangle(396, 197, 8, 6), RedBounds(shot, 400, 200));
					Assert.Equal(new Rectangle(392, 297, 8, 6), RedBounds(shot, 400, 300));
				}
			}
		}

		[Fact]
		public void TextBoxAppendsTypedKeysAndBackspaceRemovesTheLastUntilEmpty()
		{
			using (Form())
			{
				var box = new UITextBox { Font = RM.Load<Font>("TestBox", "images/UI/font.png", 4), Position = new Vector2(100, 100), ForegroundColor = new Color(255, 0, 0) };
				var ui = new UIManager();
				ui.AddElement(box);
				// "cdef" (76 wide in a box of 50) shifts the text left; once "c" fits again it starts at the box.
				foreach (char c in "ab\b\b\bcdef\b\b\b")
					ui.OnKeyPress(new TDCore.KeyPressEventArgs(c));
				Assert.Equal("c", box.Text);
				ToolKit.Graphics.FillRectangle(Color.Black);
				box.Draw(TimeSpan.Zero);
				RM.UnloadResourceGroup("TestBox");
				using (Bitmap shot = Shot())
					Assert.Equal(new Rectangle(100, 100, 16, 30), RedBounds(shot, 100, 115));
			}
		}

		[Fact]
		public void TextDisplayWrapsWordsByTheirWidthOnScreen()
		{
			using (Form())
			{
				var display = new UITextDisplay { Font = CellFont("TestWrap") };
				GraphicsSystem full = ToolKit.Graphics;
				// Font widths are divided by ScaleX (0.5 at 400 wide): "ab" takes 16, " ab" 26 more.
				ToolKit.Graphics = new GdiGraphicsSystem(null, 400, 240);
				try
				{
					// 16 for "ab" plus 26 for " ab" is 42, more than 30, so the second word moves
					// to a new line.
					Assert.Equal(new[] { "ab", "ab" }, display.Wrap("ab ab", 30));
				}
				finally
				{
					ToolKit.Graphics = full;
					RM.UnloadResourceGroup("TestWrap");
				}
			}
		}

		[Fact]
		public void PanelTextIsDrawnAtItsTextPosition()
		{
			using (Form())
			{
				var panel = new wolfpuff.UIPanel { Position = new Vector2(100, 100), Text = "a", TextColor = new Color(255, 0, 0), TextPosition = new Vector2(20, 5), Font = CellFont("TestPanel") };
				ToolKit.Graphics.FillRectangle(Color.Black);
				panel.Draw(TimeSpan.Zero);
				RM.UnloadResourceGroup("TestPanel");
				using (Bitmap shot = Shot())
					Assert.Equal(new Rectangle(120, 105, 3, 6), RedBounds(shot, 110, 110));
			}
		}
	}
}
