// Stand-in for NGUI's UIDrawCall: only the clipping modes that panels take (nothing is drawn).
public class UIDrawCall
{
    public enum Clipping
    {
        None = 0,
        TextureMask = 1,
        SoftClip = 3,
        ConstrainButDontClip = 4,
    }
}
