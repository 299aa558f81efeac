// Stand-in for NGUI's UIButton: runs its onClick list when the object gets OnClick, and keeps its sprite and colour.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    /// <summary>While false no button runs its onClick (the interface is blocked).</summary>
    public static bool canBeClicked = true;

    /// <summary>The button whose onClick list is running.</summary>
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] private GameObject mTweenTarget;
    [SerializeField] private string mNormalSprite;
    [SerializeField] private Color mDefaultColor = Color.white;
    private bool mDefaultColorSet;

    /// <summary>The object whose sprite and colour show the button's state (the button itself by default).</summary>
    public GameObject tweenTarget
    {
        get => mTweenTarget != null ? mTweenTarget : gameObject;
        set => mTweenTarget = value;
    }

    public string normalSprite
    {
        get
        {
            if (mNormalSprite == null)
            {
                UISprite s = tweenTarget.GetComponent<UISprite>();
                if (s != null) mNormalSprite = s.spriteName;
            }
            return mNormalSprite;
        }
        set
        {
            mNormalSprite = value;
            UISprite s = tweenTarget.GetComponent<UISprite>();
            if (s != null) s.spriteName = value;
        }
    }

    public Color defaultColor
    {
        get
        {
            if (!mDefaultColorSet)
            {
                UIWidget w = tweenTarget.GetComponent<UIWidget>();
                if (w != null) mDefaultColor = w.color;
                mDefaultColorSet = true;
            }
            return mDefaultColor;
        }
        set
        {
            mDefaultColor = value;
            mDefaultColorSet = true;
            UIWidget w = tweenTarget.GetComponent<UIWidget>();
            if (w != null) w.color = value;
        }
    }

    /// <summary>Clickable: the component is enabled and its collider, if any, is on.</summary>
    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider c = GetComponent<Collider>();
            return c == null || c.enabled;
        }
        set
        {
            Collider c = GetComponent<Collider>();
            if (c != null) c.enabled = value;
            else enabled = value;
        }
    }

    protected virtual void OnClick()
    {
        if (current != null || !canBeClicked || !isEnabled) return;
        current = this;
        try
        {
            EventDelegate.Execute(onClick);
        }
        finally
        {
            current = null;
        }
    }
}
