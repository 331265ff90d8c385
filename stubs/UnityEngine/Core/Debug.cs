// Stand-in for UnityEngine's Debug and LogType (engine is absent): prints to the console and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log); }
        /// <summary>
        /// The context is ignored, unlike in Unity.
        /// </summary>
        public static void Log(object message, Object context) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogError(object message, Object context) { Write(message, LogType.Error); }

        public static void LogException(Exception exception) { LogException(exception, null); }

        public static void LogException(Exception exception, Object context)
        {
            Application.Raise(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        // Scene-view drawing: nothing to draw here.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            // Only errors get a stack trace here; Unity also gives logs and warnings one by
            // default.
            string trace = type == LogType.Error ? new System.Diagnostics.StackTrace(2, false).ToString() : "";
            Application.Raise(text, trace, type);
        }
    }
}
