// The start of the game: plays the scenes on the engine stand-in with the player's commands, one a line, from
// standard input: tap X Y, wait S, key escape, pause, resume, show.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    private const string Usage = "Commands: tap X Y (screen pixel, origin bottom-left), wait S (seconds), key escape, pause, resume, show";

    public static void Main(string[] args)
    {
        // Exactly two arguments, "--server host:port", choose the match server; anything else uses
        // localhost on port 7777.
        string[] server = (args.Length == 2 && args[0] == "--server" ? args[1] : "localhost:7777").Split(':');
        Scenes.Register(server[0], int.Parse(server[1]));
        Console.WriteLine(Usage);
        Engine.Start("Home");

        // Reading stops at the end of input, or once Application.Quit has cleared Engine.running.
        for (string line = Console.ReadLine(); line != null && Engine.running; line = Console.ReadLine())
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // The key joins the first word and the word count, so "tap 320 750" becomes "tap 3"
            // and a command with the wrong number of arguments falls through to the usage line.
            string command = words.Length > 0 ? words[0] + " " + words.Length : "";
            try
            {
                if (command == "tap 3")
                {
                    Engine.Tap(Number(words[1]), Number(words[2]));
                }
                else if (command == "wait 2")
                {
                    Engine.Wait(Number(words[1]));
                }
                else if (command == "key 2" && words[1] == "escape")
                {
                    Engine.Press(KeyCode.Escape);
                }
                else if (command == "pause 1" || command == "resume 1")
                {
                    Engine.Pause(words[0] == "pause");
                }
                else if (command == "show 1")
                {
                    Console.Write(Scenes.Show());
                }
                else
                {
                    Console.WriteLine(Usage);
                }
            }
            catch (FormatException)
            {
                // Number throws on an argument that is not a number, such as "wait soon", and that
                // lands here.
                Console.WriteLine(Usage);
            }
        }

        if (!Engine.running)
        {
            Console.WriteLine("The game has quit.");
        }
    }

    private static float Number(string word)
    {
        // The invariant culture reads "0.5" with a decimal point, whatever the machine's locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }
}
