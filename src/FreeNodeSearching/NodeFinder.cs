/*
 * Breadth-first search over a 2D grid of nodes from a start cell, stepping to all eight
 * neighbours. Cells therefore leave the queue in order of their distance, counted as
 * max(|dx|,|dy|), so the first free one taken out is the nearest. FindFreeNode owns the queue and
 * the visited array, and uses IsFree and Inside as its two tests.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FreeNodeSearching
{
    /// <summary>
    /// Outcome of a search and the cell it found.
    /// </summary>
    public struct FreeNode
    {
        public SearchResult Result;
        public Vector2 Position;
    }

    /// <summary>
    /// Finds the free cell nearest to a start cell, spreading out ring by ring. A free cell lies in
    /// a zone, is no wall and holds no unit.
    /// </summary>
    public static class NodeFinder
    {
        public static FreeNode FindFreeNode(GridNode[,] grid, Vector2 startPosition)
        {
            var result = new FreeNode { Result = SearchResult.Default, Position = startPosition };

            // Casting truncates toward zero, so 2.7 becomes 2 and -0.5 becomes 0; Position keeps
            // the unrounded start unless a free cell is found.
            int startX = (int)startPosition.x;
            int startY = (int)startPosition.y;
            if (grid == null || !Inside(grid, startX, startY))
            {
                result.Result = SearchResult.GridError;
                return result;
            }

            int width = grid.GetLength(0);
            int height = grid.GetLength(1);
            var visited = new bool[width, height];
            var queue = new Queue<Vector2Int>();
            queue.Enqueue(new Vector2Int(startX, startY));
            // Cells are marked when queued, not when taken out, so each cell is queued at most
            // once.
            visited[startX, startY] = true;

            while (queue.Count > 0)
            {
                Vector2Int cell = queue.Dequeue();
                // The start cell itself is tested first; a null node is not free, but its
                // neighbours are still searched.
                if (IsFree(grid[cell.x, cell.y]))
                {
                    result.Result = SearchResult.Success;
                    result.Position = new Vector2(cell.x, cell.y);
                    return result;
                }

                // Within one ring, ties go to the cell queued first: dx runs from -1 to 1 and,
                // inside that, dy does the same.
                for (int dx = -1; dx <= 1; dx++)
                {
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        int x = cell.x + dx;
                        int y = cell.y + dy;
                        if ((dx == 0 && dy == 0) || !Inside(grid, x, y) || visited[x, y])
                            continue;

                        visited[x, y] = true;
                        queue.Enqueue(new Vector2Int(x, y));
                    }
                }
            }

            result.Result = SearchResult.NotFound;
            return result;
        }

        private static bool IsFree(GridNode node)
        {
            return node != null && node.zoneId != 0 && !node.IsWall && node.obj.Count == 0;
        }

        private static bool Inside(GridNode[,] grid, int x, int y)
        {
            return x >= 0 && y >= 0 && x < grid.GetLength(0) && y < grid.GetLength(1);
        }
    }
}
