/*
 * Sets the friends achievement score once the friend list read finishes. The handler writes the
 * friend count minus one as an absolute score, so 6 friends give a score of 5. It then
 * unsubscribes, so it runs once for each Initialization call.
 */
using UnityEngine;

namespace UI.Windows.SuperRatingWindow.AchievementWindow
{
    public class IngameAchievementFbFriends : IGameAchievement
    {
        public void Initialization()
        {
            // Removing first keeps repeated calls on this instance from subscribing twice.
            FriendsManager.instance.ReadFriendsFromServerFinished -= FBLoginCompleted;
            FriendsManager.instance.ReadFriendsFromServerFinished += FBLoginCompleted;
        }
        
        private void FBLoginCompleted()
        {
            int friendsCount = FriendsManager.GetFriendsCount() - 1;
            Debug.LogError("FacebookFriendCount: " + friendsCount);
            IngameAchievementManager.SetIngameAchievementProgress("friends", "add", isIncrement: false, count: friendsCount);
            FriendsManager.instance.ReadFriendsFromServerFinished -= FBLoginCompleted;
        }
        
        public void SetAchievementProgress(string controller, string action, int count){}
    }
}
