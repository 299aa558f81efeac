using System;
using LitJson;
using UnityEngine;

/// <summary>
/// What the everyday bonus test shares: the island that EconomySupport starts, with the start's windows closed.
/// </summary>
public static class EverydayBonusSupport
{
    /// <summary>EconomySupport's island for a player who declined the rate prompt, with what the start left on screen closed.</summary>
    public static void StartIsland(Action<JsonData> save = null, Action<JsonData> units = null)
    {
        EconomySupport.StartIsland(user => { user["showRateWind"] = "no"; save?.Invoke(user); }, units);
        SystemSupport.CloseWindows();
        EngineLoop.RealTime = false;
    }
}
