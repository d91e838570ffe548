// Stands in for the Unity engine's value types that a prefab override stores, which cannot
// run here: nothing reads their members.
namespace UnityEngine
{
    public sealed class AnimationCurve
    {
    }

    public struct Bounds
    {
    }

    public struct Color
    {
    }

    public struct Quaternion
    {
    }

    public struct Rect
    {
    }

    public struct Vector2
    {
    }

    public struct Vector3
    {
    }

    public struct Vector4
    {
    }
}
