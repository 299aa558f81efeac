// Stand-in for NGUI's RealTime: time that runs on while the game's time scale is zero.
using UnityEngine;

public static class RealTime
{
    public static float time => Time.realtimeSinceStartup;

    public static float deltaTime => Time.unscaledDeltaTime;
}
