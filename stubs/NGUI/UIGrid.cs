// Stand-in for NGUI's UIGrid: lays out its active children in cells of a fixed size, in the chosen order.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public delegate void OnReposition();

    public enum Arrangement { Horizontal, Vertical }

    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    /// <summary>Cells in a line before the next line starts (0: one line).</summary>
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>Children move to their cells over a few frames instead of at once.</summary>
    public bool animateSmoothly;
    public bool hideInactive = true;
    /// <summary>Set to lay the grid out on the next Update.</summary>
    public bool repositionNow;

    public OnReposition onReposition;
    public Comparison<Transform> onCustomSort;

    private readonly Dictionary<Transform, Vector3> mMoving = new Dictionary<Transform, Vector3>();

    /// <summary>The children that take a cell, in layout order.</summary>
    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        Transform t = transform;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
        }
        switch (sorting)
        {
            case Sorting.Alphabetic: Sort(list, (a, b) => string.CompareOrdinal(a.name, b.name)); break;
            case Sorting.Horizontal: Sort(list, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x)); break;
            case Sorting.Vertical: Sort(list, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y)); break;
            case Sorting.Custom: if (onCustomSort != null) Sort(list, onCustomSort); break;
        }
        return list;
    }

    // A stable sort, so equal keys keep their sibling order.
    private static void Sort(List<Transform> list, Comparison<Transform> cmp)
    {
        List<Transform> sorted = new List<Transform>(list);
        sorted.Sort((a, b) =>
        {
            int c = cmp(a, b);
            return c != 0 ? c : list.IndexOf(a).CompareTo(list.IndexOf(b));
        });
        list.Clear();
        list.AddRange(sorted);
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        return index < list.Count ? list[index] : null;
    }

    /// <summary>Puts each child at its cell, then runs onReposition.</summary>
    public virtual void Reposition()
    {
        repositionNow = false;
        List<Transform> list = GetChildList();
        int x = 0, y = 0, maxX = 0, maxY = 0;
        Vector3[] positions = new Vector3[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            float depth = list[i].localPosition.z;
            positions[i] = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, depth)
                : new Vector3(cellWidth * y, -cellHeight * x, depth);
            maxX = Mathf.Max(maxX, x);
            maxY = Mathf.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
        if (pivot != UIWidget.Pivot.TopLeft && list.Count > 0)
        {
            // Shifts the block of cells so that the pivot point of the block lies at the grid's origin.
            int p = (int)pivot;
            float w = (arrangement == Arrangement.Horizontal ? maxX : maxY) * cellWidth;
            float h = (arrangement == Arrangement.Horizontal ? maxY : maxX) * cellHeight;
            Vector3 shift = new Vector3(-w * (p % 3) * 0.5f, h * (p / 3) * 0.5f, 0f);
            for (int i = 0; i < positions.Length; i++) positions[i] += shift;
        }
        mMoving.Clear();
        for (int i = 0; i < list.Count; i++)
        {
            if (animateSmoothly) mMoving[list[i]] = positions[i];
            else list[i].localPosition = positions[i];
        }
        if (onReposition != null) onReposition();
    }

    protected virtual void Start()
    {
        Reposition();
    }

    protected virtual void Update()
    {
        if (repositionNow) Reposition();
        if (mMoving.Count == 0) return;
        float step = Mathf.Clamp01(Time.deltaTime * 8f);
        foreach (Transform t in new List<Transform>(mMoving.Keys))
        {
            if (t == null) { mMoving.Remove(t); continue; }
            Vector3 target = mMoving[t];
            Vector3 pos = t.localPosition;
            pos += (target - pos) * step;
            if ((target - pos).sqrMagnitude < 0.01f)
            {
                pos = target;
                mMoving.Remove(t);
            }
            t.localPosition = pos;
        }
    }
}
