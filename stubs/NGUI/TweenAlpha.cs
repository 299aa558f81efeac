// Stand-in for NGUI's TweenAlpha: tweens the alpha of the widget or panel on its object.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    private UIRect mRect;
    private bool mCached;
    private float mAlpha = 1f;

    private UIRect Target
    {
        get
        {
            if (!mCached)
            {
                mCached = true;
                mRect = GetComponent<UIRect>();
                // Unlike NGUI, which also tweens a SpriteRenderer or material, an object without a
                // UIRect only keeps the value.
                if (mRect == null) mRect = GetComponentInChildren<UIRect>();
                if (mRect != null) mAlpha = mRect.alpha;
            }
            return mRect;
        }
    }

    public float value
    {
        get => Target != null ? Target.alpha : mAlpha;
        set
        {
            mAlpha = value;
            if (Target != null) Target.alpha = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from + (to - from) * factor;
    }
}
