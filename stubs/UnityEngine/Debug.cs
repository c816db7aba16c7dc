// Stand-in for UnityEngine.Debug and Application: logs go to the console and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        static void Write(LogType type, string text, string stackTrace)
        {
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.WriteLine(prefix + text + (stackTrace.Length > 0 ? Environment.NewLine + stackTrace : ""));
            Application.Raise(text, stackTrace, type);
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message?.ToString() ?? "Null", "");
        }

        /// <summary>
        /// The context is ignored here, as in the other overloads that take one; Unity uses it to
        /// highlight that object when the message is clicked in the Editor console.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message?.ToString() ?? "Null", "");
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message?.ToString() ?? "Null", "");
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        /// <summary>
        /// Empty, as DrawRay below is: Unity draws these lines in the Scene view, but this stub
        /// draws nothing.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Every Debug log and logged exception (tests can watch for errors here).</summary>
        public static event LogCallback logMessageReceived;

        /// <summary>Sends OnApplicationQuit and sets Engine.quitRequested (the host then ends).</summary>
        public static void Quit()
        {
            if (Engine.quitRequested)
                return;
            Engine.quitRequested = true;
            foreach (Object o in Engine.FindObjects(typeof(Component), false))
                Messages.Send((Component)o, "OnApplicationQuit", null);
        }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }
}
