/*
 * Keeps a small walkable grid over a unit's footprint and plans A* paths on it between the grid's
 * origin cell and spots along its far edges. CreateGrid builds the grid, whose outer ring is
 * walkable and interior blocked, and records its origin in the world grid.
 * CreateRandomPositionsOnGrid then picks target spots, farthest first. CreateLocalPath walks to
 * the next spot or back to the origin, occupies or frees a cell, and returns the path in world
 * grid coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SettlersEngine;
using UnityEngine;

[RequireComponent(typeof(Unit))]
public class LocalGrid : MonoBehaviour
{
    private SpatialAStar<MyPathNode, object> aStar;
    private const int XDimension = 0;
    private const int YDimension = 1;
    private Vector2 positionInGrid;
    private GridNode[,] _grid;
    private MyPathNode[,] _pathGrid;
    private List<Vector2> _bottomBorders;
    private List<Vector2> _randomPositions;

    public bool IsInitialized { get; private set; }

    /// <summary>
    /// CreateRandomPositionsOnGrid must follow before a path starting at the origin is requested,
    /// since GetRandomPoint reads the list it fills.
    /// </summary>
    public void CreateGrid(Vector2 objectSize, Vector2 startPosition)
    {
        _grid = CreateNewGrid(objectSize);
        _pathGrid = CreatePathGrid();
        aStar = new SpatialAStar<MyPathNode, object>(_pathGrid);
        this.positionInGrid = startPosition;
        IsInitialized = true;
    }

    public LinkedList<MyPathNode> CreateLocalPath(Vector2 startPositionInGrid, bool needOccupy)
    {
        if (!IsInitialized)
        {
            CustomLogger.DebugLogger.Error(this, "LocalGrid is not initialized yet!");
            return new LinkedList<MyPathNode>();
        }

        var startPositionInLocal = ConvertToLocalPosition(startPositionInGrid, this.positionInGrid);
        // Starting at local (0, 0) sends the unit out to the next stored spot, and any other start
        // leads back to (0, 0). Taking a spot removes it, so an empty list makes First throw.
        var endPosition = startPositionInLocal.Equals(Vector2.zero) ? GetRandomPoint() : Vector2.zero;
        var localPath = this.aStar.Search(startPositionInLocal, endPosition, null);

        if (localPath == null)
        {
            return null;
        }

        // With needOccupy true, the path's end cell becomes a wall so later searches avoid it;
        // with needOccupy false, the start cell is set walkable again.
        SetWall(needOccupy ? localPath.Last() : localPath.First(), needOccupy);
        return ConvertToWorldPath(localPath, this.positionInGrid);
    }

    public void CreateRandomPositionsOnGrid(int positionsCount)
    {
        if (!IsInitialized)
        {
            CustomLogger.DebugLogger.Error(this, "LocalGrid is not initialized yet!");
            return;
        }

        var bottomPositions = new List<Vector2>();
        // borderByX holds the last column and borderByY the rest of the border, i.e. the last row
        // without its corner. The row part gets the larger half: for 5 positions, 3 come from
        // borderByY and 2 from borderByX.
        var borderByX = this._bottomBorders.Where(position => position.x.Equals(this._grid.GetLength(XDimension) - 1)).ToList();
        var borderByY = this._bottomBorders.Except(borderByX).ToList();
        var borderPointsCount = (positionsCount / 2) + (positionsCount % 2);
        var borderPartByX = GetRandomPoints(borderByY, borderPointsCount);
        bottomPositions.AddRange(borderPartByX);
        var borderPointsSecondCount = positionsCount / 2;
        var borderPartByY = GetRandomPoints(borderByX, borderPointsSecondCount);
        bottomPositions.AddRange(borderPartByY);
        this._randomPositions = GetSortedList(bottomPositions);
    }

    private Vector2 GetRandomPoint()
    {
        var result = this._randomPositions.First();
        _randomPositions.Remove(result);
        return result;
    }

    private void SetWall(MyPathNode node, bool isWall)
    {
        if (this._grid.GetLength(0) <= node.X || this._grid.GetLength(1) <= node.Y) { return; }

        this._grid[node.X, node.Y].IsWall = isWall;
        this._pathGrid[node.X, node.Y].IsWall = isWall;
    }

    private MyPathNode[,] CreatePathGrid()
    {
        var width = this._grid.GetLength(XDimension);
        var height = this._grid.GetLength(YDimension);
        var pathGrid = new MyPathNode[width, height];
        this._bottomBorders = new List<Vector2>();
        for (int xIndex = 0; xIndex < width; xIndex++)
        {
            for (int yIndex = 0; yIndex < height; yIndex++)
            {
                var isWall = this._grid[xIndex, yIndex].IsWall;
                pathGrid[xIndex, yIndex] = new MyPathNode
                {
                    IsWall = isWall,
                    X = xIndex,
                    Y = yIndex
                };

                if (xIndex == width - 1 || yIndex == height - 1)
                {
                    this._bottomBorders.Add(new Vector2(xIndex, yIndex));
                }
            }
        }

        return pathGrid;
    }

    /// <summary>
    /// Repeatedly takes the entry farthest from (0, 0), breaking ties by list order. For example,
    /// (3,0), (1,2) and (3,2) at distances 3, 2.24 and 3.61 come out as (3,2), (3,0), (1,2).
    /// </summary>
    private static List<Vector2> GetSortedList(ICollection<Vector2> nonSortedResult)
    {
        var sortedResult = new List<Vector2>();
        var distances = nonSortedResult.Select(point => new KeyValuePair<float, Vector2>(Vector2.Distance(Vector2.zero, point), point)).ToList();
        for (int index = 0; index < nonSortedResult.Count; index++)
        {
            var maxDistance = distances.Aggregate(0f, (current, point) => Mathf.Max(current, point.Key));
            var farthestPair = distances.First(pair => pair.Key.Equals(maxDistance));
            sortedResult.Add(farthestPair.Value);
            distances.Remove(farthestPair);
        }

        return sortedResult;
    }

    /// <summary>
    /// Avoids repeats by removing each picked point from the list, until only one point is left,
    /// which is then picked for every remaining draw. The callers pass ToList copies, so
    /// _bottomBorders itself is untouched.
    /// </summary>
    private static IEnumerable<Vector2> GetRandomPoints(IList<Vector2> borderPoints, int pointsCount)
    {
        var result = new List<Vector2>();
        for (int index = 0; index < pointsCount; index++)
        {
            var nextPointIndex = UnityEngine.Random.Range(0, borderPoints.Count);
            var nextPoint = borderPoints[nextPointIndex];
            result.Add(nextPoint);
            if (borderPoints.Count > 1)
            {
                borderPoints.RemoveAt(nextPointIndex);
            }
        }

        return result;
    }

    /// <summary>
    /// Only the outer ring is walkable, e.g. a 4 x 3 size blocks the two interior cells (1,1) and
    /// (2,1); sizes are truncated to int.
    /// </summary>
    private static GridNode[,] CreateNewGrid(Vector2 objectSize)
    {
        var grid = new GridNode[(int)objectSize.x, (int)objectSize.y];
        for (int xIndex = 0; xIndex < (int)objectSize.x; xIndex++)
        {
            for (int yIndex = 0; yIndex < (int)objectSize.y; yIndex++)
            {
                bool isWall = !(xIndex == 0 || xIndex == (int)objectSize.x - 1 || yIndex == 0 || yIndex == (int)objectSize.y - 1);
                grid[xIndex, yIndex] = new GridNode(0, isWall);
            }
        }

        return grid;
    }

    /// <summary>
    /// Adds the grid's origin to each node, e.g. local (3, 2) with origin (10, 5) becomes (13, 7).
    /// </summary>
    private static LinkedList<MyPathNode> ConvertToWorldPath(IEnumerable<MyPathNode> localPath, Vector2 startPosition)
    {
        var result = new LinkedList<MyPathNode>();
        foreach (var myPathNode in localPath)
        {
            var gridX = myPathNode.X + (int)startPosition.x;
            var gridY = myPathNode.Y + (int)startPosition.y;
            result.AddLast(new MyPathNode(gridX, gridY));
        }

        return result;
    }

    private static Vector2 ConvertToLocalPosition(Vector2 globalPosition, Vector2 startPosition)
    {
        return globalPosition - startPosition;
    }

    /// <summary>
    /// After this, both public methods log an error until CreateGrid runs again; the node grid and
    /// position lists are left as they were.
    /// </summary>
    public void Clear()
    {
        this.aStar = null;
        this._grid = null;
        IsInitialized = false;
    }
}
