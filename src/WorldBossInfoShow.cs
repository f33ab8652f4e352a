/*
 * Drives the world boss card. On enable it resets the UI, and if the boss is unlocked it waits for
 * server time when needed. It then creates or fetches the event, reposts an unsent score, or
 * refreshes the event status, and starts a once-per-second loop that updates buttons, timers and
 * tickets. Every server request made here raises countProcessingRequest, which shows a loading
 * layer and makes the button handlers ignore presses until the request's callback lowers it.
 * Player rank appears as text and as a bar whose fill is scaled by FIXED_MAX_HP_BAR, refreshed
 * when onCurRankChanged fires. OnDisable removes the handlers added in OnEnable.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
    public class WorldBossInfoShow : BossInfoShow
    {
        /// <summary>
        /// Cap for the rank fill. showPlayerRank multiplies the rank rate by it and snaps any fill
        /// at or above it to a full bar.
        /// </summary>
        private const float FIXED_MAX_HP_BAR = 0.907f;

        [Header("World Boss Info")]
        [SerializeField] private Text mTxtPlayerRank;

        [SerializeField] private Button mBtnGetAndClaim;
        [SerializeField] private Button mBtnLeaderboard;
        [SerializeField] private GameObject mLoadingLayer;
        [SerializeField] private RectTransform mProgessBarRt;

        /// <summary>
        /// Used only in the lock message; clearInfo sets it to 200 when it is still 0.
        /// </summary>
        private int mUnlockStage;
        private int mCountProcessingRequest;
        /// <summary>
        /// Time.time of the last reloadEvent. Starting at -7 means the first reload is allowed once
        /// Time.time passes 3, since checkEventStatus needs a gap over 10 seconds.
        /// </summary>
        private float mLastRefreshing = -7;

        /// <summary>
        /// Null until the server time is known; methods that read now.Value rely on the callers
        /// having checked this.
        /// </summary>
        private System.DateTime? now
        {
            get { return RServer.getCurrentTime(); }
        }
        private GameData mGameData
        {
            get { return GameData.getInstance(); }
        }
        private OnlineEventGroup mOnlineEventGroup
        {
            get { return mGameData.onlineEventGroup; }
        }
        private WBEventDefinition mlastWBEvent
        {
            get { return mOnlineEventGroup.curWBEvent; }
        }
        private BossIntroductionPanel mChallengePanel
        {
            get { return MenuUI.instance.bossPanel; }
        }
        public int countProcessingRequest
        {
            get { return mCountProcessingRequest; }
            // Every increment in this file is matched by a decrement in the request's callback,
            // and the loading layer stays active while the count is above zero.
            set { mCountProcessingRequest = value; mLoadingLayer.SetActive(mCountProcessingRequest > 0); }
        }

        #region Unity Callbacks
        void OnEnable()
        {
            if (mGameData.getGamePlayGroup().highestStage > 200)
            {
                mBossInfo.unlock();
            }
            clearInfo();

            // A locked boss returns here before any subscription, so no refresh loop or rank
            // listener runs for it.
            if (mBossInfo == null || !mBossInfo.isUnlocked()) return;

            if (now == null)
            {
                // Without server time, event handling is deferred to onReceivedServerTime, which
                // performs the same three-way choice.
                RServer.onReceivedServerTime += onReceivedServerTime;
            }
            else
            {
                // An id_event of 0 means no event is stored. An unsent score is reposted first,
                // and checkEventStatus runs only after the post completes.
                if (mlastWBEvent.id_event == 0)
                {
                    createNewEvent();
                }
                else if (!mOnlineEventGroup.submitedScore)
                {
                    repostScore(checkEventStatus);
                }
                else
                {
                    checkEventStatus();
                }

                updateTicket();
            }

            ralderix.RGame.addListener<WBTicketQuantityChangedEvent>(OnTicketQuantityChanged);
            StartCoroutine(iECustomUpdate());

            mOnlineEventGroup.onCurRankChanged += onCurRankChanged;
        }

        void OnDisable()
        {
            mOnlineEventGroup.onCurRankChanged -= onCurRankChanged;
            RServer.onReceivedServerTime -= onReceivedServerTime;
            ralderix.RGame.removeListener<WBTicketQuantityChangedEvent>(OnTicketQuantityChanged);
        }

        protected override void Start()
        {
            base.Start();
            mBtnGetAndClaim.onClick.AddListener(btnClaim_Pressed);
            mBtnLeaderboard.onClick.AddListener(btnLeaderboard_Pressed);
        }

        IEnumerator iECustomUpdate()
        {
            // One WaitForSeconds instance is reused for every tick.
            var oneSecond = new WaitForSeconds(1);

            while (true)
            {
                // Each tick is skipped until an event id and server time exist. The visibility
                // rules below match showEventInfo.
                if (mlastWBEvent.id_event != 0)
                {
                    if (now != null)
                    {
                        bool unlocked = mBossInfo.isUnlocked();
                        bool canChallenge = unlocked && mOnlineEventGroup.wbEventTicket.quantity > 0 && mlastWBEvent.isAvaiable(now.Value);

                        mBtnFight.SetActive(canChallenge);
                        mBtnFightDisable.SetActive(!canChallenge);

                        mBtnGetAndClaim.SetActive(unlocked && mlastWBEvent.isExpired(now.Value) && mOnlineEventGroup.canClaimRewards());
                        mBtnLeaderboard.SetActive(unlocked && mlastWBEvent.isAvaiable(now.Value));

                        mProgressPointer.SetActive(unlocked && !mlastWBEvent.isFuture(now.Value));

                        mTxtTimer.SetActive(unlocked);

                        // The branches are tested in order, expired then future then available;
                        // only the future state hides the rank text.
                        if (mlastWBEvent.isExpired(now.Value))
                        {
                            mTxtTimer.text = string.Format("Event has ended");
                        }
                        else if (mlastWBEvent.isFuture(now.Value))
                        {
                            mTxtTimer.text = string.Format("Start in: {0}", ralderix.Utils.FormatTimeDayHHMMss((float)mlastWBEvent.getRemainSecondToStart(now.Value)));
                            mTxtPlayerRank.SetActive(false);
                        }
                        else if (mlastWBEvent.isAvaiable(now.Value))
                        {
                            mTxtTimer.text = string.Format("End in: {0}", ralderix.Utils.FormatTimeDayHHMMss((float)mlastWBEvent.getRemainSecondToEnd(now.Value)));
                        }

                        updateTicket();
                    }
                }
                yield return oneSecond;
            }
        }
        #endregion

        #region Methods
        private void repostScore(System.Action pOnFinished)
        {
            var totalDmg = new ralderix.BigNumberAlpha(mOnlineEventGroup.wbLastestScore);
            // The server result is saved whether or not the post succeeded, and the callback runs
            // in both cases. Only success is logged to analytics.
            RServer.wbPostScore(mlastWBEvent.id_event, totalDmg, (success, result) =>
            {
                mOnlineEventGroup.wbEventSaveFightResult(result, totalDmg);
                pOnFinished.Raise();
                if (success)
                {
                    RFirebaseManager.LogEvent("world_boss_re_post_score", false, true);
                }

                Debug.Log("Repost score success: " + success);
            });
        }

        /// <summary>
        /// Requires server time. An expired event with nothing left to claim is replaced by a new
        /// one; otherwise the event is reloaded at most once per 10 seconds.
        /// </summary>
        private void checkEventStatus()
        {
            if (mlastWBEvent.isExpired(now.Value) && !mOnlineEventGroup.canClaimRewards())
            {
                createNewEvent();
            }
            else if (Time.time - mLastRefreshing > 10)
            {
                reloadEvent();
                mLastRefreshing = Time.time;
            }
        }

        private void createNewEvent()
        {
            countProcessingRequest++;
            RServer.wbCheckEvent(wbEvent =>
            {
                countProcessingRequest--;
                if (wbEvent != null)
                {
                    // initWBEvent runs only for a different event id, so a repeat of the stored
                    // event keeps its local state.
                    if (mlastWBEvent == null || wbEvent.id_event != mlastWBEvent.id_event)
                    {
                        mOnlineEventGroup.initWBEvent(wbEvent, now.Value);
                    }
                    showEventInfo(mlastWBEvent);
                }
                else
                {
                    mTxtLockCondition.text = "Connection Error!";
                }
            });
        }

        private void reloadEvent()
        {
            countProcessingRequest++;
            RServer.wbGetEvent(mlastWBEvent.id_event, wbEvent =>
            {
                countProcessingRequest--;
                // A null reply falls through to createNewEvent. showEventInfo runs either way with
                // whatever event is stored at that moment.
                if (wbEvent != null)
                {
                    mOnlineEventGroup.setWBEvent(wbEvent);
                }
                else if (wbEvent == null || wbEvent.id_event == 0)
                {
                    createNewEvent();
                }
                showEventInfo(mlastWBEvent);
            });
        }

        private void clearInfo()
        {
            mTxtTimer.SetActive(false);
            mTxtTicketTimer.text = "--:--:--";
            mTxtTicketQuantity.text = "0";
            // 200 is the default shown in "Available at stage" text.
            if (mUnlockStage == 0)
            {
                mUnlockStage = 200;
            }
            mBtnFight.SetActive(false);
            mBtnFightDisable.SetActive(true);
            mBtnGetAndClaim.SetActive(false);
            mBtnLeaderboard.SetActive(false);
            mTxtPlayerRank.SetActive(false);
            mTxtTimer.SetActive(false);
            mTxtLockCondition.SetActive(true);
            // The lock message shows the unlock stage when connected and locked, hides when
            // connected and unlocked, and shows a connection error when offline.
            if (RServer.connected)
            {
                if (!mBossInfo.isUnlocked())
                {
                    mTxtLockCondition.text = string.Format("Available at stage {0}", mUnlockStage);
                }
                else
                {
                    mTxtLockCondition.SetActive(false);
                }
            }
            else
            {
                mTxtLockCondition.text = string.Format("Couldn't connect to server");
            }
            mImgProgressValueBar.SetActive(false);
            mImgProgressValueBar.fillAmount = 0;
            mProgressPointer.SetActive(false);
        }

        private void showEventInfo(WBEventDefinition pWBEventDefinition)
        {
            bool unlocked = mBossInfo.isUnlocked();
            bool canChallenge = unlocked && mOnlineEventGroup.wbEventTicket.quantity > 0 && pWBEventDefinition.isAvaiable(now.Value);
            mBtnFight.SetActive(canChallenge);
            mBtnFightDisable.SetActive(!canChallenge);

            mBtnGetAndClaim.SetActive(unlocked && pWBEventDefinition.isExpired(now.Value) && mOnlineEventGroup.canClaimRewards());
            mBtnLeaderboard.SetActive(unlocked && pWBEventDefinition.isAvaiable(now.Value));

            mTxtTimer.SetActive(unlocked);
            mTxtLockCondition.SetActive(!unlocked);
            mImgProgressValueBar.SetActive(unlocked);

            mProgressPointer.SetActive(unlocked);

            if (unlocked)
            {
                showPlayerRank();
            }

            // Only an available event fetches the player's leaderboard entry; the first result
            // becomes the current rank.
            if (pWBEventDefinition.isAvaiable(now.Value))
            {
                countProcessingRequest++;
                RServer.wbGetLeaderboardPlayer(pWBEventDefinition.id_event, (success, results) =>
                {
                    countProcessingRequest--;
                    if (success)
                    {
                        if (results != null && results.Length > 0)
                        {
                            mOnlineEventGroup.setCurPlayerRank(results[0]);
                        }
                    }
                });
            }
        }

        protected override void btnFight_Pressed()
        {
            // Ignored while any request is pending. When offline, the same handler is passed to
            // waitForLogin to run after login.
            if (countProcessingRequest > 0) return;
            if (!RServer.connected)
            {
                SuperUI.instance.waitForLogin(btnFight_Pressed);
            }
            else if (mOnlineEventGroup.canFightWB())
            {
                countProcessingRequest++;
                // The connection is rechecked before a fight. The steps below hide the menus, mark
                // the boss as fighting and register it as the current boss fight before mode 1
                // starts and the start is recorded.
                RServer.checkConnection(connected =>
                {
                    countProcessingRequest--;
                    if (connected)
                    {
                        MenuUI.instance.hideAllPanels();
                        mBossInfo.startFighting();
                        mGameData.getBossFightManager().setCurrentBossFight(mBossInfo);
                        GameManager.instance.startGame(1);
                        mOnlineEventGroup.wbEventStartFight();
                        RFirebaseManager.LogEvent("world_boss_enter", false, true);
                    }
                    else
                    {
                        SuperUI.instance.showServerErrorPopup("Couldn't connect to server!", null, "CONNECTION ERROR");
                    }
                });
            }
        }

        #endregion

        #region events
        void btnLeaderboard_Pressed()
        {
            // Same pending-request and login gating as the fight button.
            if (countProcessingRequest > 0) return;
            if (!RServer.connected)
            {
                SuperUI.instance.waitForLogin(btnLeaderboard_Pressed);
            }
            else
            {
                mChallengePanel.showLeaderboard();
            }
        }

        void btnClaim_Pressed()
        {
            if (countProcessingRequest > 0) return;
            if (!RServer.connected)
            {
                SuperUI.instance.waitForLogin(btnClaim_Pressed);
            }
            else
            {
                // The processing layer and the request count are both cleared in the callback
                // before the result is handled.
                SuperUI.instance.showProcessingLayer(true);
                countProcessingRequest++;
                RServer.wbGetReward(mlastWBEvent.id_event, (success, results) =>
                {
                    SuperUI.instance.showProcessingLayer(false);
                    countProcessingRequest--;
                    if (success)
                    {
                        MenuUI.instance.showWorldBossFightRewardsPopup(results);
                        // Refreshing after a claim updates the claim button through
                        // canClaimRewards.
                        showEventInfo(mlastWBEvent);
                    }
                    else
                    {
                        SuperUI.instance.showServerErrorPopup("Couln't connect to server!", null, "CONNECTION ERROR");
                    }
                });
            }
        }

        #endregion

        #region callbacks
        private void OnTicketQuantityChanged(WBTicketQuantityChangedEvent e)
        {
            updateTicket();
        }

        /// <summary>
        /// Shows "MAX" when the ticket store is full; otherwise it shows the cooldown formatted as
        /// HH:MM:ss.
        /// </summary>
        private void updateTicket()
        {
            mTxtTicketQuantity.text = mOnlineEventGroup.wbEventTicket.quantity.ToString();
            if (mOnlineEventGroup.wbEventTicket.isMax)
            {
                mTxtTicketTimer.text = "MAX";
            }
            else
            {
                mTxtTicketTimer.text = ralderix.Utils.FormatTimeHHMMss(mOnlineEventGroup.wbEventTicket.cooldown);
            }
        }

        private void onReceivedServerTime(System.DateTime pNow)
        {
            // Unsubscribes itself so it handles only the first time received. It reads the time
            // through now rather than pNow.
            RServer.onReceivedServerTime -= onReceivedServerTime;
            if (mlastWBEvent.id_event == 0)
            {
                createNewEvent();
            }
            else if (!mOnlineEventGroup.submitedScore)
            {
                repostScore(checkEventStatus);
            }
            else
            {
                checkEventStatus();
            }

            updateTicket();
        }

        private void onCurRankChanged()
        {
            showPlayerRank();
        }

        /// <summary>
        /// Fill is (total + 1 - rank) / total times the cap. With 100 players, rank 1 gives 0.907,
        /// which snaps to 1 with the pointer at 94%. Rank 50 gives 0.46257, with the pointer at
        /// that fraction of the bar width. Rank 100 gives 0.00907, which is at most 0.032, so the
        /// pointer moves to 3.2%.
        /// </summary>
        private void showPlayerRank()
        {
            // The rank text shows only for a positive rank, even though its text is set below.
            mTxtPlayerRank.SetActive(mOnlineEventGroup.curWbPlayerRank.rank > 0);
            // A total of 0 avoids dividing by zero. The fill is 0, so the last check below moves
            // the pointer from 3% to 3.2%.
            if (mOnlineEventGroup.curWBEvent.total_player == 0)
            {
                mTxtPlayerRank.text = string.Empty;
                mImgProgressValueBar.fillAmount = 0f;
                mProgressPointer.SetX(mProgessBarRt.sizeDelta.x * 0.03f);
            }
            else
            {
                mTxtPlayerRank.text = string.Format("Your Rank: {0}/{1}", mOnlineEventGroup.curWbPlayerRank.rank, mOnlineEventGroup.curWBEvent.total_player);
                if (mOnlineEventGroup.curWbPlayerRank.rank > 0)
                {
                    float rate = (mOnlineEventGroup.curWBEvent.total_player + 1 - mOnlineEventGroup.curWbPlayerRank.rank) * 1f / mOnlineEventGroup.curWBEvent.total_player;
                    mImgProgressValueBar.fillAmount = rate * FIXED_MAX_HP_BAR;
                }
                else
                {
                    mImgProgressValueBar.fillAmount = 0f;
                }
                mProgressPointer.SetX(mProgessBarRt.sizeDelta.x * mImgProgressValueBar.fillAmount);
            }
            if (mImgProgressValueBar.fillAmount >= FIXED_MAX_HP_BAR)
            {
                mImgProgressValueBar.fillAmount = 1f;
                mProgressPointer.SetX(mProgessBarRt.sizeDelta.x * 0.94f);
            }
            else if (mImgProgressValueBar.fillAmount <= 0.032f)
            {
                mProgressPointer.SetX(mProgessBarRt.sizeDelta.x * 0.032f);
            }
        }
        #endregion
    }
}
