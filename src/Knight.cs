using UnityEngine;

/// <summary>
/// A piece's data on the board; the piece in the scene is its KnightController.
/// </summary>
public class Knight
{
    public Vector2 cellPosition;
    public Faction faction;
    public KnightType type;

    private KnightController controller;

    public Knight(Vector2 cellPosition, Faction faction, KnightType type, KnightController controller = null)
    {
        this.cellPosition = cellPosition;
        this.faction = faction;
        this.type = type;
        this.controller = controller;
    }

    /// <summary>
    /// The copy has no controller: it belongs to a simulation board.
    /// </summary>
    public Knight(Knight knight) : this(knight.cellPosition, knight.faction, knight.type)
    {
    }

    public void MoveTo(Vector2 cell)
    {
        cellPosition = cell;
    }

    /// <summary>
    /// Only a king may stand on the throne or a corner.
    /// </summary>
    public bool CanMoveTo(Vector2 cell)
    {
        return type == KnightType.King || !Board.IsSpecialCell(cell);
    }

    public KnightController GetController()
    {
        return controller;
    }

    public static implicit operator bool(Knight knight)
    {
        return (object)knight != null;
    }
}
