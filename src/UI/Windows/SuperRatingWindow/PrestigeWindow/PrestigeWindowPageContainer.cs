/*
 * Holds references to the row items of one pooled leaderboard page.
 */
using UnityEngine;
using UI.Windows.SuperRatingWindow.PrestigeWindow;

namespace UI.Windows.SuperRatingWindow.PrestigeWindow
{
	public class PrestigeWindowPageContainer : MonoBehaviour
    {
        public PrestigeWindowItem[] PageItems;
	}
}
