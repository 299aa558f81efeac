/*
 * Hides the item's glow as soon as a drag starts, subscribing to the event in Start and
 * unsubscribing when destroyed.
 */
using System;
using UnityEngine;

public class ShipItemGlowController : GlowController
{
    public ShipItem shipItem;
    void Start ()
    {
        shipItem.dragedToShipEvent += handleDragedToShipEvent;
    }

    private void handleDragedToShipEvent(object sender, EventArgs e)
    {
        IsVisible = false;
    }

    void OnDestroy()
    {
        shipItem.dragedToShipEvent -= handleDragedToShipEvent;
    }
}
