// Stand-in for the game's match server: text lines over TCP on loopback. It pairs clients in the order they
// join, the first getting "start 1" (Sun) and the second "start 2" (Moon), relays move and end lines to the
// partner, and takes a client out on leave or when its connection closes.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class MatchServer
{
    private class Client
    {
        public StreamWriter writer;
        public Client partner;
    }

    private readonly object gate = new object();
    private Client waiting;

    public static void Main(string[] args)
    {
        TcpListener listener = Start(int.Parse(args[0]));
        Console.WriteLine("Match server listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>
    /// Listens on the port (0: any free one) and serves each client on a thread of its own.
    /// </summary>
    public static TcpListener Start(int port)
    {
        MatchServer server = new MatchServer();
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                TcpClient connection = listener.AcceptTcpClient();
                new Thread(() => server.Serve(connection)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    private void Serve(TcpClient connection)
    {
        Client client = new Client { writer = new StreamWriter(connection.GetStream()) { AutoFlush = true } };
        StreamReader reader = new StreamReader(connection.GetStream());
        try
        {
            for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {
                lock (gate)
                {
                    Handle(client, line);
                }
            }
        }
        catch (IOException)
        {
        }

        lock (gate)
        {
            Leave(client);
        }
        connection.Close();
    }

    private void Handle(Client client, string line)
    {
        string command = line.Split(' ')[0];
        if (command == "join")
        {
            Leave(client);
            if (waiting == null)
            {
                waiting = client;
                return;
            }

            client.partner = waiting;
            waiting.partner = client;
            Send(waiting, "start 1");
            Send(client, "start 2");
            waiting = null;
        }
        else if (command == "leave")
        {
            Leave(client);
        }
        else if ((command == "move" || command == "end") && client.partner != null)
        {
            Send(client.partner, line);
        }
    }

    private void Send(Client client, string line)
    {
        try
        {
            client.writer.WriteLine(line);
        }
        catch (IOException)
        {
        }
    }

    private void Leave(Client client)
    {
        if (waiting == client)
        {
            waiting = null;
        }

        if (client.partner != null)
        {
            client.partner.partner = null;
            client.partner = null;
        }
    }
}
