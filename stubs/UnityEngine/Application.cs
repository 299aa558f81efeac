// Stand-in for the engine's Application and SystemInfo: an Android player with English as system language; APP_VERSION and DEVICE_ID (environment, stand-in only) override version and device id.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        Android,
    }

    public enum SystemLanguage
    {
        Belarusian,
        Dutch,
        English,
        French,
        German,
        Italian,
        Polish,
        Portuguese,
        Romanian,
        Russian,
        Spanish,
        Ukrainian,
    }

    public static class Application
    {
        public static string version => Environment.GetEnvironmentVariable("APP_VERSION") is { Length: > 0 } v ? v : "1.0";

        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static bool isEditor => false;

        public static SystemLanguage systemLanguage => SystemLanguage.English;

        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data").Replace('\\', '/');

        [Obsolete("use SceneManager.GetActiveScene().name")]
        public static string loadedLevelName => SceneManager.GetActiveScene().name;

        [Obsolete("use SceneManager.LoadScene")]
        public static void LoadLevel(string name) => SceneManager.LoadScene(name);

        /// <summary>No browser here: the address is logged.</summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        /// <summary>Sends OnApplicationQuit, saves PlayerPrefs and stops the frame loop (EngineLoop.HasQuit).</summary>
        public static void Quit() => EngineLoop.Quit();
    }

    public static class SystemInfo
    {
        private static string deviceId;

        /// <summary>Stable per machine: environment variable DEVICE_ID, else a hash of the machine and user name.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (Environment.GetEnvironmentVariable("DEVICE_ID") is { Length: > 0 } id) return id;
                return deviceId ??= Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
            }
        }

        public static string deviceModel => "Stand-in device (" + RuntimeInformation.OSArchitecture + ")";

        public static string operatingSystem => RuntimeInformation.OSDescription;
    }
}
