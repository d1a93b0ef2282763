/*
 * Keeps a registry of named DataSet files in one shared instance. The option set is loaded when
 * that instance is created. Other sets must be added through Load before they are indexed, and
 * SaveAll writes every registered set back to disk.
 */
using System.Collections.Generic;

namespace wolfpuff {
    public class GameData {
        public static GameData Instance = new GameData();
        Dictionary<string, DataSet> data_ = new Dictionary<string,DataSet>();

        private GameData() {
            Load("option", "option.mgf", false);
        }

        public void Load(string id, string fileName, bool isEncrypted) {
            // Dictionary.Add throws if the same id is loaded twice.
            data_.Add(id, new DataSet(fileName, isEncrypted));
        }

        public static bool IsAutoTesting = false;
        private static bool isTestingMenu_ = true;
        public static bool IsTestingMenu { 
            get {
                // isTestingMenu_ is never reassigned in this class, so this simply follows
                // IsAutoTesting.
                return IsAutoTesting && isTestingMenu_;
            }
        }

        public DataSet this[string id] {
            get {
                // Throws KeyNotFoundException for an id that was never loaded.
                return data_[id];
            }
        }

        public static DataSet Option {
            get {
                return Instance["option"];
            }
        }

        public void SaveAll() {
            foreach (KeyValuePair<string, DataSet> kvp in data_) {
                kvp.Value.Save();
            }
        }
    }
}
