using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs played through the example's scenes on the engine stand-in, as a player's touches reach them.
/// </summary>
public class SceneTests
{
    /// <summary>
    /// The solo tests use the default port, while OnlineTests passes the port of the MatchServer it
    /// started.
    /// </summary>
    internal static void Start(int port = 7777)
    {
        Scenes.Register("localhost", port);
        Engine.Start("Home");
    }

    internal static void Tap(string button)
    {
        // Taps the centre of the button's pixelInset; a Rect of (0,0,1280,120), for example, is
        // tapped at (640,60). A missing or inactive button makes Find return null, and the call
        // throws.
        Rect rect = GameObject.Find(button).GetComponent<GUITexture>().pixelInset;
        Engine.Tap(rect.x + rect.width / 2, rect.y + rect.height / 2);
    }

    internal static void TapCell(int column, int row)
    {
        // Cell (3,3) maps to (320, 579.4), with 88.6 px per column and 90.9 px per row; cell
        // (2,1), for example, maps to (231.4, 397.6). This assumes the 640×1136 screen that the
        // other tests restore.
        Engine.Tap(320 + (column - 3) * 88.6f, 579.4f + (row - 3) * 90.9f);
    }

    /// <summary>
    /// Runs frames, a millisecond apart so that network lines can arrive, until the condition holds.
    /// </summary>
    internal static bool Until(Func<bool> condition, float seconds = 10)
    {
        // The condition is checked before each frame, and the loop stops as soon as it holds; it
        // is checked again on return, so a state reached on the last frame still counts.
        for (int frame = 0; frame < seconds / Engine.FrameTime && !condition(); frame++)
        {
            Engine.Frame();
            Thread.Sleep(1);
        }

        return condition();
    }

    /// <summary>
    /// Only valid in the Game scene; elsewhere Find returns null and the call throws.
    /// </summary>
    internal static GameController Game => GameObject.Find("/Board").GetComponent<GameController>();

    /// <summary>
    /// The first turn of the player: the blink hint on a piece of theirs, (2,2) for Sun, (2,0) for Moon.
    /// </summary>
    internal static bool MyFirstTurn => GameObject.Find("/Board/Blink" + (Game.myFaction == Faction.Sun ? 33 : 13));

    /// <summary>
    /// The turn text shown, once the turn's banner has played.
    /// </summary>
    internal static bool Turn(string text)
    {
        string screen = Scenes.Show();
        // Also demands that no "'s turn" text is left on screen, which means the side's banner,
        // such as "Sun's turn", has finished.
        return screen.Contains("TurnText: " + text) && !screen.Contains("'s turn");
    }

    /// <summary>
    /// The screen text after the first "you play"; it throws when that marker is absent.
    /// </summary>
    internal static string BoardRows => Scenes.Show().Split("you play")[1];

    /// <summary>
    /// What the leaderboard prints when the Ranking button on Home is touched.
    /// </summary>
    internal static string Ranking()
    {
        TextWriter standardOutput = Console.Out;
        StringWriter printed = new StringWriter();
        // The Social stub prints the leaderboard through Debug.Log, which writes to Console.Out,
        // so stdout is captured here and restored in finally even if the tap throws.
        Console.SetOut(printed);
        try
        {
            Tap("/MainScreen/RankingButton");
        }
        finally
        {
            Console.SetOut(standardOutput);
        }

        return printed.ToString();
    }

    private static void StartSolo()
    {
        Start();
        Tap("/MainScreen/SoloButton");
        Assert.True(Until(() => Engine.scene == "Game"));
    }

    [Fact]
    public void HomeOpensWithItsPopupsHiddenAndTheCreditsScaledToTheScreen()
    {
        // Doubles the default 640×1136 screen only while Home loads, so the credits are laid out
        // for 1280 px; the finally block restores the size that TapCell and the other tests rely
        // on.
        Screen.width = 1280;
        Screen.height = 2272;
        try
        {
            Start();
        }
        finally
        {
            Screen.width = 640;
            Screen.height = 1136;
        }

        Assert.StartsWith("scene Home, music intro", Scenes.Show());
        Assert.Null(GameObject.Find("/MultiPlayerPopup"));
        Assert.Null(GameObject.Find("/HowToPlayPopup"));
        Assert.Equal(new Rect(0, 0, 1280, 120), GameObject.Find("/MainScreen/Credits").GetComponent<GUITexture>().pixelInset);
    }

