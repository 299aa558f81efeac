// Stand-in for NGUI's UIDragDropItem: an item that the pointer drags out of its container and drops on a surface (another grid or table, or back home).
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    public enum Restriction { None, Horizontal, Vertical, PressAndHold }

    public Restriction restriction = Restriction.None;
    /// <summary>Seconds the press must last before a PressAndHold item starts dragging.</summary>
    public float pressAndHoldDelay = 1f;
    public bool interactable = true;

    protected Transform mTrans;
    protected Transform mParent;
    protected Collider mCollider;
    protected UIRoot mRoot;
    protected UIDragScrollView mDragScrollView;
    protected float mDragStartTime;
    protected bool mPressed;
    protected bool mDragging;
    protected UICamera.MouseOrTouch mTouch;

    protected virtual void Start()
    {
        mTrans = transform;
        mCollider = GetComponent<Collider>();
        mDragScrollView = GetComponent<UIDragScrollView>();
    }

    protected virtual void OnDisable()
    {
        if (mDragging) StopDragging(null);
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (!interactable) return;
        if (isPressed)
        {
            if (mPressed) return;
            mTouch = UICamera.currentTouch;
            mDragStartTime = RealTime.time + pressAndHoldDelay;
            mPressed = true;
        }
        else if (mPressed)
        {
            mPressed = false;
            mTouch = null;
        }
    }

    protected virtual void Update()
    {
        if (restriction == Restriction.PressAndHold && mPressed && !mDragging && mDragStartTime < RealTime.time) StartDragging();
    }

    /// <summary>The pointer started to drag on the item: the drag begins if the restriction allows it.</summary>
    public virtual void OnDragStart()
    {
        if (!interactable || !enabled || mTouch != UICamera.currentTouch) return;
        if (restriction == Restriction.PressAndHold) return;
        if (restriction != Restriction.None && mTouch != null)
        {
            Vector2 d = mTouch.totalDelta;
            if (restriction == Restriction.Horizontal && Mathf.Abs(d.x) < Mathf.Abs(d.y)) return;
            if (restriction == Restriction.Vertical && Mathf.Abs(d.x) > Mathf.Abs(d.y)) return;
        }
        StartDragging();
    }

    /// <summary>Lifts the item out of its container: its collider and scroll dragging are off until it is dropped.</summary>
    public virtual void StartDragging()
    {
        if (!interactable || mDragging) return;
        if (mTrans == null) Start();
        mDragging = true;
        mParent = mTrans.parent;
        mRoot = NGUITools.FindInParents<UIRoot>(mParent);
        if (mDragScrollView != null) mDragScrollView.enabled = false;
        if (mCollider != null) mCollider.enabled = false;
    }

    protected virtual void OnDrag(Vector2 delta)
    {
        if (!interactable || !mDragging || !enabled) return;
        OnDragDropMove(delta * (mRoot != null ? mRoot.pixelSizeAdjustment : 1f));
    }

    protected virtual void OnDragEnd()
    {
        if (!interactable || !enabled) return;
        StopDragging(UICamera.currentTouch != null ? UICamera.currentTouch.current : null);
    }

    public void StopDragging(GameObject go)
    {
        if (!mDragging) return;
        mDragging = false;
        OnDragDropRelease(go);
    }

    protected virtual void OnDragDropMove(Vector2 delta)
    {
        mTrans.localPosition += (Vector3)delta;
    }

    /// <summary>Drops the item: into the grid or table that the surface is (or is in), else back where it came from; both are laid out again.</summary>
    protected virtual void OnDragDropRelease(GameObject surface)
    {
        if (mTrans == null) Start();
        mDragging = false;
        mPressed = false;
        if (mCollider != null) mCollider.enabled = true;
        Transform from = mParent != null ? mParent : mTrans.parent;
        Transform to = Container(surface);
        if (to == null) to = from;
        if (to != null && mTrans.parent != to) mTrans.parent = to;
        if (mDragScrollView != null)
        {
            mDragScrollView.scrollView = NGUITools.FindInParents<UIScrollView>(mTrans);
            mDragScrollView.enabled = true;
        }
        Reposition(from);
        if (to != from) Reposition(to);
    }

    private static Transform Container(GameObject surface)
    {
        if (surface == null) return null;
        UIGrid grid = NGUITools.FindInParents<UIGrid>(surface);
        if (grid != null) return grid.transform;
        UITable table = NGUITools.FindInParents<UITable>(surface);
        return table != null ? table.transform : null;
    }

    private static void Reposition(Transform t)
    {
        if (t == null) return;
        UIGrid grid = t.GetComponent<UIGrid>();
        if (grid != null) grid.repositionNow = true;
        UITable table = t.GetComponent<UITable>();
        if (table != null) table.repositionNow = true;
    }
}
