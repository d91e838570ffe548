// Stands in for the Unity engine's Object, which cannot run here: a destroyed object compares
// equal to null, and a plain list of live GameObjects plays the open scene.
namespace UnityEngine
{
    public class Object
    {
        private static int _nextInstanceId = 1;
        private readonly int _instanceId = _nextInstanceId++;
        private string _name;

        internal bool IsDestroyed { get; private set; }

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return _instanceId;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool a_null = ReferenceEquals(a, null) || a.IsDestroyed;
            bool b_null = ReferenceEquals(b, null) || b.IsDestroyed;
            if (a_null || b_null)
                return a_null && b_null;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public static void Destroy(Object obj)
        {
            // Destroy here destroys at once, unlike Unity, which delays destruction until the end
            // of the current frame.
            DestroyImmediate(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (obj == null)
                return;
            obj.IsDestroyed = true;
            obj.OnDestroyed();
        }

        internal virtual void OnDestroyed()
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var game_object in GameObject.Scene)
            {
                var found = game_object.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
