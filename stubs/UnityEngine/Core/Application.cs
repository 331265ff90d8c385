// Stand-in for UnityEngine's Application (engine is absent): data folders, log event, quit.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        static string _dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "GameData", "Data");
        static string _persistentDataPath = Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "GameData", "Persistent");

        // Folders, created when first asked for. Set them before the game's static classes read them.
        public static string dataPath
        {
            get { Directory.CreateDirectory(_dataPath); return _dataPath; }
            // Unity offers no setter for these paths; this stub lets both be set.
            set { _dataPath = value; }
        }

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(_persistentDataPath); return _persistentDataPath; }
            set { _persistentDataPath = value; PlayerPrefs.Reset(); }
        }

        /// <summary>
        /// Quit here only raises quitting; Unity's player also shuts down.
        /// </summary>
        public static void Quit()
        {
            try { quitting?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static bool _raising;

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type + ": ";
            Console.WriteLine(prefix + condition);
            if (_raising) return;   // a handler that logs does not recurse
            _raising = true;
            try { logMessageReceived?.Invoke(condition, stackTrace, type); }
            catch (Exception e) { Console.WriteLine("Exception in logMessageReceived handler: " + e); }
            finally { _raising = false; }
        }
    }
}
