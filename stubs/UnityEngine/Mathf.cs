// Stands in for the Unity engine's Mathf, which cannot run here.
namespace UnityEngine
{
    public static class Mathf
    {
        public static int Clamp(int value, int min, int max)
        {
            return System.Math.Clamp(value, min, max);
        }
    }
}
