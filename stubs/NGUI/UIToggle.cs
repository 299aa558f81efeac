// Stand-in for NGUI's UIToggle: an on/off switch (a radio button within a group) that runs onChange when it flips.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    private static readonly List<UIToggle> list = new List<UIToggle>();

    /// <summary>The toggle whose onChange list is running.</summary>
    public static UIToggle current;

    /// <summary>Toggles of the same non-zero group are radio buttons: one is on at a time.</summary>
    public int group;
    /// <summary>Shown while the toggle is on.</summary>
    public UIWidget activeSprite;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] private bool startsActive;
    private bool mIsActive;
    private bool mStarted;

    public bool value
    {
        get => mStarted ? mIsActive : startsActive;
        set => Set(value);
    }

    /// <summary>
    /// Switches the toggle; onChange runs when the value changed and notify is set. Before the toggle has started the value
    /// is only kept as its starting one, and Start then runs onChange once with it.
    /// </summary>
    public void Set(bool state, bool notify = true)
    {
        if (!mStarted)
        {
            mIsActive = state;
            startsActive = state;
            if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
            return;
        }
        if (mIsActive == state) return;
        if (state && group != 0)
        {
            foreach (UIToggle other in list.ToArray())
                if (other != this && other != null && other.group == group && other.mIsActive) other.Set(false, notify);
        }
        mIsActive = state;
        if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
        if (!notify) return;
        UIToggle prev = current;
        current = this;
        try
        {
            EventDelegate.Execute(onChange);
        }
        finally
        {
            current = prev;
        }
    }

    protected virtual void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
    }

    protected virtual void OnDisable()
    {
        list.Remove(this);
    }

    protected virtual void Start()
    {
        if (mStarted) return;
        mIsActive = !startsActive;
        mStarted = true;
        Set(startsActive);
    }

    protected virtual void OnClick()
    {
        if (enabled) Set(!value);
    }
}
