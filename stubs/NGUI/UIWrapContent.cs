// Stand-in for NGUI's UIWrapContent: a few children in a row reused as the scroll view moves, each told which entry of the list it now shows.
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    /// <summary>Spacing of the children along the scroll direction.</summary>
    public int itemSize = 100;
    /// <summary>Range of entries; equal values mean no limit.</summary>
    public int minIndex;
    public int maxIndex;
    public OnInitializeItem onInitializeItem;

    private UIScrollView mScroll;
    private bool mHorizontal;
    private Vector2 mLastClipOffset;
    private readonly List<Transform> mChildren = new List<Transform>();

    protected virtual void Start()
    {
        SortBasedOnScrollMovement();
        WrapContent();
    }

    protected virtual void LateUpdate()
    {
        if (mScroll == null || mScroll.panel == null || mScroll.panel.clipOffset == mLastClipOffset) return;
        WrapContent();
    }

    /// <summary>Places the active children one itemSize apart along the scroll direction, in sibling order.</summary>
    public void SortBasedOnScrollMovement()
    {
        mScroll = NGUITools.FindInParents<UIScrollView>(gameObject);
        mHorizontal = mScroll == null || mScroll.movement == UIScrollView.Movement.Horizontal;
        mChildren.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (t.gameObject.activeSelf) mChildren.Add(t);
        }
        for (int i = 0; i < mChildren.Count; i++)
        {
            mChildren[i].localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
            UpdateItem(mChildren[i], i);
        }
    }

    /// <summary>Moves each child that left the visible stretch to the other end, and reports its new entry.</summary>
    public void WrapContent()
    {
        if (mScroll == null || mScroll.panel == null || mChildren.Count == 0) return;
        UIPanel panel = mScroll.panel;
        mLastClipOffset = panel.clipOffset;
        Vector3[] corners = panel.worldCorners;
        Vector3 center = transform.InverseTransformPoint((corners[0] + corners[2]) * 0.5f);
        float extents = itemSize * mChildren.Count * 0.5f;
        for (int i = 0; i < mChildren.Count; i++)
        {
            Transform t = mChildren[i];
            Vector3 pos = t.localPosition;
            float distance = mHorizontal ? pos.x - center.x : pos.y - center.y;
            float shift = distance < -extents ? extents * 2f : (distance > extents ? -extents * 2f : 0f);
            if (shift == 0f) continue;
            if (mHorizontal) pos.x += shift;
            else pos.y += shift;
            int realIndex = RealIndex(pos);
            if (minIndex != maxIndex && (realIndex < minIndex || realIndex > maxIndex)) continue;
            t.localPosition = pos;
            UpdateItem(t, i);
        }
    }

    private int RealIndex(Vector3 pos) => mHorizontal ? Mathf.RoundToInt(pos.x / itemSize) : Mathf.RoundToInt(-pos.y / itemSize);

    private void UpdateItem(Transform item, int index)
    {
        if (onInitializeItem != null) onInitializeItem(item.gameObject, index, RealIndex(item.localPosition));
    }
}
