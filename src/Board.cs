/*
 * Holds the knights on a 7x7 grid, cells 0 to 6 on each axis, and applies the capture rules after
 * a knight moves. A board built with a GameController is the live one: its captures remove
 * knights, play hits and declare wins. A board copied from another keeps only knight copies and no
 * controller. Capture on a copy therefore affects nothing outside it, which lets the AI and move
 * highlighting try moves.
 */
using System.Collections.Generic;
using UnityEngine;

public class Board
{
    private List<Knight> knightList = new List<Knight>();

    private GameController gameController;

    public Board(GameController gameController = null)
    {
        if (gameController)
        {
            this.gameController = gameController;
        }
    }

    public Board(Board previousBoard)
    {
        List<Knight> prevKnightList = previousBoard.GetKnightList();

        foreach (Knight prevKnight in prevKnightList)
        {
            knightList.Add(new Knight(prevKnight));
        }
    }

    public List<Knight> GetKnightList(Faction faction = Faction.None)
    {
        // With Faction.None the live list itself is returned, so changes made through it change
        // the board. A faction filter returns a new list from FindAll.
        if (faction == Faction.None)
        {
            return knightList;
        }
        else
        {
            return knightList.FindAll(
                delegate (Knight knight)
                {
                    return knight.faction == faction;
                }
            );
        }
    }

    public void AddKnight(Knight knight)
    {
        knightList.Add(knight);
    }

    public bool HasKnightIn(Vector2 vector, Faction faction = Faction.None)
    {
        if (GetKnightIn(vector, faction))
        {
            return true;
        }

        return false;
    }

    public Knight GetKnightIn(Vector2 vector, Faction faction = Faction.None)
    {
        return GetKnightIn((int)vector.x, (int)vector.y, faction);
    }

    /// <summary>
    /// Returns the first knight at the cell in list order that matches the faction, or null when
    /// none does. The Vector2 overload truncates its coordinates to ints.
    /// </summary>
    public Knight GetKnightIn(int x, int y, Faction faction = Faction.None)
    {
        foreach (Knight knight in knightList)
        {
            if (knight.cellPosition.x == x && knight.cellPosition.y == y)
            {
                if (faction == Faction.None || faction == knight.faction)
                {
                    return knight;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Neighbours are orthogonal only and stay inside 0..6, listed up, down, right, left. An edge
    /// cell gets three and a corner cell two.
    /// </summary>
    private List<Vector2> GetAdjacentCells(Vector2 position)
    {
        List<Vector2> adjsCells = new List<Vector2>();

        if (position.y < 6)
        {
            adjsCells.Add(position + Vector2.up);
        }

        if (position.y > 0)
        {
            adjsCells.Add(position + Vector2.down);
        }

        if (position.x < 6)
        {
            adjsCells.Add(position + Vector2.right);
        }

        if (position.x > 0)
        {
            adjsCells.Add(position + Vector2.left);
        }

        return adjsCells;
    }

    /// <summary>
    /// Any other value, including None, maps to None.
    /// </summary>
    public static Faction OpponentFaction(Faction faction)
    {
        Faction opponent = Faction.None;

        if (faction == Faction.Moon)
        {
            opponent = Faction.Sun;
        }
        else if (faction == Faction.Sun)
        {
            opponent = Faction.Moon;
        }

        return opponent;
    }

    public List<Vector2> GetFreeAdjacentCells(Vector2 position, bool isCapture = false)
    {
        List<Vector2> cells = GetAdjacentCells(position);

        // In capture mode a neighbour counts as blocked when it is the throne or a corner, or
        // holds a Moon knight. Otherwise any occupied cell counts as blocked.
        if (isCapture)
        {
            cells.RemoveAll(IsSpecialCell);
            cells.RemoveAll(cell => HasKnightIn(cell, Faction.Moon));
        }
        else
        {
            cells.RemoveAll(cell => HasKnightIn(cell, Faction.None));
        }

        return cells;
    }

    private bool CaptureKing(Knight knight, Knight king)
    {
        // The king falls when no neighbour is left free in capture mode. Off-board sides are never
        // listed, so a king on an edge needs only its three inner neighbours blocked.
        List<Vector2> cells = GetFreeAdjacentCells(king.cellPosition, true);

        if (cells.Count == 0)
        {
            knightList.Remove(king);
            if (!gameController)
            {
                return true;
            }
            knight.GetController().Hit(king.GetController());
            gameController.Win(knight.faction);

            return true;
        }

        return false;
    }

    private bool CaptureKnight(Knight knight, Knight target)
    {
        // This is the cell beyond the target on the same line. For an attacker at (2,3) and a
        // target at (3,3): (2,3) + 2*(1,0) = (4,3).
        Vector2 position = knight.cellPosition + 2 * (target.cellPosition - knight.cellPosition);
        Knight tempKnight = GetKnightIn(position);

        // The target is taken when that far cell is an empty throne or corner, or holds a knight
        // of the attacker's faction. An off-board far cell matches neither, so nothing is taken.
        if ((IsSpecialCell(position) && !tempKnight) || (tempKnight && tempKnight.faction == knight.faction))
        {
            knightList.Remove(target);
            if (!gameController)
            {
                return true;
            }
            knight.GetController().Hit(target.GetController());

            int targetKnights = 0;
            foreach (Knight currKnight in knightList)
            {
                if (currKnight.faction == target.faction)
                {
                    targetKnights++;
                }
            }

            // && binds tighter than ||. After the removal above, Moon therefore loses at one or
            // zero knights left, and Sun only at zero.
            if (target.faction == Faction.Moon && targetKnights <= 1 || targetKnights == 0)
            {
                gameController.Win(knight.faction);
            }

            return true;
        }

        return false;
    }

    public byte Capture(Knight knight)
    {
        bool capRes = false;
        bool capKing = false;

        List<Vector2> adjs = GetAdjacentCells(knight.cellPosition);

        // Every enemy neighbour is checked, so one move can take several knights.
        foreach (Vector2 adj in adjs)
        {
            Knight target = GetKnightIn(adj);
            if (target && target.faction != knight.faction)
            {
                if (target.type == KnightType.King)
                {
                    if (CaptureKing(knight, target))
                    {
                        capRes = true;
                        capKing = true;
                    }
                }
                else if (CaptureKnight(knight, target))
                {
                    capRes = true;
                }
            }
        }

        // A king that has just moved onto a corner also sets the king bit, and on the live board
        // it wins.
        if (knight.type == KnightType.King && IsCorner(knight.cellPosition))
        {
            capKing = true;

            if (gameController)
            {
                gameController.Win(knight.faction);
            }
        }

        // Result bits: 0x01 means any knight or king was taken, 0x02 means a king was taken or
        // reached a corner, and 0x03 means both.
        if (capKing && capRes)
        {
            return 0x03;
        }

        if (capKing)
        {
            return 0x02;
        }

        if (capRes)
        {
            return 0x01;
        }

        return 0;
    }

    public static bool IsCorner(Vector2 position)
    {
        return (position.x == 0 || position.x == 6) && (position.y == 0 || position.y == 6);
    }

    public static bool IsThrone(Vector2 position)
    {
        return position.x == 3 && position.y == 3;
    }

    public static bool IsSpecialCell(Vector2 cell)
    {
        return IsThrone(cell) || IsCorner(cell);
    }
}
