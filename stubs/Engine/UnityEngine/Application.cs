// Stand-in for Unity's UnityEngine.Application (+ RuntimePlatform, SystemLanguage): the app's identity and
// platform, Quit, OpenURL, the persistent data folder.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public enum SystemLanguage
    {
        Czech = 6,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Polish = 27,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Turkish = 37,
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        internal static bool QuitRequested;

        public static string identifier => "com.example.poker.texas";

        public static string productName => "Texas Poker Client";

        public static string version => "1.0";

        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static SystemLanguage systemLanguage => SystemLanguage.English;

        public static bool runInBackground { get; set; }

        /// <summary>Frames per second the EngineLoop.Run paces to (-1: not set, about 100).</summary>
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The folder for saved data: $GAME_DATA_DIR, else ~/.local/share/poker-client (created on demand).</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                        ".local", "share", "poker-client");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>Stops EngineLoop.Run (after sending OnApplicationQuit to the live behaviours).</summary>
        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            Lifecycle.Broadcast("OnApplicationQuit", null);
        }

        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        public static void ExternalCall(string functionName, params object[] args)
            => Debug.Log("ExternalCall: " + functionName + "(" + string.Join(", ", args ?? new object[0]) + ")");

        /// <summary>No advertising id here: calls back at once with an empty id, tracking off.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            delegateMethod?.Invoke(string.Empty, false, string.Empty);
            return true;
        }

        internal static void ResetState()
        {
            QuitRequested = false;
            targetFrameRate = -1;
            runInBackground = false;
        }
    }
}
