// Stand-in for the engine's Debug: writes to the console; Debug.Logged (stand-in only) lets a host or test see each entry.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Debug
    {
        private static readonly object gate = new object();

        /// <summary>Stand-in only: raised for every entry with its type and text (an exception's text is its ToString()).</summary>
        public static event Action<LogType, string> Logged;

        public static bool isDebugBuild => false;

        public static void Log(object message) => Write(LogType.Log, message);

        public static void Log(object message, Object context) => Write(LogType.Log, message);

        public static void LogWarning(object message) => Write(LogType.Warning, message);

        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);

        public static void LogError(object message) => Write(LogType.Error, message);

        public static void LogError(object message, Object context) => Write(LogType.Error, message);

        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);

        private static void Write(LogType type, object message)
        {
            string text = message is Object o && !o ? "Null" : message?.ToString() ?? "Null";
            lock (gate)
            {
                Console.Out.WriteLine("[" + type + "] " + text);
                Console.Out.Flush();
            }
            Logged?.Invoke(type, text);
        }
    }
}
