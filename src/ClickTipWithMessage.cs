/*
 * Shows a localized or supplied message as a 10-second tooltip when the object is pressed. The
 * message comes from LocaleId in Start, or from Initialization, which replaces it.
 */
using System;
using UnityEngine;

public class ClickTipWithMessage : MonoBehaviour {

    private float time = 10;
    public string LocaleId;
    private string message;

    public Vector2 offset = new Vector2(-10, 90);
    public bool flipSide;
    public bool flipTop;
    private GameObject tipParent;
    private void Start()
    {
        // The parent's object is the default tip parent; this requires the object to have a parent
        // transform.
        tipParent = transform.parent.gameObject;
        if (!string.IsNullOrEmpty(LocaleId))
        {
            // The key is looked up only when set; a key missing from the dictionary throws here.
            message = Lang.localeDictionary[LocaleId];
        }
    }

    public void Initialization(string message, GameObject tipParent)
    {
        this.message = message;
        this.tipParent = tipParent;
    }

    public void OnPress(bool isPressed)
    {
        // Nothing is shown on release, while the component is disabled, or when no message was
        // resolved.
        if (isPressed && enabled && !String.IsNullOrEmpty(message))
        {
			ToolTipManager.instance.showTime = time;
			ToolTipManager.instance.ShowToolTip(gameObject, message, Vector2.one, offset, flipSide, flipTop);
        }
    }

}
