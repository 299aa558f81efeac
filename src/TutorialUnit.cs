/*
 * Relays MouseDown and MouseUp to static events, so one subscriber hears every TutorialUnit
 * without holding references to them.
 */
using System;
using UnityEngine;

public class TutorialUnit: MonoBehaviour, ITutorialUnit
{
    public static event Action OnMouseDownUnit;
    public static event Action OnMouseUpUnit;

    public void MouseDown()
    {
        if (OnMouseDownUnit != null)
        {
            OnMouseDownUnit();
        }
    }

    public void MouseUp()
    {
        if (OnMouseUpUnit != null)
        {
            OnMouseUpUnit();
        }
    }
}
