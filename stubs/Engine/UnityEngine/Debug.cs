// Stand-in for Unity's UnityEngine.Debug (+ LogType): log lines to the console.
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

    /// <summary>
    /// Messages are written as prefixed lines to standard output, unlike Unity, which sends entries
    /// to its log and console.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[Log] " + message);

        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);

        public static void LogError(object message) => Console.WriteLine("[Error] " + message);

        public static void LogException(Exception exception) => Console.WriteLine("[Exception] " + exception);
    }
}
