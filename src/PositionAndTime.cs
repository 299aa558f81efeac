/*
 * A target local y and a tween duration for one dialog bubble move.
 */
using System;

[Serializable]
public class PositionAndTime
{
    public float position;
    public float time;
}
