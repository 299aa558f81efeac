using System;
using UnityEngine;

/// <summary>
/// Footprint of a unit in grid cells: x is the width ("w"), y the height ("h").
/// </summary>
[Serializable]
public class Area
{
    public int x;
    public int y;

    public Area()
    {
    }

    public Area(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector2 AreaToVector2(Area area)
    {
        return new Vector2(area.x, area.y);
    }
}
