/*
 * Checks the game's rules on simulation boards built piece by piece with no scene: captures
 * against allies, the throne and corners, the king's capture and escape, where a piece may stand,
 * the AI's choice of move and PathFinding's route. The throne is at (3,3), and these tests use the
 * corners (0,0), (6,0) and (0,6). Capture's result is read as flags: the tests expect 0x01 when a
 * piece falls, 0x02 when the king reaches a corner and 0x03 when the king is taken.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Board.cs's rules, AI.cs's choices and PathFinding on simulation boards (boards without a GameController).
/// </summary>
public class RulesTests
{
    /// <summary>
    /// Adds a piece to the board and returns it, so a test can later check whether it is still in
    /// GetKnightList; the type defaults to a plain knight.
    /// </summary>
    private static Knight Put(Board board, int x, int y, Faction faction, KnightType type = KnightType.Knight)
    {
        Knight knight = new Knight(new Vector2(x, y), faction, type);
        board.AddKnight(knight);
        return knight;
    }

    [Fact]
    public void AKnightBetweenTheMoverAndAnAllyTheEmptyThroneOrACornerIsCaptured()
    {
        Board board = new Board();
        Put(board, 1, 2, Faction.Sun);
        Knight between = Put(board, 2, 2, Faction.Moon);
        Knight nextToThrone = Put(board, 4, 3, Faction.Moon);
        Knight nextToCorner = Put(board, 1, 0, Faction.Sun);

        // Sun moves to (3,2), and the Moon piece at (2,2) is caught between it and the Sun piece
        // at (1,2).
        Assert.Equal(0x01, board.Capture(Put(board, 3, 2, Faction.Sun)));
        Assert.DoesNotContain(between, board.GetKnightList());
        // Sun moves to (5,3), and the Moon piece at (4,3) falls against the empty throne at (3,3),
        // which works like an ally.
        Assert.Equal(0x01, board.Capture(Put(board, 5, 3, Faction.Sun)));
        Assert.DoesNotContain(nextToThrone, board.GetKnightList());
        // Moon moves to (2,0), and the Sun piece at (1,0) falls against the corner at (0,0).
        Assert.Equal(0x01, board.Capture(Put(board, 2, 0, Faction.Moon)));
        Assert.DoesNotContain(nextToCorner, board.GetKnightList());
    }

    [Fact]
    public void AThroneHeldByTheTargetsKingGivesNoCapture()
    {
        Board board = new Board();
        Put(board, 3, 3, Faction.Sun, KnightType.King);
        Knight target = Put(board, 3, 2, Faction.Sun);

        // The Moon piece at (3,1) flanks (3,2), but the far side is the throne held by Sun's own
        // king, so the result is 0.
        Assert.Equal(0, board.Capture(Put(board, 3, 1, Faction.Moon)));
        Assert.Contains(target, board.GetKnightList());
    }

    [Fact]
    public void TheKingIsTakenOnlyWhenNoEscapeCellIsLeft()
    {
        Board board = new Board();
        Knight king = Put(board, 3, 4, Faction.Sun, KnightType.King);
        Put(board, 2, 4, Faction.Moon);
        Knight ally = Put(board, 4, 4, Faction.Sun);

        // The throne below him counts against him; a cell of his own side is an escape.
        Assert.Equal(0, board.Capture(Put(board, 3, 5, Faction.Moon)));
        // Takes the ally straight off the list so that a Moon piece can enter (4,4); the king is
        // then closed in by Moon on three sides and by the throne at (3,3).
        board.GetKnightList().Remove(ally);
        Assert.Equal(0x03, board.Capture(Put(board, 4, 4, Faction.Moon)));
        Assert.DoesNotContain(king, board.GetKnightList());
    }

    [Fact]
    public void TheKingOnACornerWins()
    {
        Board board = new Board();
        // On an otherwise empty board, the king's own arrival on the corner (0,6) reports 0x02.
        Assert.Equal(0x02, board.Capture(Put(board, 0, 6, Faction.Sun, KnightType.King)));
    }

    [Fact]
    public void OnlyAKingMayStandOnTheThroneOrACorner()
    {
        Knight knight = new Knight(new Vector2(3, 2), Faction.Sun, KnightType.Knight);
        Knight king = new Knight(new Vector2(3, 2), Faction.Sun, KnightType.King);

        // A move from (3,2) to (6,0) is not in a straight line, yet the king is allowed it, so in
        // these cases CanMoveTo judges only the kind of target cell.
        Assert.False(knight.CanMoveTo(new Vector2(3, 3)));
        Assert.False(knight.CanMoveTo(new Vector2(6, 0)));
        Assert.True(knight.CanMoveTo(new Vector2(2, 2)));
        Assert.True(king.CanMoveTo(new Vector2(3, 3)));
        Assert.True(king.CanMoveTo(new Vector2(6, 0)));
    }

    [Fact]
    public void TheAITakesAWinBeforeACaptureAndACaptureBeforeAQuietMove()
    {
        Board board = new Board();
        Put(board, 4, 2, Faction.Sun);
        Put(board, 5, 3, Faction.Moon);
        Put(board, 6, 3, Faction.Sun);

        // Moving from (4,2) to (4,3) puts the Moon piece at (5,3) between Sun pieces at (4,3) and
        // (6,3).
        Move capture = AI.NextMove(board, Faction.Sun);
        Assert.Equal(new Vector2(4, 3), capture.to);
        Assert.Equal(0x01, capture.captureResult);

        // A king one step from the corner (0,0) makes the AI pick the win, although the capture is
        // still on offer.
        Put(board, 0, 1, Faction.Sun, KnightType.King);
        Move win = AI.NextMove(board, Faction.Sun);
        Assert.Equal(new Vector2(0, 0), win.to);
        Assert.Equal(0x02, win.captureResult);
    }

    [Fact]
    public void TheAIHasNoMoveWhenItsPiecesAreWalledIn()
    {
        Board board = new Board();
        Put(board, 1, 0, Faction.Moon);
        Put(board, 1, 1, Faction.Sun);
        Put(board, 2, 0, Faction.Sun);

        // The lone Moon piece at (1,0) is blocked by the corner (0,0) and by Sun pieces at (2,0)
        // and (1,1), so the result is null rather than an empty move.
        Assert.Null(AI.NextMove(board, Faction.Moon));
    }

    [Fact]
    public void PathFindingTakesTheShortestRouteOverFreeCellsOrNone()
    {
        Board board = new Board();
        Put(board, 0, 2, Faction.Sun, KnightType.King);
        Put(board, 0, 1, Faction.Moon);

        // With (0,1) taken, the shortest route is (0,2)→(1,2)→(1,1)→(1,0)→(0,0): four steps, which
        // matches the score of 4, and the first step is (1,2).
        Path path = new PathFinding(board, new Vector2(0, 2), new Vector2(0, 0)).FindPath();
        Assert.Equal(new Vector2(1, 2), path.firstMove);
        Assert.Equal(4, path.score);

        Put(board, 1, 2, Faction.Moon);
        Put(board, 0, 3, Faction.Moon);
        // Every neighbour of (0,2) is now taken or off the board, so no route exists.
        Assert.Null(new PathFinding(board, new Vector2(0, 2), new Vector2(0, 0)).FindPath());
    }
}
