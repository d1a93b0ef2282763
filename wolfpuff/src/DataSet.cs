/*
 * Loads a key=value text file under the application path into a string dictionary, optionally
 * decrypting each line, and writes the whole dictionary back on Save. Typed getters parse the
 * stored strings and fall back to the caller's default only when a key is absent. Setters store
 * values as text, overwriting or adding. Changes stay in memory until Save rewrites the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TDCore;

namespace wolfpuff {
    public class DataSet {
        /// <summary>
        /// Decides whether Save encrypts each line; loading uses the constructor argument directly.
        /// </summary>
        private bool isEncrypted_;

        public Dictionary<string, string> data_ = new Dictionary<string,string>();
        public string FileName;

        public DataSet(string fileName, bool isEncrypted) {
            isEncrypted_ = isEncrypted;

            FileName = Path.Combine(ApplicationBase.Path, fileName);

            // A missing file leaves the dictionary empty, so every getter returns its default.
            if (File.Exists(FileName)) {
                using (StreamReader reader = new StreamReader(FileName)) {
                    string storedLine;

                    while ((storedLine = reader.ReadLine()) != null) {
                        try {
                            string line = isEncrypted ? EncryptionHandler.DecryptString(storedLine, "PASSPHRASE_PLACEHOLDER") : storedLine;
                            // Only the first '=' separates, so "name=a=b" yields key "name" and
                            // value "a=b"; lines with no '=' are skipped.
                            string[] result = line.Split(new char[] { '=' }, 2);

                            if (result.Length == 2) {
                                // Add throws on a repeated key, and the catch below skips that
                                // line, so the first occurrence wins. Lines that fail to decrypt
                                // are skipped the same way.
                                data_.Add(result[0], result[1]);
                            }
                        }
                        catch (Exception) {
                            continue;
                        }
                    }
                    reader.Close();
                }
            }
        }

        public void Clear() {
            data_.Clear();
        }

        public void Save() {

            // Opening the writer replaces the file, and each pair becomes one line in dictionary
            // enumeration order.
            using (StreamWriter writer = new StreamWriter(FileName)) {
                foreach (KeyValuePair<string, string> kvp in data_) {
                    string entry = kvp.Key + "=" + kvp.Value;
                    string line = isEncrypted_ ? EncryptionHandler.EncryptString(entry, "PASSPHRASE_PLACEHOLDER") : entry;
                    writer.WriteLine(line);
                }
            }
        }

        public int GetInt(string id) {
            return GetInt(id, 0);
        }

        public int GetInt(string id, int defaultValue) {
            string value;
                        
            if (data_.TryGetValue(id, out value)) {
                // A stored value that is not an integer makes int.Parse throw; the default only
                // covers a missing key.
                defaultValue = int.Parse(value);
            }

            return defaultValue;
        }

        public void SetInt(string id, int value) {
            if (data_.ContainsKey(id)) {
                // Stored as the decimal text that GetInt parses back.
                data_[id] = value.ToString();
            }
            else {
                data_.Add(id, value.ToString());
            }
        }

        public bool GetBool(string id, bool defaultValue) {
            string value;
            
            if (data_.TryGetValue(id, out value)) {
                // bool.Parse reads back the "True"/"False" text that SetBool writes, and throws on
                // anything else.
                defaultValue = bool.Parse(value);
            }

            return defaultValue;
        }

        public void SetBool(string id, bool value) {
            if (data_.ContainsKey(id)) {
                data_[id] = value.ToString();
            }
            else {
                data_.Add(id, value.ToString());
            }
        }

        public string GetString(string id, string defaultValue) {
            string value;
            
            if (data_.TryGetValue(id, out value)) {
                defaultValue = value;
            }

            return defaultValue;
        }

        public void SetString(string id, string value) {
            if (data_.ContainsKey(id)) {
                data_[id] = value;
            }
            else {
                data_.Add(id, value);
            }
        }
    }
}
