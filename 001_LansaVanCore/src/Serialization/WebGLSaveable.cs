using UnityEngine;

namespace LansaVan.Core.Serialization
{
    internal class WebGLSaveable
    {
        internal static void Save(string fullName, byte[] savedObject) { PlayerPrefs.SetString(fullName, System.Convert.ToBase64String(savedObject)); }

        /// <summary>
        /// The browser build keeps the bytes in PlayerPrefs as Base64 text; callers get that text,
        /// or null where nothing was saved under this name.
        /// </summary>
        internal static string Load(string fullName) { return PlayerPrefs.GetString(fullName, null); }
    }
}
