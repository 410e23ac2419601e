// Stand-in for Unity's remote settings service: ForceUpdate answers from a JSON file of keys and
// values (status 200 unless set otherwise); with no file set, no answer comes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public static event Action<bool, bool, int> Completed;
        public static string file;
        public static int status = 200;
        private static Dictionary<string, object> _values = new Dictionary<string, object>();

        internal static void Reset()
        {
            Completed = null;
            file = null;
            status = 200;
            _values.Clear();
        }

        public static void ForceUpdate()
        {
            if (file == null)
                return;
            _values = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file));
            Completed?.Invoke(true, true, status);
        }

        public static bool HasKey(string key) => _values.ContainsKey(key);
        public static string GetString(string key) => Convert.ToString(_values[key], System.Globalization.CultureInfo.InvariantCulture);
        public static int GetInt(string key) => Convert.ToInt32(_values[key]);
        public static float GetFloat(string key) => Convert.ToSingle(_values[key]);
    }
}
