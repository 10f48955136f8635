// Stand-in for Unity's Debug: the log goes to standard error, so standard output stays the host's screen.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// False, as in a release build; a host that runs a development build sets it.
        /// </summary>
        public static bool isDebugBuild { get; set; }

        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }
}
