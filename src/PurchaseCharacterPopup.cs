/*
 * Shows a character's card collection progress and plays the purchase or reward flow that adds
 * cards and animates any rank-ups. setInfo must run first: it stores the character and the daily
 * offer index, fills the texts, tints the bar by rarity and prices the two gem options. A paid
 * option or rewardCharacter then calls process, which restarts the iEProcess coroutine. That
 * coroutine commits the cards to CharacterData at once, then tweens the bar up to each reached
 * target, running iEPlayRankUpFX per rank-up before animating the remainder.
 * PurchaseCharacterPopupV2 replaces the icon-based rank-up effect with a Spine model whose skin
 * follows the rank.
 */
using ralderix;
using System.Collections;
using System.Collections.Generic;
using Firebase.Analytics;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
    /// <summary>
    /// Rank 0 means the character is not owned yet: it is displayed as rank 1 by formatRank, and
    /// its first rank-up jumps straight to rank 2.
    /// </summary>
    public class PurchaseCharacterPopup : BasePanel
    {
        /// <summary>
        /// DESCRIPTION_1 and DESCRIPTION_2 take the cards still needed and the next rank;
        /// updateRankInfo picks the singular form when at most one card is missing.
        /// </summary>
        private const string DESCRIPTION_1 = "{0} more card to rank {1}";
        private const string DESCRIPTION_2 = "{0} more cards to rank {1}";
        private const string DESCRIPTION_3 = "Need at least 1 card to be available";
        /// <summary>
        /// Upper bounds on the card counts of the two daily offer options; updateCosts lowers them
        /// when fewer purchases remain.
        /// </summary>
        private const int MAX_OPTION_1_QUANTITY = 1;
        private const int MAX_OPTION_2_QUANTITY = 10;

        [SerializeField]
        private Sprite normalBarSprite;
        [SerializeField]
        private Sprite rareBarSprite;
        [SerializeField]
        private Sprite epicBarSprite;

        [Header("Info")]
        [SerializeField]
        private GameObject mInfoBox;
        [SerializeField]
        private Text mTxtName;
        [SerializeField]
        protected Text mTxtBarValue;
        [SerializeField]
        private Image mImgProcessBorder;
        [SerializeField]
        private Image mImgProcessValue;
        [SerializeField]
        private Text mTxtProcessValue;
        [SerializeField]
        private Image mImgIcon;
        [SerializeField]
        protected Text mTxtDescription;
        [SerializeField]
        protected GameObject mRankUpInfo;
        [SerializeField]
        protected Text mTxtRankUpHP;
        [SerializeField]
        protected Text mTxtRankUpAtk;
        [SerializeField]
        protected Image mImgSkillIcon;
        [SerializeField]
        protected CanvasGroup mRankUpAuraFX;


        [Header("Options")]
        [SerializeField]
        private Button mBtnOption1;
        [SerializeField]
        private Text mTxtOption1Price;
        [SerializeField]
        private Button mBtnOption2;
        [SerializeField]
        private Text mTxtOption2Price;
        [SerializeField]
        private Text mTxtOption1;
        [SerializeField]
        private Text mTxtOption2;

        [Header("FX")]
        [SerializeField]
        protected Image mImgProcessBarBloom;
        [SerializeField]
        private Image mImgIconBloom;

        /// <summary>
        /// Handle of the running iEProcess, kept so that a new purchase can stop the old animation
        /// before starting its own.
        /// </summary>
        private Coroutine mProcessCoroutine;
        /// <summary>
        /// Set by process and cleared by iEProcess before its first yield, so it only covers the
        /// synchronous start of a purchase; hidePanel refuses to close while it is set.
        /// </summary>
        private bool mIsProcessing;
        protected CharacterData mCharacterData;
        private int mOption1Cost, mOption2Cost;
        private int mOption1Amount, mOption2Amount;
        private int mDailyOfferIndex;
        protected List<int> mLeanIds = new List<int>();
        /// <summary>
        /// Recreated by each setInfo, starting from the owned card count; updateProgress writes the
        /// integer bar value into it, and its change callback plays the bar-run sound.
        /// </summary>
        private ObservedValue<int> observedProgress;
        private PriceButton mPBtnOption1, mPBtnOption2;
        private int leanIdAuraFX;

        /// <summary>
        /// Clears what a previous rank-up left behind: the rank-up stats hidden, the description
        /// shown, the aura and the new-skill icon hidden.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            mRankUpInfo.SetActive(false);
            mTxtDescription.SetActive(true);
            mRankUpAuraFX.SetActive(false);
            mImgSkillIcon.transform.parent.SetActive(false);
        }

        public override void initialize()
        {

            base.initialize();
          
            mType = PanelType.Popup;

            // The first callback is the purchase handler; the second closes this popup and sends
            // the player to store section 3.
            mPBtnOption1 = new PriceButton(mBtnOption1, btnOption1_Pressed, () =>
            {
                hidePanel();
                MenuUI.instance.storePanel.moveToStore(3);
            });
            mPBtnOption2 = new PriceButton(mBtnOption2, btnOption2_Pressed, () =>
            {
                hidePanel();
                MenuUI.instance.storePanel.moveToStore(3);
            });
        }

        /// <summary>
        /// pDailyOfferIndex below zero means the popup is not tied to a daily offer slot, so no
        /// option prices are computed.
        /// </summary>
        internal virtual void setInfo(CharacterData pCharacterData, int pDailyOfferIndex)
        {
            mBtnOption1.gameObject.SetActive(true);
            mBtnOption2.gameObject.SetActive(true);
            mDailyOfferIndex = pDailyOfferIndex;
            mCharacterData = pCharacterData;

            updateInfo(mCharacterData);
            if (mDailyOfferIndex >= 0)
            {
                // buy from daily offer
                updateCosts(mCharacterData.getRarity());
            }

            // Overrides the "cards to rank" text that updateInfo just wrote, since an unowned
            // character has no rank progress yet.
            if (mCharacterData.getCurrentRank() == 0)
            {
                mTxtDescription.text = DESCRIPTION_3;
            }

            // The bar fill colour and border sprite follow the rarity; a rarity outside these
            // three keeps whatever the previous character set.
            switch (mCharacterData.getRarity())
            {
                case CHARACTER_RARITY.NORMAL:
                    mImgProcessValue.color = Utils.hexToColor("57D2FFFF");
                    mImgProcessBorder.sprite = normalBarSprite;
                    break;
                case CHARACTER_RARITY.RARE:
                    mImgProcessValue.color = Utils.hexToColor("E84FFFFF");
                    mImgProcessBorder.sprite = rareBarSprite;
                    break;
                case CHARACTER_RARITY.EPIC:
                    mImgProcessValue.color = Utils.hexToColor("F6C547FF");
                    mImgProcessBorder.sprite = epicBarSprite;
                    break;
            }
            // Bloom images start fully transparent; FXController flashes them later during a
            // rank-up.
            Color bloomVanish = Color.white;
            bloomVanish.a = 0;
            mImgProcessBarBloom.color = bloomVanish;
            if (mImgIconBloom != null)
            {
                mImgIconBloom.color = bloomVanish;
            }
            if (mImgIcon != null)
            {
                mImgIcon.transform.localScale = Vector3.one;
            }
            // The observer starts at the current count, so the first updateProgress only triggers
            // the sound once the value moves away from it.
            observedProgress = new ObservedValue<int>((int)mCharacterData.getCardCollected());
            observedProgress.onValueChange = () =>
            {
                SoundManager.PlayUISFX(SoundsCollection.KEY.upgrade_bar_run);
            };
        }

        /// <summary>
        /// Reward mode: both buy buttons are hidden and the popup closes itself two seconds after
        /// the animation ends.
        /// </summary>
        internal void rewardCharacter(int pQuantity)
        {
            mBtnOption1.gameObject.SetActive(false);
            mBtnOption2.gameObject.SetActive(false);
            process(pQuantity, true);
        }

        private void btnOption1_Pressed()
        {
            CurrencyGroup cg = GameData.getInstance().getCurrencyGroup();
            // Cards are granted and the spend is logged only when payGem reports success;
            // otherwise nothing changes.
            if (cg.payGem(BigNumberAlpha.Create(mOption1Cost)))
            {
                SoundManager.PlayUISFX(SoundsCollection.KEY.card_offer_bought);
                process(mOption1Amount, false);
                RFirebaseManager.LogEvent("total_gem_spent_to_offer", "total_gem", mOption1Cost, true);
            }
        }

        private void btnOption2_Pressed()
        {
            CurrencyGroup cg = GameData.getInstance().getCurrencyGroup();
            if (cg.payGem(BigNumberAlpha.Create(mOption2Cost)))
            {
                SoundManager.PlayUISFX(SoundsCollection.KEY.card_offer_bought);
                process(mOption2Amount, false);
                RFirebaseManager.LogEvent("total_gem_spent_to_offer", "total_gem", mOption2Cost, true);
            }
        }

        /// <summary>
        /// Any earlier animation is torn down first: its tweens are cancelled, the coroutine is
        /// stopped and the bloom and icon scale are reset, so repeated purchases never run two
        /// animations on the same bar.
        /// </summary>
        private void process(int pQuantity, bool pAutoHide)
        {
            // Guards against re-entry only until iEProcess reaches its first yield.
            if (mIsProcessing) return;
            mIsProcessing = true;

            Color bloomVanish = Color.white;
            bloomVanish.a = 0;
            if (mImgIconBloom != null)
            {
                mImgIconBloom.color = bloomVanish;
            }

            if (mImgIcon != null)
            {
                mImgIcon.transform.localScale = Vector3.one;
            }
   
            foreach (var leanId in mLeanIds)
            {
                LeanTween.cancel(leanId);
            }
            mLeanIds.Clear();
            if (mProcessCoroutine != null)
            {
                StopCoroutine(mProcessCoroutine);
            }
            // StartCoroutine runs iEProcess up to its first yield right here, so the cards are
            // already collected when this call returns.
            mProcessCoroutine = StartCoroutine(iEProcess(pQuantity, pAutoHide));
            mRankUpAuraFX.SetActive(false);
            // This analytics event is logged for rewards as well as for paid purchases.
            RFirebaseManager.LogEvent("buy_hero", true, new Parameter("hero_rarity", mCharacterData.getRarityName()), new Parameter("hero_name", mCharacterData.getName()));
        }

        /// <summary>
        /// Animates from the state captured before collectCard, while the data itself is updated at
        /// once. Example: rank 1 with 3 of 5 cards and 4 bought fills the bar from 3 to 5, runs the
        /// rank-2 effect, leaves 2 cards and then fills 0 to 2 against the rank-2 target (or loops
        /// again if that target is 2 or less).
        /// </summary>
        private IEnumerator iEProcess(int pQuantity, bool pAutoHide)
        {
            updateInfo(mCharacterData);
            int currentRank = mCharacterData.getCurrentRank();
            int currentCollected = (int)mCharacterData.getCardCollected();
            int nextTarget = (int)mCharacterData.getNextTarget();
            // An unowned character (rank 0) gains an extra rank on its first rank-up, going from 0
            // straight to 2.
            int offsetRank = currentRank == 0 ? 1 : 0;
            int quantity = pQuantity;
            // The purchase is committed before any animation, so stopping the coroutine halfway
            // loses only visuals, not cards.
            mCharacterData.collectCard(quantity);
            DailyOfferGroup dailyOfferData = GameData.getInstance().dailyOfferGroup;
            if (mDailyOfferIndex >= 0)
            {
                dailyOfferData.addCharacterBuyCount(mDailyOfferIndex, quantity);
            }
            updateCosts(mCharacterData.getRarity());
            // Cleared here, so hidePanel and further purchases are allowed again while the bar is
            // still animating.
            mIsProcessing = false;
            // Each pass consumes the cards needed to reach the current target; it repeats while
            // the cards left still reach the next rank's target.
            while (quantity + currentCollected >= nextTarget)
            {
                bool wait = true;
         
                // getTimeTween spends 0.1 s per card, capped at 0.6 s; ignoring time scale keeps
                // the bar moving when the game is slowed or paused.
                int leanId = LeanTween.value(currentCollected, nextTarget, getTimeTween(nextTarget - currentCollected))
                    .setIgnoreTimeScale(true)
                    .setOnUpdate((float increaseValue) =>
                    {
                        updateProgress(increaseValue, nextTarget);
                    })
                    .setOnComplete(() =>
                    {
                        wait = false;
                    }).id;
                mLeanIds.Add(leanId);
                while (wait)
                {
                    yield return null;
                }
                // Shows zero cards missing at the old rank while the rank-up effect starts.
                updateRankInfo(nextTarget, nextTarget, currentRank);
                // Example: rank 0 becomes 0 + 1 + 1 = 2; from then on offsetRank is 0, so later
                // ranks rise by one.
                currentRank++;
                currentRank += offsetRank;
                offsetRank = 0;
             
              

                yield return StartCoroutine(iEPlayRankUpFX(currentRank));
                updateRankInfo(nextTarget, nextTarget, currentRank);
                mTxtBarValue.text = formatRank(currentRank);
                updateProgress(0, nextTarget);
                // Subtracts only the cards spent on this rank; the remainder carries over and the
                // bar restarts at zero.
                quantity -= (nextTarget - currentCollected);
                currentCollected = 0;
                // The next target comes from the new rank, not from the data's current state,
                // because the data may already be several ranks ahead.
                nextTarget = mCharacterData.getNextTargetOfRank(currentRank);
                updateRankInfo(currentCollected, nextTarget, currentRank);
            }

            // Leftover cards that do not reach the next target fill the bar partly; zero leftover
            // skips this tween.
            if (quantity > 0)
            {
                bool wait = true;
               
                int leanId = LeanTween.value(currentCollected, currentCollected + quantity, getTimeTween(quantity))
                    .setIgnoreTimeScale(true)
                    .setOnUpdate((float increaseValue) =>
                    {
                        updateProgress(increaseValue, nextTarget);
                    })
                    .setOnComplete(() =>
                    {
                        wait = false;
                    }).id;
                mLeanIds.Add(leanId);
                while (wait)
                {
                    yield return null;
                }
                updateRankInfo(currentCollected + quantity, nextTarget, currentRank);
            }
            updateInfo(mCharacterData);
            // Invoke calls hidePanel by name after 2 seconds; the override still refuses if a new
            // purchase has set mIsProcessing by then.
            if (pAutoHide)
            {
                Invoke("hidePanel", 2f);
            }
        }

        /// <summary>
        /// Runs for about 0.95 s in total while iEProcess waits on it: highlights the icon, shows
        /// the stat bonus and any newly unlocked skill, then flashes the bar bloom and resets the
        /// bar for the new rank.
        /// </summary>
        protected virtual IEnumerator iEPlayRankUpFX(int pRank)
        {
            SoundManager.PlayUISFX(SoundsCollection.KEY.card_rank_up);
            if (mImgIconBloom != null)
            {
                int leanId = FXController.SingleHightLight(mImgIconBloom);
                mLeanIds.Add(leanId);
            }

            mRankUpInfo.SetActive(true);
            mTxtDescription.SetActive(false);
            mTxtRankUpAtk.text = string.Format("+{0}%", getRankUpValue(pRank));
            mTxtRankUpHP.text = string.Format("+{0}%", getRankUpValue(pRank));
            showRankUpAuraFX(true);
            SoundManager.PlayUISFX(SoundsCollection.KEY.card_rank_up);
            SkillData newSkill = getNewSkill(pRank);
            if (newSkill != null)
            {
                mImgSkillIcon.transform.parent.SetActive(true);
                mImgSkillIcon.sprite = SpritesCollection.instance.GetSkillIcon(newSkill.getSkillIconName());
            }
            else
            {
                mImgSkillIcon.transform.parent.SetActive(false);
            }

            // These waits come after the highlight starts, so the bar bloom flashes only after the
            // icon's flash is under way.
            yield return new WaitForSeconds(0.25f);
            int leanId2 = FXController.SingleHightLight(mImgProcessBarBloom, 0.7f);
            mLeanIds.Add(leanId2);
            yield return new WaitForSeconds(0.35f);

            int nextTarget = mCharacterData.getNextTargetOfRank(pRank);
            updateRankInfo(nextTarget, nextTarget, pRank);
            mTxtBarValue.text = formatRank(pRank);
            updateProgress(0, nextTarget);
            yield return new WaitForSeconds(0.35f);
        }

        /// <summary>
        /// Shared by the tweens and the rank-up reset: value is the fractional card count; the text
        /// truncates it to an integer while the fill stays smooth.
        /// </summary>
        protected void updateProgress(double value, long target)
        {
            mTxtProcessValue.text = string.Format("{0}/{1}", (int)value, target);
            mImgProcessValue.fillAmount = (float)(value / target);
            // Feeding the truncated value makes the bar-run sound follow whole-card steps rather
            // than every tween frame.
            observedProgress.Value = (int)value;
        }

        /// <summary>
        /// Sets the icon, name, rank, bar and "cards to next rank" text from the data's current
        /// state, with no animation.
        /// </summary>
        private void updateInfo(CharacterData pData)
        {
            if (mImgIcon != null)
            {
                mImgIcon.sprite = pData.getUnlockedIcon();
            }
         
            mTxtName.text = pData.getName();
            int rank = pData.getCurrentRank();
            long collected = pData.getCardCollected();
            long nextTarget = pData.getNextTarget();
            mTxtBarValue.text = formatRank(rank);
            mImgProcessValue.fillAmount = pData.getCollectedProgress();
            mTxtProcessValue.text = string.Format("{0}/{1}", collected, nextTarget);
            updateRankInfo(collected, nextTarget, rank);
        }

        protected string getRankUpValue(int pRank)
        {
            // The cast binds to the power before the multiplication. Example: rank 3 gives 1.5^2 =
            // 2.25, truncated to 2, times 100 = 200; rank 2 gives 1.5 truncated to 1, so 100.
            return LogicGeneral.formatUnit(((int)Mathf.Pow(1.5f, pRank - 1) * 100).ToString(), 3);
        }

        protected void updateRankInfo(long currentCollected, long nextTarget, int currentRank)
        {
            // A difference of one or less, including zero when the target is just reached, selects
            // the singular "card" text.
            if (nextTarget - currentCollected <= 1)
            {
                // The target rank shown is 2 for an unowned character, matching the double step in
                // iEProcess; otherwise it is the next rank.
                mTxtDescription.text = string.Format(DESCRIPTION_1, nextTarget - currentCollected, formatRank(currentRank == 0 ? 2 : currentRank + 1));
            }
            else
            {
                mTxtDescription.text = string.Format(DESCRIPTION_2, nextTarget - currentCollected, formatRank(currentRank == 0 ? 2 : currentRank + 1));
            }
        }

        /// <summary>
        /// Example: 3 cards take 0.3 s; 10 cards would take 1.0 s but are capped at 0.6 s.
        /// </summary>
        private float getTimeTween(long value)
        {
            float time = value * 0.1f;
            if (time > 0.6f)
            {
                return 0.6f;
            }
            return time;
        }

        /// <summary>
        /// A daily offer slot sells at most 20 cards; the option amounts shrink to what is left,
        /// and prices come from the running buy count.
        /// </summary>
        private void updateCosts(int rarity)
        {
            if (mDailyOfferIndex < 0)
            {
                return;
            }

            DailyOfferGroup dog = GameData.getInstance().dailyOfferGroup;
            int count = dog.getCharacterBuyCount(mDailyOfferIndex);
            // Example: 15 already bought leaves 5, so option 1 sells 1 card priced from 15 to 16
            // and option 2 sells 5 cards priced from 15 to 20.
            int remainCount = 20 - count;
            if (remainCount > 0)
            {
                int amount1 = MAX_OPTION_1_QUANTITY > remainCount ? remainCount : MAX_OPTION_1_QUANTITY;
                int amount2 = MAX_OPTION_2_QUANTITY > remainCount ? remainCount : MAX_OPTION_2_QUANTITY;
                mTxtOption1.text = string.Format("Buy {0} card", amount1);
                mTxtOption2.text = string.Format("Buy {0} cards", amount2);
                mOption1Cost = LogicGeneral.calcDailyOfferCosts(rarity, count, count + amount1);
                mOption2Cost = LogicGeneral.calcDailyOfferCosts(rarity, count, count + amount2);
                mTxtOption1Price.text = mOption1Cost.ToString();
                mTxtOption2Price.text = mOption2Cost.ToString();
                checkPrice();
                mOption1Amount = amount1;
                mOption2Amount = amount2;
            }
            else
            {
                mTxtOption1.text = string.Format("Buy {0} card", 1);
                mTxtOption2.text = string.Format("Buy {0} cards", MAX_OPTION_2_QUANTITY);
                // When the slot is sold out, prices are shown as if buying past 20, and both
                // buttons are then marked unpayable.
                count = 20;
                mOption1Cost = LogicGeneral.calcDailyOfferCosts(rarity, count, count + 1);
                mOption2Cost = LogicGeneral.calcDailyOfferCosts(rarity, count, count + MAX_OPTION_2_QUANTITY);
                mTxtOption1Price.text = mOption1Cost.ToString();
                mTxtOption2Price.text = mOption2Cost.ToString();
                // Sold-out buttons are marked unpayable here instead of going through checkPrice,
                // whatever the gem balance.
                mPBtnOption1.SetPayable(false);
                mPBtnOption2.SetPayable(false);
                mOption1Amount = 1;
                mOption2Amount = MAX_OPTION_2_QUANTITY;
            }
        }

        /// <summary>
        /// Enables each option only when the current gem balance covers its cost.
        /// </summary>
        private void checkPrice()
        {
            CurrencyGroup cg = GameData.getInstance().getCurrencyGroup();
            mPBtnOption1.SetPayable(cg.canPayGem(BigNumberAlpha.Create(mOption1Cost)));
            mPBtnOption2.SetPayable(cg.canPayGem(BigNumberAlpha.Create(mOption2Cost)));
        }

        /// <summary>
        /// Ranks below 1 are displayed as 1.
        /// </summary>
        protected string formatRank(int rank)
        {
            return Utils.formatString("{0}", MathUtils.max(1, rank));
        }

        /// <summary>
        /// Closing is ignored while mIsProcessing is set.
        /// </summary>
        public override void hidePanel()
        {
            if (mIsProcessing)
            {
                return;
            }

            base.hidePanel();
        }

        /// <summary>
        /// Scans the first three skill slots and returns the first whose unlock rank equals pRank,
        /// or null if none unlocks at that rank.
        /// </summary>
        protected SkillData getNewSkill(int pRank)
        {
            HeroSkill heroSkill = mCharacterData.getSkillData();
            for (int i = 0; i < 3; i++)
            {
                SkillData sd = heroSkill.getSkillByIndex(i);
                int rank = sd.getRankToUnlock();
                if (rank == pRank)
                {
                    return sd;
                }
            }
            return null;
        }

        /// <summary>
        /// Fades the aura canvas group over 0.5 s; any previous aura tween is cancelled first so
        /// the two fades don't fight over alpha.
        /// </summary>
        protected void showRankUpAuraFX (bool pValue)
        {
            if (pValue)
            {
                // Already visible: fading in again would restart from alpha 0 and flicker.
                if (mRankUpAuraFX.gameObject.activeSelf)
                {
                    return;
                }
                mRankUpAuraFX.SetActive(true);
                LeanTween.cancel(leanIdAuraFX);
                leanIdAuraFX = LeanTween.value(0, 1, 0.5f).setOnUpdate((float val) => { mRankUpAuraFX.alpha = val; })
                .setOnComplete(()=> {
                }).id;
            }
            else
            {
                // On fade-out the object stays active until the tween completes, then it is
                // deactivated.
                if (!mRankUpAuraFX.gameObject.activeSelf)
                {
                    return;
                }
                LeanTween.cancel(leanIdAuraFX);
                leanIdAuraFX = LeanTween.value(1, 0, 0.5f).setOnUpdate((float val) => { mRankUpAuraFX.alpha = val; })
               .setOnComplete(() => {
                   mRankUpAuraFX.SetActive(false);
               }).id;
            }
        }
    }

    /// <summary>
    /// Uses a Spine model instead of the static icon: the skin follows the rank, and a white-fill
    /// material parameter flashes the model during rank-ups.
    /// </summary>
    public class PurchaseCharacterPopupV2 : PurchaseCharacterPopup
    {
        [SerializeField]
        SkeletonGraphic mAnimModel;

        private Material mFillableWhiteMat;
        private int mRankUpLeanId;
        /// <summary>
        /// The skin is named after the rank number; if the skeleton has no such skin, the current
        /// one stays.
        /// </summary>
        public void setSkin(int pRank)
        {
            if (mAnimModel.Skeleton.ContainSkin(pRank.ToString()))
            {
                mAnimModel.initialSkinName = pRank.ToString();
                mAnimModel.Initialize(true);
                mAnimModel.Skeleton.SetSkin(pRank.ToString());
            }
        }

        /// <summary>
        /// Loads the character's skeleton, gives it the white-fill material with _FillPhase reset
        /// to 0, starts the looping idle and applies the current rank's skin.
        /// </summary>
        internal override void setInfo(CharacterData pCharacterData, int pDailyOfferIndex)
        {
            base.setInfo(pCharacterData, pDailyOfferIndex);
            mAnimModel.skeletonDataAsset = AssetsCollection.instance.GetHeroAnimaAsset(pCharacterData.getId());
            mAnimModel.Initialize(true);
            mAnimModel.material = AssetsCollection.instance.fillableWhiteMat;
            mFillableWhiteMat = AssetsCollection.instance.fillableWhiteMat;
            // The fill phase is reset because a rank-up that was cut short can leave the model
            // white.
            mFillableWhiteMat.SetFloat("_FillPhase", 0);
            mAnimModel.Play("idle", true);
            setSkin(pCharacterData.getCurrentRank());
        }

        /// <summary>
        /// Runs for about 2.4 s: the model flashes white, the skin switches to the new rank and the
        /// stats and skill appear, then the white fades out, the bar resets and a one-shot idle2
        /// plays before idle resumes.
        /// </summary>
        protected override IEnumerator iEPlayRankUpFX(int pRank)
        {
            SoundManager.PlayUISFX(SoundsCollection.KEY.card_rank_up);
            LeanTween.cancel(mRankUpLeanId);
            // This tween is tracked in mRankUpLeanId and cancelled here before a new rank-up
            // starts it again.
            mRankUpLeanId = LeanTween.value(0, 1, 0.3f).setOnUpdate((float val) => { mFillableWhiteMat.SetFloat("_FillPhase", val); }).id;
            yield return new WaitForSeconds(0.2f);
            CanvasFX.playRankUpFX(mAnimModel.transform.position);
      
            yield return new WaitForSeconds(0.2f);
            // The skin swap happens while the model is fully white, so the change of look is
            // hidden by the flash.
            setSkin(pRank);
            showRankUpAuraFX(true);
            mRankUpInfo.SetActive(true);
            mTxtDescription.SetActive(false);
            mTxtRankUpAtk.text = string.Format("+{0}%", getRankUpValue(pRank));
            mTxtRankUpHP.text = string.Format("+{0}%", getRankUpValue(pRank));
       
            SoundManager.PlayUISFX(SoundsCollection.KEY.card_rank_up);
            SkillData newSkill = getNewSkill(pRank);
            if (newSkill != null)
            {
                mImgSkillIcon.transform.parent.SetActive(true);
                mImgSkillIcon.sprite = SpritesCollection.instance.GetSkillIcon(newSkill.getSkillIconName());
            }
            else
            {
                mImgSkillIcon.transform.parent.SetActive(false);
            }
            CanvasFX.playStarFX(mRankUpAuraFX.transform.position);

            // The 2 s fade back from white is kept in mLeanIds, so a new purchase can cancel it
            // through process.
            int _leanId = LeanTween.value(1, 0, 2f).setOnUpdate((float val) => { mFillableWhiteMat.SetFloat("_FillPhase", val); }).id;
            mLeanIds.Add(_leanId);
            _leanId = FXController.SingleHightLight(mImgProcessBarBloom, 0.7f);
            mLeanIds.Add(_leanId);
            yield return new WaitForSeconds(0.35f);
           
            

            int nextTarget = mCharacterData.getNextTargetOfRank(pRank);
            updateRankInfo(nextTarget, nextTarget, pRank);
            mTxtBarValue.text = formatRank(pRank);
            updateProgress(0, nextTarget);
            yield return new WaitForSeconds(1.15f);
            // When idle2 finishes, the callback loops idle again and fades the aura out.
            mAnimModel.Play("idle2", false, (Spine.TrackEntry e) =>
            {
                mAnimModel.Play("idle", true);
                showRankUpAuraFX(false);
            });
            yield return new WaitForSeconds(0.5f);
            // Applies the skin a second time after the animation change.
            setSkin(pRank);
        }
    }
}
