/*
 * Runs a monthly calendar in which each day can be opened once, either collected for free or
 * bought for currency. Each opened day grants a stock item, and a month reward unlocks once every
 * day of that month is open. Start hooks the level-up event and defers setup, which resolves the
 * view, reads today's date, wires the view events and loads opened days and collected rewards from
 * the user save or from game-data defaults. Those two collections are static, and the save getters
 * hand them out directly. Reaching the calendar level queues the window for the current month, and
 * the next and previous buttons move within one month of today.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CalendarWindowController : MonoBehaviour
{
    private static CalendarWindowController _instance;
    private CalendarWindowView _calendarView;
    private Transform[] itemTransform;
    private Transform rewardTransform;

    private int rewardId;

    /// <summary>
    /// Player level at which CheckCalendar schedules the calendar window.
    /// </summary>
    private int calendarLevel = 6;
    /// <summary>
    /// How many months past today's month ClickNext may show; with 1 and today in May, June is
    /// allowed and July is not.
    /// </summary>
    private int maximumForwardMoveMonth = 1;
    /// <summary>
    /// How many months before today's month ClickPrew may show.
    /// </summary>
    private int maximumBackMoveMonth = 1;
    /// <summary>
    /// Read once in InvokedStart. Today's highlight and the navigation limits compare against it,
    /// while _currentMonth changes as the user navigates.
    /// </summary>
    private System.DateTime currDate;     
    private int _currentMonth;
    private int _currentYear;     
    private int _currentDay;
    public const int CalendarItemHardPrice = 1;


    /// <summary>
    /// Lazy lookup of the scene instance, cached after the first call.
    /// </summary>
    public static CalendarWindowController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<CalendarWindowController>();
            }
            return _instance;
        }
    }

    private void Start()
    {
        User.UserLvlUp += CheckCalendar;
        // InvokedStart runs 0.1 seconds later, so the view, date fields and collections stay unset
        // until then.
        InvokeProxy.Invoke(this, InvokedStart, 0.1f);
    }

    private void OnDestroy()
    {
        // Pairs with the subscription in Start so a destroyed controller gets no level-up calls.
        User.UserLvlUp -= CheckCalendar;
    }

    private void InvokedStart()
    {
        _calendarView = WindowManager.instance.GetWindow(WindowUtility.calendarWindow) as CalendarWindowView;
        itemTransform = _calendarView.itemTransform;
        rewardTransform = _calendarView.rewardTransform;

        currDate = UnixTime.instance.DateTimeFromUnixTime();

        _currentYear = currDate.Year;
        _currentMonth = currDate.Month;
        _currentDay = currDate.Day;

        _calendarView.OnItemGetToday += TryCollectSelected;
        _calendarView.OnItemBuy += TryBuySelected;
        _calendarView.OnRewardGet += GetReward;
        _calendarView.NextClicked += ClickNext;
        _calendarView.PrewClicked += ClickPrew;

        // Both static collections are rebuilt here, replacing any earlier contents.
        openedMonth = new Dictionary<int, List<int>>();
        collectedMonthReward = new List<int>();
        // Saved keys are month numbers stored as strings, each holding the opened day numbers;
        // both are parsed to int.
        if (DataContainsInUserSave("calendarGifts"))
        {
            var openedMonthData = SceneGameData.instance.userJsonFile["calendarGifts"];
            foreach (var monthInString in openedMonthData.Keys)
            {
                openedMonth.Add(int.Parse(monthInString), new List<int>());
                for (int i = 0; i < openedMonthData[monthInString].Count; i++)
                {
                    openedMonth[int.Parse(monthInString)].Add(int.Parse(openedMonthData[monthInString][i].ToString()));
                }
            }
        }
        else
        {
            // With no save, every month in the calendar data gets an empty list, so later lookups
            // by month find a key.
            var calendarGiftsTempData = GameData.GetModel<GameDataModel.CalendarDataModels>();
            foreach (var monthsInTheYear in calendarGiftsTempData._calendarData.Keys)
            {               
                openedMonth.Add(monthsInTheYear, new List<int>());               
            }
        }

        // For one hard-coded year and month, while today is before a fixed day, every earlier day
        // of that month is marked opened; on day 5, days 1 to 4 are added.
        if (_currentYear == 2017 && _currentMonth == 10 && _currentDay < 24)
        {
            for (int i = 1; i < _currentDay; i++)
            {
                openedMonth[_currentMonth].Add(i);
            }
        }

        // Collected rewards are saved as a list of month numbers.
        if (DataContainsInUserSave("collectedReward"))
        {
            var collMonthReward = SceneGameData.instance.userJsonFile["collectedReward"];
            for (int i = 0; i < collMonthReward.Count; i++)
            {
                collectedMonthReward.Add(int.Parse(collMonthReward[i].ToString()));
            }
        }
        else
        {
            collectedMonthReward = new List<int>();
        }

        // Runs after both collections are filled, so it prunes the loaded data against today's
        // month.
        ClearTheYear();
    }

    /// <summary>
    /// Drops opened days and collected rewards for months that come after today's month within the
    /// year.
    /// </summary>
    private void ClearTheYear()
    {
        // Months 1 to 11 after today's month are cleared; with today in May, months 6 to 11 are
        // emptied, and in December the loop clears nothing.
        for (int i = 1; i <= 11; i++)
        {
            if (i > _currentMonth)
            {
                if (openedMonth[i].Count > 0)
                {
                    openedMonth[i].Clear();
                }
                if (collectedMonthReward.Contains(i))
                {
                    collectedMonthReward.Remove(i);
                }
            }
        }
        // From March to November, months 1 and 12 are cleared as well; in January or February,
        // December's data is kept.
        if (_currentMonth > 2 && _currentMonth != 12)
        {
            if (openedMonth[1].Count > 0)
            {
                openedMonth[1].Clear();
            }
            if (openedMonth[12].Count > 0)
            {
                openedMonth[12].Clear();
            }
            if (collectedMonthReward.Contains(1))
            {
                collectedMonthReward.Remove(1);
            }
            if (collectedMonthReward.Contains(12))
            {
                collectedMonthReward.Remove(12);
            }
        }
    }

    /// <summary>
    /// True only when the key exists, its value is non-null and it has at least one entry; an empty
    /// saved entry counts as absent.
    /// </summary>
    private bool DataContainsInUserSave(string searchingKey)
    {
        if (SceneGameData.instance.userJsonFile.Keys.Contains(searchingKey) &&
            SceneGameData.instance.userJsonFile[searchingKey] != null && SceneGameData.instance.userJsonFile[searchingKey].Count > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void CheckCalendar(int lvl)
    {
        if (lvl == calendarLevel)
        {
            // The window opens 2 seconds after the level-up, and only at exactly the calendar
            // level.
            InvokeProxy.Invoke(this, StartInit, 2.0f);
        }
    }

    public void StartInit()
    {        
        WindowManager.instance.AddWindowToQueue(WindowUtility.calendarWindow, WindowPriority.EndOfQueue, null);
        // _currentMonth still holds today's month here unless the user navigated earlier.
        InitializeContent(_currentMonth);
    }

    private void InitializeContent(int month)
    {
        // Other handlers act on _currentMonth, so this sets which month collect, buy and reward
        // refer to.
        _currentMonth = month;
        List<int> openedCalendarItems = openedMonth[_currentMonth];
        string title = Lang.localeDictionary[GameData.GetModel<GameDataModel.CalendarDataModels>().GetCalendar(_currentMonth).Title];
        // Today's day is passed only when the shown month is today's month and year, otherwise 0;
        // the day count uses today's year.
        _calendarView.SetCalendarMonth(title, openedCalendarItems, (_currentMonth == currDate.Month && _currentYear == currDate.Year) ? currDate.Day : 0, System.DateTime.DaysInMonth(currDate.Year, _currentMonth), _currentMonth);
        // Kept so GetReward grants the reward of the month last shown.
        rewardId = GameData.GetModel<GameDataModel.CalendarDataModels>().GetCalendar(_currentMonth).Reward;

        string rewardName = Lang.GetTitle(rewardId);
        Sprite rewardSprite = SpriteManager.instance.GetSprite(rewardId);
        _calendarView.SetReward(rewardSprite, rewardName, rewardId);
        _calendarView.SetPuzzleImage();
        CheckRewardAvailable();
    }

    /// <summary>
    /// Item ids are day numbers starting at 1, while transforms are zero-based; day 1 uses
    /// itemTransform[0].
    /// </summary>
    private void TryCollectSelected(int calendarItemId)
    {
        if (IsItemAvailable(calendarItemId) == false)
        {
            return;
        }
        openedMonth[_currentMonth].Add(calendarItemId);
        // The day's item entry is a dictionary whose first key is the stock id and whose value is
        // the amount.
        int sid = GameData.GetModel<GameDataModel.CalendarDataModels>().GetCalendar(_currentMonth).Items[calendarItemId].Keys.First();
        int count = GameData.GetModel<GameDataModel.CalendarDataModels>().GetCalendar(_currentMonth).Items[calendarItemId][sid];
        Stock.instance.Add(sid, count);
        MakeFly(sid, itemTransform[calendarItemId-1]);
        MakeParticles(itemTransform[calendarItemId-1]);
        // Only the free collect path clears the calendar-button shine until the next-day time.
        EverydayBonusManager.instance.GetTodayDayRewardInCalendar();
        CheckRewardAvailable();
    }

    private void MakeParticles(Transform transform)
    {
        ParticleManager.instance.GenerateParticleForSprite(ParticleType.StarsUI, _calendarView.Background.GetComponent<UISprite>(), transform.localPosition, "OverUILayer");
        ParticleManager.instance.GenerateParticleForSprite(ParticleType.SplashUI, _calendarView.Background.GetComponent<UISprite>(), transform.localPosition, "OverUILayer");
    }

    /// <summary>
    /// Same grant as TryCollectSelected, but it pays first and leaves the button shine untouched.
    /// </summary>
    private void TryBuySelected(int calendarItemId)
    {
        if (IsItemAvailable(calendarItemId) == false)
        {
            return;
        }
        StatData statData = new StatData() { StatType = StatisticType.actions, Controller = "Calendar", Action = "open" };
        // Currency 3 is charged before the item is granted; nothing is granted if Take fails.
        if (Stock.instance.Take(3, CalendarItemHardPrice, statData) == false)
        {
            return;
        }
        openedMonth[_currentMonth].Add(calendarItemId);
        int sid = GameData.GetModel<GameDataModel.CalendarDataModels>().GetCalendar(_currentMonth).Items[calendarItemId].Keys.First();
        int count = GameData.GetModel<GameDataModel.CalendarDataModels>().GetCalendar(_currentMonth).Items[calendarItemId][sid];
        Stock.instance.Add(sid, count);
        MakeFly(sid, itemTransform[calendarItemId - 1]);
        MakeParticles(itemTransform[calendarItemId - 1]);
        CheckRewardAvailable();
    }

    /// <summary>
    /// A day is available when it is not yet in the shown month's opened list.
    /// </summary>
    private bool IsItemAvailable(int calendarItemId)
    {
        List<int> openedCalendarItems = openedMonth[_currentMonth];
        return (openedCalendarItems.Contains(calendarItemId) == false);
    }

    private void CheckRewardAvailable()
    {
        // Unlocks when the opened count equals the days in the month, so 30 of 30 in a 30-day
        // month unlocks and 29 stays locked. Achievement progress is reported every time this runs
        // on a full month.
        if (openedMonth[_currentMonth].Count == System.DateTime.DaysInMonth(_currentYear, _currentMonth))
        {
            _calendarView.SetRewardLocked(false, false);
            GameServicesManager.instance.ReportAchievementProgress(AchievementType.Calendar, "increase");
        }
        else
        {
            _calendarView.SetRewardLocked(true, false);
        }

        // An already collected month stays locked with the second flag set, overriding the unlock
        // above.
        if (collectedMonthReward.Contains(_currentMonth))
        {
            _calendarView.SetRewardLocked(true, true);
        }
        _calendarView.SetDaysCount(openedMonth[_currentMonth].Count, System.DateTime.DaysInMonth(_currentYear, _currentMonth));
        
    }

    /// <summary>
    /// Grants one unit of the reward last set by InitializeContent and records the month so later
    /// checks keep it locked.
    /// </summary>
    private void GetReward()
    {
        Stock.instance.Add(rewardId, 1);
        MakeFly(rewardId, rewardTransform);
        collectedMonthReward.Add(_currentMonth);
    }
    /// <summary>
    /// Spawns one flying item sprite (allCount is 1) at the source transform's world position,
    /// scaled 1.6, in the over-depth layer.
    /// </summary>
    private void MakeFly(int rewardId, Transform parentTrans)
    {
        int allCount = 1;

        Vector3 scale = new Vector3(1.6f, 1.6f, 1.6f);
        OverDepthItems.instance.SetActive(true);
        for (int i = 0; i < allCount; i++)
        {
            GameObject sprite = NGUITools.AddChild(OverDepthItems.instance.gameObject, PrefabsManager.instance.buyedItem);
            sprite.transform.position = parentTrans.position;
            sprite.transform.localScale = scale;

            int signum = 0;
            // Sprites left of x = -100 get 1 and all others get -1, which is passed as the last
            // argument to boom.
            if (sprite.transform.position.x < -100)
                signum = 1;
            else
                signum = -1;

            sprite.GetComponent<CollectedItem>().sid = rewardId;
            sprite.GetComponent<CollectedItem>().achievement = true;
            NGUITools.SetActive(sprite.GetComponent<CollectedItem>().shine, true);
            sprite.GetComponent<CollectedItem>().StartCoroutine(sprite.GetComponent<CollectedItem>().boom(true, Vector3.zero, 2.5f, signum));
            OverDepthItems.instance.LastObjectSpawned(sprite);
        }
    }

    private void ClickNext()
    {
        // December wraps to January without the forward limit check; otherwise, with today in May,
        // June is shown and July is refused.
        if (_currentMonth + 1 == 13)
        {
            InitializeContent(1);
        }
        else if (_currentMonth + 1 > currDate.Month + maximumForwardMoveMonth)
        {
            return;
        }
        else InitializeContent(_currentMonth + 1);
    }

    private void ClickPrew()
    {
        // January wraps to December; otherwise, with today in May, April is shown and March is
        // refused.
        if (_currentMonth - 1 == 0)
        {
            InitializeContent(12);
        }
        else if (_currentMonth - 1 < currDate.Month - maximumBackMoveMonth)
        {
            return;
        }
        else InitializeContent(_currentMonth - 1);
    }

    /// <summary>
    /// Static state keyed by month number. The save getters below return these same instances, so
    /// later changes are visible to the caller.
    /// </summary>
    public static Dictionary<int, List<int>> openedMonth;
    public static List<int> collectedMonthReward;
    public static Dictionary<int, List<int>> GetCalendarDataToSave()
    {
        return openedMonth;
    }

    public static List<int> GetRewardDataToSave()
    {
        return collectedMonthReward;
    }
}
