/*
 * Draws one month of the gift calendar and reports day, reward and page clicks as events, leaving
 * the outcome to the listeners. SetCalendarMonth stores today, the month length, the month number
 * and the opened count, then shows or hides each cell and its marks. SetPuzzleImage and
 * SetDaysCount both read or write openedCount, so the puzzle's transparency depends on which of
 * them ran last. SetPuzzleImage must run after SetCalendarMonth, because it picks its picture by
 * the stored month. Clicks change the marks at once, so the cells look opened before any reply
 * comes back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// View of the monthly gift calendar: one cell per day, the month reward and a puzzle picture that
/// fills in as days are opened. Clicks go to CalendarWindowController through the events.
/// </summary>
public class CalendarWindowView : Window
{
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel daysCountLabel;

    [Header("Days")]
    [SerializeField] private GameObject[] dayItems;
    [SerializeField] private UILabel[] dayLabels;
    [SerializeField] private GameObject[] openedMarks;
    [SerializeField] private GameObject[] todayMarks;

    [Header("Reward")]
    [SerializeField] private UI2DSprite rewardSprite;
    [SerializeField] private UILabel rewardLabel;
    [SerializeField] private UIButton rewardButton;
    [SerializeField] private GameObject rewardLockedMark;
    [SerializeField] private GameObject rewardCollectedMark;

    [Header("Puzzle")]
    [SerializeField] private UI2DSprite puzzleSprite;

    public event Action<int> OnItemGetToday;
    public event Action<int> OnItemBuy;
    public event Action OnRewardGet;
    public event Action NextClicked;
    public event Action PrewClicked;

    /// <summary>
    /// Days start at 1, so a today of 0 matches no cell and every click raises OnItemBuy.
    /// </summary>
    private int today;
    private int daysInMonth;
    private int month;
    private int openedCount;
    /// <summary>
    /// Starts locked, so reward clicks are ignored until SetRewardLocked(false, ...) is called.
    /// </summary>
    private bool rewardLocked = true;
    private Sprite loadedPuzzle;

    /// <summary>
    /// Day cells as transforms, index 0 for day 1.
    /// </summary>
    public Transform[] itemTransform
    {
        get
        {
            // A new array is built on each read; its indexes match dayItems.
            var result = new Transform[dayItems.Length];
            for (int i = 0; i < dayItems.Length; i++)
            {
                result[i] = dayItems[i].transform;
            }
            return result;
        }
    }

    public Transform rewardTransform
    {
        get { return rewardButton.transform; }
    }

    /// <summary>
    /// today is the day that can be opened for free, 0 when the month shown is not the current one.
    /// </summary>
    public void SetCalendarMonth(string title, List<int> openedItems, int today, int daysInMonth, int month)
    {
        this.today = today;
        this.daysInMonth = daysInMonth;
        this.month = month;
        openedCount = openedItems.Count;
        titleLabel.text = title;

        // The loop indexes dayLabels, openedMarks and todayMarks with the dayItems index, so those
        // arrays must be at least as long as dayItems. Cells past the month's end are hidden; for
        // example, a 30-day month hides index 30, which is day 31.
        for (int i = 0; i < dayItems.Length; i++)
        {
            int day = i + 1;
            NGUITools.SetActive(dayItems[i], day <= daysInMonth);
            dayLabels[i].text = day.ToString();
            NGUITools.SetActive(openedMarks[i], openedItems.Contains(day));
            // The today mark is hidden once that day is already open.
            NGUITools.SetActive(todayMarks[i], day == today && !openedItems.Contains(day));
        }
    }

    public void SetReward(Sprite sprite, string rewardName, int rewardId)
    {
        rewardSprite.sprite2D = sprite;
        rewardLabel.text = rewardName;
    }

    /// <summary>
    /// The month's picture shows more clearly the more days are open.
    /// </summary>
    public void SetPuzzleImage()
    {
        // The previous picture is detached from the sprite before it is unloaded, so the widget
        // never points at a freed asset.
        if (loadedPuzzle != null)
        {
            puzzleSprite.sprite2D = null;
            Resources.UnloadAsset(loadedPuzzle);
        }
        // The path is built from the month number: month 3 loads "BigSprites/Calendar/Puzzle3".
        loadedPuzzle = Resources.Load<Sprite>("BigSprites/Calendar/Puzzle" + month);
        puzzleSprite.sprite2D = loadedPuzzle;
        // For example, 10 of 30 days opened gives an alpha of about 0.33. A month of zero days
        // gives 0 instead of dividing by zero.
        puzzleSprite.alpha = daysInMonth > 0 ? (float) openedCount / daysInMonth : 0f;
    }

    public void SetRewardLocked(bool isLocked, bool isCollected)
    {
        rewardLocked = isLocked;
        rewardButton.isEnabled = !isLocked;
        // Once the reward is collected, the collected mark replaces the locked mark.
        NGUITools.SetActive(rewardLockedMark, isLocked && !isCollected);
        NGUITools.SetActive(rewardCollectedMark, isCollected);
    }

    public void SetDaysCount(int opened, int total)
    {
        // Both the count and the alpha are overwritten here: 15 of 30 gives 0.5, and a later
        // SetPuzzleImage reuses that count.
        openedCount = opened;
        daysCountLabel.text = opened + "/" + total;
        puzzleSprite.alpha = total > 0 ? (float) opened / total : 0f;
    }

    /// <summary>
    /// Today's cell opens for free, any other day is bought.
    /// </summary>
    public void OnDayClick(GameObject sender)
    {
        // IndexOf returns -1 for an object that is not a cell, which makes day 0 and trips the
        // guard below.
        int day = Array.IndexOf(dayItems, sender) + 1;
        if (day <= 0 || day > daysInMonth)
        {
            return;
        }

        SoundManager.Instance.PlaySingle("Click");
        if (day == today)
        {
            if (OnItemGetToday != null)
                OnItemGetToday(day);
        }
        else if (OnItemBuy != null)
        {
            OnItemBuy(day);
        }
        // The marks switch to opened after the handlers run, whichever event fired.
        NGUITools.SetActive(todayMarks[day - 1], false);
        NGUITools.SetActive(openedMarks[day - 1], true);
    }

    public void OnRewardClick()
    {
        if (rewardLocked)
        {
            return;
        }
        SoundManager.Instance.PlaySingle("Click");
        if (OnRewardGet != null)
            OnRewardGet();
        // Leaves the view locked and collected, so a second click stops at the rewardLocked check.
        SetRewardLocked(true, true);
    }

    public void OnNextClick()
    {
        // The null check covers the time before a listener subscribes.
        if (NextClicked != null)
            NextClicked();
    }

    public void OnPrewClick()
    {
        if (PrewClicked != null)
            PrewClicked();
    }
}
