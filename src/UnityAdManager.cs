/*
 * Wraps the Unity Ads API for one rewarded placement. Construction initializes the SDK, and the
 * show methods do nothing unless an ad is ready. A shown ad reports back to handleShowResult,
 * which forwards to the callbacks set by setRewardCallback.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Advertisements;

namespace IdleDefense
{
    public class UnityAdManager
    {
        private Action<string> mRewardCallback;
        private Action<ShowResult> mOnFinished;
        private string mRewardId;

        public UnityAdManager(string pRewardId) {
            mRewardId = pRewardId;
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
        }

        /// <summary>
        /// Returns this for chaining. The callbacks stay set for later ads until they are replaced.
        /// </summary>
        public UnityAdManager setRewardCallback(Action<string> pRewardCallback, Action<ShowResult> pOnFinished) {
            mRewardCallback = pRewardCallback;
            mOnFinished = pOnFinished;
            return this;
        }

        public bool isAdReady() {
            return Advertisement.IsReady();
        }

        public bool isRewardAdReady() {
            return Advertisement.IsReady(mRewardId);
        }

        public void showAd() {
            if (isAdReady()) {
				Advertisement.Show(new ShowOptions {
                    resultCallback = handleShowResult
                });
            }
        }

        public void showRewardAd() {
            if (isRewardAdReady()) {
				var options = new ShowOptions();
                options.resultCallback = handleShowResult;
                Advertisement.Show(mRewardId, options);
            }
        }

        /// <summary>
        /// The reward callback runs only when the ad was watched to the end, with UnityAds as its
        /// argument. mOnFinished runs afterwards for every result, including Skipped and Failed.
        /// </summary>
        private void handleShowResult(ShowResult result) {
            if (result == ShowResult.Finished) {
                if (mRewardCallback != null) {
                    mRewardCallback("UnityAds");
                }
            }
            if (mOnFinished != null) {
                mOnFinished(result);
            }
        }
    }
}
