/*
 * Groups the property overrides recorded for one component type name, kept in an array that Unity
 * serializes. AddProperty grows the array by copying it into a new array one slot longer, and
 * lookups scan it by path.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace BrisaFen.Editor.Prefabs
{
    [System.Serializable]
    internal class PrefabOverrideComponent
    {
        public bool IsExpanded { get { return _isExpanded; } set { _isExpanded = value; } }
        public int Count { get { return _overrideProperties.Length; } }
        
        [SerializeField] private bool _isExpanded = true;
        [SerializeField] private string _typeName;
        [SerializeField] private PrefabOverride[] _overrideProperties = new PrefabOverride[0];

        public string TypeName { get { return _typeName; } }
        public PrefabOverride[] Properties { get { return _overrideProperties; } }

        public PrefabOverrideComponent(string typeName)
        {
            _typeName = typeName;
        }

        /// <summary>
        /// There is no duplicate check, so adding the same path twice leaves two entries, and
        /// IndexOf and GetProperty then return the first one.
        /// </summary>
        public PrefabOverride AddProperty(string property)
        {
            var o = new PrefabOverride(property);

            var list = new PrefabOverride[_overrideProperties.Length + 1];
            _overrideProperties.CopyTo(list, 0);

            list[list.Length - 1] = o;

            _overrideProperties = list;

            return o;
        }

        public void RemoveProperty(string property)
        {
            // Removes every entry with this path, not just the first.
            _overrideProperties = _overrideProperties.Where(p => p.Path != property).ToArray();
        }

        public int IndexOf(string property)
        {
            for(int i = 0; i < _overrideProperties.Length; i++)
            {
                if(_overrideProperties[i].Path == property) return i;
            }

            return -1;
        }

        public PrefabOverride GetPropertyAt(int index)
        {
            // An index of -1, which IndexOf returns for a missing path, maps to null; any other
            // out-of-range index throws IndexOutOfRangeException.
            if(index == -1) return null;
            return _overrideProperties[index];
        }
        
        public PrefabOverride GetProperty(string property)
        {
            int index = this.IndexOf(property);
            if(index == -1) return null;
            return _overrideProperties[index];
        }
    }
}
