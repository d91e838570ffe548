/*
 * Records the overrides for one object in a prefab: its path array, a hierarchy path with an
 * index, and an array of per-component override groups. Components are added by copying into a
 * longer array and are found by type name through IndexOf, in the same way PrefabOverrideComponent
 * handles its properties.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace BrisaFen.Editor.Prefabs
{
    [System.Serializable]
    internal class PrefabOverrideObject
    {
        public bool IsExpanded { get { return _isExpanded; } set { _isExpanded = value; } }
        public int Count { get { return _overrideComponents.Length; } }
        
        [SerializeField] private bool _isExpanded = true;

        [SerializeField] private string[] _path = new string[0];
        [SerializeField] private string _hierarchyPath = string.Empty;
        [SerializeField] private int _index;

        /// <summary>
        /// FormerlySerializedAs lets data saved under the field name _components load into this
        /// field.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("_components")]
        [SerializeField] private PrefabOverrideComponent[] _overrideComponents = new PrefabOverrideComponent[0];

        public string[] ObjectPath { get { return _path; } }
        public string HierarchyPath { get { return _hierarchyPath; } }
        public int Index { get { return _index; } }
        public PrefabOverrideComponent[] Components { get { return _overrideComponents; }}

        public PrefabOverrideObject(string[] path)
        {
            _path = path;
        }

        public void SetPath(string[] path)
        {
            _path = path;
        }

        /// <summary>
        /// The hierarchy path and index are always set together here, and nothing in this class
        /// derives one from the other.
        /// </summary>
        public void SetHierarchy(string hierarchy, int index)
        {
            _hierarchyPath = hierarchy;
            _index = index;
        }

        /// <summary>
        /// Type names are not checked for duplicates, so IndexOf and GetComponent return the first
        /// match.
        /// </summary>
        public PrefabOverrideComponent AddComponent(string component)
        {
            var o = new PrefabOverrideComponent(component);

            var list = new PrefabOverrideComponent[_overrideComponents.Length + 1];
            _overrideComponents.CopyTo(list, 0);

            list[list.Length - 1] = o;

            _overrideComponents = list;

            return o;
        }

        /// <summary>
        /// An index outside the array makes List.RemoveAt throw ArgumentOutOfRangeException.
        /// </summary>
        public void RemoveComponent(int index)
        {
            var list = _overrideComponents.ToList();
            list.RemoveAt(index);        
            _overrideComponents = list.ToArray();
        }
        
        public void RemoveComponent(string componentType)
        {
            // Removes every group whose TypeName matches.
            _overrideComponents = _overrideComponents.Where(p => p.TypeName != componentType).ToArray();
        }
        
        public void RemoveComponent(PrefabOverrideComponent component)
        {
            // List.Remove drops only the first entry that is this same instance, and leaves the
            // array unchanged if none matches.
            var list = _overrideComponents.ToList();
            list.Remove(component);        
            _overrideComponents = list.ToArray();
        }

        public int IndexOf(string componentType)
        {
            for(int i = 0; i < _overrideComponents.Length; i++)
            {
                if(_overrideComponents[i].TypeName == componentType) return i;
            }

            return -1;
        }

        public PrefabOverrideComponent GetComponentAt(int index)
        {
            // An index of -1 maps to null, as in PrefabOverrideComponent; any other bad index
            // throws.
            if(index == -1) return null;
            return _overrideComponents[index];
        }
        
        public PrefabOverrideComponent GetComponent(string componentType)
        {
            int index = this.IndexOf(componentType);
            if(index == -1) return null;
            return _overrideComponents[index];
        }
    }
}
