using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What the goals, rewards and social jobs need beside the island that the program starts
/// (SystemSupport.StartIsland): the window prefabs that a job opens, which the scene's WindowManager
/// doesn't list (host/Program.cs lists only those of the start itself), and the queue they join.
/// </summary>
public static class GoalsSupport
{
    static GameObject prefabs;

    /// <summary>Plain window prefabs under the given names in the scene's WindowManager: the queue then shows what a job opened.</summary>
    public static void Windows(params string[] names)
    {
        foreach (var name in names)
            Window<Window>(name);
    }

    /// <summary>A window prefab with its script in the scene's WindowManager.</summary>
    public static T Window<T>(string name) where T : Window
    {
        T window = Prefab<T>(name);
        WindowManager.instance.windows[name] = window.gameObject;
        return window;
    }

    /// <summary>
    /// A prefab that the scene refers to, with its script wired as the host wires a scene's: kept active
    /// under an inactive holder, as host/Program.cs keeps the scene's, so that only its copies run.
    /// </summary>
    public static T Prefab<T>(string name = null) where T : Component
    {
        if (prefabs == null)
        {
            prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
        }
        T prefab = Child<T>(prefabs.transform);
        prefab.name = name ?? typeof(T).Name;
        return prefab;
    }

    /// <summary>A part of the game's own type that a prefab's field holds (the host wires only the engine's and the UI kit's).</summary>
    public static T Part<T>(Component owner, string field) where T : Component
    {
        T part = Child<T>(owner.transform);
        SetField(owner, field, part);
        return part;
    }

    static T Child<T>(Transform parent) where T : Component
    {
        T child = SystemSupport.Wired<T>(false);
        child.transform.SetParent(parent);
        child.gameObject.SetActive(true);
        return child;
    }

    /// <summary>The content that the job handed to the window it queued; null when it queued none.</summary>
    public static Hashtable Queued(string window)
    {
        var entry = WindowManager.instance.WindowsQueue.FirstOrDefault(w => w.Name == window);
        return entry == null ? null : entry.ContentParams ?? new Hashtable();
    }

    /// <summary>Runs frames until the island's units are placed (UnitPool.OnAllUnitsLoad), and the 0.1 s after.</summary>
    public static void UnitsLoaded()
    {
        bool loaded = false;
        UnitPool.OnAllUnitsLoad += () => loaded = true;
        TestGame.RunUntil(() => loaded, 300, false);
        EconomySupport.Wait(0.2f);
    }

    /// <summary>
    /// Runs until the island's units are placed and the start has queued what it shows (the daily calendar comes
    /// a second after, the friends' gifts half a second later), then closes those windows as the player would.
    /// </summary>
    public static void Settle()
    {
        UnitsLoaded();
        EconomySupport.Wait(1.6f);
        SystemSupport.CloseWindows();
    }

    /// <summary>A tap on the object: what the UI camera sends to the collider under the finger.</summary>
    public static void Tap(Component button)
    {
        button.gameObject.SendMessage("OnClick");
    }

    /// <summary>A serialized field of a prefab's part, as its prefab file would set it.</summary>
    public static T Field<T>(object owner, string name)
    {
        return (T)FieldOf(owner, name).GetValue(owner);
    }

    public static void SetField(object owner, string name, object value)
    {
        FieldOf(owner, name).SetValue(owner, value);
    }

    static FieldInfo FieldOf(object owner, string name)
    {
        return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
    }
}
