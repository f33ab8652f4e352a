/*
 * Holds one UnityAdManager for a single rewarded placement behind a static instance. The instance
 * is created by newInstance, and getInstance returns null before that. showVideoAd pauses the game
 * on platforms other than Android, and the finish callback lifts the pause.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Advertisements;
using Utilities.Common;

namespace IdleDefense {
    public class AdManager
    {
        private static AdManager mInstance;

        private UnityAdManager mUnityAdManager;

        private AdManager() {
            mUnityAdManager = new UnityAdManager("sh_rewarded_video");
        }

        public static void newInstance() {
            mInstance = new AdManager();
        }

        public static AdManager getInstance() {
            return mInstance;
        }

        public bool isAdReady() {
            return mUnityAdManager.isRewardAdReady();
        }

        public void showVideoAd(Action<string> pRewardCallback) {
            if (Application.platform != RuntimePlatform.Android)
            {
                GameManager.instance.pauseGame(true);
            }
            // The pause is lifted at once and again one second later, whatever the result. If the
            // ad is not ready, showRewardAd shows nothing and this callback never runs.
            mUnityAdManager.setRewardCallback(pRewardCallback, reult => { GameManager.instance.pauseGame(false); WaitUtil.Start(1f, (a => { GameManager.instance.pauseGame(false); })); });
            mUnityAdManager.showRewardAd();
        }
    }
}
