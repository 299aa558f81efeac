using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The island as the program starts it (TestGame.StartIsland) from a save of the test's own; the
/// island's own Island.Load then places the saved world's units.
/// </summary>
public static class EconomySupport
{
    /// <summary>Starts the island and runs it until every saved unit is placed.</summary>
    public static void StartIsland(Action<JsonData> save = null, Action<JsonData> units = null)
    {
        TestGame.Reset();
        // A player past the tutorial, with the hero chosen, unless the test's save says otherwise.
        var user = Json("DefaultSaveData/Save");
        user["isTutorial"] = false;
        user["heroView"] = 1;
        save?.Invoke(user);
        PlayerPrefs.SetString("User", user.ToJson());
        var world = Json("Worlds/150");
        units?.Invoke(world["150"]["units"]["150"]);
        PlayerPrefs.SetString("150", world.ToJson());
        bool loaded = false;
        UnitPool.OnAllUnitsLoad += () => loaded = true;
        TestGame.StartIsland();
        TestGame.RunUntil(() => loaded, 300, false);
        // UnitsManager hands the units their all-loaded call 0.1 s later.
        Wait(0.2f);
    }

    /// <summary>A saved unit of the island's world: sid at cell (x, z), nothing under way.</summary>
    public static void Put(JsonData units, int id, int sid, int x, int z) =>
        units[id.ToString()] = JsonMapper.ToObject($"{{\"sid\": \"{sid}\", \"id\": {id}, \"x\": {x}, \"z\": {z}, \"rotation\": 1, \"level\": 0, \"upgrade\": 0, \"crafted\": 0, \"formulaId\": [], \"capacity\": 0}}");

    static JsonData Json(string path) => JsonMapper.ToObject(((TextAsset)Resources.Load(path, typeof(TextAsset))).text);

    public static T Unit<T>() where T : Unit => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>Where an object of the island is on the screen: the middle of its collider.</summary>
    public static Vector3 OnScreen(Component unit) => Camera.main.WorldToScreenPoint(unit.GetComponent<Collider>().bounds.center);

    /// <summary>A finger on the screen at the point for a frame (or held for the given seconds), then lifted.</summary>
    public static void Touch(Vector3 point, float seconds = 0f) => Drag(point, point, seconds);

    /// <summary>A finger put down at one point, held there, moved to another over half a second, then lifted.</summary>
    public static void Drag(Vector3 from, Vector3 to, float hold = 0f)
    {
        Input.SetTouches(new Touch { position = from });
        Wait(hold);
        for (int i = 1; i <= 15 && from != to; i++)
        {
            Input.SetTouches(new Touch { position = Vector3.Lerp(from, to, i / 15f), deltaPosition = (to - from) / 15f });
            EngineLoop.Step();
        }
        Input.SetTouches();
        EngineLoop.Step();
    }

    /// <summary>Runs frames until the game time has moved on by the given seconds.</summary>
    public static void Wait(float seconds) => EngineLoop.Run((int)Math.Ceiling(seconds / EngineLoop.FrameStep) + 1);

    /// <summary>The errors and exceptions that the game logs from now on.</summary>
    public static List<string> Errors()
    {
        var errors = new List<string>();
        Debug.Logged += (type, text) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
        return errors;
    }
}
