// Stands in for the platform game network (sign-in, leaderboards and achievements). This build
// uses the game's own leaderboards, so the network is not implemented: sign-in is refused and
// scores and boards are refused.
using System;
using UnityEngine;

namespace RRPlugin
{
    public class RRGameNetwork
    {
        public static event Action OnLoggedInEvent;
        public static event Action OnLoginFailedEvent;
        public static event Action OnReportScoreSuccessful;

        public int LoginFailedCount { get; private set; }

        public bool IsImplemented()
        {
            return false;
        }

        public bool IsAuthenticated()
        {
            return false;
        }

        public string GetPlayerAlias()
        {
            return string.Empty;
        }

        public void Login()
        {
            LoginFailedCount++;
            Debug.Log("RRGameNetwork: sign-in refused");
            if (OnLoginFailedEvent != null)
            {
                OnLoginFailedEvent();
            }
        }

        public void ShowLeaderboard(string aLeaderboardId)
        {
            Debug.Log("RRGameNetwork: leaderboard " + aLeaderboardId + " refused (not signed in)");
        }

        public void ReportLeaderboardScore(long aScore, string aLeaderboardId)
        {
            Debug.Log("RRGameNetwork: score " + aScore + " for " + aLeaderboardId + " refused (not signed in)");
        }

        public void ShowAchievements()
        {
            Debug.Log("RRGameNetwork: achievements refused (not signed in)");
        }

        public void ResetAchievements()
        {
            Debug.Log("RRGameNetwork: achievement reset refused (not signed in)");
        }
    }
}
