using System;
using System.Reflection;
using LitJson;
using UnityEngine;

/// <summary>
/// What the tests of the last jobs share, on the island that EconomySupport starts (window prefabs and
/// their parts come from GoalsSupport): a tap on empty ground as RaycastThrow reports it.
/// </summary>
public static class GapsSupport
{
    /// <summary>EconomySupport's island for a player who declined the rate prompt, with the start's bank offer closed, so that no window is up.</summary>
    public static void StartIsland(Action<JsonData> save = null, Action<JsonData> units = null)
    {
        EconomySupport.StartIsland(user => { user["showRateWind"] = "no"; save?.Invoke(user); }, units);
        SystemSupport.CloseWindows();
    }

    /// <summary>A release without drag over the middle of an island cell: the point and the island's position.</summary>
    public static void TapGround(Vector2 cell)
    {
        var island = Island.CurrentIsland.transform.position;
        // Island.ConvertToGrid's inverse: a cell's middle in the island's isometric coordinates.
        float x = cell.x + 0.5f, y = cell.y + 0.5f;
        var point = island + new Vector3((x - y) * 0.44175f / 2, -(x + y) * 0.24225f / 2, 0);
        var tap = (RaycastThrow.raycastEmptyUpDelegate)typeof(RaycastThrow)
            .GetField(nameof(RaycastThrow.OnEmptyMouseUpNotDrag), BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        tap?.Invoke(point, island);
    }
}
