using UnityEngine;

public class Move
{
    public Vector2 from;
    public Vector2 to;
    /// <summary>What Board.Capture returned for this move.</summary>
    public byte captureResult;
}
