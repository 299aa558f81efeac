/*
 * Forwards game progress to Google Play Games. Each AchievementType or LeaderboardType is turned
 * into its service id through a fixed table, and the call is made only while
 * GameServicesConnection reports a connection. Both methods return at once and learn the result
 * later through a callback, which only logs a failure. Types missing from the tables are dropped
 * without a message.
 */
using System.Collections.Generic;
using Core.GameServices;
using GooglePlayGames;
using UnityEngine;

namespace GameServices
{
    /// <summary>
    /// Sends achievement steps and leaderboard scores to the game services while a player is signed
    /// in; otherwise they are only kept by GameServicesManager.
    /// </summary>
    public static class GameServiceController
    {
        /// <summary>
        /// Twenty achievement types have an id here; any other AchievementType passed in is
        /// ignored.
        /// </summary>
        private static readonly Dictionary<AchievementType, string> Achievements = new Dictionary<AchievementType, string>
        {
            {AchievementType.Orders, GPGSIds.achievement_trading_partner},
            {AchievementType.ProductPickaxes, GPGSIds.achievement_prospectors_tool},
            {AchievementType.Fields, GPGSIds.achievement_an_expert_gardener},
            {AchievementType.Decor, GPGSIds.achievement_beauty_and_usability},
            {AchievementType.Gold, GPGSIds.achievement_calculated_economist},
            {AchievementType.PlayGameOne, GPGSIds.achievement_frequent_guest},
            {AchievementType.PlayGameTwo, GPGSIds.achievement_almost_the_native_city},
            {AchievementType.PlayGameThree, GPGSIds.achievement_native_of_wild_west},
            {AchievementType.Calendar, GPGSIds.achievement_prospectors_calendar},
            {AchievementType.FeedWorkers, GPGSIds.achievement_rewarded_work},
            {AchievementType.OpenWorld, GPGSIds.achievement_open_world},
            {AchievementType.FeedPlants, GPGSIds.achievement_prosperous_farm},
            {AchievementType.Resource, GPGSIds.achievement_a_passionate_collector},
            {AchievementType.Collection, GPGSIds.achievement_a_wise_collector},
            {AchievementType.Owls, GPGSIds.achievement_owl_shelter},
            {AchievementType.GuestAction, GPGSIds.achievement_hospitality},
            {AchievementType.SpeedUp, GPGSIds.achievement_master_chief},
            {AchievementType.HutLevel, GPGSIds.achievement_everybodys_here},
            {AchievementType.CleanAllResource, GPGSIds.achievement_a_big_cleanup},
            {AchievementType.Experience, GPGSIds.achievement_experience_and_purposefulness}
        };

        /// <summary>
        /// Five leaderboards; a LeaderboardType not listed here is ignored by
        /// SetLeaderboardProgress.
        /// </summary>
        private static readonly Dictionary<LeaderboardType, string> Leaderboards = new Dictionary<LeaderboardType, string>
        {
            {LeaderboardType.Experience, GPGSIds.leaderboard_experienced_golddigger},
            {LeaderboardType.Gold, GPGSIds.leaderboard_lucky_prospector},
            {LeaderboardType.Fields, GPGSIds.leaderboard_the_best_farmer},
            {LeaderboardType.Animals, GPGSIds.leaderboard_an_expert_at_cattle_breeding},
            {LeaderboardType.Orders, GPGSIds.leaderboard_reliable_partner}
        };

        /// <summary>
        /// Achievements are incremental, so steps are added to what the service holds.
        /// </summary>
        public static void SetAchievementProgress(AchievementType type, int steps)
        {
            // Checking the connection first keeps calls off the platform while signed out; the
            // steps of such a call are not stored here for later.
            if (!GameServicesConnection.IsConnected() || !Achievements.ContainsKey(type))
            {
                return;
            }

            string id = Achievements[type];
            // steps is the amount to add, so calling with 3 twice adds 6; the lambda keeps id so
            // the warning can name the achievement once the service answers.
            PlayGamesPlatform.Instance.IncrementAchievement(id, steps, success =>
            {
                if (!success)
                {
                    Debug.LogWarning("Achievement " + id + " was not reported");
                }
            });
        }

        public static void SetLeaderboardProgress(LeaderboardType type, int value)
        {
            if (!GameServicesConnection.IsConnected() || !Leaderboards.ContainsKey(type))
            {
                return;
            }

            string id = Leaderboards[type];
            // The score is sent as given, not added to an earlier one; a failure is only logged
            // and the value is not resent.
            PlayGamesPlatform.Instance.ReportScore(value, id, success =>
            {
                if (!success)
                {
                    Debug.LogWarning("Score for " + id + " was not reported");
                }
            });
        }
    }
}
