// Stand-in for the AppsFlyer attribution SDK (AppsFlyer.trackRichEvent): every event is kept in a list and logged, nothing is sent.
using System.Collections.Generic;

public static class AppsFlyer
{
    /// <summary>Stand-in only: tracked events with their values, oldest first.</summary>
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> TrackedEvents =
        new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        var values = eventValues != null ? new Dictionary<string, string>(eventValues) : new Dictionary<string, string>();
        lock (TrackedEvents)
            TrackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, values));
        var text = "[AppsFlyer] " + eventName;
        foreach (var pair in values)
            text += " " + pair.Key + "=" + pair.Value;
        UnityEngine.Debug.Log(text);
    }
}
