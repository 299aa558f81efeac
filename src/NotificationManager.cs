/*
 * Schedules two prompts from a one-second tick: a login notice every 600 seconds, and a rate
 * window a day after its last attempt. Each prompt opens only when the device is online, the
 * user's saved flag allows it and its quest is open. The flags are read from the user JSON at
 * Start and reported as yes or no by GetFBShow and GetRateShow. Start also opens the purchase
 * window for material 3 when the configured time window is active.
 */
using System.Collections;
using System.Linq;
using SaveManagerNamespace;
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    private static NotificationManager _instance;

    public static NotificationManager instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<NotificationManager>();
            return _instance;
        }
    }
    private float timeForFBWindow;
    private float timeForRateWindow;
    /// <summary>
    /// Quest ids that gate each prompt; the open methods pass the same values as literals.
    /// </summary>
    private const int fbQuestId = 2;
    private const int rateQuestId = 1;

    private int countOfRateWindowShowed;
    private int maxCountOfRateWindowShow = 3;
    private int timeDelayForRateWindow = 86400;

    public bool showFB;
    public bool showRate;

    void Start()
    {
        // A missing key means the prompt is on; any stored value other than yes turns it off.
        if (SceneGameData.instance.userJsonFile.Keys.Contains("showFBWind"))
        {
            string notificationState = SceneGameData.instance.userJsonFile["showFBWind"].ToString();
            if (notificationState == "yes")
                showFB = true;
            else
                showFB = false;
        }
        else
            showFB = true;
        if (SceneGameData.instance.userJsonFile.Keys.Contains("showRateWind"))
        {
            string notificationState = SceneGameData.instance.userJsonFile["showRateWind"].ToString();
            if (notificationState == "yes")
                showRate = true;
            else
                showRate = false;
        }
        else
            showRate = true;
        RefreshTimeFB();
        RefreshTimeRate();
        if (showFB || showRate)
            StartCoroutine("Tick");
        CheckToOpenBankWindow();
    }

    void RefreshTimeRate()
    {
        // Seconds left until a day has passed since the rate window was last attempted: an attempt
        // 80000 s ago gives 6400, and one 90000 s ago gives 0.
        timeForRateWindow = UnixTime.instance.GetNowTime() - int.Parse(PrefsManager.GetObj(PrefsTypes.TimeWhenRateWindowWasShowed).ToString()) >= timeDelayForRateWindow
            ? 0
            : timeDelayForRateWindow - (UnixTime.instance.GetNowTime() - int.Parse(PrefsManager.GetObj(PrefsTypes.TimeWhenRateWindowWasShowed).ToString()));
    }

    void RefreshTimeFB()
    {
        timeForFBWindow = 600;
    }

    System.Collections.IEnumerator Tick()
    {
        while (enabled)
        {
            // Both counters drop by one per second and can go negative; each open method resets
            // its own counter.
            yield return new WaitForSeconds(1);
            timeForRateWindow--;
            timeForFBWindow--;
            if (ShowFBWindow())
                OpenFBWindow();
            if (ShowRateWindow())
                OpenRateWindow();
        }
    }

    bool ShowFBWindow()
    {
        return timeForFBWindow <= 0;
    }

    void OpenFBWindow()
    {
        // The timer is reset before the checks, so a blocked prompt is retried every 600 seconds.
        RefreshTimeFB();
        if (!NetworkManager.checkInternetQuick())
            return;
        if (!showFB)
            return;
        if (!CheckQuestExist(2))
            return;
        if (FacebookManager.IsLoggedToFB)
            return;
        if (WindowManager.instance.GetWindow(WindowUtility.loginNoticeWindow).gameObject.activeSelf)
            return;
        Hashtable args = new Hashtable();
        args.Add("needCheckBox", true);
        WindowManager.instance.AddWindowToQueue(WindowUtility.loginNoticeWindow, WindowPriority.High, args);
    }

    bool ShowRateWindow()
    {
        return timeForRateWindow <= 0;
    }

    void OpenRateWindow()
    {
        // The attempt time is saved first, so the next try is a day away even when a check below
        // stops the window.
        PrefsManager.SetObj(PrefsTypes.TimeWhenRateWindowWasShowed, UnixTime.instance.GetNowTime());
        RefreshTimeRate();
        if (!NetworkManager.checkInternetQuick())
            return;
        if (!showRate)
            return;
        if (!CheckQuestExist(1))
            return;
        // At most three rate windows are ever shown, and none once the rate button has been
        // clicked (stored as 1).
        if (int.Parse(PrefsManager.GetObj(PrefsTypes.CountOfRateWindowWasShowed).ToString()) >= maxCountOfRateWindowShow)
            return;
        int id = (int)PrefsManager.GetObj(PrefsTypes.ClickRateButton);
        if (id == 1)
            return;
        if (WindowManager.instance.GetWindow(WindowUtility.rateWindow).gameObject.activeSelf)
            return;
        Hashtable args = new Hashtable();
        args.Add("needCheckBox", true);
        WindowManager.instance.AddWindowToQueue(WindowUtility.rateWindow, WindowPriority.High, args);
        countOfRateWindowShowed = int.Parse(PrefsManager.GetObj(PrefsTypes.CountOfRateWindowWasShowed).ToString()) + 1;
        PrefsManager.SetObj(PrefsTypes.CountOfRateWindowWasShowed, countOfRateWindowShowed);
    }

    public string GetFBShow()
    {
        return showFB ? "yes" : "no";
    }

    public string GetRateShow()
    {
        return showRate ? "yes" : "no";
    }

    bool CheckQuestExist(int searchedQuest)
    {
        if (QuestManager.instance.openQuests.ContainsKey(searchedQuest))
            return true;
        return false;
    }

    void CheckToOpenBankWindow()
    {
        GameDataModel.MoneyData moneyData = GameData.GetModel<GameDataModel.MoneyDataModels>().GetMoney("Android");
        int level = moneyData.CLevel;
        // The window opens only when the user's level is at most CLevel, outside the tutorial, and
        // when the current time lies strictly between DateFrom and DateTo.
        if (level < User.instance.userLevel)
            return;
        if (WorldManager.instance.IsTutorial)
            return;
        int min = moneyData.DateFrom;
        int max = moneyData.DateTo;
        int currentTime = UnixTime.instance.GetNowTime();
        if (currentTime > min && currentTime < max)
            WindowManager.instance.helper.OpenPurchaseWindow(3, WindowPriority.Normal, null);
    }
}
