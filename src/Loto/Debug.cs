using System;

namespace Loto
{
    /// <summary>
    /// The game's log: forwards to UnityEngine.Debug while Enable is on (DebugSwitchButton toggles it).
    /// </summary>
    public static class Debug
    {
        public static bool Enable { get; set; } = true;

        public static void Log(object message)
        {
            if (Enable)
                UnityEngine.Debug.Log(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            if (Enable)
                UnityEngine.Debug.LogFormat(format, args);
        }

        public static void LogException(Exception exception)
        {
            if (Enable)
                UnityEngine.Debug.Log(exception);
        }
    }
}
