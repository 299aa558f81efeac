// Stand-in for NGUI's UIScrollView: moves a clipped panel's content by drag, momentum and spring, within the panel's bounds.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted }

    public enum DragEffect { None, Momentum, MomentumAndSpring }

    public delegate void OnDragNotification();

    public delegate void OnPressNotification(bool pressed);

    public Movement movement = Movement.Horizontal;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public bool restrictWithinPanel = true;
    /// <summary>Content that fits in the panel does not move.</summary>
    public bool disableDragIfFits;
    /// <summary>A drag starts only once the pointer moved, not on press.</summary>
    public bool smoothDragStart = true;
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;
    public UICenterOnChild centerOnChild;

    public OnPressNotification onPress;
    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;
    public OnDragNotification onStoppedMoving;

    protected Transform mTrans;
    protected UIPanel mPanel;
    protected Plane mPlane;
    protected Vector3 mLastPos;
    protected bool mPressed;
    protected Vector3 mMomentum = Vector3.zero;
    protected float mScroll;
    protected Bounds mBounds;
    protected bool mCalculatedBounds;
    protected bool mShouldMove;
    protected int mDragID = -10;
    protected Vector2 mDragStartOffset = Vector2.zero;
    protected bool mDragStarted;

    public UIPanel panel
    {
        get
        {
            Init();
            return mPanel;
        }
    }

    public bool canMoveHorizontally => movement == Movement.Horizontal || movement == Movement.Unrestricted;

    public bool canMoveVertically => movement == Movement.Vertical || movement == Movement.Unrestricted;

    /// <summary>Bounds of the content's widgets in the panel's space.</summary>
    public virtual Bounds bounds
    {
        get
        {
            Init();
            if (!mCalculatedBounds)
            {
                mCalculatedBounds = true;
                mBounds = NGUITools.CalculateRelativeWidgetBounds(mTrans, mTrans);
            }
            return mBounds;
        }
    }

    public virtual bool shouldMoveHorizontally => bounds.extents.x * 2f > ClipSize.x;

    public virtual bool shouldMoveVertically => bounds.extents.y * 2f > ClipSize.y;

    /// <summary>Whether the content may move: always, unless disableDragIfFits and it fits.</summary>
    protected virtual bool shouldMove
    {
        get
        {
            if (!disableDragIfFits) return true;
            return (canMoveHorizontally && shouldMoveHorizontally) || (canMoveVertically && shouldMoveVertically);
        }
    }

    private Vector2 ClipSize
    {
        get
        {
            Vector3[] c = panel.localCorners;
            return new Vector2(c[2].x - c[0].x, c[2].y - c[0].y);
        }
    }

    private void Init()
    {
        if (mTrans != null) return;
        mTrans = transform;
        mPanel = GetComponent<UIPanel>();
    }

    protected virtual void Awake()
    {
        Init();
    }

    /// <summary>Moves the content; the clip rectangle stays where it is on screen.</summary>
    public virtual void MoveRelative(Vector3 relative)
    {
        Init();
        mTrans.localPosition += relative;
        Vector2 co = mPanel.clipOffset;
        co.x -= relative.x;
        co.y -= relative.y;
        mPanel.clipOffset = co;
        UpdateScrollbars(false);
    }

    /// <summary>Moves the content so that it lies within the clip rectangle; false when it already did.</summary>
    public bool RestrictWithinBounds(bool instant) => RestrictWithinBounds(instant, true, true);

    public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
    {
        Init();
        Bounds b = bounds;
        Vector3 c = mPanel.CalculateConstrainOffset(b.min, b.max);
        if (!horizontal) c.x = 0f;
        if (!vertical) c.y = 0f;
        if (c.sqrMagnitude <= 0.1f) return false;
        if (!instant && dragEffect == DragEffect.MomentumAndSpring)
        {
            SpringPanel.Begin(gameObject, mTrans.localPosition + c, 8f);
        }
        else
        {
            MoveRelative(c);
            mMomentum = Vector3.zero;
            mScroll = 0f;
        }
        return true;
    }

    public void DisableSpring()
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
    }

    /// <summary>Moves the content back to its start: its left edge (or top edge) at the clip rectangle's.</summary>
    public void ResetPosition()
    {
        Init();
        mCalculatedBounds = false;
        DisableSpring();
        mMomentum = Vector3.zero;
        Bounds b = bounds;
        Vector3[] clip = mPanel.localCorners;
        Vector3 offset = Vector3.zero;
        if (canMoveHorizontally) offset.x = clip[0].x - b.min.x;
        if (canMoveVertically) offset.y = clip[2].y - b.max.y;
        if (offset.sqrMagnitude > 0f) MoveRelative(offset);
        else UpdateScrollbars(false);
    }

    /// <summary>Shows on the scroll bars how far the content is scrolled (0 at the start, 1 at the end).</summary>
    public void UpdateScrollbars(bool recalculateBounds)
    {
        if (recalculateBounds) mCalculatedBounds = false;
        if (horizontalScrollBar == null && verticalScrollBar == null) return;
        Bounds b = bounds;
        Vector3[] clip = mPanel.localCorners;
        if (horizontalScrollBar != null)
        {
            float range = b.extents.x * 2f - (clip[2].x - clip[0].x);
            horizontalScrollBar.value = range > 0f ? (clip[0].x - b.min.x) / range : 0f;
        }
        if (verticalScrollBar != null)
        {
            float range = b.extents.y * 2f - (clip[2].y - clip[0].y);
            verticalScrollBar.value = range > 0f ? (b.max.y - clip[2].y) / range : 0f;
        }
    }

    /// <summary>A press on the content (from UIDragScrollView) starts or ends a drag.</summary>
    public virtual void Press(bool pressed)
    {
        if (onPress != null) onPress(pressed);
        if (smoothDragStart && pressed)
        {
            mDragStarted = false;
            mDragStartOffset = Vector2.zero;
        }
        if (!enabled || !NGUITools.GetActive(gameObject)) return;
        Init();
        if (!pressed && mDragID == UICamera.currentTouchID) mDragID = -10;
        mCalculatedBounds = false;
        mShouldMove = shouldMove;
        if (!mShouldMove) return;
        mPressed = pressed;
        if (pressed)
        {
            mMomentum = Vector3.zero;
            mScroll = 0f;
            DisableSpring();
            mLastPos = UICamera.lastWorldPosition;
            mPlane = new Plane(mTrans.rotation * Vector3.back, mLastPos);
            if (!smoothDragStart)
            {
                mDragStarted = true;
                mDragStartOffset = Vector2.zero;
                if (onDragStarted != null) onDragStarted();
            }
            return;
        }
        if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None)
            RestrictWithinBounds(dragEffect == DragEffect.None, canMoveHorizontally, canMoveVertically);
        if (mDragStarted && onDragFinished != null) onDragFinished();
        if (!mShouldMove && onStoppedMoving != null) onStoppedMoving();
    }

    /// <summary>The current touch moved: the content follows it along the axes it may move on.</summary>
    public void Drag()
    {
        if (!enabled || !mPressed || !mShouldMove || UICamera.currentTouch == null) return;
        Init();
        if (mDragID == -10) mDragID = UICamera.currentTouchID;
        if (!mDragStarted)
        {
            mDragStarted = true;
            if (onDragStarted != null) onDragStarted();
        }
        UIRoot root = NGUITools.FindInParents<UIRoot>(mTrans);
        float scale = root != null ? root.pixelSizeAdjustment : 1f;
        Vector2 d = UICamera.currentTouch.delta * scale;
        Vector3 offset = new Vector3(canMoveHorizontally ? d.x : 0f, canMoveVertically ? d.y : 0f, 0f);
        mMomentum = offset;
        MoveRelative(offset);
        if (restrictWithinPanel && dragEffect != DragEffect.MomentumAndSpring && mPanel.clipping != UIDrawCall.Clipping.None)
            RestrictWithinBounds(true, canMoveHorizontally, canMoveVertically);
    }

    /// <summary>After a drag the content keeps moving and slows down, then stays within bounds.</summary>
    protected virtual void LateUpdate()
    {
        if (mPressed || dragEffect == DragEffect.None || mMomentum.sqrMagnitude < 0.0001f) return;
        MoveRelative(mMomentum);
        mMomentum *= Mathf.Max(0f, 1f - 9f * Time.deltaTime);
        // Past the edge the spring takes over from the momentum.
        if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None && RestrictWithinBounds(false, canMoveHorizontally, canMoveVertically))
            mMomentum = Vector3.zero;
        if (mMomentum.sqrMagnitude < 0.0001f)
        {
            mMomentum = Vector3.zero;
            if (onStoppedMoving != null) onStoppedMoving();
        }
    }
}
