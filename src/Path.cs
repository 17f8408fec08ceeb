using UnityEngine;

public class Path
{
    /// <summary>The cell to step to first.</summary>
    public Vector2 firstMove;
    /// <summary>The number of steps to the goal.</summary>
    public int score;
}
