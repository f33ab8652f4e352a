/*
 * Shows the result popup after a boss challenge and animates the rewards it earned. setInfo picks
 * the titles, leaf sprites, description text and buttons from the win, time-out and session flags
 * and from the game mode. It then collects the rewards into mRewardsInfo and hides every reward
 * slot. When the panel is enabled, showReward reveals one reward every 0.65 seconds, so rewards
 * animate only if setInfo filled mRewardsInfo before enabling. While mUpdateBtnState is set,
 * Update swaps the try-again button for its disabled variant according to the ticket count, and
 * the listeners added in initialize hide the panel and start mode 0 or 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class ChallengeTimeOutPopup : BasePanel
    {
        public Transform titleTimeOut;
        public Transform titleEndSession;
        public Transform titleVictory;
        public Text textDescription;
        public Button btnQuit;
        public Button btnTryAgain;
        public Button btnConfirm;
        /// <summary>
        /// Shown in place of btnTryAgain when the ticket count is zero, and only while
        /// mUpdateBtnState is true.
        /// </summary>
        public Transform btnTryAgainDisable;

        public RectTransform rewardList;
        public Image leftLeaf;
        public Image rightLeaf;
        public RectTransform rewardFrame;

        /// <summary>
        /// Set only in the loss branch of setInfo and cleared again in game mode 0; while true,
        /// updateTryAgainState runs its ticket check every frame.
        /// </summary>
        private bool mUpdateBtnState;
        #region configs
        [Header("Config")]
        public Sprite victoryLeaf;
        public Sprite timeoutLeaf;
        public Sprite rewardSprite;
        public Sprite noRewardSprite;
        #endregion
        /// <summary>
        /// Pairs of reward icon and amount string. The list is reused and cleared by each setInfo
        /// call, and showReward reads it in order.
        /// </summary>
        private List<KeyValuePair<Sprite, string>> mRewardsInfo;

        /// <summary>
        /// Index of the next reward showReward reveals. It is reset only in setInfo, so re-enabling
        /// the panel mid-reveal resumes from here, and re-enabling after all rewards have shown
        /// animates nothing.
        /// </summary>
        private int mRewardIndex;

        /// <summary>
        /// Because pWin is tested first, a call with both pWin and pTimeOut true takes the victory
        /// text and Confirm button. Each title still follows its own flag.
        /// </summary>
        public void setInfo(bool pWin, bool pTimeOut, bool pSessionTimeOut, BossFightInfo pBossInfo)
        {
            UIHelper.setVisible(titleVictory, false);
            UIHelper.setVisible(titleEndSession, false);
            UIHelper.setVisible(titleTimeOut, false);
            UIHelper.setVisible(btnQuit, false);
            UIHelper.setVisible(btnTryAgain, false);
            UIHelper.setVisible(btnTryAgainDisable, false);
            UIHelper.setVisible(btnConfirm, false);
            // The click handlers make all three buttons non-interactive, so each new result must
            // turn them back on.
            setButtonsInteractive(true);
            mUpdateBtnState = false;
            UIHelper.setVisible(titleVictory, pWin);
            UIHelper.setVisible(titleEndSession, pSessionTimeOut);
            UIHelper.setVisible(titleTimeOut, pTimeOut);
            leftLeaf.sprite = pWin ? victoryLeaf : timeoutLeaf;
            rightLeaf.sprite = pWin ? victoryLeaf : timeoutLeaf;
            if (pWin)
            {
                UIHelper.setVisible(btnQuit, false);
                UIHelper.setVisible(btnTryAgain, false);
                UIHelper.setVisible(btnConfirm, true);
                UIHelper.setText(textDescription, Utils.formatString(Lang.get(336),
                    pBossInfo.getCharacterData().getName()));
            }
            else if (pTimeOut)
            {
                UIHelper.setVisible(btnQuit, false);
                UIHelper.setVisible(btnTryAgain, false);
                UIHelper.setVisible(btnConfirm, true);
                UIHelper.setText(textDescription, Utils.formatString(Lang.get(342),
                    pBossInfo.getCharacterData().getName(), pBossInfo.calcTotalDamage().GetKKKString()));
            }
            else
            {
                // The flag is set before updateTryAgainState so the ticket-based variant shows at
                // once instead of waiting for the next Update.
                mUpdateBtnState = true;
                UIHelper.setVisible(btnQuit, true);
                UIHelper.setVisible(btnTryAgain, true);
                UIHelper.setVisible(btnConfirm, false);
                updateTryAgainState();
                UIHelper.setText(textDescription, Utils.formatString(Lang.get(338),
                    pBossInfo.getCharacterData().getName(), pBossInfo.calcTotalDamage().GetKKKString()));
            }
            // Mode 0 overrides whichever branch ran above: only Confirm is shown and ticket
            // polling stops, so Confirm then leads to checkOfflineGold.
            if (GameManager.instance.getCurrentGameMode() == 0)
            {
                mUpdateBtnState = false;
                UIHelper.setVisible(btnQuit, false);
                UIHelper.setVisible(btnTryAgain, false);
                UIHelper.setVisible(btnTryAgainDisable, false);
                UIHelper.setVisible(btnConfirm, true);
            }

            List<RewardWillShow> rewardsEarned = pBossInfo.collectReward();

            if (mRewardsInfo == null)
            {
                mRewardsInfo = new List<KeyValuePair<Sprite, string>>();
            }
            mRewardsInfo.Clear();
            if (rewardsEarned != null)
            {
                int len = rewardsEarned.Count;
                for (int i = 0; i < len; i++)
                {
                    RewardWillShow _rs = rewardsEarned[i];
                    Sprite sprite = LogicGeneral.getRewardIcon(_rs.rewardType, _rs.rewardId);
                    mRewardsInfo.Add(new KeyValuePair<Sprite, string>(sprite, _rs.rewardAmountStr));
                }
            }

            // Every slot is hidden, including child 0, which showReward later clones as a
            // template. rewardList therefore needs at least one child.
            int childCount = rewardList.childCount;
            for (int i = 0; i < childCount; i++)
            {
				UIHelper.setVisible(rewardList.GetChild(i), false);
            }
            mRewardIndex = 0;
			// With no rewards the frame gets noRewardSprite and its first child is hidden.
			rewardFrame.GetComponent<Image>().sprite = mRewardsInfo.Count > 0 ? rewardSprite : noRewardSprite;
			UIHelper.setVisible(rewardFrame.GetChild(0), mRewardsInfo.Count > 0);
        }

        private void setButtonsInteractive(bool pInteractive)
        {
            btnQuit.interactable = pInteractive;
            btnTryAgain.interactable = pInteractive;
            btnConfirm.interactable = pInteractive;
        }

        /// <summary>
        /// Listeners are added once here and capture the GameManager instance current at that time.
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            GameManager gameManager = GameManager.instance;
            btnQuit.onClick.AddListener(() =>
            {
                // Buttons go non-interactive before hiding, so further clicks do nothing until
                // setInfo re-enables them.
                setButtonsInteractive(false);
                hidePanel();
                gameManager.startGame(0);
            });
            btnTryAgain.onClick.AddListener(() =>
            {
                // A retry starts mode 1 only if useTicket succeeds; otherwise the popup stays open
                // unchanged.
                if (GameData.getInstance().getTicketGroup().useTicket())
                {
                    setButtonsInteractive(false);
                    hidePanel();
                    gameManager.startGame(1);
                }
            });
            btnConfirm.onClick.AddListener(() =>
            {
                hidePanel();
                setButtonsInteractive(false);
                // Leaving mode 1 returns to mode 0; any other mode runs checkOfflineGold(false)
                // instead.
                if (gameManager.getCurrentGameMode() == 1)
                {
                    gameManager.startGame(0);
                }
                else
                {
                    gameManager.checkOfflineGold(false);
                }
            });
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Stops an earlier reveal so two showReward loops never advance mRewardIndex together.
            StopAllCoroutines();
            if (mRewardsInfo != null && mRewardsInfo.Count > 0)
            {
                StartCoroutine(showReward());
            }
        }

        void Update()
        {
            updateTryAgainState();
        }

        /// <summary>
        /// Waits until the end of the frame so rewardList has its laid-out width. The frame is then
        /// made at least 857 wide, or list width plus 200 (a 900-wide list gives 1100).
        /// </summary>
        public IEnumerator fitRewardFrame()
        {
            yield return new WaitForEndOfFrame();
            Vector2 rewardFrameSize = rewardFrame.sizeDelta;
            rewardFrame.sizeDelta = new Vector2(MathUtils.max(857, rewardList.sizeDelta.x + 200.0f), rewardFrameSize.y);
        }

        IEnumerator showReward()
        {
            if (mRewardsInfo != null && mRewardsInfo.Count > 0)
            {
                while (mRewardIndex < mRewardsInfo.Count)
                {
                    yield return new WaitForSeconds(0.65f);
                    int childCount = rewardList.childCount;
                    Transform rewardItem = null;
                    // Existing slots are reused by index. Past the last one, child 0 is cloned
                    // into rewardList, so the list grows to the reward count.
                    if (mRewardIndex < childCount)
                    {
                        rewardItem = rewardList.GetChild(mRewardIndex);
                    }
                    else
                    {
                        rewardItem = UIHelper.instantiate(rewardList.GetChild(0), rewardList);
                    }
                    rewardItem.localScale = Vector3.one;
                    rewardItem.GetComponent<Animator>().Play("newRewardAppear", 0);
                    Image img = rewardItem.GetChild(0).GetComponent<Image>();
                    img.sprite = mRewardsInfo[mRewardIndex].Key;
                    img.SetNativeSize();
                    RectTransform imgRt = img.GetComponent<RectTransform>();
                    Vector2 imgSize = imgRt.sizeDelta;
                    // Scales the icon to 165 wide and keeps its aspect ratio: a 100x50 native
                    // sprite becomes 165x82.5.
                    imgRt.sizeDelta = new Vector2(165.0f, 165.0f * imgSize.y / imgSize.x);

                    Text text = rewardItem.GetChild(1).GetComponent<Text>();
                    UIHelper.setText(text, Utils.formatString("x{0}", mRewardsInfo[mRewardIndex].Value));
                    UIHelper.setVisible(rewardItem, true);

                    // Waiting for the end of the frame lets the newly shown item get its laid-out
                    // position before the star effect uses it.
                    yield return new WaitForEndOfFrame();

                    CanvasFX.playStarFX(rewardItem.transform.position);

                    Vector2 rewardFrameSize = rewardFrame.sizeDelta;
                    // mRewardIndex is always below the count here, so len equals the index.
                    // Indexes 0 to 3 give 250 to 850, which stay at the 857 floor, and index 4
                    // gives 1050.
                    int len = MathUtils.min(mRewardIndex, mRewardsInfo.Count - 1);
                    rewardFrame.sizeDelta = new Vector2(MathUtils.max(857, len * 200.0f + 250), rewardFrameSize.y);
                    mRewardIndex++;
                }
            }
        }

        /// <summary>
        /// Does nothing unless the popup is in the loss state outside mode 0.
        /// </summary>
        private void updateTryAgainState()
        {
            if (mUpdateBtnState)
            {
                bool hasTicket = GameData.getInstance().getTicketGroup().getTotalTickets() > 0;
                UIHelper.setVisible(btnTryAgain, hasTicket);
                UIHelper.setVisible(btnTryAgainDisable, !hasTicket);
            }
        }
    }
}
