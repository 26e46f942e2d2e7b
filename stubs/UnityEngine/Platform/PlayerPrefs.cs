// Stand-in for UnityEngine.PlayerPrefs: typed values kept in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;
        static string s_file;

        static Dictionary<string, object> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (s_values != null && s_file == file) return s_values;
                s_file = file;
                s_values = new Dictionary<string, object>();
                if (File.Exists(file))
                    foreach (string line in File.ReadAllLines(file))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Unescape(p[0]), val = Unescape(p[2]);
                        if (p[1] == "i") s_values[key] = int.Parse(val, CultureInfo.InvariantCulture);
                        else s_values[key] = val;
                    }
                return s_values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c);
            }
            return sb.ToString();
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }

        public static int GetInt(string key, int defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }

        public static void DeleteKey(string key) { Values.Remove(key); }

        /// <summary>
        /// Only this call writes the file. Unlike Unity, nothing saves on quit, so values set since
        /// the last Save are lost when the process ends.
        /// </summary>
        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string kind = kv.Value is int ? "i" : "s";
                sb.Append(Escape(kv.Key)).Append('\t').Append(kind).Append('\t')
                  .Append(Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(s_file));
            File.WriteAllText(s_file, sb.ToString());
        }
    }
}
