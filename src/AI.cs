/*
 * Chooses a move for one faction. Each legal one-step move of each of its knights is played on a
 * copied board and sorted into a win, capture, simple or bad group. A move is bad when the
 * opponent's reply, found by recursing once on that copy, captures anything. King pieces also get
 * a king move: one step toward the cheapest reachable corner. The best non-empty group supplies
 * the result, and null means the faction has no move.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI
{
    /// <summary>
    /// NextMove returns null at this depth. With 2, a call at depth 0 checks the opponent's replies
    /// at depth 1, and their own look-ahead at depth 2 returns null at once.
    /// </summary>
    public static int maxDepth = 2;

    public static Move NextMove(Board board, Faction faction, int depth = 0)
    {
        if (depth >= maxDepth)
        {
            return null;
        }

        List <Move> badMoves = new List<Move>();
        List<Move> simpleMoves = new List<Move>();
        List<Move> kingMoves = new List<Move>();
        List<Move> captureMoves = new List<Move>();
        List<Move> winMoves = new List<Move>();
        
        List<Knight> knightList = board.GetKnightList(faction);
        foreach (Knight knight in knightList)
        {
            foreach (Vector2 cell in board.GetFreeAdjacentCells(knight.cellPosition))
            {
                if (!knight.CanMoveTo(cell))
                {
                    continue;
                }

                // Each candidate is played on a fresh copy. The copy has no GameController, so
                // Capture changes only the copy's knights and fires no hits or wins.
                Board boardCopy = new Board(board);
                Knight knightCopy = boardCopy.GetKnightIn(knight.cellPosition, Faction.None);
                knightCopy.MoveTo(cell);
                bool willBeCaptured = false;
                Move move = new Move();
                move.from = knight.cellPosition;
                move.to = cell;
                move.captureResult = boardCopy.Capture(knightCopy);

                // Any opponent reply with a nonzero capture result marks this move as exposing a
                // knight. It still ranks as a win or capture if it earns one itself.
                Move opponentMove = NextMove(boardCopy, Board.OpponentFaction(faction), depth + 1);
                if (opponentMove != null && opponentMove.captureResult != 0)
                {
                    willBeCaptured = true;
                }

                // Bit 0x02 means a king was taken or a king reached a corner, and bit 0x01 means
                // any capture. The win test comes first, so a result of 3 counts as a win.
                if ((move.captureResult & 2) != 0)
                {
                    winMoves.Add(move);
                }
                else if ((move.captureResult & 1) != 0)
                {
                    captureMoves.Add(move);
                }
                else if (willBeCaptured)
                {
                    badMoves.Add(move);
                }
                else
                {
                    simpleMoves.Add(move);
                }
            }

            if (knight.type == KnightType.King)
            {
                // A path is sought to all four corners of the 7x7 grid. A null path is skipped,
                // and the lowest score is kept, with ties going to the earlier corner.
                Path[] paths = new Path[4];
                paths[0] = new PathFinding(board, knight.cellPosition, new Vector2(0, 0)).FindPath();
                paths[1] = new PathFinding(board, knight.cellPosition, new Vector2(0, 6)).FindPath();
                paths[2] = new PathFinding(board, knight.cellPosition, new Vector2(6, 0)).FindPath();
                paths[3] = new PathFinding(board, knight.cellPosition, new Vector2(6, 6)).FindPath();
                Path path = null;
                for (int i = 0; i < 4; i++)
                {
                    if (paths[i] == null)
                    {
                        continue;
                    }

                    if (path == null)
                    {
                        path = paths[i];
                    }
                    else if (paths[i].score < path.score)
                    {
                        path = paths[i];
                    }
                }
                if (path != null)
                {
                    Move move = new Move();
                    move.from = knight.cellPosition;
                    // Only the first step of the best path becomes the move, so the king advances
                    // one cell per turn.
                    move.to = path.firstMove;
                    kingMoves.Add(move);
                }
            }
        }

        if (depth == 0)
        {
            Debug.Log("Win: " + winMoves.Count + " - Capture: " + captureMoves.Count + " - King: " + kingMoves.Count + " - Simple: " + simpleMoves.Count + " - Bad: " + badMoves.Count);
        }

        // Groups are tried in fixed priority. A win returns the first one found, while every other
        // group picks at random.
        if (winMoves.Count > 0)
        {
            return winMoves[0];
        }

        if (captureMoves.Count > 0)
        {
            // Random.value can be exactly 1, which makes the floor equal to the count. The modulo
            // folds this back: with 3 moves, 1.0 gives 3 % 3 = 0.
            int rand = Mathf.FloorToInt(Random.value * captureMoves.Count) % captureMoves.Count;
            return captureMoves[rand];
        }

        if (kingMoves.Count > 0)
        {
            int rand = Mathf.FloorToInt(Random.value * kingMoves.Count) % kingMoves.Count;
            return kingMoves[rand];
        }

        if (simpleMoves.Count > 0)
        {
            int rand = Mathf.FloorToInt(Random.value * simpleMoves.Count) % simpleMoves.Count;
            return simpleMoves[rand];
        }

        if (badMoves.Count > 0)
        {
            int rand = Mathf.FloorToInt(Random.value * badMoves.Count) % badMoves.Count;
            return badMoves[rand];
        }

        return null;
    }
}
