// Stands in for the Unity engine's Transform, which cannot run here: it only keeps the
// parent and the ordered children of its GameObject.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Transform : Component
    {
        private readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;

        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (_parent != null)
                    _parent._children.Remove(this);
                _parent = value;
                if (_parent != null)
                    _parent._children.Add(this);
            }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        /// <summary>
        /// Follows a path of child names such as "a/b".
        /// </summary>
        public Transform Find(string path)
        {
            var found = this;
            foreach (var child_name in path.Split('/'))
            {
                found = found._children.Find(c => c.name == child_name);
                if (found == null)
                    return null;
            }
            return found;
        }
    }
}
