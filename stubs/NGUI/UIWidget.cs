// Stand-in for NGUI's UIWidget: a rectangle of the UI with colour, alpha, size, pivot and depth (nothing is drawn).
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;
    [SerializeField] protected Material mMat;
    [SerializeField] protected Shader mShader;

    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
    [SerializeField] protected float mAspectRatio = 1f;

    public Color color
    {
        get => mColor;
        set => mColor = value;
    }

    public override float alpha
    {
        get => mColor.a;
        set => mColor.a = value;
    }

    /// <summary>Alpha times the alpha of every rect above it.</summary>
    public float finalAlpha
    {
        get
        {
            float a = alpha;
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                UIRect r = t.GetComponent<UIRect>();
                if (r != null) a *= r.alpha;
            }
            return a;
        }
    }

    public Pivot pivot
    {
        get => mPivot;
        set => mPivot = value;
    }

    public int depth
    {
        get => mDepth;
        set => mDepth = value;
    }

    public float aspectRatio
    {
        get => mAspectRatio;
        set
        {
            mAspectRatio = value;
            ApplyAspect();
        }
    }

    public int width
    {
        get => mWidth;
        set => SetDimensions(value, mHeight);
    }

    public int height
    {
        get => mHeight;
        set => SetDimensions(mWidth, value);
    }

    /// <summary>Sets the size; with a kept aspect ratio the side it is not based on follows from the other.</summary>
    public void SetDimensions(int w, int h)
    {
        mWidth = Mathf.Max(w, 2);
        mHeight = Mathf.Max(h, 2);
        if (keepAspectRatio == AspectRatioSource.Free) mAspectRatio = (float)mWidth / mHeight;
        else ApplyAspect();
    }

    private void ApplyAspect()
    {
        if (mAspectRatio <= 0f) return;
        if (keepAspectRatio == AspectRatioSource.BasedOnWidth) mHeight = Mathf.Max(2, Mathf.RoundToInt(mWidth / mAspectRatio));
        else if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.Max(2, Mathf.RoundToInt(mHeight * mAspectRatio));
    }

    public Vector2 localSize => new Vector2(mWidth, mHeight);

    public virtual Material material
    {
        get => mMat;
        set => mMat = value;
    }

    public virtual Shader shader
    {
        get => mShader;
        set => mShader = value;
    }

    public virtual Texture mainTexture
    {
        get => null;
        set { }
    }

    /// <summary>Where the pivot sits in the rectangle: x 0 left .. 1 right, y 0 bottom .. 1 top.</summary>
    public Vector2 pivotOffset
    {
        get
        {
            int p = (int)mPivot;
            return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
        }
    }

    /// <summary>Corners in the widget's own space: bottom-left, top-left, top-right, bottom-right.</summary>
    public Vector3[] localCorners
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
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

    public Vector3 localCenter
    {
        get
        {
            Vector3[] c = localCorners;
            return (c[0] + c[2]) * 0.5f;
        }
    }

    public Vector3 worldCenter => transform.TransformPoint(localCenter);

    /// <summary>Shown: enabled, active, not fully transparent and not clipped away by its panel.</summary>
    public bool isVisible
    {
        get
        {
            if (!enabled || !gameObject.activeInHierarchy || finalAlpha < 0.001f) return false;
            UIPanel panel = GetComponentInParent<UIPanel>();
            return panel == null || panel.IsVisible(this);
        }
    }

    /// <summary>Bounds of the widget in its own space.</summary>
    public Bounds CalculateBounds() => CalculateBounds(transform);

    /// <summary>Bounds of the widget in the space of relativeParent.</summary>
    public Bounds CalculateBounds(Transform relativeParent)
    {
        Vector3[] c = worldCorners;
        if (relativeParent != null)
            for (int i = 0; i < 4; i++) c[i] = relativeParent.InverseTransformPoint(c[i]);
        return NGUITools.BoundsOf(c);
    }

    /// <summary>Sets the size to the natural size of what the widget shows and rounds its position.</summary>
    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        pos.x = Mathf.Round(pos.x);
        pos.y = Mathf.Round(pos.y);
        transform.localPosition = pos;
    }

    /// <summary>Fits the box collider on this object to the widget's rectangle.</summary>
    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null) return;
        Vector3 c = localCenter;
        box.center = new Vector3(c.x, c.y, box.center.z);
        box.size = new Vector3(mWidth, mHeight, box.size.z);
    }

    public override void UpdateAnchors()
    {
        if (!isAnchored) return;
        Vector3[] c = localCorners;
        Vector3 pos = transform.localPosition;
        float left = pos.x + c[0].x, right = pos.x + c[2].x, bottom = pos.y + c[0].y, top = pos.y + c[2].y;
        if (leftAnchor.target != null) left = AnchorEdge(leftAnchor, true);
        if (rightAnchor.target != null) right = AnchorEdge(rightAnchor, true);
        if (bottomAnchor.target != null) bottom = AnchorEdge(bottomAnchor, false);
        if (topAnchor.target != null) top = AnchorEdge(topAnchor, false);
        mWidth = Mathf.Max(2, Mathf.RoundToInt(right - left));
        mHeight = Mathf.Max(2, Mathf.RoundToInt(top - bottom));
        Vector2 po = pivotOffset;
        transform.localPosition = new Vector3(left + po.x * mWidth, bottom + po.y * mHeight, pos.z);
    }

    private float AnchorEdge(AnchorPoint a, bool horizontal)
    {
        Vector3[] t = AnchorTargetCorners(a.target);
        float from = horizontal ? t[0].x : t[0].y, to = horizontal ? t[2].x : t[2].y;
        return from + (to - from) * a.relative + a.absolute;
    }
}
