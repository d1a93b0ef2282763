/*
 * Groups the levels shown under one title and totals their meat. The next page unlocks once
 * displayed meat reaches 1.5 per level, rounded down.
 */
using System;
using System.Collections.Generic;

namespace wolfpuff {
    class Page {

        public string Title;
        List<Level> levels_ = new List<Level>();

        public int NumOfLevels {
            get {
                return levels_.Count;
            }
        }

        public int MeatRequired {
            get {
                // Truncated toward zero, so 5 levels need 7 meat and 3 levels need 4.
                return (int)(levels_.Count * 1.5);
            }
        }

        public int DisplayedMeatEarned {
            get {
                    int total = 0;
                    foreach (Level level in levels_) {
                        total += level.DisplayedMeatEarned;
                    }
                    return total;
            }
        }

        public int MeatEarned {
            get {
               int total = 0;
                foreach( Level level in levels_ ){
                    total += level.MeatEarned;
                }
                return total;
            }
        }

        public bool IsNextPageUnlock {
            get {
                // Compared against the displayed snapshot rather than the live MeatEarned total.
                return DisplayedMeatEarned >= MeatRequired;
            }
        }

        public Level this[int index] {
            get {
                // An index outside 0 to NumOfLevels - 1 throws ArgumentOutOfRangeException.
                return levels_[index];
            }
        }

        public Page(string title) {
            Title = title;
        }

        public Level AddLevel(string fileName) {
            Level level = new Level(fileName);

            levels_.Add(level);

            return level;
        }

        public void Sort() {
            levels_.Sort(delegate(Level l1, Level l2) {
                // Compares file names as strings, so "level10" sorts before "level2".
                return l1.FileName.CompareTo(l2.FileName);
            });

        }
    }
}
