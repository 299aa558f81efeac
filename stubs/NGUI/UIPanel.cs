// Stand-in for NGUI's UIPanel: a group of widgets with its own alpha, depth and clip rectangle.
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField] private float mAlpha = 1f;
    [SerializeField] private int mDepth;
    [SerializeField] private int mSortingOrder;
    [SerializeField] private UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] private Vector2 mClipOffset = Vector2.zero;
    [SerializeField] private Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] private Vector2 mClipSoftness = new Vector2(4f, 4f);

    public override float alpha
    {
        get => mAlpha;
        set => mAlpha = Mathf.Clamp01(value);
    }

    public int depth
    {
        get => mDepth;
        set => mDepth = value;
    }

    public int sortingOrder
    {
        get => mSortingOrder;
        set => mSortingOrder = value;
    }

    public UIDrawCall.Clipping clipping
    {
        get => mClipping;
        set => mClipping = value;
    }

    /// <summary>Shift of the clip rectangle; a scroll view moves it against the panel's position.</summary>
    public Vector2 clipOffset
    {
        get => mClipOffset;
        set => mClipOffset = value;
    }

    /// <summary>Clip rectangle before the offset: centre x, centre y, width, height.</summary>
    public Vector4 baseClipRegion
    {
        get => mClipRange;
        set => mClipRange = value;
    }

    public Vector4 finalClipRegion => new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);

    public Vector2 clipSoftness
    {
        get => mClipSoftness;
        set => mClipSoftness = value;
    }

    /// <summary>Sets the clip rectangle: centre x, centre y, width, height.</summary>
    public void SetRect(float x, float y, float width, float height)
    {
        mClipRange = new Vector4(x, y, width, height);
    }

    /// <summary>Width of the clip rectangle (of the screen when nothing is clipped).</summary>
    public float width => mClipping != UIDrawCall.Clipping.None ? mClipRange.z : Screen.width;

    public float height => mClipping != UIDrawCall.Clipping.None ? mClipRange.w : Screen.height;

    /// <summary>Corners of the clip rectangle in the panel's space: bottom-left, top-left, top-right, bottom-right.</summary>
    public Vector3[] localCorners
    {
        get
        {
            Vector4 r = finalClipRegion;
            float w = width * 0.5f, h = height * 0.5f;
            float x0 = r.x - w, y0 = r.y - h, x1 = r.x + w, y1 = r.y + h;
            if (mClipping == UIDrawCall.Clipping.None) { x0 = -w; y0 = -h; x1 = w; y1 = h; }
            return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        }
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            for (int i = 0; i < 4; i++) c[i] = transform.TransformPoint(c[i]);
            return c;
        }
    }

    /// <summary>Whether any part of the widget lies inside the clip rectangle.</summary>
    public bool IsVisible(UIWidget w)
    {
        if (mClipping == UIDrawCall.Clipping.None || mClipping == UIDrawCall.Clipping.ConstrainButDontClip) return true;
        Vector3[] clip = localCorners;
        Vector3[] c = w.worldCorners;
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        foreach (Vector3 wc in c)
        {
            Vector3 p = transform.InverseTransformPoint(wc);
            minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
            minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
        }
        return maxX >= clip[0].x && minX <= clip[2].x && maxY >= clip[0].y && minY <= clip[2].y;
    }

    /// <summary>How far content with the given bounds (panel space) must move to lie within the clip rectangle.</summary>
    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        Vector3[] clip = localCorners;
        return new Vector3(ConstrainAxis(min.x, max.x, clip[0].x, clip[2].x), ConstrainAxis(min.y, max.y, clip[0].y, clip[2].y), 0f);
    }

    private static float ConstrainAxis(float min, float max, float clipMin, float clipMax)
    {
        // Content smaller than the clip is kept inside it; larger content must cover it.
        if (max - min <= clipMax - clipMin) return min < clipMin ? clipMin - min : (max > clipMax ? clipMax - max : 0f);
        if (min > clipMin) return clipMin - min;
        if (max < clipMax) return clipMax - max;
        return 0f;
    }
}
