// Stands in for the Unity engine's PlayerPrefs, which cannot run here: the values are kept in
// memory.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public static void SetString(string key, string value)
        {
            _values[key] = value;
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return _values.TryGetValue(key, out value) ? value : defaultValue;
        }
    }
}
