/*
 * Runs one match. It places the pieces, drives turns with a once-per-second timer coroutine, turns
 * screen touches into selections and moves, and ends the game. Knight controllers update the live
 * Board it owns and report back through EndOfKnightMovement and EndOfTurn. When the coroutine sees
 * the endOfTurn flag, it switches faction and plays the turn animation. It then lets the local
 * player act, asks the AI for a move in single player, or waits for a network move. Win ends the
 * match once and shows the result popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameController : MonoBehaviour
{
    public CharacterPrefabs characterPrefabs;
    public TurnSettings turnSettings;

    private GameObject sunIcon, moonIcon;
    private GameObject timerIcon;
    private GUIText timerText;
    private GUIText turnText;
    private GameObject waitingText;
    private KnightController lastSelected;

    /// <summary>
    /// Scene objects keyed as row*10+column, with row and column each from 1 to 7. A board cell (x,
    /// y) maps to key y*10 + x + 11, so (2,4) is 53.
    /// </summary>
    private Dictionary<int, GameObject> highlightCaptureList = new Dictionary<int, GameObject>();
    private Dictionary<int, GameObject> highlightMoveList = new Dictionary<int, GameObject>();
    private Dictionary<int, GameObject> blinkList = new Dictionary<int, GameObject>();

    private GameObject gameOverPopup;
    private GameObject victoryPopup;
    private GameObject defeatPopup;
    public AudioClip victoryClip;
    public AudioClip defeatClip;

    /// <summary>
    /// Seconds left in the current turn. Reaching zero makes the side on turn lose.
    /// </summary>
    private int timer = 0;

    /// <summary>
    /// Starts true so that the first timer tick opens a turn. EndOfTurn sets it again after each
    /// move.
    /// </summary>
    private bool endOfTurn = true;
    /// <summary>
    /// True until the first handled touch. It gates the blinking hint in Update, and nothing in
    /// this class sets it back to true.
    /// </summary>
    private bool waitingForMove = true;
    /// <summary>
    /// Touches are accepted only while this is true. It is set only when the new turn belongs to
    /// this player.
    /// </summary>
    private bool canPlay = false;
    private bool gameOver = false;
    public Faction myFaction { get; private set; }
    private Faction currentTurn;
    private Board board;

    private NetworkController networkController;

    void Start()
    {
        int gameMode = PlayerPrefs.GetInt("GameMode");

        if (gameMode != (int)GameMode.SINGLEPLAYER)
        {
            // Only network games look up the network controller. In single player it stays null,
            // and every relay call below is skipped.
            networkController = GameObject.Find("/Network").GetComponent<NetworkController>();
        }

        // Passing this controller makes the board the live one, whose captures call Hit and Win.
        board = new Board(this);

        for (int i = 1; i <= 7; ++i)
        {
            for (int j = 1; j <= 7; ++j)
            {
                // Move and capture highlight objects must exist for all 49 cells under these
                // names. Blink objects may be missing and stay null.
                highlightMoveList[i * 10 + j] = GameObject.Find("/Board/HighlightMove" + (i * 10 + j));
                highlightMoveList[i * 10 + j].SetActive(false);
                highlightCaptureList[i * 10 + j] = GameObject.Find("/Board/HighlightCapture" + (i * 10 + j));
                highlightCaptureList[i * 10 + j].SetActive(false);
                blinkList[i * 10 + j] = GameObject.Find("/Board/Blink" + (i * 10 + j));
                if (blinkList[i * 10 + j] != null)
                {
                    blinkList[i * 10 + j].SetActive(false);
                }
            }
        }

        GameObject temp;
        int[] corners = { 0, 6 };

        // Sun gets the 3x3 block with the king at (3,3). Moon gets three knights centred on each
        // outer edge plus (1,3), (3,1), (5,3) and (3,5). That makes 9 Sun pieces and 16 Moon.
        for (int x = 2; x <= 4; ++x)
        {
            for (int y = 2; y <= 4; ++y)
            {
                if (x == 3 && y == 3)
                {
                    temp = Instantiate(characterPrefabs.sunKing);
                    temp.GetComponent<KnightController>().Initialize(x, y, Faction.Sun, KnightType.King);
                }
                else
                {
                    temp = Instantiate(characterPrefabs.sunKnight);
                    temp.GetComponent<KnightController>().Initialize(x, y, Faction.Sun, KnightType.Knight);
                }

                board.AddKnight(temp.GetComponent<KnightController>().GetKnightData());
            }

            // For x = 2 this places Moon knights at (2,0), (0,2), (2,6) and (6,2).
            foreach (int corner in corners)
            {
                temp = Instantiate(characterPrefabs.moonKnight);
                temp.GetComponent<KnightController>().Initialize(x, corner, Faction.Moon, KnightType.Knight);
                board.AddKnight(temp.GetComponent<KnightController>().GetKnightData());

                temp = Instantiate(characterPrefabs.moonKnight);
                temp.GetComponent<KnightController>().Initialize(corner, x, Faction.Moon, KnightType.Knight);
                board.AddKnight(temp.GetComponent<KnightController>().GetKnightData());
            }
        }

        int[] adjs = { 1, 5 };
        foreach (int adj in adjs)
        {
            temp = Instantiate(characterPrefabs.moonKnight);
            temp.GetComponent<KnightController>().Initialize(adj, 3, Faction.Moon, KnightType.Knight);
            board.AddKnight(temp.GetComponent<KnightController>().GetKnightData());

            temp = Instantiate(characterPrefabs.moonKnight);
            temp.GetComponent<KnightController>().Initialize(3, adj, Faction.Moon, KnightType.Knight);
            board.AddKnight(temp.GetComponent<KnightController>().GetKnightData());
        }


        waitingText = GameObject.Find("/WaitingText");

        sunIcon = GameObject.Find("/Turn/TurnIcon/SunIcon");
        moonIcon = GameObject.Find("/Turn/TurnIcon/MoonIcon");
        moonIcon.SetActive(false);

        timerIcon = GameObject.Find("/Timer/TimerIcon");
        timerText = GameObject.Find("/Timer/TimerText").GetComponent<GUIText>();
        turnText = GameObject.Find("/Turn/TurnText").GetComponent<GUIText>();
        turnText.text = string.Empty;

        // The extra second covers the decrement that happens before the first display.
        timer = turnSettings.duration + 1;

        Android.ResizeGUITexture(sunIcon.GetComponent<GUITexture>());
        Android.ResizeGUITexture(moonIcon.GetComponent<GUITexture>());
        Android.ResizeGUITexture(timerIcon.GetComponent<GUITexture>());

        Android.ResizeGUIText(timerText);
        Android.ResizeGUIText(turnText);
        Android.ResizeGUIText(waitingText.GetComponent<GUIText>());

        victoryPopup = GameObject.Find("/GameOverPopup/VictoryPopup");
        defeatPopup = GameObject.Find("/GameOverPopup/DefeatPopup");
        gameOverPopup = GameObject.Find("/GameOverPopup");

        victoryPopup.SetActive(false);
        defeatPopup.SetActive(false);
        gameOverPopup.SetActive(false);

        // Starting at Moon means the first turn switch in Timer gives the opening move to Sun.
        currentTurn = Faction.Moon;
        
        if (gameMode == (int)GameMode.SINGLEPLAYER)
        {
            if (Random.value >= 0.5)
            {
                myFaction = Faction.Sun;
            }
            else
            {
                myFaction = Faction.Moon;
            }
        }
        else
        {
            int faction = PlayerPrefs.GetInt("Faction");

            switch (faction)
            {
                case (int)Faction.Sun:
                    myFaction = Faction.Sun;
                    break;
                case (int)Faction.Moon:
                    myFaction = Faction.Moon;
                    break;
                // Any other stored value gives this player no faction, which never equals the
                // faction on turn.
                default:
                    myFaction = Faction.None;
                    break;
            }
        }

        // The comparison is against Moon because the turn has not switched yet. The text describes
        // the first real turn, which is Sun's.
        if (currentTurn != myFaction)
        {
            turnText.text = "Your turn";
        }
        else
        {
            turnText.text = "Opponent turn";
        }

        StartCoroutine(Timer());
    }

    private void UpdateTimerText(bool decrement = false)
    {
        if (decrement)
        {
            timer--;
        }

        timerText.text = "Timer: " + timer;
    }

    /// <summary>
    /// Each pass decrements and then waits one second. The countdown pauses during the turn
    /// animation, because that inner loop yields frame by frame without decrementing.
    /// </summary>
    private IEnumerator Timer()
    {
        while (!gameOver)
        {
            UpdateTimerText(true);
            yield return new WaitForSeconds(1.0f);

            // A timeout gives the win to the faction not on turn. Win sets gameOver, which skips
            // the switch below and ends the loop.
            if (timer == 0)
            {
                Win(Board.OpponentFaction(currentTurn));
            }

            if (endOfTurn && !gameOver)
            {
                canPlay = false;
                waitingText.SetActive(false);

                // Drops any leftover selection so the next side starts with nothing selected.
                if (lastSelected)
                {
                    lastSelected.Unselect();
                    lastSelected = null;
                }

                GameObject lastAnimation;

                if (currentTurn == Faction.Sun)
                {
                    currentTurn = Faction.Moon;
                    sunIcon.SetActive(false);
                    moonIcon.SetActive(true);
                    lastAnimation = Instantiate(turnSettings.moonAnimation);
                }
                else
                {
                    currentTurn = Faction.Sun;
                    moonIcon.SetActive(false);
                    sunIcon.SetActive(true);
                    lastAnimation = Instantiate(turnSettings.sunAnimation);
                }

                if (currentTurn == myFaction)
                {
                    turnText.text = "Your turn";
                }
                else
                {
                    turnText.text = "Opponent turn";
                }

                Animator lastAnimationAnimator = lastAnimation.GetComponent<Animator>();
                AnimatorStateInfo stateInfo;

                // Waits until layer 0 of the animation has played through once, at normalizedTime
                // 1.
                do
                {
                    yield return null;
                    stateInfo = lastAnimationAnimator.GetCurrentAnimatorStateInfo(0);
                } while (stateInfo.normalizedTime < 1);

                Destroy(lastAnimation);

                timer = turnSettings.duration;
                UpdateTimerText(false);

                int gameMode = PlayerPrefs.GetInt("GameMode");

                if (gameMode == (int)GameMode.SINGLEPLAYER && currentTurn != myFaction)
                {
                    waitingText.SetActive(true);
                    // The AI reads the live board. A null move means the side on turn has no legal
                    // step, so it loses.
                    Move move = AI.NextMove(board, currentTurn);
                    if (move == null)
                    {
                        Win(Board.OpponentFaction(currentTurn));

                        break;
                    }
                    KnightController knight = board.GetKnightIn(move.from).GetController();
                    // The AI's move goes through the knight controller, like a player's move.
                    knight.MoveTo(move.to, true);
                }
                else if (currentTurn == myFaction)
                {
                    canPlay = true;
                }
                else
                {
                    canPlay = false;
                    waitingText.SetActive(true);
                }

                // The next switch waits until EndOfTurn sets the flag again.
                endOfTurn = false;
                yield return new WaitForSeconds(1.0f);
            }
        }
    }

    /// <summary>
    /// A touch is mapped to a column by sloped boundaries and to a row by y thresholds. Each chain
    /// is tested in order, and the first matching band wins.
    /// </summary>
    private void OnTouchUp(Vector3 point)
    {
        if (!canPlay || gameOver)
        {
            return;
        }

        int x;
        int y;

        if (point.y > 35 * point.x + 78 - 10.8f)
        {
            x = 0;
        }
        else if (point.y > 80 * point.x + 93 + 0.2f)
        {
            x = 1;
        }
        else if (point.x < -0.40f)
        {
            x = 2;
        }
        else if (point.x < 0.40f)
        {
            x = 3;
        }
        else if (point.y < -56 * point.x + 65.52f)
        {
            x = 4;
        }
        else if (point.y < -40 * point.x + 87.2f - 10)
        {
            x = 5;
        }
        else
        {
            x = 6;
        }

        if (point.y < -1.95f)
        {
            y = 0;
        }
        else if (point.y < -1.12f)
        {
            y = 1;
        }
        else if (point.y < -0.32f)
        {
            y = 2;
        }
        else if (point.y < 0.50f)
        {
            y = 3;
        }
        else if (point.y < 1.28f)
        {
            y = 4;
        }
        else if (point.y < 2.02f)
        {
            y = 5;
        }
        else
        {
            y = 6;
        }

        Knight selected = board.GetKnightIn(x, y, Faction.None);
        // Touching a piece of the side not on turn does nothing. Touching one of its own pieces
        // toggles selection and remembers it while it stays selected.
        if (selected)
        {
            if (selected.faction != currentTurn)
            {
                return;
            }
            if (selected.GetController().ToggleSelect())
            {
                lastSelected = selected.GetController();
            }
            else
            {
                lastSelected = null;
            }
        }

        // A move is tried only when an empty cell is touched while a selected knight is not
        // walking, and only one orthogonal step away. From (2,3), touching (2,4) moves the knight,
        // while touching (3,4) is ignored.
        if (lastSelected && lastSelected.isSelected && !lastSelected.isWalking && !selected)
        {
            if ((lastSelected.cellPosition.x == x && Mathf.Abs(lastSelected.cellPosition.y - y) == 1) ||
                (lastSelected.cellPosition.y == y && Mathf.Abs(lastSelected.cellPosition.x - x) == 1))
            {

                // The start cell is stored before MoveTo, so the network message carries both ends
                // of the move.
                Vector2 fromVec = lastSelected.cellPosition;

                if (lastSelected.MoveTo(new Vector2(x, y), true))
                {
                    if (networkController)
                    {
                        networkController.Move(fromVec, lastSelected.cellPosition);
                    }
                    // Input stays off after a move until the next turn switch.
                    canPlay = false;
                }
            }
        }

        // Any handled touch, even one that selects nothing, ends the blinking hint.
        waitingForMove = false;
    }

    /// <summary>
    /// Applies a move reported by the opponent. A knight must stand at from.
    /// </summary>
    public void OnMoveEvent(Vector2 from, Vector2 to)
    {
        KnightController toMove = board.GetKnightIn(from, Faction.None).GetController();
        toMove.MoveTo(to, true);
    }

    /// <summary>
    /// Captures are resolved on the live board once the knight has arrived, so hits and wins fire
    /// here.
    /// </summary>
    public void EndOfKnightMovement(KnightController knight)
    {
        board.Capture(knight.GetKnightData());
    }

    public void EndOfTurn()
    {
        endOfTurn = true;
    }

    public void Win(Faction faction)
    {
        // Only the first call acts, so a timeout, a surrender, a network end and a capture win
        // cannot stack popups.
        if (gameOver)
        {
            return;
        }
        gameOver = true;
        MusicController music = null;

        try
        {
            // Find returns null when there is no music object, and GetComponent on null throws.
            // The catch keeps the result display going.
            music = GameObject.Find("/Music").GetComponent<MusicController>();
        }
        catch (System.NullReferenceException)
        {
            Debug.Log("Unable to find an active MusicController.");
        }

        // Any faction other than this player's counts as a defeat, including every case when
        // myFaction is None.
        if (faction == myFaction)
        {
            SendMessage("UpdateScore");
            victoryPopup.SetActive(true);
            if (music)
            {
                music.Play(Sound.VICTORY);
            }
            if (networkController)
            {
                networkController.EndGame(true);
            }
        }
        else
        {
            defeatPopup.SetActive(true);
            if (music)
            {
                music.Play(Sound.DEFEAT);
            }
            if (networkController)
            {
                networkController.EndGame(false);
            }
        }

        // Dims the turn and timer display behind the popup.
        sunIcon.GetComponent<GUITexture>().color = new Color(0.5f, 0.5f, 0.5f, 0.1f);
        moonIcon.GetComponent<GUITexture>().color = new Color(0.5f, 0.5f, 0.5f, 0.1f);
        timerIcon.GetComponent<GUITexture>().color = new Color(0.5f, 0.5f, 0.5f, 0.1f);
        turnText.color = new Color(1, 1, 1, 0.2f);
        timerText.color = new Color(1, 1, 1, 0.2f);

        gameOverPopup.SetActive(true);
    }


    /// <summary>
    /// In network games, pausing the app forfeits the match.
    /// </summary>
    public void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            int gameMode = PlayerPrefs.GetInt("GameMode");

            if (gameMode != (int)GameMode.SINGLEPLAYER)
            {
                Win(Board.OpponentFaction(myFaction));
            }
        }
    }

    /// <summary>
    /// Maps the opponent's reported result onto the factions.
    /// </summary>
    public void OnGameEndEvent(bool win)
    {
        if (win)
        {
            Win(myFaction);
        }
        else
        {
            Win(Board.OpponentFaction(myFaction));
        }
    }

    public void RemoveHighlight()
    {
        foreach (KeyValuePair<int, GameObject> temp in highlightMoveList)
        {
            temp.Value.SetActive(false);
        }

        foreach (KeyValuePair<int, GameObject> temp in highlightCaptureList)
        {
            temp.Value.SetActive(false);
        }
    }

    /// <summary>
    /// Each legal step is tried on a board copy. A step whose result has bit 0x01 gets the capture
    /// highlight, and any other step gets the plain move highlight.
    /// </summary>
    public void Highlight(KnightController knight)
    {
        List<Vector2> cells = board.GetFreeAdjacentCells(knight.cellPosition);

        foreach (Vector2 cell in cells)
        {
            if (!knight.GetKnightData().CanMoveTo(cell))
            {
                continue;
            }

            GameObject highlight;
            Board boardCopy = new Board(board);
            Knight knightCopy = boardCopy.GetKnightIn(knight.cellPosition, Faction.None);
            knightCopy.MoveTo(cell);
            if ((boardCopy.Capture(knightCopy) & 0x01) != 0)
            {
                highlight = highlightCaptureList[(int)(cell.y * 10 + cell.x + 11)];
            }
            else
            {
                highlight = highlightMoveList[(int)(cell.y * 10 + cell.x + 11)];
            }

            highlight.SetActive(true);
        }
    }

    void Update()
    {
        if (currentTurn == myFaction && canPlay && waitingForMove)
        {
            foreach (Knight knight in board.GetKnightList(myFaction))
            {
                // Uses the same y*10 + x + 11 key as the highlight tables.
                GameObject blink = blinkList[(int)knight.cellPosition.y * 10 + (int)knight.cellPosition.x + 11];
                if (blink)
                {
                    blink.SetActive(true);
                }
            }
        }
        else
        {
            if (blinkList.Count > 0)
            {
                foreach (KeyValuePair<int, GameObject> blink in blinkList)
                {
                    if (blink.Value)
                    {
                        blink.Value.SetActive(false);
                    }
                }

                // Once the first touch is handled, the blink objects are dropped. After that the
                // table is empty, the Count check skips this block, and the hint never returns.
                if (!waitingForMove)
                {
                    blinkList.Clear();
                }
            }
        }
    }
}
