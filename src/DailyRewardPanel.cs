/*
 * Runs the daily check-in screen: it lists one card per check-in reward, puts a claim card over
 * today's reward, and claims that reward when a button is pressed or when the panel hides. Data
 * comes from the shared RewardGroup in GameData. OnEnable calls refesh, which rebuilds the cards
 * and starts a once-per-second countdown. onDidShow then calls showDailyRewards, which picks
 * today's reward and positions the claim card a frame later. mTodayReward links these steps, and
 * its claimed flag guards every claim path. Focusing a card changes its scale and sibling order,
 * and OnDisable puts both back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Utilities.Common;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense {
    public class DailyRewardPanel : BasePanel {

        [SerializeField]
        private HorizontalLayoutGroup mRewardCardGrid;
        [SerializeField]
        private ClaimCard mClaimCard;
        [SerializeField]
        private GameObject mClaimCardShow;
        [SerializeField]
        private List<DailyRewardCard> mDailyRewardCards = new List<DailyRewardCard>();
        [SerializeField]
        private Button mBtnClaimAnyWhere;
        [SerializeField]
        private Text mTxtRemainTime;
        [SerializeField]
        private Text mtxtMessage;

        /// <summary>
        /// Read fresh on every access, so the panel always works with GameData's current group.
        /// </summary>
        private RewardGroup mRewardGroup {
            get { return GameData.getInstance().rewardGroup; }
        }
        private DailyRewardData mTodayReward;
        private int mIndex;
        /// <summary>
        /// Kept only so OnDisable can stop the star effect if the panel closes while it is still
        /// playing.
        /// </summary>
        private CustomFX mCurrenFX;
        /// <summary>
        /// Original place of the focused card, used to restore the grid order.
        /// </summary>
        private int mFocusedSiblingIndex;
        private Transform mFocusedGift;
        /// <summary>
        /// Created once and reused by each wait in the countdown loop.
        /// </summary>
        private WaitForSeconds mUpdateDelay = new WaitForSeconds(1);

        void Start() {
            mBtnClaimAnyWhere.onClick.AddListener(btnClaim_Pressed);
        }

        protected override void OnEnable() {
            base.OnEnable();
            refesh();

            // The loop never ends by itself; Unity stops the panel's coroutines when it is
            // disabled, and the next enable starts a fresh one.
            StartCoroutine(iECustomUpdate());
        }

        protected override void OnDisable() {
            base.OnDisable();
            if (mCurrenFX != null) {
                mCurrenFX.stop();
            }
            if (mFocusedGift != null) {
                // Puts the focused card back where it was and back to normal size, then turns the
                // layout group on so the grid arranges itself again.
                mFocusedGift.SetSiblingIndex(mFocusedSiblingIndex);
                mFocusedGift.localScale = Vector3.one;
            }
            mRewardCardGrid.enabled = true;
        }

        private IEnumerator iECustomUpdate() {
            TimerTask timerTask = GameData.getInstance().playTrackingGroup.getDailyTimerTask();
            while (true) {
                // Remaining seconds of the daily timer, formatted as hours, minutes and seconds.
                mTxtRemainTime.text = "Remaining: " + Utils.FormatTimeHHMMss(timerTask.getRemainSeconds());
                yield return mUpdateDelay;
            }
        }

        public override void initialize() {
            base.initialize();
        }

        internal void focusToGift(Transform pTarget) {
            // The layout group is switched off first, so moving the card to the end changes only
            // its draw order and not its place in the row.
            mRewardCardGrid.enabled = false;
            // Example: a card at sibling index 2 gets focus, is scaled to 1.2 and drawn last. When
            // the next card is focused, that card goes back to index 2 at scale 1.
            if (mFocusedGift != null) {
                mFocusedGift.SetSiblingIndex(mFocusedSiblingIndex);
                mFocusedGift.localScale = Vector3.one;
            }
            mFocusedSiblingIndex = pTarget.GetSiblingIndex();
            mFocusedGift = pTarget;
            mFocusedGift.localScale = Vector3.one * 1.2f;
            // Later siblings are drawn on top in Unity UI, so the enlarged card covers the cards
            // next to it.
            mFocusedGift.SetAsLastSibling();
        }

        internal void refesh() {
            var rewardKind = GameData.getInstance().rewardGroup.currentCheckinRewardKind;
            // Kinds other than 0 and 1 leave the message text unchanged.
            if (rewardKind == 0) {
                mtxtMessage.text = Lang.get(329);
            }
            else if (rewardKind == 1) {
                mtxtMessage.text = Lang.get(330);
            }
            mRewardCardGrid.enabled = true;
            // This uses the mTodayReward from the last showDailyRewards call. On the first enable
            // it is still null, so the button stays hidden until showDailyRewards runs.
            if (mTodayReward == null || mTodayReward.claimed) {
                mBtnClaimAnyWhere.SetActive(false);
            }
            else {
                mBtnClaimAnyWhere.SetActive(true);
            }
            mDailyRewardCards.Free();
            List<DailyRewardData> dailyRewardDatas = mRewardGroup.getCheckinRewardsData(-1);
            foreach (var dailyRewardData in dailyRewardDatas) {
                // The first card in the list is the template passed to Obtain, and each card is
                // parented under the grid.
                DailyRewardCard dailyRewardCard = mDailyRewardCards.Obtain(mDailyRewardCards[0].gameObject, mRewardCardGrid.transform);
                dailyRewardCard.SetActive(true);
                // Each data entry gets its onClaimed callback from this card.
                dailyRewardCard.setShow(dailyRewardData, this);
            }
            // The claim card stays hidden until iEShow places it.
            mClaimCardShow.SetActive(false);
        }

        internal void manuallyRefesh() {
            refesh();
            // Rebuilds the cards and then repeats today's lookup, the same order that enable
            // followed by onDidShow produces.
            showDailyRewards();
        }

        protected override void onDidShow() {
            base.onDidShow();
            showDailyRewards();
        }

        private void showDailyRewards() {
            mTodayReward = mRewardGroup.getToDayCheckinRewardData();
            if (mTodayReward != null) {
                mBtnClaimAnyWhere.SetActive(true);
                mClaimCard.btnClaim.onClick.RemoveAllListeners();
                // All listeners are removed first, so repeated shows leave only one claim handler
                // on the button.
                mClaimCard.btnClaim.onClick.AddListener(btnClaim_Pressed);
                mClaimCard.txtDay.text = "DAY" + mTodayReward.day;
                mClaimCard.txtAmount.text = "x" + mTodayReward.rewardAmount;
                mClaimCard.imgRewardIcon.sprite = LogicGeneral.getRewardIcon(mTodayReward.rewardType, mTodayReward.rewardId);
                // Days count from 1 and card indexes from 0: day 3 points at mDailyRewardCards[2].
                mIndex = mTodayReward.day - 1;
            }
            if (mTodayReward != null && !mTodayReward.claimed) {
                mClaimCardShow.SetActive(false);
                StartCoroutine(iEShow());
            }
            else {
                mClaimCardShow.SetActive(false);
                mClaimCard.btnClaim.SetActive(false);
            }
        }

        private IEnumerator iEShow() {
            // Waits one frame so the positions read next come after the grid's layout pass.
            yield return null;
            // If the index is past the last card, the claim card stays where it was and is still
            // shown.
            if (mDailyRewardCards.Count > mIndex) {
                mClaimCardShow.transform.position = mDailyRewardCards[mIndex].transform.position;
            }
            mClaimCardShow.SetActive(true);
            mClaimCard.btnClaim.SetActive(true);
        }

        private void btnClaim_Pressed() {
            mBtnClaimAnyWhere.SetActive(false);
            // The button is hidden before this check, so it goes away even when there is nothing
            // left to claim.
            if (mTodayReward == null || mTodayReward.claimed) {
                return;
            }
            mRewardGroup.claimCheckinReward(mTodayReward);
            RFirebaseManager.instance.saveGameData(null, "Daily Checkin");
            RFirebaseManager.LogEvent("total_gem_from_daily_checkin", "total_gem", mTodayReward.rewardAmount);
            // The effect plays where the claim card currently sits.
            mCurrenFX = CanvasFX.playStarFX(mClaimCardShow.transform.position);
            mClaimCard.btnClaim.SetActive(false);
            // The claim card stays visible for one second so the effect can play, then
            // DisableClaimCard hides it.
            Invoke("DisableClaimCard", 1);
        }

        private void DisableClaimCard() {
            mClaimCardShow.SetActive(false);
        }

        protected override void onDidHide() {
            base.onDidHide();
            // Closing the panel with today's reward still unclaimed claims it anyway, without the
            // save, the logged event or the effect that a button press triggers.
            if (mTodayReward == null || mTodayReward.claimed) {
                return;
            }
            mRewardGroup.claimCheckinReward(mTodayReward);

            /* request review */
            if (mTodayReward.day == 1 &&
                GameData.getInstance().rewardGroup.currentCheckinRewardKind == 0 &&
                GameData.getInstance().playTrackingGroup.ShouldShowReivew()) {
                // The review popup is only considered for a day-1 claim of kind 0 made through
                // this hide path.
                MenuUI.instance.showReviewRequestPopup();
            }
        }

        [Serializable]
        public class ClaimCard {
            public Text txtDay;
            public Text txtAmount;
            public Image imgRewardIcon;
            public Button btnClaim;
        }
    }
}
