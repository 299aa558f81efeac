/*
 * SharpScroll variant whose item list holds only active grid children, and which centres on the
 * current item when a press ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class SharpPoolScroll : SharpScroll
{
    public override void UpdatePages()
    {
        // Rebuilt from scratch on each call; inactive children are left out.
        items = new LinkedList<Transform>();
        foreach(Transform child in grid.transform)
        {
            if(child.gameObject.activeInHierarchy)
            {
                items.AddLast(child);
            }
        }
    }

    /// <summary>
    /// Press start stores the pointer in tempPos; release runs ScrollInput, then centres on
    /// curr_item.
    /// </summary>
    protected override void onPressHandler(bool pressed)
    {
        if(pressed)
        {
            tempPos = Input.mousePosition;
        }
        else
        {
            ScrollInput();
            scroll.centerOnChild.CenterOn(curr_item.Value);
        }
    }
}
