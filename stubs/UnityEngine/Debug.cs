// Stand-in for Unity's Debug (engine not rebuilt): log lines go to stderr only when GAME_LOG=1; errors also count in EngineHost.Errors, as
// Unity's console shows them; drawing does nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string level, object message)
        {
            if (Environment.GetEnvironmentVariable("GAME_LOG") == "1")
                Console.Error.WriteLine(level + message);
        }

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message)
        {
            EngineHost.Errors.Add(Convert.ToString(message));
            Write("Error: ", message);
        }
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));

        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f)
        {
        }
    }
}
