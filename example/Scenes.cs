// The host's part that Unity plays on the phone: the three scenes are built here in code, as their scene files
// would hold them, with blank placeholders for the art and a button texture for each touch handler.
using System;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Engine.Load first removes the roots that are not kept across loads. It then calls the builder
/// registered under the scene's name, and only after that wakes the new roots, so every field set
/// here is in place before Awake and Start.
/// </summary>
public static class Scenes
{
    private const string Leaderboard = "wins";

    public static void Register(string host, int port)
    {
        // The lambda captures host and port, so Home keeps them each time it is loaded again.
        Engine.AddScene("Home", () => Home(host, port));
        Engine.AddScene("BattleAnimation", BattleAnimation);
        Engine.AddScene("Game", Game);
    }

    /// <summary>
    /// The rect is in screen pixels with the origin at the bottom-left. The object's name is also
    /// its handler's name: TouchController sends "On" + name + "TouchUp" on a tap inside it, so
    /// renaming a button cuts it off from its handler.
    /// </summary>
    private static GameObject Texture(string name, GameObject parent, float x, float y, float width, float height)
    {
        GameObject texture = new GameObject(name, parent);
        texture.AddComponent<GUITexture>().pixelInset = new Rect(x, y, width, height);
        return texture;
    }

    private static GameObject Text(string name, GameObject parent, string text)
    {
        GameObject label = new GameObject(name, parent);
        label.AddComponent<GUIText>().text = text;
        return label;
    }

    private static void Home(string host, int port)
    {
        // Camera.main is the first active Camera, and TouchController uses it to turn a tap that
        // misses every button into a world point.
        new GameObject("Main Camera").AddComponent<Camera>();
        GameObject mainScreen = new GameObject("MainScreen");
        Texture("Credits", mainScreen, 0, 0, 640, 60);
        string[] buttons = { "SoloButton", "MultiplayerButton", "HowToPlayButton", "RankingButton" };
        for (int i = 0; i < buttons.Length; i++)
        {
            // Buttons stack downward 120 pixels apart, each 100 high: Solo at y 700, Multiplayer
            // 580, HowToPlay 460 and Ranking 340, so tap 320 750 hits SoloButton.
            Texture(buttons[i], mainScreen, 170, 700 - 120 * i, 300, 100);
        }

        GameObject multiplayerPopup = new GameObject("MultiPlayerPopup");
        Text("MultiplayerText", multiplayerPopup, "Looking for an opponent...");
        Texture("CancelButton", multiplayerPopup, 170, 200, 300, 100);
        GameObject howToPlayPopup = new GameObject("HowToPlayPopup");
        Text("Rules", howToPlayPopup, "Step a piece to a free cell next to it. An enemy caught between your piece and " +
            "another of yours, the empty throne or a corner is taken. Sun wins when its king reaches a corner, Moon " +
            "when the king has no way out.");
        Texture("BackButton", howToPlayPopup, 170, 80, 300, 100);

        // On a later visit to Home, the Awake of the new Network and Music objects finds the
        // instance kept from the first load and destroys them. The first host, port and clips
        // therefore stay in use.
        NetworkController network = new GameObject("Network").AddComponent<NetworkController>();
        network.host = host;
        network.port = port;
        GameObject music = new GameObject("Music");
        // One clip per Sound name, lower-cased, in the enum's order, so clips[(int)sound] matches:
        // INTRO gives "intro" at index 0.
        AudioClip[] clips = Array.ConvertAll(Enum.GetNames(typeof(Sound)), name => new AudioClip(name.ToLower()));
        music.AddComponent<MusicController>().clips = clips;
        music.AddComponent<AudioSource>().clip = clips[(int)Sound.INTRO];

        // The controllers share one object with TouchController because its messages reach only
        // the handlers on that object.
        GameObject home = new GameObject("Home");
        home.AddComponent<HomeController>();
        home.AddComponent<TouchController>();
        home.AddComponent<DatabaseController>().leaderboardId = Leaderboard;
    }

    private static void BattleAnimation()
    {
        GameObject battleAnimation = Text("BattleAnimation", null, "Sun against Moon");
        battleAnimation.AddComponent<Animator>().clipLength = 1;
        // SceneFadeInOut spreads its texture over the screen.
        GameObject fade = new GameObject("Fade");
        fade.AddComponent<GUITexture>();
        BattleAnimationController controller = new GameObject("BattleAnimationController").AddComponent<BattleAnimationController>();
        controller.battleAnimation = battleAnimation;
        // SceneFadeInOut.Awake gets the GUITexture from its own object, so the texture is added
        // before it.
        controller.sceneFade = fade.AddComponent<SceneFadeInOut>();
    }

