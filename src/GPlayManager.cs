// Stand-in for Google Play Games sign-in, leaderboards and achievements: never signed in unless the code fakes a user.
using System;
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// The platform game service: sign-in, leaderboard and achievements. No such service is
    /// reachable here, so sign-in always reports false and posts report failure. fakeUser sets an
    /// identity by hand, as the editor does for testing.
    /// </summary>
    public class GPlayManager
    {
        /// <summary>
        /// Raised when the signed-in identity changes to another user id.
        /// </summary>
        public static Action OnUserChanged;

        private static GPlayManager mInstance;
        private static bool mSignedIn;

        public static string userId { get; private set; } = string.Empty;
        public static string userName { get; private set; } = string.Empty;
        public static string email { get; private set; } = string.Empty;

        public static bool hasUserId
        {
            get { return !string.IsNullOrEmpty(userId); }
        }

        /// <summary>
        /// A new service starts with nobody signed in.
        /// </summary>
        public static GPlayManager newInstance()
        {
            mInstance = new GPlayManager();
            mSignedIn = false;
            userId = string.Empty;
            userName = string.Empty;
            email = string.Empty;
            return mInstance;
        }

        public static GPlayManager getInstance()
        {
            return mInstance;
        }

        public void signIn(bool pSilent, Action<bool> pOnFinished)
        {
            Debug.Log("GPlayManager: sign-in is not available");
            pOnFinished.Raise(false);
        }

        /// <summary>
        /// An empty id leaves the player signed out.
        /// </summary>
        public void fakeUser(string pUserId, string pUserName)
        {
            bool changed = userId != pUserId;
            userId = pUserId;
            userName = pUserName;
            email = string.Empty;
            mSignedIn = hasUserId;
            if (changed)
            {
                OnUserChanged.Raise();
            }
        }

        public bool isAuthenticated()
        {
            return mSignedIn;
        }

        public bool isSignIn()
        {
            return mSignedIn;
        }

        public void postScore(int pScore, string pLeaderboardId, Action<bool> pOnFinished)
        {
            Debug.Log(string.Format("GPlayManager: could not post score {0} to {1}", pScore, pLeaderboardId));
            pOnFinished.Raise(false);
        }

        public void unlockAchievement(string pAchievementId, Action<bool> pOnFinished)
        {
            Debug.Log("GPlayManager: could not unlock achievement " + pAchievementId);
            pOnFinished.Raise(false);
        }

        public void showLeaderboard(string pLeaderboardId)
        {
            Debug.Log("GPlayManager: leaderboard " + pLeaderboardId + " is not available");
        }

        public void showAchievement()
        {
            Debug.Log("GPlayManager: achievements are not available");
        }
    }
}
