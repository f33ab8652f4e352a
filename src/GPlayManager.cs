// Stand-in for Google Play Games sign-in, leaderboards and achievements: signs in the local player the program names;
// scores posted and achievements unlocked while signed in, and the screens asked for, are logged.
using System;
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// The platform game service: sign-in, leaderboard and achievements. Sign-in gives the local
    /// player named by localPlayer (id and name that name); an empty name has nobody to sign in.
    /// fakeUser sets an identity by hand, as the editor does for testing.
    /// </summary>
    public class GPlayManager
    {
        /// <summary>
        /// Raised when the signed-in identity changes to another user id.
        /// </summary>
        public static Action OnUserChanged;

        private static GPlayManager mInstance;
        private static bool mSignedIn;

        /// <summary>
        /// The player of this machine, set where the program starts.
        /// </summary>
        public static string localPlayer { get; set; } = "player";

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
            if (string.IsNullOrEmpty(localPlayer))
            {
                Debug.Log("GPlayManager: no local player to sign in");
                pOnFinished.Raise(false);
                return;
            }
            Debug.Log("GPlayManager: signed in as " + localPlayer);
            GameData.getInstance().getGamePlayGroup().onSignedIn();
            setUser(localPlayer, localPlayer, localPlayer + "@localhost");
            pOnFinished.Raise(true);
        }

        /// <summary>
        /// An empty id leaves the player signed out.
        /// </summary>
        public void fakeUser(string pUserId, string pUserName)
        {
            setUser(pUserId, pUserName, string.Empty);
        }

        private static void setUser(string pUserId, string pUserName, string pEmail)
        {
            bool changed = userId != pUserId;
            userId = pUserId;
            userName = pUserName;
            email = pEmail;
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
            Debug.Log(string.Format(mSignedIn ? "GPlayManager: {0} posted score {1} to {2}" : "GPlayManager: not signed in, could not post score {1} to {2}", userName, pScore, pLeaderboardId));
            pOnFinished.Raise(mSignedIn);
        }

        public void unlockAchievement(string pAchievementId, Action<bool> pOnFinished)
        {
            Debug.Log(mSignedIn ? "GPlayManager: " + userName + " unlocked achievement " + pAchievementId : "GPlayManager: not signed in, could not unlock achievement " + pAchievementId);
            pOnFinished.Raise(mSignedIn);
        }

        public void showLeaderboard(string pLeaderboardId)
        {
            Debug.Log("GPlayManager: shows leaderboard " + pLeaderboardId);
        }

        public void showAchievement()
        {
            Debug.Log("GPlayManager: shows achievements");
        }
    }
}
