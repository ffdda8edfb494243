// Stands in for Unity's engine (UnityEngine): Debug logs to the console and to the callback set by Application.RegisterLogCallback.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        [ThreadStatic] static bool inCallback;

        public static void Log(object message) { Write(message, LogType.Log, ""); }
        public static void LogWarning(object message) { Write(message, LogType.Warning, ""); }
        public static void LogError(object message) { Write(message, LogType.Error, new System.Diagnostics.StackTrace(1, false).ToString()); }
        internal static void LogException(Exception e) { Write(e.GetType().FullName + ": " + e.Message, LogType.Exception, e.StackTrace ?? ""); }

        static void Write(object message, LogType type, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            if (type == LogType.Log || type == LogType.Warning) Console.WriteLine(text);
            else Console.Error.WriteLine(type == LogType.Exception ? text + Environment.NewLine + stackTrace : text);
            Application.LogCallback callback = Application.logCallback;
            if (callback == null || inCallback) return;
            inCallback = true;
            try { callback(text, stackTrace, type); }
            catch (Exception e) { Console.Error.WriteLine(e); }
            finally { inCallback = false; }
        }
    }

    /// <summary>
    /// Unity's LogType also has Assert with the value 1, which this stub leaves out, so nothing
    /// here logs with that type.
    /// </summary>
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }
}
