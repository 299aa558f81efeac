// Stand-in for NGUI's UIBasicSprite: the common part of sprite widgets (draw type, flip, fill amount).
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }

    public enum Flip { Nothing, Horizontally, Vertically, Both }

    [SerializeField] protected Type mType = Type.Simple;
    [SerializeField] protected Flip mFlip = Flip.Nothing;
    [SerializeField] protected float mFillAmount = 1f;

    public virtual Type type
    {
        get => mType;
        set => mType = value;
    }

    public Flip flip
    {
        get => mFlip;
        set => mFlip = value;
    }

    /// <summary>Shown part of a filled sprite, 0..1.</summary>
    public float fillAmount
    {
        get => mFillAmount;
        set => mFillAmount = Mathf.Clamp01(value);
    }

    /// <summary>Size in pixels of what the sprite shows, or zero when it shows nothing.</summary>
    protected abstract Vector2 NativeSize { get; }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        Vector2 size = NativeSize;
        if (size.x <= 0f || size.y <= 0f) return;
        if (mType == Type.Simple || mType == Type.Filled)
        {
            AspectRatioSource keep = keepAspectRatio;
            keepAspectRatio = AspectRatioSource.Free;
            SetDimensions(Mathf.RoundToInt(size.x), Mathf.RoundToInt(size.y));
            keepAspectRatio = keep;
        }
    }
}
