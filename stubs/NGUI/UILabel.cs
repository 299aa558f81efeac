// Stand-in for NGUI's UILabel: a text widget (text, font settings, effects); its printed size is estimated, nothing is drawn.
using System;
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }

    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    [SerializeField] private string mText = "";
    [SerializeField] private int mFontSize = 16;
    [SerializeField] private UIFont mFont;
    [SerializeField] private Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] private int mOverflowWidth;
    [SerializeField] private int mMaxLineCount;
    [SerializeField] private int mSpacingX;
    [SerializeField] private int mSpacingY;

    public Effect effectStyle = Effect.None;
    public Color effectColor = Color.black;
    public Vector2 effectDistance = Vector2.one;
    public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;

    public string text
    {
        get => mText;
        set
        {
            mText = value ?? "";
            FitToText();
        }
    }

    public int fontSize
    {
        get => mFontSize;
        // NGUI clamps the font size to 0..256; this stub only keeps it from going below zero.
        set { mFontSize = Mathf.Max(0, value); FitToText(); }
    }

    public UIFont bitmapFont
    {
        get => mFont;
        set => mFont = value;
    }

    public Overflow overflowMethod
    {
        get => mOverflow;
        set { mOverflow = value; FitToText(); }
    }

    /// <summary>Widest a ResizeFreely label grows before it wraps (0: no limit).</summary>
    public int overflowWidth
    {
        get => mOverflowWidth;
        set { mOverflowWidth = Mathf.Max(0, value); FitToText(); }
    }

    /// <summary>Most lines shown (0: any number).</summary>
    public int maxLineCount
    {
        get => mMaxLineCount;
        set { mMaxLineCount = Mathf.Max(0, value); FitToText(); }
    }

    public int spacingX
    {
        get => mSpacingX;
        set { mSpacingX = value; FitToText(); }
    }

    public int spacingY
    {
        get => mSpacingY;
        set { mSpacingY = value; FitToText(); }
    }

    /// <summary>Size the text takes, estimating each glyph as half the font size wide.</summary>
    public Vector2 printedSize
    {
        get
        {
            float glyph = mFontSize * 0.5f + mSpacingX;
            float wrap = mOverflow == Overflow.ResizeFreely ? (mOverflowWidth > 0 ? mOverflowWidth : float.MaxValue) : mWidth;
            int lines = 0;
            float widest = 0f;
            foreach (string line in mText.Split('\n'))
            {
                float w = line.Length * glyph;
                int wrapped = wrap > 0f && w > wrap ? (int)Math.Ceiling(w / wrap) : 1;
                lines += wrapped;
                widest = Math.Max(widest, Math.Min(w, wrap));
            }
            if (mMaxLineCount > 0) lines = Math.Min(lines, mMaxLineCount);
            if (mText.Length == 0) return Vector2.zero;
            return new Vector2(widest, lines * mFontSize + (lines - 1) * mSpacingY);
        }
    }

    private void FitToText()
    {
        // ShrinkContent and ClampContent change nothing in this stub, whereas NGUI shrinks the
        // printed font under ShrinkContent until the text fits the widget.
        if (mOverflow != Overflow.ResizeFreely && mOverflow != Overflow.ResizeHeight) return;
        Vector2 size = printedSize;
        int w = mOverflow == Overflow.ResizeFreely ? Mathf.CeilToInt(size.x) : mWidth;
        SetDimensions(w, Mathf.CeilToInt(size.y));
    }
}
