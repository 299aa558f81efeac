// Stand-in for NGUI's NGUIText: the text alignment values that labels take.
public static class NGUIText
{
    public enum Alignment
    {
        Automatic,
        Left,
        Center,
        Right,
        Justified,
    }
}
