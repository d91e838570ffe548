using System.Collections.Generic;

namespace LansaVan.Core.Serialization
{
    /// <summary>
    /// The named values a saveable object hands over to be saved, and is rebuilt from.
    /// </summary>
    public class ObjectInfo
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void AddValue(string name, object value)
        {
            _values[name] = value;
        }

        /// <summary>
        /// Null for a name never added.
        /// </summary>
        public object GetValue(string name)
        {
            object value;
            _values.TryGetValue(name, out value);
            return value;
        }
    }
}
