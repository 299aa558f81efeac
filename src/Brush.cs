/*
 * Declares the one operation each brush provides: writing a marker id onto a map at a cell.
 */
using UnityEngine;

public abstract class Brush
{
    public abstract void putMarker(Map map, int col, int row, int marker);
}
