/*
 * Breadth-first searches over a 2D grid, where the caller supplies neighbour coordinates and a
 * predicate on cell values. GetArea collects the connected region, and GetPath finds a route with
 * the fewest steps.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class WaveAlgorithm
{
    /// <summary>
    /// The start cell is always included without testing the predicate; adjacent must return
    /// coordinates inside the field, because they are indexed directly.
    /// </summary>
    public static List<Vector2Int> GetArea<T>(T[,] field, Vector2Int start, System.Func<Vector2Int, IEnumerable<Vector2Int>> adjacent, System.Predicate<T> predicate)
    {
        var res = new List<Vector2Int> { start };

        var queue = new Queue<Vector2Int>();
        queue.Enqueue(start);

        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            foreach (var n in adjacent(current))
            {
                // res doubles as the visited set, so each cell is added once, in discovery order.
                if (res.Contains(n) || !predicate(field[n.x,n.y]))
                {
                    continue;
                }

                queue.Enqueue(n);
                res.Add(n);
            }
        }

        return res;
    }

    /// <summary>
    /// Links each reached cell to the cell it was reached from, so GetPath can walk back to the
    /// start.
    /// </summary>
    private class PathNode
    {
        public readonly Vector2Int coords;
        public readonly PathNode previous;

        public PathNode(Vector2Int coords, PathNode previous)
        {
            this.coords = coords;
            this.previous = previous;
        }
    }

    public static List<Vector2Int> GetPath<T>(T[,] field, Vector2Int start, Vector2Int end, System.Func<Vector2Int, IEnumerable<Vector2Int>> adjacent, System.Predicate<T> predicate)
    {
        var path = new List<Vector2Int>();

        var nodes = new List<PathNode> { new PathNode(start, null) };

        var queue = new Queue<PathNode>();
        queue.Enqueue(nodes[0]);

        while (queue.Count > 0)
        {
            var currentNode = queue.Dequeue();

            // Because the search is breadth-first, the first time end is dequeued gives a
            // fewest-step route; on a 3x1 row from (0,0) to (2,0) the result is (0,0), (1,0),
            // (2,0), with start and end included.
            if (currentNode.coords == end)
            {
                while (currentNode.previous != null)
                {
                    path.Add(currentNode.coords);
                    currentNode = currentNode.previous;
                }
                path.Add(currentNode.coords);

                path.Reverse();
                return path;
            }

            foreach (var n in adjacent(currentNode.coords))
            {                
                if (!nodes.All(node => node.coords != n) || !predicate(field[n.x,n.y]))
                {
                    continue;
                }

                nodes.Add(new PathNode(n, currentNode));
                queue.Enqueue(nodes[nodes.Count - 1]);                
            }
        }
        // Reached only when end cannot be reached, so the list is empty.
        return path;
    }    
}
