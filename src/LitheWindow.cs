/*
 * Shows a tip whose background grows to fit its text. Initialize places the tip at the optional
 * "pos" value and layers the background and label above the parent's widgets, and every SetText
 * call resizes the background from the label's printed size.
 */
using System;
using UnityEngine;

public class LitheWindow : TipWindow
{
    public UISprite background;

    public override void Initialize(object[] args)
    {
        base.Initialize(args);
        
        if (hash.Contains("pos"))
        {
            Vector3 tipPos = (Vector3)hash["pos"];
            
            if (background != null)
            {
                // Stacks the label over the background and the background over the parent, each 50
                // above the next free depth.
                background.depth = NGUITools.CalculateNextDepth(tipParent) + 50;
                labelText.depth = NGUITools.CalculateNextDepth(background.gameObject) + 50;
            }
            else
                labelText.depth = NGUITools.CalculateNextDepth(tipParent) + 50;
            
            transform.localPosition = tipPos;
        }
    }
    
    public override void SetText(string text)
    {
        base.SetText(text);
        CalculateBounds();
    }
    public virtual void CalculateBounds()
    {
        if (background != null)
        {
            Vector2 labelSize = labelText.printedSize;

            Vector3 scale = labelText.transform.localScale;
            
            // Size is printed size times scale plus the label's absolute offset: printed (100,20),
            // scale 1 and offset (-10,5) give 110 by 25.
            labelSize.x *= scale.x;
            labelSize.x += Math.Abs(labelText.transform.localPosition.x);
            
            labelSize.y *= scale.y;
            labelSize.y += Math.Abs(labelText.transform.localPosition.y);

            background.width = Mathf.RoundToInt(labelSize.x);
            background.height = Mathf.RoundToInt(labelSize.y);
        }
    }
}
