/*
 * Handles the in-game and end-of-game buttons: play again, back to the home scene, and surrender.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameUIController : MonoBehaviour {

    void OnPlayAgainButtonTouchUp()
    {        
        int gameMode = PlayerPrefs.GetInt("GameMode");

        if (gameMode != (int)GameMode.SINGLEPLAYER)
        {
            // Network games restart by setting the matchmaking flag and going back to the home
            // scene.
            PlayerPrefs.SetInt("StartMatchmaking", 1);
            OnBackButtonTouchUp();
        }
        else
        {
            // With no music object, Find returns null and GetComponent throws. The catch only
            // logs, so the scene still reloads.
            try
            {
                MusicController music = GameObject.Find("/Music").GetComponent<MusicController>();
                music.Play(Sound.GAME);
            }
            catch (System.NullReferenceException)
            {
                Debug.Log("Unable to find an active MusicController.");
            }
            SceneManager.LoadScene("Game");
        }
    }

    void OnBackButtonTouchUp()
    {
        try
        {
            MusicController music = GameObject.Find("/Music").GetComponent<MusicController>();
            music.Play(Sound.INTRO);
        }
        catch (System.NullReferenceException)
        {
            Debug.Log("Unable to find an active MusicController.");
        }

        SceneManager.LoadScene("Home");
    }

    void OnSurrenderButtonTouchUp()
    {
        GameController game = GameObject.Find("/Board").GetComponent<GameController>();
        // Surrender calls the game's Win with the opposing faction, which shows this player's
        // defeat.
        game.Win(Board.OpponentFaction(game.myFaction));
    }
}
