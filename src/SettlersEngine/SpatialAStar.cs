using System;
using System.Collections.Generic;
using UnityEngine;

namespace SettlersEngine
{
    /// <summary>
    /// A* search over a grid of path nodes, with moves to all eight neighbours. A diagonal step
    /// costs √2 and may not cut the corner of a blocked cell. The start cell may be blocked (the
    /// walker stands on it); every other cell of the path must be walkable.
    /// </summary>
    public class SpatialAStar<TPathNode, TUserContext> where TPathNode : MyPathNode
    {
        private const double DiagonalCost = 1.4142135623730951;

        private readonly TPathNode[,] grid;
        private readonly int width;
        private readonly int height;

        private static readonly int[] StepX = { 1, -1, 0, 0, 1, 1, -1, -1 };
        private static readonly int[] StepY = { 0, 0, 1, -1, 1, -1, 1, -1 };

        public SpatialAStar(TPathNode[,] inGrid)
        {
            grid = inGrid;
            width = inGrid.GetLength(0);
            height = inGrid.GetLength(1);
        }

        private class OpenNode : IIndexedObject
        {
            public int Index { get; set; }
            public int X;
            public int Y;
            public double F;
        }

        private class OpenNodeComparer : IComparer<OpenNode>
        {
            public int Compare(OpenNode a, OpenNode b)
            {
                return a.F.CompareTo(b.F);
            }
        }

        /// <summary>
        /// Path from start to end, both included, or null when end cannot be reached. The context is
        /// not used by these nodes.
        /// </summary>
        public LinkedList<TPathNode> Search(Vector2 inStartNode, Vector2 inEndNode, TUserContext inUserContext)
        {
            int startX = (int)inStartNode.x;
            int startY = (int)inStartNode.y;
            int endX = (int)inEndNode.x;
            int endY = (int)inEndNode.y;

            if (!Inside(startX, startY) || !Inside(endX, endY))
                return null;

            if (startX == endX && startY == endY)
            {
                var single = new LinkedList<TPathNode>();
                single.AddLast(grid[startX, startY]);
                return single;
            }

            if (!CanWalk(endX, endY))
                return null;

            var costs = new double[width, height];
            var closed = new bool[width, height];
            var cameFrom = new int[width, height];
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                {
                    costs[x, y] = double.MaxValue;
                    cameFrom[x, y] = -1;
                }

            var open = new PriorityQueue<OpenNode>(new OpenNodeComparer());
            costs[startX, startY] = 0;
            open.Push(new OpenNode { X = startX, Y = startY, F = Heuristic(startX, startY, endX, endY) });

            while (open.Count > 0)
            {
                OpenNode current = open.Pop();
                // An entry pushed before a cheaper way to its cell was found is skipped.
                if (closed[current.X, current.Y])
                    continue;
                closed[current.X, current.Y] = true;

                if (current.X == endX && current.Y == endY)
                    return BuildPath(cameFrom, endX, endY);

                for (int i = 0; i < StepX.Length; i++)
                {
                    int nextX = current.X + StepX[i];
                    int nextY = current.Y + StepY[i];
                    if (!Inside(nextX, nextY) || closed[nextX, nextY] || !CanWalk(nextX, nextY))
                        continue;

                    bool diagonal = StepX[i] != 0 && StepY[i] != 0;
                    if (diagonal && (!CanWalk(current.X + StepX[i], current.Y) || !CanWalk(current.X, current.Y + StepY[i])))
                        continue;

                    double cost = costs[current.X, current.Y] + (diagonal ? DiagonalCost : 1.0);
                    if (cost >= costs[nextX, nextY])
                        continue;

                    costs[nextX, nextY] = cost;
                    cameFrom[nextX, nextY] = current.X * height + current.Y;
                    open.Push(new OpenNode { X = nextX, Y = nextY, F = cost + Heuristic(nextX, nextY, endX, endY) });
                }
            }

            return null;
        }

        private LinkedList<TPathNode> BuildPath(int[,] cameFrom, int endX, int endY)
        {
            var path = new LinkedList<TPathNode>();
            int x = endX;
            int y = endY;
            while (true)
            {
                path.AddFirst(grid[x, y]);
                int previous = cameFrom[x, y];
                if (previous < 0)
                    break;
                x = previous / height;
                y = previous % height;
            }
            return path;
        }

        /// <summary>
        /// Octile distance: the cheapest cost with no walls in the way.
        /// </summary>
        private static double Heuristic(int x, int y, int endX, int endY)
        {
            int dx = Math.Abs(x - endX);
            int dy = Math.Abs(y - endY);
            return Math.Max(dx, dy) + (DiagonalCost - 1.0) * Math.Min(dx, dy);
        }

        private bool Inside(int x, int y)
        {
            return x >= 0 && y >= 0 && x < width && y < height;
        }

        private bool CanWalk(int x, int y)
        {
            TPathNode node = grid[x, y];
            return node != null && node.CanWalk;
        }
    }
}
