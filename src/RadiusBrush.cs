/*
 * A brush that paints the clicked cell and, for a radius of 2 or more, every cell within Manhattan
 * distance Radius. It skips any cell that falls outside the map.
 */
using UnityEngine;

public class RadiusBrush : Brush
{
    public int Radius { get; set; }

    public RadiusBrush(int radius)
    {
        Radius = radius;
    }

    public override void putMarker(Map map, int col, int row, int marker)
    {
        bool success = putWithCheck(map, col, row, marker);

        // Nothing spreads when the centre cell lies off the map, and a radius of 0 or 1 paints
        // only the centre.
        if (!success || Radius < 2)
        {
            return;
        }
        for (int r = 0; r <= Radius; r++)
        {
            // For Radius 2, r = 0 covers rows -2 to 2 in the centre column, and r = 2 covers only
            // the same row two columns away. The r = 0 cells are set twice, so their event fires
            // twice.
            for (int c = -(Radius - r); c <= Radius - r; c++)
            {
                putWithCheck(map, col + r, row + c, marker);
                putWithCheck(map, col - r, row + c, marker);
            }
        }
    }

    private bool putWithCheck(Map map, int col, int row, int marker)
    {

        // Negative indexes are rejected here, and indexes at or past the map size are rejected
        // below, so SetMapBlock never gets an out-of-range cell from this brush.
        if (col < 0 || row < 0)
        {
            return false;
        }
        if (row < map.MapHeight && col < map.MapWidth)
        {
            map.SetMapBlock(col, row, marker);
        }
        else
        {
            return false;
        }
        return true;
    }
}
