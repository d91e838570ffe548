// Stands in for the Unity engine's GameObject, which cannot run here: a named object in the
// scene holding its Transform and its components.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> Scene = new List<GameObject>();

        private readonly List<Component> _components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = Attach(new Transform());
            Scene.Add(this);
        }

        public Transform transform { get; private set; }

        public static GameObject Find(string name)
        {
            return Scene.FirstOrDefault(g => g.name == name);
        }

        /// <summary>
        /// Attaches the component and then calls its OnEnable, as the editor does for
        /// [ExecuteInEditMode] components.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = Attach(new T());
            var on_enable = typeof(T).GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (on_enable != null)
                on_enable.Invoke(component, null);
            return component;
        }

        public T GetComponent<T>()
        {
            return GetComponents<T>().FirstOrDefault();
        }

        public Component GetComponent(string type)
        {
            return _components.FirstOrDefault(c => c.GetType().Name == type);
        }

        public T[] GetComponents<T>()
        {
            return _components.OfType<T>().ToArray();
        }

        /// <summary>
        /// This object's components first, then its children's, depth first. Every object is
        /// active here, so includeInactive changes nothing.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>(GetComponents<T>());
            for (int i = 0; i < transform.childCount; i++)
                found.AddRange(transform.GetChild(i).gameObject.GetComponentsInChildren<T>(includeInactive));
            return found.ToArray();
        }

        internal void RemoveComponent(Component component)
        {
            _components.Remove(component);
        }

        internal override void OnDestroyed()
        {
            while (transform.childCount > 0)
                DestroyImmediate(transform.GetChild(transform.childCount - 1).gameObject);
            transform.parent = null;
            foreach (var component in _components.ToArray())
                DestroyImmediate(component);
            Scene.Remove(this);
        }

        private T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            _components.Add(component);
            return component;
        }
    }
}
