/*
 * Shows the info card for a solo boss, built on BossInfoShow's shared fields: name, remaining-HP
 * bar, reward markers along that bar, ticket count and cooldown, and the fight buttons. When
 * enabled with boss data, it draws the card once through showInfo, then a one-second coroutine
 * refreshes the ticket display, the fight availability and the timer text. Fighting needs the boss
 * to allow it and at least one ticket, and pressing fight spends a ticket before the boss fight
 * starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using Utilities.Common;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class SoloBossInfoShow : BossInfoShow
    {
        /// <summary>
        /// The fill amount that stands for a fully depleted boss; fills are scaled to it rather
        /// than to 1.
        /// </summary>
        private const float FIXED_MAX_HP_BAR = 0.907f;

        [Header("Solo Boss Info")]
        [SerializeField]
        private Text mTxtHp;
        [SerializeField]
        private RectTransform mRewardBarRt;
        [SerializeField]
        private List<BossRewardPhase> mImgRewardIcons;
        [SerializeField]
        private Button mBtnBuyTicket;
        [SerializeField]
        private Text mTxtTicketRequired;

        /// <summary>
        /// Taken from mRewardBarRt on the first enable that has boss data and reused afterwards.
        /// </summary>
        private Image mImgRewardBarValue;

        private GameData mGameData { get { return GameData.getInstance(); } }
        private TicketGroup mTicketGroup { get { return GameData.getInstance().getTicketGroup(); } }

        private bool mCanFight;
        private float mTicketCooldown;

        protected override void Start()
        {
            base.Start();
            mBtnBuyTicket.onClick.AddListener(btnBuyTicket_Pressed);
        }

        private void OnEnable()
        {
            // Without boss data nothing is drawn and the coroutine is not started.
            if (mBossInfo == null)
            {
                return;
            }
            if (mImgRewardBarValue == null)
            {
                mImgRewardBarValue = mRewardBarRt.GetComponent<Image>();
            }
            showInfo();
            StartCoroutine(iEUpdateOneSecond());
        }

        private IEnumerator iEUpdateOneSecond()
        {
            WaitForSeconds oneSecond = new WaitForSeconds(1f);
            while (true)
            {
                updateTicket();
                // Recomputed every second, so the fight buttons follow ticket changes and the
                // boss's availability without reopening the card.
                mCanFight = mBossInfo.isCanFight() && (mTicketGroup.getTotalTickets() > 0);

                mBtnFight.SetActive(mCanFight);
                mBtnFightDisable.SetActive(!mCanFight);
                string remainTime =  Utils.FormatTimeHHMMss(mBossInfo.getSecondsTilReset(), true);
                // The same remaining time is labelled "End in" while fighting is possible and
                // "Start in" otherwise.
                mTxtTimer.text = string.Format(mCanFight ? "End in: {0}" : "Start in: {0}", remainTime);
                yield return oneSecond;
            }
        }

        private void btnBuyTicket_Pressed()
        {
            if (mTicketGroup != null)
            {
                // updateTicket is passed as the callback, so the count, timer and buy button are
                // refreshed after the refill popup.
                MenuUI.instance.showRefillTicketPopup(mTicketGroup, updateTicket);
            }
        }

        public bool canFight()
        {
            return mCanFight;
        }

        /// <summary>
        /// Draws the whole card once per enable; the coroutine afterwards updates only the ticket
        /// and timer parts.
        /// </summary>
        private void showInfo()
        {
            mImgRewardIcons.Free();
            mTxtTicketQuantity.text = mTicketGroup.getTotalTickets().ToString();
            // "MAX" is a placeholder until the coroutine's first updateTicket call sets the real
            // cooldown text.
            mTxtTicketTimer.text = "MAX";
            mTicketCooldown = mTicketGroup.getTicketCooldownSeconds();

            bool isUnlocked = mBossInfo.isUnlocked();
            mCanFight = mBossInfo.isCanFight() && (mTicketGroup.getTotalTickets() > 0);
            mTxtName.text = mBossInfo.getCharacterData().getName();

            mTxtHp.SetActive(isUnlocked);
            mTxtLockCondition.SetActive(!isUnlocked);
            mTxtTimer.SetActive(isUnlocked);
            mProgressPointer.SetActive(isUnlocked);

            if (isUnlocked)
            {
                //Set HP Bar
                float hpPercent = mBossInfo.calcGlobalRemainHpPercentage();
                mTxtHp.text = string.Format("Remaining HP {0}%", hpPercent);
                // Both bars fill with damage dealt. At 40% HP left, the fill is (1 - 0.4) * 0.907
                // = 0.5442.
                mImgProgressValueBar.fillAmount = (1 - (hpPercent / 100f)) * FIXED_MAX_HP_BAR;
                mImgRewardBarValue.fillAmount = (1 - (hpPercent / 100f)) * FIXED_MAX_HP_BAR;

                float rewardBarWidth = mRewardBarRt.sizeDelta.x;
                
                List<RewardWillShow> rewards = mBossInfo.getAllRewards();
               
                for (int i = 0; i < rewards.Count; ++i)
                {
                    // New markers are parented next to the first list entry, so the list needs at
                    // least one entry set in the inspector.
                    BossRewardPhase rewardIcon = mImgRewardIcons.Obtain(mImgRewardIcons[0].transform.parent);
                    rewardIcon.setInfo(rewards[i], rewardBarWidth, hpPercent);
                    rewardIcon.SetActive(true);
                }

                // With a width of 500 and a fill of 0.5442, the pointer sits at 500 * 0.5442 *
                // 0.99, about 269.4.
                mProgressPointer.SetX(rewardBarWidth * mImgRewardBarValue.fillAmount * 0.99f);
                // A dead boss (0% HP gives a fill of 0.907) snaps the HP bar to full and pins the
                // pointer at 94% of the width; only the HP bar is changed, not the reward bar.
                if (mImgProgressValueBar.fillAmount >= FIXED_MAX_HP_BAR)
                {
                    mImgProgressValueBar.fillAmount = 1;
                    mProgressPointer.SetX(rewardBarWidth * 0.94f);
                }
                else if (mImgRewardBarValue.fillAmount <= 0.032f)
                {
                    // The reward fill is at or below 0.032 when 96.47% or more HP remains; the
                    // pointer is then held at 3.2% of the width instead of moving nearer the
                    // start.
                    mProgressPointer.SetX(rewardBarWidth * 0.032f);
                }
            }
            else
            {
                mImgProgressValueBar.fillAmount = 0;
                mImgRewardBarValue.fillAmount = 0;

                mTxtLockCondition.text = string.Format("Available at stage {0}", 
                    mGameData.objectiveGroup.getUnlockedBossStage(mBossInfo.getCharacterData().getId()));
            }


            // Set Button Status And Ticket Cost
            mBtnFight.SetActive(mCanFight);
            mBtnFightDisable.SetActive(!mCanFight);
            mTxtTicketRequired.SetOutlineColor(mCanFight ? "10581DFF".hexToColor() : "363636FF".hexToColor());
            // Always shows 1, matching the single useTicket call made when fighting.
            mTxtTicketRequired.text = "1";
        }
        protected override void btnFight_Pressed()
        {
            // mCanFight can be up to a second old, so useTicket must also succeed before anything
            // changes; panels are hidden and the fight is registered only after the ticket is
            // spent.
            if (mCanFight)
            {
                if (mGameData.getTicketGroup().useTicket())
                {
                    MenuUI.instance.hideAllPanels();
                    mBossInfo.startFighting();
                    mGameData.getBossFightManager().setCurrentBossFight(mBossInfo);
                    GameManager.instance.startGame(1);
                }
            }
        }

        private void updateTicket()
        {
            // The cooldown is read every call, and a cooldown of zero or less is shown as "MAX".
            mTicketCooldown = mTicketGroup.getTicketCooldownSeconds();
            if (mBossInfo.isUnlocked())
            {
                mTxtTicketTimer.text = mTicketCooldown > 0 ? Utils.FormatTimeHHMMss(mTicketCooldown, true) : "MAX";
                mTxtTicketQuantity.text = mTicketGroup.getTotalTickets().ToString();
            }
            else
            {
                mTxtTicketQuantity.text = "0";
                mTxtTicketTimer.text = "--:--:--";
            }
            // The buy button is shown only while the ticket count is below the maximum.
            mBtnBuyTicket.SetActive(mTicketGroup.getTotalTickets() < mTicketGroup.getMaxTicket());
        }
    }
}
