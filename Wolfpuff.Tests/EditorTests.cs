/*
 * Drives the level editor through the same mouse calls and menu clicks a user would make, then
 * checks the world it builds, the level files it writes and reads back, and the settings and
 * level-select forms. The static constructor puts the single LevelEditorScreen instance on screen
 * once, so every test shares one editor and one World; most tests begin with File > New to clear
 * it. Drag and Tap feed a press, two moves and a release. Describe turns the world into sorted
 * text, so two states compare as plain strings. NewDir gives a fresh level folder, which the tests
 * delete when they finish.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TDCore;
using TDMaths;
using TDWM6;
using wolfpuff;
using Xunit;
using MouseEventArgs = TDCore.MouseEventArgs;

namespace Wolfpuff.Tests
{
	public class EditorTests
	{
		class App : ApplicationBase
		{
		}

		/// <summary>
		/// The one editor instance all tests act on, so anything a test leaves in its world carries
		/// into the next test unless that test resets it.
		/// </summary>
		static readonly LevelEditorScreen Ed = LevelEditorScreen.Instance;
		/// <summary>
		/// NewDir wipes and refills this folder; the page.desc it writes gives the page the title
		/// "EditorTest" that the level-select test looks up.
		/// </summary>
		static readonly string Dir = Path.Combine(ApplicationBase.Path, "Level", "98_editortest");

		// The window and its drawing, the sounds and the editor on a new empty level, as the game has them.
		static EditorTests()
		{
			// The method body is empty; the call triggers GameSetup's static constructor, which
			// loads the data sets and sounds once per process.
			GameSetup.Load();
			new FormBase(new App(), false, 800, 480);
			Ed.CurrentFileName = null;
			// The editor becomes the game's screen, so the menu and mouse calls below act on a
			// running editor.
			WolfGameApplication.Instance.SetScreen(Ed);
		}

		static MouseEventArgs At(float x, float y)
		{
			// Left button, one click, no wheel; float coordinates are truncated, so 420.9 becomes
			// 420.
			return new MouseEventArgs(TDCore.MouseButtons.Left, 1, (int)x, (int)y, 0, 0, 0);
		}

		static void Drag(float x0, float y0, float x1, float y1)
		{
			// The move to the midpoint gives the editor a drag step between press and release, so
			// a drag is not just a jump.
			Ed.OnMouseDown(At(x0, y0));
			Ed.OnMouseMove(At((x0 + x1) / 2, (y0 + y1) / 2));
			Ed.OnMouseMove(At(x1, y1));
			Ed.OnMouseUp(At(x1, y1));
		}

		static void Tap(float x, float y)
		{
			// A tap is a drag of zero length, so it still sends both moves, at the same spot.
			Drag(x, y, x, y);
		}

		// Parts snap down to a grid of 5 while dragged.
		static void Near(float expected, float actual)
		{
			// Example: expected 420 passes any actual value from 415 to 420.01, because snapping
			// can only move a part down to the grid.
			Assert.InRange(actual, expected - 5, expected + 0.01f);
		}

		static Vector3 Screen(Vector2 world)
		{
			// Z is 0 because world positions are 2D; the result is the window point to tap on that
			// entity.
			return Ed.World.WorldToScreen(new Vector3(world.X, world.Y, 0));
		}

		// Clicks an item of the editor's menu, as the menu button's ContextMenu does.
		static void Menu(params string[] path)
		{
			// Reads the editor's private menu_ field by reflection; a renamed field makes GetField
			// return null and this line throw.
			var menu = (ContextMenu)typeof(LevelEditorScreen).GetField("menu_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Ed);
			// Walks down from the ContextMenu by item text; First throws if no item has that text.
			Menu item = menu;
			foreach (string name in path)
				item = item.MenuItems.Cast<MenuItem>().First(m => m.Text == name);
			((MenuItem)item).PerformClick();
		}

		// Everything a level file holds, one sorted line per entity, then the wolf's and the level's settings.
		static string Describe()
		{
			World w = Ed.World;
			var lines = w.Entities.Select(e =>
			{
				var part = e as BuildingPart;
				var pig = e as Pig;
				// Positions use one decimal and rotation three, so small float noise does not
				// break comparisons; the number format follows the current culture.
				return string.Format("{0} {1:0.#} {2:0.#} {3:0.###} {4} {5} {6}", e.GetType().Name, e.Position.X, e.Position.Y, e.Rotation, e.IsFocus, e.IsRandom,
					part != null ? part.BuildingMaterial.ID + " " + part.BuildingPartType + " " + part.BonusPuff : pig != null ? "type" + pig.Type.Id : "");
			}).OrderBy(s => s).ToList();
			// The wolf's bonus puffs are joined with commas and the story lines with '|'.
			lines.Add(string.Format("wind {0} {1} breath {2} tries {3} bonus {4} story {5}", w.WindVelocity.X, w.WindVelocity.Y, w.Wolf.InitialBreath,
				w.Wolf.MinTriesToWin, string.Join(",", w.Wolf.BonusPuffs), string.Join("|", w.Story)));
			return string.Join("\n", lines);
		}

		static string NewDir()
		{
			// Deletes any leftovers from a failed earlier run, so the folder holds only page.desc.
			if (Directory.Exists(Dir))
				Directory.Delete(Dir, true);
			Directory.CreateDirectory(Dir);
			File.WriteAllText(Path.Combine(Dir, "page.desc"), "title=EditorTest\n");
			return Dir;
		}

		[Fact]
		public void ToolbarPlacesEveryShapeMaterialPigAndBarrelAndALevelSavedWithThemLoadsBackTheSame()
		{
			Menu("File", "New");
			// Two quick taps on rotate clockwise turn the next parts by two steps of 15 degrees.
			Tap(768, 35);
			Tap(768, 35);
			Tap(112, 35);
			var materials = new HashSet<int>();
			// Example i = 2: drags from the third tool (32, 163) to (560, 200), and the part must
			// be BuildingPartType 2.
			for (int i = 0; i < 5; i++)
			{
				// Shape i from the toolbar's column, a pig above it, then the next material and pig type.
				Drag(32, 35 + 64 * i, 420 + 70 * i, 200);
				var part = (BuildingPart)Ed.World.Entities.Last();
				// Screen x maps to world x plus the camera's X offset.
				Near(Ed.World.CameraPos.X + 420 + 70 * i, part.Position.X);
				Assert.Equal((BuildingPartType)i, part.BuildingPartType);
				// Two 15-degree steps give π/6; the test expects the last shape to stay unturned.
				Assert.Equal(i < 4 ? Math.PI / 6 : 0, part.Rotation, 3);
				Assert.Equal(PuffType.FIRE, part.BonusPuff);
				materials.Add(part.BuildingMaterial.ID);
				// Drops a pig from the tool at (32, 355) above the part just placed.
				Drag(32, 355, 420 + 70 * i, 100);
				Tap(768, 163);
			}
			// Five parts yield four distinct materials, so one material repeats; the five pigs
			// yield three distinct types.
			Assert.Equal(4, materials.Count);
			Assert.Equal(3, Ed.World.Entities.OfType<Pig>().Select(p => p.Type.Id).Distinct().Count());
			Drag(32, 419, 420, 300);
			Assert.IsType<ExplosiveBarrel>(Ed.World.Entities.Last());

			// A tap selects the barrel, a press on it drags it, the bin deletes the selected short stick.
			Tap(300, 150);
			WorldEntity barrel = Ed.World.Entities.Last();
			Vector3 at = Screen(barrel.Position);
			Tap(at.X, at.Y);
			// Moves the barrel by +50, −20 on screen; world Y tracks screen Y without a camera
			// offset, hence the expected 470 and 280.
			Drag(at.X, at.Y, at.X + 50, at.Y - 20);
			Near(Ed.World.CameraPos.X + 470, barrel.Position.X);
			Near(280, barrel.Position.Y);
			WorldEntity stick = Ed.World.Entities.OfType<BuildingPart>().First(p => p.BuildingPartType == BuildingPartType.SHORT_STICK);
			at = Screen(stick.Position);
			Tap(at.X, at.Y);
			// The bin removes whichever entity is currently selected, here the short stick.
			Tap(768, 227);
			Assert.DoesNotContain(stick, Ed.World.Entities);

			// Focus, random and a nudge for the selected square; two bonus puff slots; wind dragged from the wolf.
			WorldEntity square = Ed.World.Entities.OfType<BuildingPart>().First(p => p.BuildingPartType == BuildingPartType.SQUARE);
			float x = square.Position.X;
			at = Screen(square.Position);
			Tap(at.X, at.Y);
			Menu("Selected", "Toggle Focus");
			Menu("Selected", "Toggle Random");
			Menu("Selected", "Move", "Right");
			Menu("Selected", "Move", "Right");
			Menu("Selected", "Move", "Left");
			// Two steps right and one left net a single step; the test expects each step to be one
			// unit.
			Assert.Equal(x + 1, square.Position.X, 1);
			Tap(697, 441);
			Tap(31, 430);
			for (int i = 0; i < 3; i++)
				Tap(94, 430);
			Tap(697, 441);
			at = Screen(Ed.World.Wolf.Position);
			// A drag of (+30, −10) from the wolf must give a wind of (120, −40), four times the
			// drag.
			Drag(at.X, at.Y, at.X + 30, at.Y - 10);
			Assert.Equal(120, Ed.World.WindVelocity.X, 0);
			Assert.Equal(-40, Ed.World.WindVelocity.Y, 0);
			Ed.World.Story.Add("A story line");

			string file = Path.Combine(NewDir(), "built.lvl");
			// The test expects this save to write a PNG beside the level file as well.
			Ed.SaveLevel(file, true);
			string built = Describe();
			Assert.Contains("bonus FIRE,SMELLY", built);
			// "True True" comes from the square's focus and random flags toggled above.
			Assert.Contains("True True", built);
			Menu("File", "New");
			// File > New must change the world, or loading it back would prove nothing.
			Assert.NotEqual(built, Describe());
			Ed.LoadLevel(file);
			Assert.Equal(built, Describe());
			Assert.True(File.Exists(Path.ChangeExtension(file, "png")));
			Directory.Delete(Dir, true);
		}

		[Fact]
		public void RunSimulatesTheLevelAndTurningItOffRestoresItAsItWas()
		{
			Menu("File", "New");
			Drag(32, 163, 450, 100);
			Drag(32, 355, 600, 350);
			string before = Describe();
			// Run toggles simulation; 30 updates of 33 ms cover about one second of play.
			Menu("Run");
			for (int i = 0; i < 30; i++)
				Ed.Update(TimeSpan.FromMilliseconds(33));
			Assert.NotEqual(before, Describe());
			Menu("Run");
			// Turning Run off must bring every entity back to its state before the run.
			Assert.Equal(before, Describe());
			// Run Physics moves the parts without the game running; a quick save keeps them where they came to.
			Menu("More", "Run Physics");
			string moved = Describe();
			Assert.NotEqual(before, moved);
			// Saved where the decimal separator is a comma, it loads back the same.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// German culture writes commas as decimal separators; the culture is restored before
			// loading, so loading must parse what was saved under it.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			Menu("Quick", "Save");
			Thread.CurrentThread.CurrentCulture = culture;
			Menu("File", "New");
			Assert.Empty(Ed.World.Entities);
			Menu("Quick", "Load");
			Assert.Equal(moved, Describe());
		}

		[Fact]
		public void GenerateAllLevelScreenshotsWritesAPngNextToEachLevelButTheQuickSaveAndTemp()
		{
			string level = Path.Combine(ApplicationBase.Path, "Level");
			// Creates the quick-save and temp files, so the generator has those names to leave
			// out.
			Ed.SaveLevel("quicksave.lvl", false);
			Ed.SaveLevel("temp.lvl", false);
			foreach (string png in Directory.GetFiles(level, "*.png", SearchOption.AllDirectories))
				File.Delete(png);
			Menu("More", "Generate all level screenshots");
			var levels = Directory.GetFiles(level, "*.lvl", SearchOption.AllDirectories).Where(f => !f.EndsWith("quicksave.lvl") && !f.EndsWith("temp.lvl"));
			Assert.Contains(Path.Combine(level, "01_Meadow", "01.lvl"), levels);
			// Exact set equality: every level gets a PNG and no other PNG exists.
			Assert.Equal(levels.Select(f => Path.ChangeExtension(f, "png")).OrderBy(f => f),
				Directory.GetFiles(level, "*.png", SearchOption.AllDirectories).OrderBy(f => f));
		}

		[Fact]
		public void ResetOptionsClearsTheOptionsButKeepsTheEditor()
		{
			GameData.Option.SetBool("configure", true);
			Menu("More", "Reset Options");
			Assert.False(GameData.Option.GetBool("configure", false));
			Assert.True(GameData.Option.GetBool("editor", false));
			// Removes the flag directly, so later tests do not find the editor option switched on.
			GameData.Option.data_.Remove("editor");
		}

		[Fact]
		public void SettingsFormSetsBreathTriesAndStoryAndClearsTheWind()
		{
			Menu("File", "New");
			// A non-zero wind makes the form open with hasWind checked.
			Ed.World.WindVelocity = new Vector2(40, -20);
			using (var form = new LevelEditorSettingsForm())
			{
				Assert.True(((CheckBox)form.Controls.Find("hasWind", true)[0]).Checked);
				((NumericUpDown)form.Controls.Find("breath", true)[0]).Value = 5;
				((NumericUpDown)form.Controls.Find("minTriesToWin", true)[0]).Value = 2;
				((CheckBox)form.Controls.Find("hasWind", true)[0]).CheckState = CheckState.Unchecked;
				// Surrounding spaces and blank lines must be dropped from the story, leaving two
				// trimmed lines.
				form.Controls.Find("story", true)[0].Text = "\r\n First line \r\nSecond line\r\n\r\n";
				form.Show();
				form.Menu.MenuItems[0].PerformClick();
			}
			Assert.Equal(5, Ed.World.Wolf.InitialBreath);
			// Setting the breath must also refill the breath left.
			Assert.Equal(5, Ed.World.Wolf.BreathLeft);
			Assert.Equal(2, Ed.World.Wolf.MinTriesToWin);
			Assert.Equal(Vector2.Zero, Ed.World.WindVelocity);
			Assert.Equal(new[] { "First line", "Second line" }, Ed.World.Story);
		}

		[Fact]
		public void LevelSelectFormSavesUnderANameKeepsTheOldFileAsABackupThatLevelSelectLeavesOutAndOpens()
		{
			Menu("File", "New");
			string dir = NewDir();
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			// IsOpenFile false puts the form in save mode.
			using (var form = new LevelSelectForm { IsOpenFile = false })
			{
				var list = form.Controls.OfType<ListBox>().First();
				form.Show();
				// The form lists what Level/ holds: up, the folders, then the level files.
				Assert.Equal("..", list.Items[0].ToString());
				// Selecting a folder opens it; the fresh folder then lists only ".." and "sub".
				list.SelectedItem = list.Items.OfType<DirDisplay>().First(d => d.Info.Name == "98_editortest");
				Assert.Equal(new[] { "..", "sub" }, list.Items.Cast<object>().Select(o => o.ToString()));
				form.Controls.OfType<TextBox>().First().Text = "mine";
				form.Menu.MenuItems[0].PerformClick();
				Assert.False(form.Visible);
				string first = File.ReadAllText(Path.Combine(dir, "mine.lvl"));

				Drag(32, 163, 450, 200);
				form.Show();
				Assert.Equal(new[] { "..", "sub", "mine.lvl" }, list.Items.Cast<object>().Select(o => o.ToString()));
				form.Controls.OfType<TextBox>().First().Text = "mine";
				form.Menu.MenuItems[0].PerformClick();
				// Saving under an existing name moves the old content to levelbackup.lvl.
				Assert.Equal(first, File.ReadAllText(Path.Combine(dir, "levelbackup.lvl")));
				string saved = Describe();

				var screen = new LevelSelectScreen();
				// The private pages_ list, read by reflection, is what the level-select screen
				// built from the Level folder.
				var pages = (List<Page>)typeof(LevelSelectScreen).GetField("pages_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
				Page page = pages.Single(p => p.Title == "EditorTest");
				// One level despite two .lvl files, because the backup is left out.
				Assert.Equal(1, page.NumOfLevels);
				Assert.Equal("mine.lvl", Path.GetFileName(page[0].FileName));

				Menu("File", "New");
				// Switches the same form to open mode, and loading mine.lvl must restore the saved
				// world.
				form.IsOpenFile = true;
				form.Show();
				list.SelectedItem = list.Items.OfType<FileDisplay>().First(f => f.Info.Name == "mine.lvl");
				form.Menu.MenuItems[0].PerformClick();
				Assert.Equal(saved, Describe());
			}
			Directory.Delete(dir, true);
		}
	}
}
