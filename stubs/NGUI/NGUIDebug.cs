// Stand-in for NGUI's NGUIDebug: on-screen debug lines, written to the log here.
using UnityEngine;

public static class NGUIDebug
{
    public static void Log(params object[] objs)
    {
        Debug.Log(string.Join(", ", objs));
    }
}
