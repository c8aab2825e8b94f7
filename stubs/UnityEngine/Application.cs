// Stand-in for Unity's Application: data path, version, language, focus, quit (raises `quitting`) and the log event.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        // One folder per user, as Unity's is per user and product, so a save outlives the run.
        public static string persistentDataPath =>
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-persistent")).FullName;
        public static string version => "1.0";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static bool isFocused => true;
        public static bool IsPlaying(Object obj) => true;

        public static void Quit() => quitting?.Invoke();

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine(condition);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public enum SystemLanguage { English = 10, Japanese = 22 }
}
