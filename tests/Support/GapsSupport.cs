using System;
using System.Reflection;
using LitJson;
using UnityEngine;

/// <summary>
/// What the tests of the last jobs share, on the island that EconomySupport starts: a window prefab
/// in the WindowManager whose parts the test sets as the prefab holds them, a serialized field of a
/// window or row, and a tap on empty ground as RaycastThrow reports it.
/// </summary>
public static class GapsSupport
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>EconomySupport's island for a player who declined the rate prompt, so that no window is up.</summary>
    public static void StartIsland(Action<JsonData> save = null, Action<JsonData> units = null) =>
        EconomySupport.StartIsland(user => { user["showRateWind"] = "no"; save?.Invoke(user); }, units);

    /// <summary>The window prefab of that name, which the WindowManager copies when the window is queued.</summary>
    public static T WindowPrefab<T>(string name) where T : Window
    {
        var prefab = Prefab<T>();
        prefab.name = name;
        WindowManager.instance.windows[name] = prefab.gameObject;
        return prefab;
    }

    /// <summary>
    /// A prefab (a window's, a row's): the script with its parts wired as the host wires a scene's,
    /// kept outside the scene under an inactive holder, as an asset is, so that only its copies run.
    /// </summary>
    public static T Prefab<T>() where T : Component
    {
        if (holder == null)
        {
            holder = new GameObject("Prefabs");
            holder.SetActive(false);
        }
        var prefab = SystemSupport.Wired<T>(false);
        prefab.transform.SetParent(holder.transform);
        prefab.gameObject.SetActive(true);
        return prefab;
    }

    static GameObject holder;

    /// <summary>A part of a prefab of one of the game's own types, which the host leaves empty: the script, wired likewise, on a child.</summary>
    public static T Part<T>(Component prefab, string field) where T : Component
    {
        var part = SystemSupport.Wired<T>(false);
        part.transform.SetParent(prefab.transform);
        part.gameObject.SetActive(true);
        Set(prefab, field, part);
        return part;
    }

    public static T Get<T>(object owner, string field) => (T)owner.GetType().GetField(field, Fields).GetValue(owner);

    public static void Set(object owner, string field, object value) => owner.GetType().GetField(field, Fields).SetValue(owner, value);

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
