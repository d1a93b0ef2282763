/*
 * Tracks per-level progress in the "meat", "highscore" and "badge" data sets, keyed by level file
 * name. Those sets must be registered in GameData before any property here is read.
 */
namespace wolfpuff {
    class Level {

        public string FileName;

        public static int MaxLevel = 20;

        public int MeatEarned {
            get {
                // With the cheat option on, every level reports the full 3 meat.
                if (GameData.Option.GetBool("cheat", false) == true) {
                    return 3;
                }
                return GameData.Instance["meat"].GetInt(FileName);
            }
            set {
                // Only raises the stored count; a lower value is ignored.
                if (value > GameData.Instance["meat"].GetInt(FileName) ) {
                    GameData.Instance["meat"].SetInt(FileName, value);
                }
            }
                
        }

		public int HighScore {
			get {
				// Levels with no record report 10000.
				return GameData.Instance["highscore"].GetInt(FileName, 10000);
			}
			set {
				// A new score is stored only if it beats the current record, or 10000 when none
				// exists, so a first score of 8000 is not saved.
				if (value > GameData.Instance["highscore"].GetInt(FileName, 10000) ) {
					GameData.Instance["highscore"].SetInt(FileName, value);
				}
			}
		}

		/// <summary>
		/// Taken from MeatEarned at construction and not refreshed when MeatEarned is set.
		/// </summary>
		public int DisplayedMeatEarned;

        public bool HasBlowBadge { 
            get{
                return GameData.Instance["badge"].GetBool(FileName,false);
            }
            set {
                GameData.Instance["badge"].SetBool(FileName, value);
            }  
        }

        public Level(string fileName) {
            FileName = fileName;
            DisplayedMeatEarned = MeatEarned;
        }
    }
}
