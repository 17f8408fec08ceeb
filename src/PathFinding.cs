using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Breadth-first search for the shortest path over free cells.
/// </summary>
public class PathFinding
{
    private Board board;
    private Vector2 from;
    private Vector2 to;

    public PathFinding(Board board, Vector2 from, Vector2 to)
    {
        this.board = board;
        this.from = from;
        this.to = to;
    }

    /// <summary>
    /// Null when no path of free cells leads to the goal.
    /// </summary>
    public Path FindPath()
    {
        Dictionary<Vector2, Vector2> cameFrom = new Dictionary<Vector2, Vector2>();
        Queue<Vector2> open = new Queue<Vector2>();
        open.Enqueue(from);
        cameFrom[from] = from;

        while (open.Count > 0)
        {
            Vector2 cell = open.Dequeue();
            if (cell.Equals(to))
            {
                Path path = new Path();
                // Walk back from the goal to the cell next to the start.
                for (path.score = 1; !cameFrom[cell].Equals(from); path.score++)
                {
                    cell = cameFrom[cell];
                }
                path.firstMove = cell;

                return path;
            }

            foreach (Vector2 next in board.GetFreeAdjacentCells(cell))
            {
                if (!cameFrom.ContainsKey(next))
                {
                    cameFrom[next] = cell;
                    open.Enqueue(next);
                }
            }
        }

        return null;
    }
}
