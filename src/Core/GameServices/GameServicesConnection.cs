using System;
using System.Collections.Generic;
using GooglePlayGames;
using SaveManagerNamespace;
using UnityEngine;

namespace Core.GameServices
{
    /// <summary>
    /// Sign-in to the game services. The outcome is kept in the NeedConnectGameServices pref, which
    /// decides whether the next start connects on its own.
    /// </summary>
    public static class GameServicesConnection
    {
        private static bool isActivated;

        public static bool IsConnected()
        {
            return isActivated && PlayGamesPlatform.Instance.IsAuthenticated();
        }

        /// <summary>
        /// A manual connect may show the sign-in dialog; an automatic one signs in silently. A
        /// failed manual connect stops the automatic ones, a failed automatic one is tried again on
        /// the next start.
        /// </summary>
        public static void TryConnectToGameService(Action<bool> callback, bool isManual)
        {
            Activate();
            PlayGamesPlatform.Instance.Authenticate(success =>
            {
                if (success)
                {
                    SaveState(ConnectionState.Connected);
                }
                else
                {
                    SaveState(isManual ? ConnectionState.Disconnected : ConnectionState.NeedConnect);
                }
                Debug.Log("Game services sign-in: " + success);
                if (callback != null)
                {
                    callback(success);
                }
            }, !isManual);
        }

        public static void DisconnectFromGameService()
        {
            Activate();
            PlayGamesPlatform.Instance.SignOut();
            SaveState(ConnectionState.Disconnected);
        }

        /// <summary>
        /// Id and name of the signed-in player for the server save; empty when nobody is signed in.
        /// </summary>
        public static Dictionary<string, object> GetUserInfoFormGameService()
        {
            var info = new Dictionary<string, object>();
            if (!IsConnected())
            {
                return info;
            }

            info.Add("gk", PlayGamesPlatform.Instance.GetUserId());
            info.Add("aka", PlayGamesPlatform.Instance.GetUserDisplayName());
            return info;
        }

        private static void Activate()
        {
            if (isActivated)
            {
                return;
            }
            PlayGamesPlatform.Activate();
            isActivated = true;
        }

        private static void SaveState(ConnectionState state)
        {
            PrefsManager.SetObj(PrefsTypes.NeedConnectGameServices, (int) state);
        }
    }
}
