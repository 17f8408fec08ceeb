using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;
using static SceneTests;

/// <summary>
/// Online play through the real NetworkController and MatchServer on a loopback port chosen at run time; the
/// test speaks the protocol as the other player.
/// </summary>
public class OnlineTests
{
    private readonly int port = ((IPEndPoint)MatchServer.Start(0).LocalEndpoint).Port;
    private StreamReader reader;
    private StreamWriter writer;

    /// <summary>
    /// The partner joins; the pauses let the server take the game's lines before it and its join before the game's
    /// next line.
    /// </summary>
    private void Join()
    {
        Thread.Sleep(200);
        TcpClient partner = new TcpClient("localhost", port) { ReceiveTimeout = 10000 };
        reader = new StreamReader(partner.GetStream());
        writer = new StreamWriter(partner.GetStream()) { AutoFlush = true };
        writer.WriteLine("join");
        Thread.Sleep(200);
    }

    /// <summary>
    /// The game joins first, then the partner: the game plays Sun.
    /// </summary>
    private void StartMatch()
    {
        Start(port);
        Tap("/MainScreen/MultiplayerButton");
        Join();
        Assert.Equal("start 2", reader.ReadLine());
        Assert.True(Until(() => Engine.scene == "Game"));
    }

    [Fact]
    public void TheMultiplayerPopupJoinsTheQueueAndCancelOrLosingFocusLeavesIt()
    {
        Start(port);
        GUITexture credits = GameObject.Find("/MainScreen/Credits").GetComponent<GUITexture>();
        Tap("/MainScreen/MultiplayerButton");
        Assert.Contains("MultiplayerText: Looking for an opponent...", Scenes.Show());
        Assert.Equal(0.25f, credits.color.a);

        Tap("/MultiPlayerPopup/CancelButton");
        Assert.Null(GameObject.Find("/MultiPlayerPopup"));
        Assert.Equal(0.5f, credits.color.a);

        Tap("/MainScreen/MultiplayerButton");
        Engine.Pause(true);
        Assert.Null(GameObject.Find("/MultiPlayerPopup"));

        // Left, the game is no longer waiting: the partner waits first and starts as Sun.
        Join();
        Tap("/MainScreen/MultiplayerButton");
        Assert.Equal("start 1", reader.ReadLine());
    }

    [Fact]
    public void AMatchStartsTheGameWithTheServersFactionAndRelaysMovesBothWaysAndTheSurrender()
    {
        StartMatch();
        Assert.Equal(Faction.Sun, Game.myFaction);

        Assert.True(Until(() => MyFirstTurn));
        TapCell(2, 2);
        TapCell(2, 1);
        Assert.Equal("move 2 2 2 1", reader.ReadLine());

        // As on the partner's phone, the move comes once the turn banner has played.
        Assert.True(Until(() => Turn("Opponent turn")));
        writer.WriteLine("move 0 4 1 4");
        Assert.True(Until(() => BoardRows.Contains(".MSSS.M")));

        // The Moon knight at (3,1) is caught between Sun's pieces at (2,1) and (4,1).
        Assert.True(Until(() => Turn("Your turn")));
        TapCell(4, 2);
        TapCell(4, 1);
        Assert.Equal("move 4 2 4 1", reader.ReadLine());
        Assert.True(Until(() => Object.FindObjectsOfType<KnightController>().Length == 24));

        Tap("/SurrenderButton");
        Assert.Equal("end 0", reader.ReadLine());
        Assert.Contains("DefeatPopup: Defeat", Scenes.Show());

        Tap("/GameOverPopup/PlayAgainButton");
        Assert.Contains("MultiplayerText: Looking for an opponent...", Scenes.Show());
    }

    [Fact]
    public void AGameWonWhenThePartnerSurrendersAddsAWinThatRankingShows()
    {
        StartMatch();

        writer.WriteLine("end 0");
        Assert.True(Until(() => Scenes.Show().Contains("VictoryPopup: Victory!")));
        Assert.Equal("end 1", reader.ReadLine());

        Tap("/GameOverPopup/BackButton");
        Assert.Contains("wins: 1", Ranking());
    }
}
