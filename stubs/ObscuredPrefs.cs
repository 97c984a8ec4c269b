// Stand-in for the Anti-Cheat Toolkit's ObscuredPrefs (an Asset Store package, not served): the game's save, with its
// values kept in memory for the process.
using System.Collections.Generic;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            object value;
            return s_values.TryGetValue(key, out value) ? (int)value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object value;
            return s_values.TryGetValue(key, out value) ? (float)value : defaultValue;
        }

        public static void SetInt(string key, int value) => s_values[key] = value;
        public static void SetFloat(string key, float value) => s_values[key] = value;
        public static void DeleteAll() => s_values.Clear();
    }
}
