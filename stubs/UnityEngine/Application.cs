// Stand-in for the Unity engine: Application (paths from settings, isPlaying, OpenURL,
// CaptureScreenshot, LoadLevelAdditiveAsync), Debug, and SceneManager (UnityEngine.SceneManagement).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>$GAME_PERSISTENT_DATA, else ~/.local/share/coingrid.</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA");
                if (!string.IsNullOrEmpty(p)) return p;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "coingrid");
            }
        }

        /// <summary>$GAME_DATA_PATH, else persistentDataPath/Assets.</summary>
        public static string dataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                return string.IsNullOrEmpty(p) ? Path.Combine(persistentDataPath, "Assets") : p;
            }
        }

        /// <summary>False only during a scene's edit-mode pass.</summary>
        public static bool isPlaying { get; internal set; } = true;

        public static bool runInBackground { get; set; }

        public static void OpenURL(string url) => Console.Error.WriteLine("OpenURL " + url);

        /// <summary>At the end of the frame writes the text screen (active objects and their texts) to
        /// the file; a relative path is under persistentDataPath, as on the device.</summary>
        public static void CaptureScreenshot(string filename) => EngineHost.QueueScreenshot(filename);

        /// <summary>The host builds that scene, added to the open ones, at the next frame.</summary>
        public static AsyncOperation LoadLevelAdditiveAsync(int index) => EngineHost.LoadAdditiveAtNextFrame(index);
    }

    /// <summary>Log lines go to standard error, so that standard output stays the host's screen.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message ?? "Null");
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + (message ?? "Null"));
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + (message ?? "Null"));
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        /// <summary>The last scene loaded without "additive".</summary>
        public static Scene GetActiveScene() => new Scene(EngineHost.activeScene);
    }
}
