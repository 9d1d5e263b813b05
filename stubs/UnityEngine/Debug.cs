// Stand-in for the engine's log (UnityEngine.Debug): prints to the console and keeps the last messages for tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static List<string> Messages = new List<string>();

        static void Write(string line)
        {
            Console.WriteLine(line);
            Messages.Add(line);
            if (Messages.Count > 1000) Messages.RemoveRange(0, Messages.Count - 1000);
        }
        public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Write("Warning: " + message); }
        public static void LogError(object message) { Write("Error: " + message); }
        public static void LogException(Exception exception) { Write("Error: " + exception); }
        /// <summary>
        /// Only a line is logged; in Unity this pauses the editor.
        /// </summary>
        public static void DebugBreak() { Write("DebugBreak"); }
    }
}
