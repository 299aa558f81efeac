/// <summary>
/// Holds a reward's sid and count; both are set in the constructor.
/// </summary>
public class CinemaRewardItemVO
{
    public int sid;
    public int count;

    public CinemaRewardItemVO(int sid, int count)
    {
        this.sid = sid;
        this.count = count;
    }
}
