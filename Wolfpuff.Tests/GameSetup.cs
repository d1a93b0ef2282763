using wolfpuff;

namespace Wolfpuff.Tests
{
	// What WolfGameApplication.Init loads, the save sets and the sounds, once for all the tests
	// (Init itself can't run twice in one process: the sets may be loaded only once).
	static class GameSetup
	{
		static GameSetup()
		{
			foreach (string id in new[] { "highscore", "meat", "badge" })
				GameData.Instance.Load(id, id + ".mgf", true);
			AudioManager.LoadSound();
		}

		public static void Load()
		{
		}
	}
}
