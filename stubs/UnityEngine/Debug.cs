// Stands in for the Unity engine's Debug, which cannot run here: each message goes to standard
// output, warnings and errors marked as such.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message, Object context = null)
        {
            System.Console.WriteLine(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarning(object message, Object context = null)
        {
            Log("Warning: " + message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public static void LogError(object message, Object context = null)
        {
            Log("Error: " + message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogException(System.Exception exception, Object context = null)
        {
            LogError(exception);
        }
    }
}
