/*
 * A grid cell holding its zone id, wall and walkable flags and the units placed on it, and
 * exposing them to the wind pass.
 */
using Core.Territory.AdditionalEffects;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GridNode : IGridNode
{
	public int zoneId;

	private bool isWall;

    public bool isWalkable;

    public List<Unit> obj;

	public GridNode(int setId, bool setWall)
    {
		zoneId = setId;
        IsWall = setWall;
		obj = new List<Unit>();
	}

    public bool IsWall
    {
        get => isWall;
        set => isWall = value;
    }

    /// <summary>
    /// The units on the cell, each as a wind-reactive item.
    /// </summary>
    public IGridItem[] GetItems()
    {
        // Each call creates new WindUnit wrappers around the units' GameObjects.
        return obj.Select(unit => (IGridItem)new WindUnit(unit.gameObject)).ToArray();
    }
}
