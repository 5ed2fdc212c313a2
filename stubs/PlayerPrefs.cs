// Stand-in for Unity's UnityEngine.PlayerPrefs: values kept across runs in a plain text file of
// key=value lines (PlayerPrefs.filePath, loaded when set or on first use, saved on every change).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string path = "playerprefs.txt";
        static Dictionary<string, string> values;

        /// <summary>Host: the file; setting it loads it.</summary>
        public static string filePath
        {
            get { return path; }
            set { path = value; Load(); }
        }

        static Dictionary<string, string> Values
        {
            get { if (values == null) Load(); return values; }
        }

        static void Load()
        {
            values = new Dictionary<string, string>();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
        }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var pair in Values) sb.Append(pair.Key).Append('=').Append(pair.Value).Append('\n');
            File.WriteAllText(path, sb.ToString());
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out string v) && int.TryParse(v, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Every change writes the file at once. Unity keeps changes in memory and writes them
            // only on Save or when the application quits.
            Save();
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }
}
