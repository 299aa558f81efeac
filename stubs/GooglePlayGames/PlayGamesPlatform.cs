// Stand-in for the Google Play Games plugin's platform (GooglePlayGames.PlayGamesPlatform): activation succeeds, nobody is signed in, a sign-in reports that it was cancelled, and achievement or score reports fail.
using System;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform instance;

        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        public bool IsAuthenticated()
        {
            // Always false in this stub; the real plugin tells whether a player is signed in.
            return false;
        }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            // No sign-in is tried here; failure is reported at once.
            UnityEngine.Debug.Log("[Play Games] sign-in cancelled");
            callback?.Invoke(false);
        }

        public void SignOut()
        {
        }

        public string GetUserId()
        {
            return string.Empty;
        }

        public string GetUserDisplayName()
        {
            return string.Empty;
        }

        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
        {
            UnityEngine.Debug.Log("[Play Games] not signed in: achievement " + achievementId + " not reported");
            callback?.Invoke(false);
        }

        public void ReportScore(long score, string boardId, Action<bool> callback)
        {
            UnityEngine.Debug.Log("[Play Games] not signed in: score for " + boardId + " not reported");
            callback?.Invoke(false);
        }
    }
}
