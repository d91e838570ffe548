// Stands in for the Unity engine's Application, which cannot run here: false plays the editor,
// and a caller sets it to play play mode.
namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying { get; set; }
    }
}
