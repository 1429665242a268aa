// Stand-in for UnityEngine (Unity engine): Application. One scene only: LoadLevel records the
// name; OpenURL and Quit are recorded for the host (OpenedUrls, IsQuitRequested).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>Every URL the game asked to open, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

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
            OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            IsQuitRequested = true;
            Debug.Log("Application.Quit");
        }

        /// <summary>One-scene stand-in: the level name is recorded, the scene stays as it is.</summary>
        public static void LoadLevel(string name)
        {
            loadedLevelName = name;
            Debug.Log("Application.LoadLevel: " + name);
        }

        public static bool isLoadingLevel { get { return false; } }
        public static string loadedLevelName { get; private set; } = "";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        internal static void Reset()
        {
            OpenedUrls.Clear();
            IsQuitRequested = false;
            loadedLevelName = "";
            targetFrameRate = -1;
            runInBackground = false;
        }
    }
}
