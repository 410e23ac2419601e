// Replacement for ObscuredPrefs (CodeStage.AntiCheat.ObscuredTypes): typed values by key, saved
// unencrypted to prefs.json under Application.persistentDataPath, so a restart keeps them.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        private static string _file;
        private static Dictionary<string, string> _values;

        private static Dictionary<string, string> _Values()
        {
            string file = Path.Combine(Application.persistentDataPath, "prefs.json");
            if (file != _file)
            {
                _file = file;
                _values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
            }
            return _values;
        }

        private static void _Set(string key, string value)
        {
            _Values()[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            // Every set rewrites the whole file at once. The real ObscuredPrefs stores through
            // Unity's PlayerPrefs, which writes to disk only on Save or on quit.
            File.WriteAllText(_file, JsonConvert.SerializeObject(_values));
        }

        private static string _Get(string key, string missing) => _Values().TryGetValue(key, out var value) ? value : missing;

        public static bool HasKey(string key) => _Values().ContainsKey(key);
        public static void SetString(string key, string value) => _Set(key, value);
        public static string GetString(string key) => _Get(key, "");
        public static void SetInt(string key, int value) => _Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static int GetInt(string key) => int.Parse(_Get(key, "0"), CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => _Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static float GetFloat(string key) => float.Parse(_Get(key, "0"), CultureInfo.InvariantCulture);
        public static void SetBool(string key, bool value) => _Set(key, value.ToString());
        public static bool GetBool(string key) => bool.Parse(_Get(key, "False"));
    }
}
