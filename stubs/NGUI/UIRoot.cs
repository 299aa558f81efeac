// Stand-in for NGUI's UIRoot: the top of a UI hierarchy, which scales screen pixels to UI units.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    /// <summary>Height of the screen in UI units.</summary>
    public int manualHeight = 720;

    /// <summary>UI units per screen pixel.</summary>
    public float pixelSizeAdjustment => Screen.height > 0 ? (float)manualHeight / Screen.height : 1f;
}
