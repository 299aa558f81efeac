/*
 * Page container whose item cells the achievement window creates, fills and reads.
 */
using UnityEngine;

namespace UI.Windows.SuperRatingWindow.AchievementWindow
{
    public class AchievementWindowPageContainer : MonoBehaviour
    {
        public AchievementWindowItem[] AchievementWindowItems;
    }
}
