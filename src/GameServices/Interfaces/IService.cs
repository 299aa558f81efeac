/*
 * Contract for a platform game service: connect and disconnect, read the player's name and photo
 * link, read or advance achievements by AchievementType, post leaderboard values by
 * LeaderboardType, and open the native achievement and leaderboard windows. Connection,
 * achievement and leaderboard calls report back through callbacks.
 */
using GooglePlayGames;
using System;
using UnityEngine.SocialPlatforms;
namespace GameServices.Interfaces
{
    interface IService
    {
        void ConnectToGameService(Action<bool> callback);

        string GetUserName();

        string GetUserPhotoLink();

        bool IsConnected();

        void LoadAllAchievements(Action<IAchievement[]> callback);

        void GetAchievement(AchievementType type, Action<string, string, int, int> callback);

        void SetAchievementProgress(AchievementType type, int steps, Action<bool> callback);

        void SetLeaderboardProgress(LeaderboardType type, int value,Action<bool> callback);

        void ShowAchievementWindow();

        void ShowLeaderboardWindow();

        void DisconnectFromGameService();
    }
}
