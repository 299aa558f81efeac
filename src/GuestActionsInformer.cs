/*
 * Shows a countdown to the next-day time while the player has no free guest actions, and a plain
 * label otherwise. After units load it starts the timer if none are left and listens for guest
 * actions to start it when the last one is spent. Each timer tick refreshes the label and stops
 * the timer once actions return or the time runs out. The static flag and remaining time can be
 * read by other classes.
 */
using UnityEngine;

public class GuestActionsInformer : MonoBehaviour {

    public UILabel timeLabel;
    public UILabel leftLabel;

    private bool switchTimer = false;
    /// <summary>
    /// Static, so it is shared across instances; true while the countdown is running.
    /// </summary>
    public static bool _isStilNotTomorrow = false;
    public static int leftTime;

    public static bool isStilNotTomorrow
    {
        get { return _isStilNotTomorrow; }
        set { _isStilNotTomorrow = value;  }
    }

    private void Start()
    {
        UnitPool.OnAllUnitsLoad += Init;
    }

	void Init () 
    {
        UnitPool.OnAllUnitsLoad -= Init;
        if (CheckGuestAction() == false)
        {
            SwitchTimer(true);
            isStilNotTomorrow = true;
        }
        Stock.OnGuestAction += OnGuestClick;
	}

    private void OnTick()
    {
        int nowTime = UnixTime.instance.GetNowTime();
        int tomorrow = UnixTime.instance.GetTommorowTime();
        int timeSpan = tomorrow - nowTime;
        leftTime = timeSpan;
        // Stops when free actions are back or the next-day time has passed, unsubscribing itself
        // from the tick.
        if (CheckGuestAction()||timeSpan <= 0)
        {
            Timer.OnTick -= OnTick;
            isStilNotTomorrow = false;
            SwitchTimer(false);
            return;
        }
        timeLabel.text = TimeConverter.timeToDays(timeSpan);
    }
    private static bool CheckGuestAction()
    {
        return Stock.instance.freeGuestAction > 0;
    }
    private static bool CheckTime()
    {
        return leftTime > 0;
    }

    private void SwitchTimer(bool value)
    {
        // Repeating the same state returns early, so OnTick is never subscribed twice.
        if (switchTimer == value)
        {
            return;
        }

        switchTimer = value;

        timeLabel.gameObject.SetActive(switchTimer);
        leftLabel.gameObject.SetActive(!switchTimer);
        // Subscribes when switched on and unsubscribes when switched off.
        if (switchTimer)
            Timer.OnTick += OnTick;
        else
            Timer.OnTick -= OnTick;
    }

    private void OnGuestClick()
    {
        // Starts the countdown only when the last free action was just spent and it is not already
        // running.
        if (CheckGuestAction() == false && isStilNotTomorrow == false)
        {
            SwitchTimer(true);
            isStilNotTomorrow = true;
        }
    }

    void OnDisable()
    {
        Timer.OnTick -= OnTick;
        Stock.OnGuestAction -= OnGuestClick;
    }
}
