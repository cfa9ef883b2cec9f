// Stand-in for UnityEngine PlayerPrefs: values kept in a JSON file in Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                string file = FilePath;
                if (values != null && loadedFrom == file) return values;
                values = new Dictionary<string, object>();
                loadedFrom = file;
                if (File.Exists(file))
                    foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)))
                    {
                        string v = kv.Value.Substring(2);
                        values[kv.Key] = kv.Value[0] == 'i' ? int.Parse(v, CultureInfo.InvariantCulture)
                            : kv.Value[0] == 'f' ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                    }
                return values;
            }
        }

        static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        /// <summary>
        /// Each Set writes the whole file to disk at once here. Unity keeps changes in memory and
        /// writes them only on Save or when the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void Save()
        {
            var text = new Dictionary<string, string>();
            foreach (var kv in Values)
                text[kv.Key] = kv.Value is int i ? "i:" + i.ToString(CultureInfo.InvariantCulture)
                    : kv.Value is float f ? "f:" + f.ToString("R", CultureInfo.InvariantCulture) : "s:" + kv.Value;
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(text));
        }
    }
}
