// Stand-in for NGUI's UITable: lays out its active children in columns, each cell as large as its widgets.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reposition gathers the active children through GetChildList, which keeps sibling order for ties
/// in the chosen sort. It then measures each child's widget bounds, sizes each column to its widest
/// cell and each row to its tallest, and lays the cells out from the origin. It runs on Start, and
/// on the next Update after repositionNow is set.
/// </summary>
public class UITable : MonoBehaviour
{
    public delegate void OnReposition();

    public enum Direction { Down, Up }

    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    /// <summary>Cells in a row (0: one row).</summary>
    public int columns;
    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.None;
    public bool hideInactive = true;
    public Vector2 padding = Vector2.zero;
    public bool repositionNow;

    public OnReposition onReposition;
    public Comparison<Transform> onCustomSort;

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
        }
        Comparison<Transform> cmp = null;
        switch (sorting)
        {
            case Sorting.Alphabetic: cmp = (a, b) => string.CompareOrdinal(a.name, b.name); break;
            case Sorting.Horizontal: cmp = (a, b) => a.localPosition.x.CompareTo(b.localPosition.x); break;
            case Sorting.Vertical: cmp = (a, b) => b.localPosition.y.CompareTo(a.localPosition.y); break;
            case Sorting.Custom: cmp = onCustomSort; break;
        }
        if (cmp != null)
        {
            List<Transform> order = new List<Transform>(list);
            list.Sort((a, b) =>
            {
                int c = cmp(a, b);
                return c != 0 ? c : order.IndexOf(a).CompareTo(order.IndexOf(b));
            });
        }
        return list;
    }

    /// <summary>Puts each child in its cell: a column is as wide as its widest cell, a row as tall as its tallest; then runs onReposition.</summary>
    public virtual void Reposition()
    {
        repositionNow = false;
        List<Transform> list = GetChildList();
        int cols = columns > 0 ? columns : Math.Max(1, list.Count);
        Bounds[] bounds = new Bounds[list.Count];
        float[] colWidth = new float[cols];
        float[] rowHeight = new float[(list.Count + cols - 1) / cols];
        for (int i = 0; i < list.Count; i++)
        {
            bounds[i] = NGUITools.CalculateRelativeWidgetBounds(list[i], list[i]);
            colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].extents.x * 2f);
            rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].extents.y * 2f);
        }
        float y = 0f;
        for (int row = 0; row < rowHeight.Length; row++)
        {
            float x = 0f;
            for (int col = 0; col < cols && row * cols + col < list.Count; col++)
            {
                int i = row * cols + col;
                Bounds b = bounds[i];
                Vector3 pos = list[i].localPosition;
                // The cell's top-left corner is at (x, y); the child is placed so its bounds start there.
                pos.x = x - b.min.x + padding.x;
                pos.y = direction == Direction.Down ? y - b.max.y - padding.y : y - b.min.y + padding.y;
                list[i].localPosition = pos;
                x += colWidth[col] + padding.x * 2f;
            }
            y += direction == Direction.Down ? -(rowHeight[row] + padding.y * 2f) : rowHeight[row] + padding.y * 2f;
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
    }
}