    [Fact]
    public void SoloLeadsThroughTheBattleAnimationToAGameOf25Pieces()
    {
        Start();
        Tap("/MainScreen/SoloButton");
        Assert.StartsWith("scene BattleAnimation, music battle", Scenes.Show());

        Assert.True(Until(() => Engine.scene == "Game"));
        Assert.StartsWith("scene Game, music game", Scenes.Show());
        // The expected count for a new game; after the capture in OnlineTests it drops to 24.
        Assert.Equal(25, Object.FindObjectsOfType<KnightController>().Length);
        Assert.NotEqual(Faction.None, Game.myFaction);
        Assert.True(Until(() => Scenes.Show().Contains("SunTurn: Sun's turn")));
        Assert.True(Until(() => Scenes.Show().Contains("TimerText: Timer: 29")));
    }

    [Fact]
    public void AMoveByTouchWalksThePieceAndPassesTheTurnThenTheComputerReplies()
    {
        StartSolo();
        // A Sun knight steps down from (2,2), a Moon knight left from (2,0).
        int[] move = Game.myFaction == Faction.Sun ? new[] { 2, 2, 2, 1 } : new[] { 2, 0, 1, 0 };
        Assert.True(Until(() => MyFirstTurn));

        TapCell(move[0], move[1]);
        // Highlight names use row*10 + column + 11, so a Sun move to (2,1) shows HighlightMove23;
        // Blink33 and Blink13 follow the same rule.
        Assert.True(GameObject.Find("/Board/HighlightMove" + (move[3] * 10 + move[2] + 11)));
        TapCell(move[2], move[3]);
        // The moved piece is found because it is walking, and its cellPosition already holds the
        // target while the walk goes on.
        KnightController piece = Array.Find(Object.FindObjectsOfType<KnightController>(), knight => knight.isWalking);
        Assert.Equal(new Vector2(move[2], move[3]), piece.cellPosition);
        Assert.Null(GameObject.Find("/Board/HighlightMove" + (move[3] * 10 + move[2] + 11)));

        Assert.True(Until(() => Scenes.Show().Contains("TurnText: Opponent turn")));
        // The computer's reply is detected only by a change in the board's text.
        string afterMine = BoardRows;
        Assert.True(Until(() => BoardRows != afterMine));
        Assert.True(Until(() => Turn("Your turn")));
    }

    [Fact]
    public void TheTimerRunningOutLosesTheGameForTheSideToMove()
    {
        StartSolo();
        // Allows 60 seconds, since the turn timer starts at 29 and must run down to 0.
        Assert.True(Until(() => Scenes.Show().Contains("DefeatPopup: Defeat"), 60));
        Assert.Contains("TimerText: Timer: 0", Scenes.Show());
    }

    [Fact]
    public void SurrenderShowsDefeatPlayAgainStartsANewGameAndBackReturnsHome()
    {
        StartSolo();
        Tap("/SurrenderButton");
        Assert.Contains("DefeatPopup: Defeat", Scenes.Show());
        Assert.Contains("music defeat", Scenes.Show());
        // The turn text is dimmed to an alpha of 0.2 behind the game-over popup.
        Assert.Equal(0.2f, GameObject.Find("/Turn/TurnText").GetComponent<GUIText>().color.a);

        Tap("/GameOverPopup/PlayAgainButton");
        Assert.StartsWith("scene Game, music game", Scenes.Show());
        Assert.Null(GameObject.Find("/GameOverPopup"));
        Assert.Equal(25, Object.FindObjectsOfType<KnightController>().Length);

        Tap("/SurrenderButton");
        Tap("/GameOverPopup/BackButton");
        Assert.StartsWith("scene Home, music intro", Scenes.Show());
        // A surrendered solo game reports no score, so the Social stub's score table is still
        // empty.
        Assert.Contains("no scores yet", Ranking());
    }

    [Fact]
    public void HowToPlayOpensItsPopupAndBackClosesIt()
    {
        Start();
        Tap("/MainScreen/HowToPlayButton");
        Assert.Contains("Rules: ", Scenes.Show());
        // The credits are deactivated while the popup is open, and Find skips inactive objects.
        Assert.Null(GameObject.Find("/MainScreen/Credits"));

        Tap("/HowToPlayPopup/BackButton");
        Assert.Null(GameObject.Find("/HowToPlayPopup"));
        Assert.NotNull(GameObject.Find("/MainScreen/Credits"));
    }

    [Fact]
    public void TheAndroidBackKeyQuits()
    {
        Start();
        Engine.Press(KeyCode.Escape);
        Assert.False(Engine.running);
    }
}
