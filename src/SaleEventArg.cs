/*
 * Event data for an added sale item, holding its sid and the created item object.
 */
using System;
using UnityEngine;

public class SaleEventArg : EventArgs
{
    public string sid
    {
		get;set;
	}

    public GameObject Item
    {
        get;
        set;
    }
}
