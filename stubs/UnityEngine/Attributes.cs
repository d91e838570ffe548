// Stands in for the Unity engine's attributes and serialization callback, which cannot run
// here: they only mark the code.
namespace UnityEngine
{
    public sealed class ExecuteInEditMode : System.Attribute
    {
    }

    public sealed class HideInInspector : System.Attribute
    {
    }

    public sealed class SerializeField : System.Attribute
    {
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }
}

namespace UnityEngine.Serialization
{
    public sealed class FormerlySerializedAs : System.Attribute
    {
        public FormerlySerializedAs(string oldName)
        {
        }
    }
}
