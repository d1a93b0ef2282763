using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using TDCore;
using TDMaths;
using TDWM6;
using wolfpuff;
using Xunit;

namespace Wolfpuff.Tests
{
	// Playing the shipped levels through the game's screens and world, on the physics stand-in.
	public class PlayTests
	{
		class App : ApplicationBase
		{
		}

		static WolfGameApplication Game { get { return WolfGameApplication.Instance; } }

		// Sets ToolKit.Graphics and the loaders as Program does, and loads what WolfGameApplication.Init loads.
		static PlayTests()
		{
			new FormBase(new App(), false, 800, 480);
			GameSetup.Load();
		}

		// Opens a level from level select and picks tap mode, with the first-time help pages seen.
		static World Play(int page, int level)
		{
			foreach (string seen in new[] { "firstTimeTap", "firstTimePlay", "firstWindLevel", "firstTimeFIRE", "firstTimeICE", "firstTimeSMELLY", "comicICE" })
				GameData.Option.SetBool(seen, false);
			LevelSelectScreen.Instance.CurrentPageNumber = page;
			LevelSelectScreen.Instance.CurrentLevelNumber = level;
			GameScreen.Instance.CurrentFileName = LevelSelectScreen.Instance.CurrentLevel.FileName;
			Game.SetScreen(GameScreen.Instance);
			Frames(0.1);
			ModeSelectionScreen.Instance.SelectMode(GameScreen.ControlMode.Tap);
			Frames(0.1);
			return GameScreen.Instance.World;
		}

		// Frames of the game loop at 30 a second (entities place their images as they draw).
		static void Frames(double seconds)
		{
			TimeSpan frame = TimeSpan.FromMilliseconds(1000 / 30.0);
			for (double t = 0; t < seconds; t += 1 / 30.0)
			{
				Game.Update(frame);
				Game.Draw(frame);
				Game.PostDraw(frame);
			}
		}

		static void Step(World world, double seconds)
		{
			for (double t = 0; t < seconds; t += 1 / 30.0)
			{
				world.Update(TimeSpan.FromMilliseconds(1000 / 30.0));
				world.Draw();
			}
		}

		// A press held for the given time and released, as the window hands it over.
		static void Tap(float x, float y, double seconds)
		{
			var e = new MouseEventArgs(MouseButtons.Left, 1, (int)x, (int)y, 0, 0, 0);
			Game.OnMouseDown(e);
			Frames(seconds);
			Game.OnMouseUp(e);
			Game.OnMouseClick(e);
		}

		static void TapWolf(World world, double seconds)
		{
			Vector3 at = world.WorldToScreen(new Vector3(world.Wolf.Position.X, world.Wolf.Position.Y, 0));
			Tap(at.X, at.Y, seconds);
		}

		[Fact]
		public void HoldingTheWolfBlowsOnePuffThatWinsTheFirstLevelWithThreeMeatAndTheBonuses()
		{
			World world = Play(0, 0);
			Frames(3);
			TapWolf(world, 1.6);
			Frames(0.2);
			Assert.Equal(2, world.Wolf.BreathLeft);
			Puff puff = world.Entities.OfType<Puff>().Single();
			Assert.True(puff.LinearVelocity.X > 500 && Math.Abs(puff.LinearVelocity.Y) < puff.LinearVelocity.X / 2);

			Frames(12);
			Assert.Empty(world.Entities.OfType<Pig>());
			// The pig (5000), a perfect win in one breath (20000) and the two breaths left (20000).
			Assert.True(world.Score >= 45000, "score " + world.Score);
			Assert.Equal(3, GameScreen.Instance.meatEarned_);
			Assert.True(LevelSelectScreen.Instance.CurrentLevel.HighScore >= world.Score);
		}

		[Fact]
		public void WithTheBreathsGoneAndThePigAliveTheWolfDiesOnceTheRollingWheelIsSlow()
		{
			var world = new World("02_Hills/02.lvl", 0, true);
			Step(world, 1);
			// The puff sets the wooden wheel rolling on the flat ground.
			world.CreatePuff(400, 300, new Vector2(200, 0), PuffType.NORMAL);
			world.Wolf.BreathLeft = 0;
			bool playerWin = true;
			double t = 0;
			for (; t < 20 && !world.ObjectiveCheck(ref playerWin); t += 0.1)
				Step(world, 0.1);
			Assert.True(t < 20, "the wolf never died");
			Assert.False(playerWin);
			Assert.Single(world.Entities.OfType<Pig>());
		}

		[Fact]
		public void TheToolbarBonusPuffShowsItsComicUntilTappedThenFreezesAndBreaksThePartHoldingTheSmellyPuff()
		{
			World world = Play(0, 2);
			// The new button jumps about for some 3 s.
			Frames(4);
			Assert.Equal(PuffType.ICE, world.Wolf.BonusPuffs.Single());
			var buttons = (List<UIOptionButton>)typeof(GameScreen).GetField("bonusPuffOptionBtns", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameScreen.Instance);
			Assert.Equal(new Vector2(5, 414), buttons.Single().Position);
			GameData.Option.SetBool("comicICE", true);
			Tap(37, 446, 0.1);
			Assert.Equal(PuffType.ICE, world.Wolf.PuffType);

			// The comic opened by that tap stays and takes the next press, so the wolf does not suck.
			Frames(2);
			TapWolf(world, 0.5);
			Assert.Equal(0, world.Wolf.BreathStored);
			Frames(2);

			TapWolf(world, 1.6);
			Frames(0.2);
			Assert.Equal(PuffType.ICE, world.Entities.OfType<Puff>().Single().PuffType);
			Assert.Equal(PuffType.NORMAL, world.Wolf.PuffType);
			Assert.DoesNotContain(PuffType.ICE, world.Wolf.BonusPuffs);
			Frames(4);
			Assert.Contains(PuffType.SMELLY, world.Wolf.BonusPuffs);
		}