    private static void Game()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        // Prefabs lie under an inactive object, out of play until they are instantiated.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject board = new GameObject("Board");
        GameController game = board.AddComponent<GameController>();
        game.characterPrefabs = new CharacterPrefabs
        {
            sunKing = new GameObject("SunKing", prefabs).AddComponent<KnightController>().gameObject,
            sunKnight = new GameObject("SunKnight", prefabs).AddComponent<KnightController>().gameObject,
            moonKnight = new GameObject("MoonKnight", prefabs).AddComponent<KnightController>().gameObject,
        };
        // Each side gets 30 seconds, and the turn banners also lie under the inactive Prefabs
        // object.
        game.turnSettings = new TurnSettings { duration = 30, sunAnimation = Text("SunTurn", prefabs, "Sun's turn"), moonAnimation = Text("MoonTurn", prefabs, "Moon's turn") };
        game.turnSettings.sunAnimation.AddComponent<Animator>();
        game.turnSettings.moonAnimation.AddComponent<Animator>();
        board.AddComponent<GameUIController>();
        board.AddComponent<TouchController>();
        board.AddComponent<DatabaseController>().leaderboardId = Leaderboard;
        foreach (string name in new[] { "HighlightMove", "HighlightCapture", "Blink" })
        {
            // Cells are numbered row * 10 + column + 11 for rows and columns 0 to 6, so 11 is row
            // 0 column 0 and 77 is row 6 column 6; Cell in Show uses the same numbering.
            for (int cell = 11; cell <= 77; cell++)
            {
                // This keeps units 1 to 7 and skips 20, 28, 29 and the like: 49 cells for each
                // name, 147 objects in all.
                if (cell % 10 != 0 && cell % 10 <= 7)
                {
                    // These are children of Board so that Cell can find them by paths such as
                    // /Board/HighlightMove34 (row 2, column 3).
                    new GameObject(name + cell, board);
                }
            }
        }

        Text("WaitingText", null, "Waiting for the opponent...");
        GameObject turn = new GameObject("Turn");
        GameObject turnIcon = new GameObject("TurnIcon", turn);
        Texture("SunIcon", turnIcon, 20, 1050, 64, 64);
        // Both icons share one spot.
        Texture("MoonIcon", turnIcon, 20, 1050, 64, 64);
        Text("TurnText", turn, "");
        GameObject timer = new GameObject("Timer");
        Texture("TimerIcon", timer, 556, 1050, 64, 64);
        Text("TimerText", timer, "");
        // A null parent makes the button a root.
        Texture("SurrenderButton", null, 220, 40, 200, 80);
        GameObject gameOverPopup = new GameObject("GameOverPopup");
        Text("VictoryPopup", gameOverPopup, "Victory!");
        Text("DefeatPopup", gameOverPopup, "Defeat");
        Texture("PlayAgainButton", gameOverPopup, 100, 140, 200, 80);
        Texture("BackButton", gameOverPopup, 340, 140, 200, 80);
    }

    /// <summary>
    /// The screen as text: scene, music, each active text and texture, and the board with row 6 on top.
    /// </summary>
    public static string Show()
    {
        StringBuilder screen = new StringBuilder("scene " + Engine.scene);
        GameObject musicObject = GameObject.Find("/Music");
        // A missing GameObject or AudioSource tests as false, so a scene without /Music prints "no
        // music".
        AudioSource music = musicObject ? musicObject.GetComponent<AudioSource>() : null;
        // This goes on the same line as the scene name, for example "scene Home, music intro".
        screen.AppendLine(music && music.isPlaying ? ", music " + music.clip.name : ", no music");
        foreach (GUIText text in Object.FindObjectsOfType<GUIText>())
        {
            screen.AppendLine(text.gameObject.name + ": " + text.text);
        }

        foreach (GUITexture texture in Object.FindObjectsOfType<GUITexture>())
        {
            Rect rect = texture.pixelInset;
            screen.AppendLine(texture.gameObject.name + " [" + rect.x + " " + rect.y + " " + rect.width + " " + rect.height + "]");
        }

        GameObject board = GameObject.Find("/Board");
        if (board)
        {
            screen.AppendLine("you play " + board.GetComponent<GameController>().myFaction);
            KnightController[] pieces = Object.FindObjectsOfType<KnightController>();
            // Row 6 comes first so that row 0 ends up at the bottom, as on the screen.
            for (int row = 6; row >= 0; row--)
            {
                for (int column = 0; column < 7; column++)
                {
                    screen.Append(Cell(pieces, column, row));
                }
                screen.AppendLine();
            }
        }

        return screen.ToString();
    }

    /// <summary>
    /// A piece on the cell wins over its highlights: K for a king of either side, S or M for a Sun
    /// or Moon knight.
    /// </summary>
    private static char Cell(KnightController[] pieces, int column, int row)
    {
        foreach (KnightController piece in pieces)
        {
            Knight knight = piece.GetKnightData();
            if (knight.cellPosition.x == column && knight.cellPosition.y == row)
            {
                return knight.type == KnightType.King ? 'K' : knight.faction == Faction.Sun ? 'S' : 'M';
            }
        }

        // This converts back to the names built in Game: row 0 column 0 gives 11, and row 6 column
        // 6 gives 77.
        int index = row * 10 + column + 11;
        // '+' marks a move highlight and 'x' a capture highlight that Find returns; anything else
        // is '.'.
        return GameObject.Find("/Board/HighlightMove" + index) ? '+' : GameObject.Find("/Board/HighlightCapture" + index) ? 'x' : '.';
    }
}
