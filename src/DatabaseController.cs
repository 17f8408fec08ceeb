using UnityEngine;

/// <summary>
/// The player's score: a win is added to the stored score and reported to the leaderboard. Reached by Unity
/// messages, on the Home controller's object and on /Board.
/// </summary>
public class DatabaseController : MonoBehaviour
{
    public string leaderboardId;

    void UpdateScore()
    {
        int score = PlayerPrefs.GetInt("Score") + 1;
        PlayerPrefs.SetInt("Score", score);
        Social.ReportScore(score, leaderboardId, success =>
        {
            if (!success)
            {
                Debug.LogError("Unable to report the score.");
            }
        });
    }

    void ShowLeaderBoardUI()
    {
        Social.ShowLeaderboardUI();
    }
}
