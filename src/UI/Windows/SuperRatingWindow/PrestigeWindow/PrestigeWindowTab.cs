/*
 * Leaderboard tab button: it stores its index, shows a localized title, and on click asks the
 * window to select and reload this tab.
 */
using System;
using System.Collections.Generic;

namespace UI.Windows.SuperRatingWindow.PrestigeWindow
{
     public class PrestigeWindowTab : UnityEngine.MonoBehaviour
     {
         private const string ActiveTabSprite = "ActiveTab";
         private const string TabSprite = "Tab";
         
         [UnityEngine.SerializeField] private UISprite back;
         [UnityEngine.SerializeField] private UILabel title;
         [UnityEngine.SerializeField] private UIButton button;
         
         private Action<int, bool> OnTabClicked;

         private int tabId;

         /// <summary>
         /// The tab index is cast to PrestigeTab to pick the title key, so only indexes matching
         /// FriendTop or CommonTop have an entry; any other index raises a lookup error.
         /// </summary>
         private readonly Dictionary<PrestigeTab, string> prestigeLocales = new Dictionary<PrestigeTab, string>()
         {
             {PrestigeTab.FriendTop, "flash:1521539470553"},
             {PrestigeTab.CommonTop, "flash:1544020166809"},
         };
         
         public void Initialization(int tabId, Action<int, bool> onTabClicked)
         {
             this.tabId = tabId;
             OnTabClicked = onTabClicked;

             // Handlers build up if Initialization runs more than once on a tab; PrestigeWindow
             // calls it once per tab.
             button.onClick.Add(new EventDelegate(OnTabClick));

             SetLocales();
         }

         private void OnTabClick()
         {
             OnTabClicked(tabId, true);
         }

         private void SetLocales()
         {
             title.text = Lang.localeDictionary[prestigeLocales[(PrestigeTab)tabId]];
         }

         public void ActiveTab(bool isActive)
         {
             back.spriteName = isActive ? ActiveTabSprite : TabSprite;
         }
     }
}
