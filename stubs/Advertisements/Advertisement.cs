// Stand-in for Unity Ads (UnityEngine.Advertisements): initializes, but no ad is ready unless a test has called LoadAd; Show reports Failed (it has no video to play).
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported => true;

        public static bool isInitialized { get; private set; }

        public static bool isShowing => false;

        public static void Initialize(string gameId, bool testMode = false)
        {
            isInitialized = true;
        }

        private static bool loaded;

        /// <summary>Stand-in only, for a test: an ad has loaded, so IsReady answers true until the next Show.</summary>
        public static void LoadAd()
        {
            loaded = true;
        }

        public static bool IsReady()
        {
            return loaded;
        }

        public static bool IsReady(string placementId)
        {
            return loaded;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            loaded = false;
            Debug.Log("[Ads] no video to play for " + (placementId ?? "default placement") + ": show failed");
            showOptions?.resultCallback?.Invoke(ShowResult.Failed);
        }
    }
}
