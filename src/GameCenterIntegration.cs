using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sign-in and leaderboards through UnityEngine.Social; each level has its own leaderboard.
/// </summary>
public static class GameCenterIntegration
{
    public static void Authenticate()
    {
        Social.localUser.Authenticate(success =>
        {
            CustomEventsLogger.LogCustomEvent(CustomEventsLogger.CustomEventType.Authentication, new Dictionary<string, object>
                {
                    { "Authenticated", success }
                });
        });
    }

    /// <summary>
    /// Scores are reported only for a signed-in player.
    /// </summary>
    public static void ReportScore(long score, int level)
    {
        if (!Social.localUser.authenticated)
        {
            return;
        }
        Social.ReportScore(score, LeaderboardId(level), success =>
        {
            Logger.LogMessage("Score " + score + " reported to " + LeaderboardId(level) + ": " + success);
        });
    }

    /// <summary>
    /// Social offers one leaderboard view for all boards, so the level is not passed on.
    /// </summary>
    public static void ShowLeaderboardUI(int level)
    {
        Social.ShowLeaderboardUI();
    }

    private static string LeaderboardId(int level)
    {
        return "Level" + level;
    }
}
