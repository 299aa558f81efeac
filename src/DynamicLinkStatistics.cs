using System;
using UnityEngine;

/// <summary>
/// The campaign link the app was installed or opened from, read from the Android side; the callback
/// runs only when there is one.
/// </summary>
public static class DynamicLinkStatistics
{
    private const string classDynamicLink = "com.example.pc.dynamiclink.DynamicLink";

    public static void GetLink(Action<string> onLink)
    {
        string link = null;
        try
        {
            link = new AndroidJavaClass(classDynamicLink).CallStatic<string>("getDynamicLink");
        }
        catch (Exception e)
        {
            Debug.LogWarning("DynamicLinkStatistics: " + e.Message);
        }

        if (!string.IsNullOrEmpty(link) && onLink != null)
        {
            onLink(link);
        }
    }
}
