using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>
/// The match server's client on /Network, kept across scene loads. Text lines over TCP: it sends join, leave,
/// "move FX FY TX TY" and "end 1|0" (1: I won); it receives "start 1|2", the partner's move and end lines.
/// </summary>
public class NetworkController : MonoBehaviour
{
    public string host = "localhost";
    public int port = 7777;

    private static NetworkController instance;

    private StreamWriter writer;
    private ConcurrentQueue<string> received = new ConcurrentQueue<string>();

    void Awake()
    {
        if (instance)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void MatchmakingJoin()
    {
        Send("join");
    }

    public void MatchmakingLeave()
    {
        Send("leave");
    }

    public void Move(Vector2 from, Vector2 to)
    {
        Send("move " + from.x + " " + from.y + " " + to.x + " " + to.y);
    }

    /// <summary>
    /// Tells the partner the result, then leaves the match.
    /// </summary>
    public void EndGame(bool win)
    {
        Send("end " + (win ? 1 : 0));
        Send("leave");
    }

    private void Send(string line)
    {
        try
        {
            // The reader thread drops the writer when the server closes the connection.
            (writer ?? Connect()).WriteLine(line);
        }
        catch (System.Exception e) when (e is IOException || e is SocketException)
        {
            Debug.LogError("Unable to reach the match server at " + host + ":" + port + ": " + e.Message);
            writer = null;
        }
    }

    private StreamWriter Connect()
    {
        TcpClient client = new TcpClient(host, port);
        StreamWriter connected = new StreamWriter(client.GetStream()) { AutoFlush = true };
        writer = connected;
        StreamReader reader = new StreamReader(client.GetStream());
        // Lines are read on a thread of their own and handled on the main thread, in Update.
        new Thread(() =>
        {
            try
            {
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    received.Enqueue(line);
                }
            }
            catch (IOException)
            {
            }
            Interlocked.CompareExchange(ref writer, null, connected);
        }) { IsBackground = true }.Start();

        return connected;
    }

    void Update()
    {
        string line;
        while (received.TryPeek(out line))
        {
            string[] words = line.Split(' ');
            if (words[0] == "start")
            {
                HomeController.StartMultiplayer(int.Parse(words[1]));
            }
            else
            {
                // A line for the board waits until the Game scene runs.
                GameObject board = GameObject.Find("/Board");
                if (!board)
                {
                    return;
                }

                GameController game = board.GetComponent<GameController>();
                if (words[0] == "move")
                {
                    game.OnMoveEvent(new Vector2(int.Parse(words[1]), int.Parse(words[2])),
                        new Vector2(int.Parse(words[3]), int.Parse(words[4])));
                }
                else if (words[0] == "end")
                {
                    // The partner's result is the opposite of ours.
                    game.OnGameEndEvent(words[1] != "1");
                }
            }

            received.TryDequeue(out line);
        }
    }
}
