/*
 * Holds a reward entry's visual references and, on OnClicked, raises ClickEvent with itself as
 * sender when a handler is attached.
 */
using System;
using UnityEngine;

public class AnnuityRewardItem : MonoBehaviour
{
    public GameObject glow;
    public GameObject mark;
    public UISprite   chestIcon;
    public UIButton   buttonScript;
    public string[]   icons;

    public event EventHandler ClickEvent;

    public void OnClicked()
    {
        if (ClickEvent != null)
        {
            ClickEvent(this, EventArgs.Empty);
        }
    }
}
