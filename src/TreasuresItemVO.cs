/*
 * Serializable pair of an item sid and a count, both set by the constructor.
 */
using System;

[Serializable]
public class TreasuresItemVO
{
    public int sid;
    public int count;
    public TreasuresItemVO(int sid, int count)
    {
        this.sid = sid;
        this.count = count;
    }
}
