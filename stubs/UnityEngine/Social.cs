// Stand-in for the leaderboard service behind Unity's Social API: it keeps the reported scores in memory and
// prints them when its UI is shown.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Social
    {
        internal static readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            scores[board] = Math.Max(score, scores.GetValueOrDefault(board));
            callback(true);
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("Leaderboard" + (scores.Count == 0 ? ": no scores yet" : ""));
            foreach (KeyValuePair<string, long> score in scores)
            {
                Debug.Log("  " + score.Key + ": " + score.Value);
            }
        }
    }
}
