using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What the goals, rewards and social jobs need beside the island that the program starts
/// (SystemSupport.StartIsland): the queue that a job's windows join, and the fields that a test reads.
/// </summary>
public static class GoalsSupport
{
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
