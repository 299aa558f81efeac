/*
 * Tile axis, X or Y, with NULL as a third value, 2.
 */
using UnityEngine;

public enum TileDirection
{
    X,
    Y,
    NULL
}
