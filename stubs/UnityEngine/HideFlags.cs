// Stands in for the Unity engine's HideFlags, which cannot run here.
namespace UnityEngine
{
    [System.Flags]
    public enum HideFlags
    {
        HideInHierarchy = 1,
        HideInInspector = 2,
        NotEditable = 4,
        DontSave = 8,
        HideAndDontSave = HideInHierarchy | NotEditable | DontSave,
    }
}
