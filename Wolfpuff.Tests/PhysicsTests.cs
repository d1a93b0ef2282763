using System;
using System.IO;
using System.Linq;
using System.Threading;
using MSound;
using TDCore;
using TDMaths;
using TDWM6;
using wolfpuff;
using Xunit;

namespace Wolfpuff.Tests
{
	public class PhysicsTests
	{
		class App : ApplicationBase
		{
		}

		// The sounds WolfGameApplication.Init loads: pigs and puffs play them.
		static PhysicsTests()
		{
			GameSetup.Load();
		}

		// A shipped level made into a World as GameScreen.CreateWorld does, with the window's graphics and loaders.
		static World Load(string level)
		{
			using (new FormBase(new App(), false, 800, 480))
				return new World(Path.Combine(ApplicationBase.Path, "Level", level), 0, true);
		}

		// Steps the world in the game's frames of 40 ms until done holds (at most 20 s of game time).
		static void Run(World world, Func<bool> done)
		{
			for (int i = 0; i < 500 && !done(); i++)
				world.Update(TimeSpan.FromMilliseconds(40));
		}

		static T[] All<T>(World world)
		{
			return world.Entities.OfType<T>().ToArray();
		}

		[Theory]
		[InlineData("01_Meadow/01.lvl")]
		[InlineData("01_Meadow/02.lvl")]
		[InlineData("01_Meadow/03.lvl")]
		[InlineData("02_Hills/01.lvl")]
		[InlineData("02_Hills/02.lvl")]
		[InlineData("02_Hills/03.lvl")]
		public void LevelSettlesWithItsHouseStandingOnTheGround(string level)
		{
			World world = Load(level);
			var parts = All<BuildingPart>(world);
			var start = parts.Select(p => p.Position).ToArray();
			Run(world, () => false);
			Assert.True(world.PhysicsSimulator.IsStable());
			for (int i = 0; i < parts.Length; i++)
				Assert.InRange((parts[i].Position - start[i]).Length(), 0, 3);
			float bottom = parts.Max(p => Enumerable.Range(0, p.PhysicsBody.GetVertexCount()).Max(v => p.PhysicsBody.GetVertex(v).Y));
			Assert.InRange(bottom, world.GroundLevel - 2, world.GroundLevel + 1);
			bool win = false;
			Assert.False(world.ObjectiveCheck(ref win));
		}

		[Fact]
		public void FirePuffThatHitsAMetalPartWearsItDown()
		{
			World world = Load("01_Meadow/03.lvl");
			Run(world, world.PhysicsSimulator.IsStable);
			BuildingPart part = All<BuildingPart>(world).First(p => p.BuildingMaterial == BuildingMaterial.METAL && p.Position.Y < 380);
			float durability = part.Durability;
			world.CreatePuff(part.Position.X - 100, part.Position.Y, new Vector2(800, 0), PuffType.FIRE);
			Run(world, () => part.Durability < durability);
			Assert.True(part.Durability < durability);
			Assert.False(part.OnFlame);
		}

		[Fact]
		public void PigHitByAFullPuffDiesAndLeavesTheWorld()
		{
			World world = Load("01_Meadow/01.lvl");
			Run(world, world.PhysicsSimulator.IsStable);
			Pig pig = All<Pig>(world).Single();
			world.Wolf.LastBreathStored = world.Wolf.MAX_BREATH_STORAGE;
			world.CreatePuff(pig.Position.X - 80, pig.Position.Y - 10, new Vector2(800, 0), PuffType.NORMAL);
			bool win = false;
			Run(world, () => world.ObjectiveCheck(ref win));
			Assert.True(win);
			Assert.DoesNotContain(pig, world.Entities);
			Assert.True(world.Score >= 5000);
		}

		// 16-bit mono WAV of a square wave of the amplitude given.
		static string Wav(short amplitude)
		{
			string file = Path.Combine(Path.GetTempPath(), "mic" + amplitude + ".wav");
			using (var w = new BinaryWriter(File.Create(file)))
			{
				w.Write("RIFF".ToCharArray()); w.Write(36 + 8000); w.Write("WAVEfmt ".ToCharArray());
				w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
				w.Write("data".ToCharArray()); w.Write(8000);
				for (int i = 0; i < 4000; i++)
					w.Write((short)(i / 20 % 2 == 0 ? amplitude : -amplitude));
			}
			return file;
		}

		[Theory]
		[InlineData(20000)]
		[InlineData(0)]
		public void LargestAmplitudeIsTheLoudnessOfTheMicrophone(short amplitude)
		{
			Environment.SetEnvironmentVariable("MIC_WAV", Wav(amplitude));
			var mic = new WavFile();
			mic.PreLoad(1000);
			mic.StartRecording();
			Thread.Sleep(300);
			int heard = mic.LargestAmplitude;
			mic.StopRecording();
			Environment.SetEnvironmentVariable("MIC_WAV", null);
			Assert.Equal(amplitude, heard);
		}
	}
}
