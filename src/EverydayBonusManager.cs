/*
 * Grants a once-per-day bonus and controls a highlight on the calendar button. When all units
 * finish loading, it seeds the bonus checkpoint if unset, runs the bonus check and the shine
 * check, then unsubscribes. The bonus check skips tutorials, friend worlds, low levels and times
 * before the checkpoint; otherwise it queues the daily window, adds the friends gift and moves the
 * checkpoint to the next-day time. The calendar calls GetTodayDayRewardInCalendar to hide the
 * shine until that time.
 */
using UnityEngine;
using SaveManagerNamespace;
using System.Collections;

public class EverydayBonusManager : MonoBehaviour
{
    private static EverydayBonusManager _instance;
    private int dayNumber;
    private int timeChecpoint;
    private const int DayInSeconds = 86400; // for easy editing.Otherwise (24 * 60 * 60)
    public event System.Action OnBonusTaked;
    public GameObject calendarShine;
    public static EverydayBonusManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<EverydayBonusManager>();
            }
            return _instance;
        }
    }

    private EverydayFriendsGifts everydayFriendsGifts;
    void Awake()
    {
        everydayFriendsGifts = GetComponent<EverydayFriendsGifts>();
        SubscribeonLoad();
    }

    private void SubscribeonLoad()
    {
        UnitPool.OnAllUnitsLoad += InvokedStart;
    }

    private void InvokedStart()
    {
        // An unset checkpoint becomes one day before the next-day time, so the first check
        // compares now against that earlier point.
        if ((int)PrefsManager.GetObj(PrefsTypes.TimeCheckpoint) == 0)
        {
            int yesterdayTime = UnixTime.instance.GetTommorowTime() - DayInSeconds;
            PrefsManager.SetObj(PrefsTypes.TimeCheckpoint, yesterdayTime);
        }

        CheckForBonus();
        CheckShineInCalendarButton();
        UnitPool.OnAllUnitsLoad -= InvokedStart;
    }

    private void CheckForBonus()
    {
        if (WorldManager.instance.IsTutorial) return;

        if (User.instance.userLevel < 2)
        {
            return;
        }

        if (WorldManager.instance.IsFriendWorld)
        {
            return;
        }

        timeChecpoint = (int)PrefsManager.GetObj(PrefsTypes.TimeCheckpoint);

        if (UnixTime.instance.GetNowTime() < timeChecpoint)
        {
            return;
        }

        dayNumber = (int)PrefsManager.GetObj(PrefsTypes.DayNumber);

        // Out-of-range values restart the cycle at 1; after SetNewPrefs stores 6, the next check
        // resets it to 1.
        if (dayNumber <= 0 || dayNumber > 5)
            dayNumber = 1;

        StartCoroutine(OpenDailyWindow());
        everydayFriendsGifts.AddFriendsFlaskToStock();

        // Moving the checkpoint forward keeps this bonus from firing again until the next-day
        // time.
        PrefsManager.SetObj(PrefsTypes.TimeCheckpoint, UnixTime.instance.GetTommorowTime());
    }

    private IEnumerator OpenDailyWindow()
    {
        yield return new WaitForSeconds(1.0f);
        Hashtable table = new Hashtable();

        table.Add("section", SuperBank.BankTabsList.CalendarXWindow);

        WindowManager.instance.AddWindowToQueue(WindowUtility.superRatingWindow, WindowPriority.Normal, table);
    }

    public void SetNewPrefs()
    {
        // Increments the value last read by CheckForBonus, saves it, moves the checkpoint, then
        // notifies listeners.
        dayNumber++;
		
        PrefsManager.SetObj(PrefsTypes.DayNumber, dayNumber);
        PrefsManager.SetObj(PrefsTypes.TimeCheckpoint, UnixTime.instance.GetTommorowTime());
        if (OnBonusTaked != null)
        {
            OnBonusTaked();
        }
    }

    private void CheckShineInCalendarButton()
    {
        // The shine is decided only at load: hidden while now is before the stored time, shown
        // otherwise.
        int timeForCalendarShine = (int)PrefsManager.GetObj(PrefsTypes.TimeForCalendarShine);
        if (UnixTime.instance.GetNowTime() < timeForCalendarShine)
        {
            SetCalendarShineEnabled(false);
            return;
        }
        SetCalendarShineEnabled(true);
    }

    public void GetTodayDayRewardInCalendar()
    {
        int timeForCalendarShine = UnixTime.instance.GetTommorowTime();
        PrefsManager.SetObj(PrefsTypes.TimeForCalendarShine, timeForCalendarShine);
        SetCalendarShineEnabled(false);
    }

    public void SetCalendarShineEnabled(bool enabled)
    {
        NGUITools.SetActive(calendarShine, enabled);
    }
}
