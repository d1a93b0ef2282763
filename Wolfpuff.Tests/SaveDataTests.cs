using System;
using System.IO;
using System.Linq;
using TDCore;
using wolfpuff;
using Xunit;

namespace Wolfpuff.Tests
{
	public class SaveDataTests
	{
		const string Name = "savetest.mgf";
		static readonly string File_ = Path.Combine(ApplicationBase.Path, Name);

		static SaveDataTests()
		{
			GameSetup.Load();
		}

		// Level names no other test or save file holds.
		static string NewLevel()
		{
			return "Level/test/" + Guid.NewGuid() + ".lvl";
		}

		[Fact]
		public void DataSetReadsBackWhatItSavedAndEncryptedFilesHideTheValues()
		{
			foreach (bool encrypted in new[] { false, true })
			{
				File.Delete(File_);
				var set = new DataSet(Name, encrypted);
				set.SetInt("level1", 1234);
				set.SetBool("editor", true);
				set.SetString("player", "wolfie");
				set.Save();

				var back = new DataSet(Name, encrypted);
				Assert.Equal(1234, back.GetInt("level1"));
				Assert.True(back.GetBool("editor", false));
				Assert.Equal("wolfie", back.GetString("player", ""));
				string text = File.ReadAllText(File_);
				foreach (string plain in new[] { "level1", "1234", "editor", "True", "wolfie" })
					Assert.Equal(!encrypted, text.Contains(plain));
			}
			File.Delete(File_);
		}

		[Fact]
		public void EncryptedLinesThatDoNotDecryptAreSkipped()
		{
			File.Delete(File_);
			var set = new DataSet(Name, true);
			set.SetInt("a", 1);
			set.SetInt("b", 2);
			set.Save();
			string[] lines = File.ReadAllLines(File_);
			File.WriteAllLines(File_, new[] { "not a saved line", lines[0], EncryptionHandler.EncryptString("c=3", "another passphrase"), lines[1] });

			var back = new DataSet(Name, true);
			Assert.Equal(new[] { "a=1", "b=2" }, back.data_.Select(kv => kv.Key + "=" + kv.Value));
			File.Delete(File_);
		}

		[Fact]
		public void MeatAndHighScoreOfALevelOnlyRise()
		{
			var level = new Level(NewLevel());
			Assert.Equal(0, level.MeatEarned);
			Assert.Equal(10000, level.HighScore);
			level.MeatEarned = 2;
			level.MeatEarned = 1;
			level.HighScore = 12000;
			level.HighScore = 11000;
			Assert.Equal(2, level.MeatEarned);
			Assert.Equal(12000, level.HighScore);
			// A score under the 10000 a new level shows is not kept.
			var other = new Level(NewLevel());
			other.HighScore = 5000;
			Assert.Equal(10000, other.HighScore);
		}

		[Fact]
		public void NextPageUnlocksWhenTheShownMeatReachesOneAndAHalfALevel()
		{
			var page = new Page("test");
			for (int i = 0; i < 3; i++)
				page.AddLevel(NewLevel());
			Assert.Equal(4, page.MeatRequired);

			page[0].MeatEarned = 3;
			page[1].MeatEarned = 1;
			Assert.Equal(4, page.MeatEarned);
			Assert.False(page.IsNextPageUnlock);
			// The level select screen counts the shown meat up to the earned meat one by one.
			page[0].DisplayedMeatEarned = 3;
			Assert.False(page.IsNextPageUnlock);
			page[1].DisplayedMeatEarned = 1;
			Assert.True(page.IsNextPageUnlock);
		}
	}
}
