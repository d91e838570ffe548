using UnityEngine;

namespace LansaVan.Core.Serialization
{
    internal class WebGLSaveable
    {
        internal static void Save(string fullName, byte[] savedObject) { }

        /// <summary>
        /// The browser build stores nothing, so callers always get null here.
        /// </summary>
        internal static string Load(string fullName) { return (null); }
    }
}