		[Fact]
		public void FireBurnsStrawSmellyKillsThePigItReachesAndTheBarrelBlastKillsThePigBesideIt()
		{
			var world = new World("01_Meadow/01.lvl", 0, true);
			Step(world, 1);
			int parts = world.BuildingPartCount;
			world.CreatePuff(590, 380, new Vector2(300, 0), PuffType.FIRE);
			Step(world, 0.5);
			Assert.Contains(world.Entities.OfType<BuildingPart>(), p => p.OnFlame);
			Step(world, 8);
			Assert.True(world.BuildingPartCount < parts);
			Assert.True(world.Score > 0);

			world = new World("02_Hills/03.lvl", 0, true);
			Step(world, 1);
			Pig left = world.Entities.OfType<Pig>().OrderBy(p => p.Position.X).First();
			world.CreatePuff(left.Position.X - 60, left.Position.Y, new Vector2(300, 0), PuffType.SMELLY);
			Step(world, 2);
			Assert.DoesNotContain(left, world.Entities.OfType<Pig>());
			Assert.Single(world.Entities.OfType<Pig>());

			world = new World("01_Meadow/03.lvl", 0, true);
			Step(world, 1);
			world.Entities.OfType<ExplosiveBarrel>().Single().SetFire(1000);
			Step(world, 2);
			Assert.Empty(world.Entities.OfType<ExplosiveBarrel>());
			Assert.Empty(world.Entities.OfType<Pig>());

			// The blast is centred on the barrel: a pig 180 from its middle, in a radius of 188, dies.
			world = new World();
			ExplosiveBarrel barrel = world.CreateExplosiveBarrel(400, world.GroundLevel - 21, 0);
			world.CreatePig(580, world.GroundLevel - 21, PigType.GetPigType(0));
			Step(world, 0.5);
			barrel.SetFire(1000);
			Step(world, 2);
			Assert.Empty(world.Entities.OfType<Pig>());
		}

		[Fact]
		public void ABurningTriangleShowsThreeFlamesOnItsEdges()
		{
			var world = new World();
			BuildingPart part = world.CreateBuildingPart(400, world.GroundLevel - 40, 0, BuildingMaterial.STRAW, BuildingPartType.TRIANGLE);
			part.SetFire(100000);
			Step(world, 0.1);
			Assert.True(part.OnFlame);
			world.CameraPos = new Vector3(0, 0, 0);
			world.Draw();
			string shot = Path.Combine(ApplicationBase.Path, "flameshot.png");
			ToolKit.Graphics.SaveScreenShot(shot);
			// A fourth flame would show where the flames start, at the world's origin.
			using (var b = new Bitmap(shot))
				Assert.NotEqual(System.Drawing.Color.FromArgb(255, 112, 16).ToArgb(), b.GetPixel(16, 16).ToArgb());
		}

		[Fact]
		public void TheWindCarriesAPuffAlong()
		{
			float[] x = new float[2];
			string[] levels = { "01_Meadow/01.lvl", "02_Hills/01.lvl" };
			for (int i = 0; i < 2; i++)
			{
				var world = new World(levels[i], 0, true);
				Puff puff = world.CreatePuff(300, 200, new Vector2(0, -300), PuffType.NORMAL);
				Step(world, 1);
				x[i] = puff.Position.X;
			}
			// The second level blows 30 to the left.
			Assert.True(x[1] < x[0] - 5, x[0] + " " + x[1]);
		}

		[Fact]
		public void PauseTogglesTakeEffectAndAreKeptInTheOptionsAndATapElsewhereResumes()
		{
			World world = Play(0, 0);
			Tap(761, 441, 0.1);
			Tap(492, 187, 0.1);
			Tap(492, 259, 0.1);
			Tap(492, 43, 0.1);
			Tap(492, 114, 0.1);
			Assert.False(GameData.Option.GetBool("music", true));
			Assert.False(AudioManager.IsPlayingBGmusic);
			Assert.False(GameData.Option.GetBool("sound", true));
			Assert.Equal("Blow", GameData.Option.GetString("ControlMode", ""));
			Assert.Equal(GameScreen.ControlMode.Blow, GameScreen.Instance.CtrlMode);
			Assert.False(GameData.Option.GetBool("highqualitygraphics", true));
			Assert.False(world.IsHighQualityGraphics);

			Tap(492, 187, 0.1);
			Tap(492, 259, 0.1);
			Tap(492, 43, 0.1);
			Tap(492, 114, 0.1);
			Assert.True(AudioManager.MusicOn && AudioManager.SoundOn && world.IsHighQualityGraphics);
			Assert.Equal(GameScreen.ControlMode.Tap, GameScreen.Instance.CtrlMode);

			// A tap off the buttons resumes the game.
			Tap(150, 200, 0.1);
			Frames(1);
			TapWolf(world, 1);
			Assert.True(world.Wolf.BreathStored > 0 || world.Wolf.BreathLeft < 3);
		}
	}
}
