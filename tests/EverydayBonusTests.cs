/*
 * Opens the daily bonus window on day 3 in a started game and checks it deals five cards, keeps
 * the take button off until the dealing ends, pays 60 coins on take, and moves the next check time
 * to tomorrow.
 */
using System.Collections;
using System.Linq;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;
using Workers;
using Xunit;

public class EverydayBonusTests
{
    static int Count(int sid) => Stock.instance.GetMaterialCount(sid);

    static T Opened<T>(string name) where T : Window => WindowManager.instance.GetWindow<T>(name);

    #region Daily rewards

    [Fact] // job 35
    public void EverydayBonusCardPaysTheDaysCoinsOnceTheCardsAreDealt()
    {
        EverydayBonusSupport.StartIsland();
        SystemSupport.CloseWindows();
        int coins = Count(Stock.COINS);

        WindowManager.instance.AddWindowToQueue(WindowUtility.everydayBonusWindow, WindowPriority.Normal,
            new Hashtable { { PrefsTypes.DayNumber.ToString(), 3 } });
        var open = Opened<EverydayBonusWindow>(WindowUtility.everydayBonusWindow);
        var take = GoalsSupport.Field<GameObject>(open, "takeButton").GetComponent<UIButton>();
        Assert.Equal(5, open.GetComponentsInChildren<EverydayBonusItem>().Length);
        Assert.False(take.isEnabled);
        // After 3.6 seconds of game time the dealing is over and the take button turns on.
        EconomySupport.Wait(3.6f);
        Assert.True(take.isEnabled);

        SystemSupport.Press(open, "takeButton");
        Assert.Equal(coins + 60, Count(Stock.COINS));
        Assert.Equal(UnixTime.instance.GetTommorowTime(), (int)PrefsManager.GetObj(PrefsTypes.TimeCheckpoint));
    }

    #endregion
}
