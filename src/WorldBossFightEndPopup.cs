/*
 * The popup shown when a world boss fight ends, in one of two modes. setTimeOutInfo shows the
 * damage dealt with quit and, if allowed, retry buttons. setRewardsInfo lists the rewards with
 * only a claim button. Claiming sends the claim to RServer, applies the returned rewards and marks
 * them claimed, then checks for a newer event before closing. Connection failures send the player
 * back through the same startGame(0) path as quitting.
 */
using IdleDefense.Server;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Utilities.Common;
using ralderix;

namespace IdleDefense
{
    public class WorldBossFightEndPopup : BasePanel
    {
        [SerializeField]
        private GameObject mTimeOutTitle;
        [SerializeField]
        private GameObject mRewardsShowTitle;

        [SerializeField]
        private Text mTxtDescription;

        [SerializeField]
        private GameObject mNothingShow;
        [SerializeField]
        private GameObject mRewardsShow;

        [SerializeField]
        private Button mBtnQuit;
        [SerializeField]
        private Button mBtnTryAgain;
        [SerializeField]
        private Button mBtnClaimReward;
        [SerializeField]
        private List<FullIcon> mRewardsIcon;
        [SerializeField]
        private UnityEngine.UI.GridLayoutGroup mRewardsGrid;

        private OnlineEventGroup OnlineEventGroup { get { return GameData.getInstance().onlineEventGroup; } }
        private WBEventDefinition LastWBEvent { get { return OnlineEventGroup.curWBEvent; } }
        /// <summary>
        /// The server's current time; it is nullable, and the claim flow reads its value only when
        /// a different event has to be initialized.
        /// </summary>
        private DateTime? Now { get { return RServer.getCurrentTime(); } }

        private GameManager GameManager { get { return GameManager.instance; } }
        private MenuUI MenuScene { get { return MenuUI.instance; } }

        private void Start()
        {
            mBtnQuit.onClick.AddListener(btnQuit_Pressed);
            mBtnTryAgain.onClick.AddListener(btnTryAgain_Pressed);
            mBtnClaimReward.onClick.AddListener(btnClaimReward_Pressed);
        }

        private void btnClaimReward_Pressed()
        {
            // The processing layer blocks input until the follow-up event check returns.
            SuperUI.instance.showProcessingLayer(true);
            RServer.wbClaimReward(OnlineEventGroup.curWBEvent.id_event, (success, results) =>
            {
                if (success)
                {
                    // Rewards are collected, the event marked claimed and the analytics event
                    // logged only when the server returned a result array; a success with null
                    // results skips straight to the event check.
                    if ((results != null))
                    {
                        for (int i = 0; i < results.Length; ++i)
                        {
                            LogicGeneral.collectRewards(results[i].reward_type, results[i].reward_amount, results[i].reward_id);
                        }
                        OnlineEventGroup.SetClaimedStatus();
                        RFirebaseManager.LogEvent("world_boss_claim_reward", false, true);
                    }

                    // After claiming, the current event is fetched again. The event group is
                    // re-initialized only when there was no event before or the id differs, so
                    // repeating a claim on the same event keeps its existing state.
                    RServer.wbCheckEvent((wbEvent) =>
                    {
                        SuperUI.instance.showProcessingLayer(false);
                        if (wbEvent != null)
                        {
                            if ((LastWBEvent == null) || (wbEvent.id_event != LastWBEvent.id_event))
                            {
                                OnlineEventGroup.initWBEvent(wbEvent, Now.Value);
                            }
                        }
                        // The popup closes once the check returns, whether or not an event came
                        // back.
                        hidePanel();
                    });
                }
                else
                {
                    SuperUI.instance.showServerErrorPopup("Couldn't connect to server!",
                        () => 
                        {
                            MenuScene.hideAllPanels();
                            GameManager.startGame(0);
                        });
                }
            });
        }

        private void btnTryAgain_Pressed()
        {
            // Connection is checked before a retry, so a fight is not started while the server
            // cannot be reached.
            RServer.checkConnection((connected) =>
            {
                if (connected)
                {
                    MenuScene.hideAllPanels();
                    GameManager.startGame(1);
                    // The event group is told a fight has started only after startGame(1) has been
                    // called.
                    OnlineEventGroup.wbEventStartFight();
                }
                else
                {
                    SuperUI.instance.showServerErrorPopup("Couldn't connect to server!",
                        () =>
                        {
                            MenuScene.hideAllPanels();
                            GameManager.startGame(0);
                        });
                }
            });
        }

        private void btnQuit_Pressed()
        {
            MenuScene.hideAllPanels();
            GameManager.startGame(0);
        }

        public void setTimeOutInfo(string pDamage)
        {
            mTimeOutTitle.SetActive(true);
            mRewardsShowTitle.SetActive(false);

            mNothingShow.SetActive(true);
            mRewardsShow.SetActive(false);

            mTxtDescription.text = string.Format("You did {0} DMG\nTry harder next time.", pDamage);

            mBtnClaimReward.SetActive(false);
            // Retry appears only when canFightWB allows another fight; quit is always offered in
            // this mode.
            mBtnTryAgain.SetActive(OnlineEventGroup.canFightWB());
            mBtnQuit.SetActive(true);
        }

        /// <summary>
        /// pRewards must not be null, since its Length is read. Quit and retry are hidden, so
        /// claiming is the only way out of this mode.
        /// </summary>
        public void setRewardsInfo( WBReward[] pRewards)
        {
            mTimeOutTitle.SetActive(false);
            mRewardsShowTitle.SetActive(true);

            mNothingShow.SetActive(false);
            mRewardsShow.SetActive(true);

            mTxtDescription.text = string.Format("Thank you for your efforts, this is your Rewards!");
            
            mBtnClaimReward.SetActive(true);
            mBtnQuit.SetActive(false);
            mBtnTryAgain.SetActive(false);

            // Icons are rebuilt under the rewards grid, one per reward; each amount is formatted
            // with "#", so for example 250 prints as 250.
            mRewardsIcon.Free();
            for (int i = 0; i < pRewards.Length; ++i)
            {
                FullIcon icon = mRewardsIcon.Obtain(mRewardsGrid.transform);
                icon.setIcon(LogicGeneral.getRewardIcon(pRewards[i].reward_type, pRewards[i].reward_id), pRewards[i].reward_amount.ToString("#"));
                icon.SetActive(true);
            }
        }
    }
}
