// Stand-in for UnityEngine (Unity engine): Application. One scene only: LoadLevel logs the name;
// OpenURL is logged and Quit recorded for the host (IsQuitRequested).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>Set once the game called Quit().</summary>
        public static bool IsQuitRequested;

        /// <summary>From the GAME_DATA_PATH setting when set, else "data" beside the program; created on read.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(AppContext.BaseDirectory, "data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            IsQuitRequested = true;
            Debug.Log("Application.Quit");
        }

        /// <summary>One-scene stand-in: the level name is logged, the scene stays as it is.</summary>
        public static void LoadLevel(string name)
        {
            Debug.Log("Application.LoadLevel: " + name);
        }

        public static bool isLoadingLevel { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        internal static void Reset()
        {
            IsQuitRequested = false;
            targetFrameRate = -1;
            runInBackground = false;
        }
    }
}
