using System;
using IdleDefense;
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace Stores
{
    /// <summary>
    /// The store row that pays gems for watching a video. At most MAX_VIEWS videos are on hand,
    /// credited by GameUI.creditVideoAdViews, as for GameUI's ad badge. Without server time the
    /// count is not refilled.
    /// </summary>
    public class VideoAdItem : MonoBehaviour
    {
        public const int GEM_REWARD = 10;
        public const int MAX_VIEWS = 5;

        [SerializeField] private Button mBtnWatch;
        [SerializeField] private Text mTxtReward;
        [SerializeField] private Text mTxtRemaining;

        private float mNextRefresh;

        private void Start()
        {
            mBtnWatch.onClick.AddListener(ShowAds);
            mTxtReward.text = "+" + GEM_REWARD;
            refresh();
        }

        private void Update()
        {
            // Once a second, so the wait for the next credit counts down.
            if (Time.unscaledTime >= mNextRefresh)
            {
                refresh();
            }
        }

        /// <summary>
        /// Plays a video when one is on hand and an ad is ready; the gems are paid only for a
        /// finished video.
        /// </summary>
        public void ShowAds()
        {
            refresh();
            AdManager adManager = AdManager.getInstance();
            if (FreeData.remainingViewAd <= 0 || !adManager.isAdReady())
            {
                return;
            }
            adManager.showVideoAd(pSource =>
            {
                FreeData.remainingViewAd = FreeData.remainingViewAd - 1;
                LogicGeneral.collectRewardsFixedFX(ID.REWARD_TYPE_GEM, GEM_REWARD);
                CanvasFX.playGemMinimalFX(mBtnWatch.transform.position, "+" + GEM_REWARD);
                refresh();
            });
        }

        private void refresh()
        {
            mNextRefresh = Time.unscaledTime + 1;
            string wait = string.Empty;
            DateTime? serverTime = RServer.getCurrentTime();
            if (serverTime.HasValue)
            {
                int secondsToCredit = GameUI.creditVideoAdViews(serverTime.Value);
                if (FreeData.remainingViewAd <= 0)
                {
                    wait = Utils.FormatTimeHHMMss(secondsToCredit, true);
                }
            }
            int remaining = Mathf.Max(FreeData.remainingViewAd, 0);
            mTxtRemaining.text = wait.Length > 0 ? wait : string.Format("{0}/{1}", remaining, MAX_VIEWS);
            mBtnWatch.interactable = remaining > 0 && AdManager.getInstance().isAdReady();
        }
    }
}
