using System;
using UnityEngine;

/// <summary>
/// The link that opened the app, read from the Android side; the callback runs only when there is
/// one.
/// </summary>
public static class DeepLink
{
    private const string classDeepLink = "com.example.pc.deeplink.DeepLink";

    public static void GetDeepLink(Action<string> onLink)
    {
        string link = null;
        // A missing Java class means no link, as on a normal start.
        try
        {
            link = new AndroidJavaClass(classDeepLink).CallStatic<string>("getDeepLink");
        }
        catch (Exception e)
        {
            Debug.LogWarning("DeepLink: " + e.Message);
        }

        if (!string.IsNullOrEmpty(link) && onLink != null)
        {
            onLink(link);
        }
    }
}
