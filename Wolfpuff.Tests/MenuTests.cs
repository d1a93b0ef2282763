/*
 * Drives the real game's menus through WolfGameApplication.Instance with taps at window
 * coordinates. The tests check which screen ends up on top, the sound toggle, page unlocking by
 * meat, the buy screen and what a quit saves. Each test creates a FormBase so ToolKit.Graphics
 * exists. Shows draws a frame and compares one screenshot pixel with an image's middle pixel. The
 * game, its options and its saved data are shared across tests, so each test resets what it
 * changed.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using TDCore;
using TDWM6;
using wolfpuff;
using Xunit;

namespace Wolfpuff.Tests
{
	public class MenuTests
	{
		class App : ApplicationBase
		{
		}

		/// <summary>
		/// The same singleton the editor tests use, so screen and option changes carry between the
		/// classes.
		/// </summary>
		static readonly WolfGameApplication Game = WolfGameApplication.Instance;

		static MenuTests()
		{
			GameSetup.Load();
		}

		// A finger on the window at (x, y): down, up and click, as FormBase hands them to the game.
		static void Tap(int x, int y)
		{
			// One event object serves all three calls, as a single tap.
			var e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0, 0, 0);
			Game.OnMouseDown(e);
			Game.OnMouseUp(e);
			Game.OnMouseClick(e);
		}

		// The game's screen stack, bottom to top (ApplicationBase keeps it protected).
		static IList Screens()
		{
			// Reads the private screens_ list by reflection, in stack order from bottom to top.
			return (IList)typeof(ApplicationBase).GetField("screens_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
		}

		static object Top()
		{
			IList s = Screens();
			return s[s.Count - 1];
		}

		// The colour drawn at (x, y) is the middle colour of the given placeholder image.
		static bool Shows(string image, int x, int y)
		{
			// Draws first, so the screenshot shows the current state rather than an older frame.
			Game.Draw(TimeSpan.Zero);
			string shot = Path.Combine(ApplicationBase.Path, "menushot.png");
			ToolKit.Graphics.SaveScreenShot(shot);
			using (var b = new Bitmap(shot))
			using (var i = new Bitmap(Path.Combine(ApplicationBase.Path, image)))
				return b.GetPixel(x, y) == i.GetPixel(i.Width / 2, i.Height / 2);
		}

		// No meat on the page, saved or shown, whatever earlier runs saved.
		static void ClearMeat(Page page)
		{
			for (int i = 0; i < page.NumOfLevels; i++)
			{
				// Removes the saved meat for each level on the page and zeroes the shown count.
				GameData.Instance["meat"].data_.Remove(page[i].FileName);
				page[i].DisplayedMeatEarned = 0;
			}
		}

		[Fact]
		public void MenuButtonsLeadToTheirScreensAndBack()
		{
			using (new FormBase(new App(), false, 800, 480))
			{
				// With no editor option the button at (130, 250) opens the credits; with it set,
				// the same button opens level select in editor mode.
				GameData.Option.data_.Remove("editor");
				Game.SetScreen(MainMenuScreen.Instance);
				Tap(130, 130);
				Assert.Same(LevelSelectScreen.Instance, Top());
				Assert.False(LevelSelectScreen.Instance.UseEditor);
				Tap(60, 420);
				Assert.Same(MainMenuScreen.Instance, Top());
				Tap(130, 250);
				Assert.Same(CreditsScreen.Instance, Top());
				Tap(60, 420);
				Assert.Same(MainMenuScreen.Instance, Top());

				GameData.Option.SetBool("editor", true);
				Tap(130, 250);
				GameData.Option.data_.Remove("editor");
				Assert.Same(LevelSelectScreen.Instance, Top());
				Assert.True(LevelSelectScreen.Instance.UseEditor);
				Tap(60, 420);

				Tap(130, 370);
				// Buy replaces the whole stack, leaving BuyNowScreen alone.
				Assert.Equal(new object[] { BuyNowScreen.Instance }, Screens());
			}
		}

		[Fact]
		public void SoundButtonTurnsSoundAndMusicOffAndOnAndMusicPlaysOnTheMenuOnlyWhileOn()
		{
			using (new FormBase(new App(), false, 800, 480))
			{
				AudioManager.SoundOn = AudioManager.MusicOn = true;
				Game.SetScreen(MainMenuScreen.Instance);
				Assert.True(AudioManager.IsPlayingBGmusic);
				Assert.True(Shows("images/menu/sound.png", 740, 60));

				// One tap switches sound and music off together and stores both options as false.
				Tap(740, 60);
				Assert.False(GameData.Option.GetBool("sound", true));
				Assert.False(GameData.Option.GetBool("music", true));
				Assert.False(AudioManager.IsPlayingBGmusic);
				Assert.True(Shows("images/menu/sound-off.png", 740, 60));

				Game.SetScreen(CreditsScreen.Instance);
				// Leaving the menu and coming back must not restart the music while it is off.
				Game.SetScreen(MainMenuScreen.Instance);
				Assert.False(AudioManager.IsPlayingBGmusic);
				Assert.True(Shows("images/menu/sound-off.png", 740, 60));

				Tap(740, 60);
				Assert.True(AudioManager.SoundOn && AudioManager.MusicOn && AudioManager.IsPlayingBGmusic);
				Assert.True(Shows("images/menu/sound.png", 740, 60));
			}
		}

		[Fact]
		public void NextPageOpensOnceTheCountedMeatReachesTheNeedAndTheFirstTapOnlyDismissesTheBanner()
		{
			using (new FormBase(new App(), false, 800, 480))
			{
				var ls = LevelSelectScreen.Instance;
				ls.CurrentPageNumber = 0;
				Page page = ls.CurrentPage;
				ClearMeat(page);
				Game.SetScreen(ls);
				Assert.True(ls.IsNextPageLock);
				// While the next page is locked, tapping next stays on page 0.
				Tap(600, 420);
				Assert.Equal(0, ls.CurrentPageNumber);

				// A win raises the meat; the screen counts it up one piece every half second.
				page[0].MeatEarned = 3;
				page[1].MeatEarned = 1;
				// The meat totals 3 + 1 = 4; each 0.6 s update passes one half-second step, so the
				// shown count climbs 1 to 4.
				for (int i = 1; i <= 4; i++)
				{
					Game.Update(TimeSpan.FromSeconds(0.6));
					Assert.Equal(i, page.DisplayedMeatEarned);
					Assert.True(ls.IsNextPageLock);
				}
				// The lock lifts one update after the count reaches 4, and the banner shows one
				// update after that.
				Game.Update(TimeSpan.FromSeconds(0.6));
				Assert.False(ls.IsNextPageLock);
				const string banner = "images/LevelSelect/next-region-unlocked.png";
				Assert.False(Shows(banner, 330, 290));
				Game.Update(TimeSpan.FromSeconds(0.6));
				Assert.True(Shows(banner, 330, 290));

				// The first tap only dismisses the banner; the second turns the page.
				Tap(600, 420);
				Assert.Equal(0, ls.CurrentPageNumber);
				Assert.False(Shows(banner, 330, 290));
				Tap(600, 420);
				Assert.Equal(1, ls.CurrentPageNumber);
				Tap(190, 420);
				Assert.Equal(0, ls.CurrentPageNumber);
				Game.SetScreen(MainMenuScreen.Instance);
				ClearMeat(page);
			}
		}

		[Fact]
		public void LevelButtonOpensItsLevel()
		{
			using (new FormBase(new App(), false, 800, 480))
			{
				var ls = LevelSelectScreen.Instance;
				ls.CurrentPageNumber = 0;
				ls.UseEditor = false;
				Game.SetScreen(ls);
				Tap(400, 200);
				Assert.Same(GameScreen.Instance, Top());
				// The tap at (400, 200) opens the page's second level.
				Assert.Equal(ls.CurrentPage[1].FileName, GameScreen.Instance.CurrentFileName);
				Game.SetScreen(MainMenuScreen.Instance);
			}
		}

		[Fact]
		public void BuyHidesTheGameStartsTheAppStoreClientAndEndsTheGame()
		{
			using (var form = new FormBase(new App(), false, 800, 480))
			{
				// Resets the private termination flag, so this test starts unterminated whatever
				// ran before it.
				typeof(ApplicationBase).GetField("hasTerminated_", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Game, false);
				form.Show();
				Game.SetScreen(BuyNowScreen.Instance);
				Tap(110, 420);
				Assert.False(form.Visible);
				Assert.True(Game.HasTerminated);
			}
		}

		[Fact]
		public void QuitOnTheBuyScreenEndsTheGameAndSavesProgressEncryptedAndOptionsPlain()
		{
			using (new FormBase(new App(), false, 800, 480))
			{
				// A GUID name keeps this entry from matching any real or earlier saved level.
				string name = "Level/test/" + Guid.NewGuid() + ".lvl";
				var level = new Level(name) { MeatEarned = 2, HighScore = 20000, HasBlowBadge = true };
				AudioManager.SoundOn = false;
				Game.SetScreen(BuyNowScreen.Instance);
				Tap(700, 420);
				Assert.True(Game.HasTerminated);

				// Rereads each set from its file, so the values must have reached disk at quit.
				Assert.Equal(2, new DataSet("meat.mgf", true).GetInt(name));
				Assert.Equal(20000, new DataSet("highscore.mgf", true).GetInt(name));
				Assert.True(new DataSet("badge.mgf", true).GetBool(name, false));
				// The level name must not appear as plain text in the meat file, while option.mgf
				// holds a plain sound=False line.
				Assert.DoesNotContain(name, File.ReadAllText(Path.Combine(ApplicationBase.Path, "meat.mgf")));
				Assert.Contains("sound=False", File.ReadAllLines(Path.Combine(ApplicationBase.Path, "option.mgf")));
				foreach (string id in new[] { "meat", "highscore", "badge" })
					GameData.Instance[id].data_.Remove(name);
				AudioManager.SoundOn = true;
				// Writes the sets again without the test entries.
				GameData.Instance.SaveAll();
			}
		}
	}
}
