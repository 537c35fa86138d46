// A plain stand-in for the engine (Unity): the player's settings and log. The values are settable,
// with a desktop player's defaults.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = Environment.CurrentDirectory;
        public static bool isEditor { get; set; }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "PC";
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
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
