using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Button handlers are private and take no arguments, so they are reached by name through Unity
/// messages rather than direct calls.
/// </summary>
public class HomeController : MonoBehaviour
{
	private NetworkController networkController;
	private GameObject multiplayerPopup;
	private GameObject howtoplayPopup;
	private GameObject credits;
	
	// Use this for initialization
	private void Start ()
	{
		// Get a reference to the popup.
		multiplayerPopup = GameObject.Find ("/MultiPlayerPopup");
		
		// Unity objects compare false once missing or destroyed, so this catches an absent popup.
		if (!multiplayerPopup) {
			Debug.LogError ("Unable to find the multiplayer popup.");
		} else {
			// Resize the title of the popup depending on the screen's resolution.
			GameObject title = GameObject.Find ("/MultiPlayerPopup/MultiplayerText");
			
			if (title) {
				Android.ResizeGUIText (title.GetComponent<GUIText> ());
			}
			
			// We don't need the popup yet, deactivate.
			multiplayerPopup.SetActive (false);
		}
		
		// Get a reference to the how to play popup.
		howtoplayPopup = GameObject.Find ("/HowToPlayPopup");
		
		if (!howtoplayPopup) {
			Debug.LogError ("Unable to find the how to play popup.");
		} else {
			// We don't need the how to play popup yet, deactivate.
			howtoplayPopup.SetActive (false);
		}
		
		// Get a reference to the credits texture on the main screen.
		credits = GameObject.Find ("/MainScreen/Credits");
		
		if (!credits) {
			Debug.LogError ("Unable to find the credits gameobject.");
		}

		// Runs even when the lookup above failed, so a missing credits object throws here after
		// the error is logged.
		Android.ResizeGUITexture (credits.GetComponent<GUITexture> ());

		// Get a reference to the network controller instance found in the main scene.
		networkController = GameObject.Find ("/Network").GetComponent<NetworkController> ();
		
		// This check is needed when we change our mind in the loading screen.
		if (PlayerPrefs.HasKey ("StartMatchmaking")) {
			// The key is removed before the popup opens so a later return to this scene does not
			// start matchmaking again on its own.
			PlayerPrefs.DeleteKey ("StartMatchmaking");
			OnMultiplayerButtonTouchUp ();
		}
	}
	
	// Called when the user pressed the solo mode button.
	private void OnSoloButtonTouchUp ()
	{
		// Store the selected game mode.
		PlayerPrefs.SetInt ("GameMode", (int)GameMode.SINGLEPLAYER);
		
		// Open the battle animation scene.
		SceneManager.LoadScene ("BattleAnimation");
		
		// Get the MusicController and play the music.
		MusicController music = GameObject.Find ("/Music").GetComponent<MusicController> ();
		// The music object is looked up after LoadScene is requested; the load completes later, so
		// this call still sees the current scene's objects or ones kept across loads.
		music.Play (Sound.BATTLE);
	}
	
	// Called when the user pressed the multiplayer button.
	private void OnMultiplayerButtonTouchUp ()
	{
		// Activate the multiplayer popup.
		multiplayerPopup.SetActive (true);
		
		// Dim the credits texture.
		credits.GetComponent<GUITexture> ().color = new Color (0.5f, 0.5f, 0.5f, 0.25f);
		
		// Start the matchmaking process.
		networkController.MatchmakingJoin ();
	}
	
	// Called when we're about to start the game.
	public static void StartMultiplayer (int faction)
	{
		// Set the game mode and the local player's faction.
		PlayerPrefs.SetInt ("GameMode", (int)GameMode.MULTIPLAYER);
		// Stored before the scene load so the battle scene can read the mode and faction when it
		// starts.
		PlayerPrefs.SetInt ("Faction", faction);
		
		// Switch to the battle animation scene.
		SceneManager.LoadScene ("BattleAnimation");
		
		// Get the MusicController and play the music.
		MusicController music = GameObject.Find ("/Music").GetComponent<MusicController> ();
		music.Play (Sound.BATTLE);
	}
	
	// Called when the user pressed the cancel button in the multiplayer popup.
	private void OnCancelButtonTouchUp ()
	{
		// Deactivate the multiplayer popup.
		multiplayerPopup.SetActive (false);
		
		// Restore the credits texture.
		credits.GetComponent<GUITexture> ().color = new Color (0.5f, 0.5f, 0.5f, 0.5f);
		
		// Stop the multiplayer matchmaking.
		networkController.MatchmakingLeave ();
	}
	
	// Unity calls this method when the application is paused (e.g. lost focus or the app was closed).
	public void OnApplicationPause (bool paused)
	{
		// This check is needed so the player cannot lose the focus from the queue.
		// Without it the user may disconnect from the network and Unity will crash when it tries to rejoin.
		if (paused && multiplayerPopup.activeSelf) {
			// Runs the full cancel path, so the popup closes, the credits brightness returns and
			// the matchmaking queue is left.
			OnCancelButtonTouchUp ();
		}
	}
	
	// Called when the user pressed the how to play button.
	private void OnHowToPlayButtonTouchUp ()
	{
		// Open the how to play popup.
		howtoplayPopup.SetActive (true);
		
		// Deactivate the credits texture.
		credits.SetActive (false);
	}
	
	// Called when the user pressed the back button.
	private void OnBackButtonTouchUp ()
	{
		// Deactivate the how to play popup.
		howtoplayPopup.SetActive (false);
		
		// Restore the credits texture.
		credits.SetActive (true);
	}
	
	// Called when the user pressed the ranking button.
	private void OnRankingButtonTouchUp ()
	{
		// Send a message to the database controller.
		SendMessage ("ShowLeaderBoardUI");
	}
	
	// Unity calls this method every frame.
	private void Update ()
	{
		// Close the app if the back button was pressed on the Android device.
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown (KeyCode.Escape)) {
			// Only Android is checked; on other platforms Escape does nothing here.
			Application.Quit ();
		}		
	}
}
