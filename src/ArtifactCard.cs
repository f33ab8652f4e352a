/*
 * Shows one artifact slot as a card in one of four states: holding an artifact, an empty unlocked
 * slot whose next artifact costs runes, a slot that can be bought with gems, or a locked or hidden
 * slot. create links the card to its row and view and wires the buy button. setSlot or setMythData
 * then reset the card through showEmptyCard and fill it. Both record mCurrentState and mCost,
 * which upateCostView, onRuneChanged and buyArtifactOrSlot read later. A purchase goes through the
 * artifact or currency group and opens a popup, and the whole view refreshes when that popup
 * hides.
 */
namespace IdleDefense
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;
    using ralderix;
    using System;

    public class ArtifactCard : MonoBehaviour
    {
        /// <summary>
        /// mCurrentState holds one of these values; buyArtifactOrSlot and upateCostView branch on
        /// it.
        /// </summary>
        private const int STATE_DATA = 0;
        private const int STATE_OPEN = 1;
        private const int STATE_AVAIBLE_TO_PURCHASE = 2;
        private const int STATE_DISABLE = 3;

        public Image iconImage;
        public Transform buyNewHub;
        public Button buttonBuy;
        public Text costText;
        public Button button;
        public RectTransform selfTransform;

        private ArtifactData mArtifactData;
        private ArtifactView mArtifactView;
        private ArtifactRowList mRowParent;
        public HorizontalLayoutGroup starsGrid;
        public List<Image> stars;

        public Image currencyIcon;
        public Outline costTextOutline;

        public Image buttonImage;

        public Image background;
        public Image lockBg;
        public Image rarityBg;

        [HeaderAttribute("*settings*")]
        public Sprite runeIcon;
        public Sprite gemIcon;
        public Sprite unlockArtifactIcon;
        public Sprite purchaseSlotIcon;
        public Sprite lockArtifactIcon;

        private int mCurrentState;

        public GameObject mythRankShow;

        public Text txtMythRank;

        /// <summary>
        /// Cost shown on the buy button, set by setCost; it is in runes or gems depending on the
        /// state.
        /// </summary>
        private float mCost;

        /// <summary>
        /// Stores the cost and recolours the buy button by whether the current rune balance covers
        /// it.
        /// </summary>
        public void setCost(float pValue)
        {
            mCost = pValue;

            bool bCanPay = GameData.getInstance().getCurrencyGroup().canPayRune(mCost);
            buttonBuy.SwitchButtonColor(bCanPay);
        }

        /// <summary>
        /// Decides the card state from the slot index. For example, with 5 filled slots, a maximum
        /// of 8 and 2 milestone slots remaining, index 3 shows its artifact, index 5 is buyable
        /// with gems because 5 &lt; 8 - 2, and indices 6, 7 and 8 are hidden.
        /// </summary>
        public void setSlot(int pSlotIndex, ArtifactGroup pArtifactGroup)
        {
            // Resets every visual first, so each branch below only turns on what its state needs.
            showEmptyCard();

            int nArtifactLength = pArtifactGroup.getTotalSlots();

            if (pSlotIndex < nArtifactLength)
            {
                ArtifactData aData = pArtifactGroup.getArtifactByIndex(pSlotIndex);

                if (aData != null)
                {
                    mCurrentState = STATE_DATA;
                    mArtifactData = aData;
                    UIHelper.setSprite(iconImage, mArtifactData.getIcon());
                    UIHelper.setVisible(iconImage, true);

                    //set rarity for icon
                    UIHelper.setSprite(rarityBg, SpritesCollection.instance.GetArtifactRarityBgIcon(mArtifactData.getRarity()));
                    UIHelper.setVisible(rarityBg, true);

                    iconImage.preserveAspect = true;

                    // Myth artifacts show a level/max rank instead of stars.
                    if (!aData.isMyth())
                    {
                        displayStars2(mArtifactData.getStars());
                    }
                    else
                    {
                        // The rank badge appears only once the myth has a level and has been
                        // rolled at least once.
                        mythRankShow.SetActive(mArtifactData.getLevel() > 0 && mArtifactData.getRerollTimes()>0);
                        txtMythRank.text = string.Format("{0}/{1}", mArtifactData.getLevel(), mArtifactData.getInfoData().maxLevel);
                    }
                }
                else if (pSlotIndex > pArtifactGroup.getTotalArtifactUnlocked())
                {
                    mCurrentState = STATE_DISABLE;

                    UIHelper.setVisible(lockBg, false);
                    UIHelper.setVisible(buyNewHub, true);
                    UIHelper.setVisible(buttonBuy, false);
                    background.sprite = unlockArtifactIcon;
                }
                else
                {
                    // The first empty unlocked slot sells the next artifact for runes at the
                    // group's next-artifact cost.
                    mCurrentState = STATE_OPEN;
                    setCost(pArtifactGroup.getNextArtifactCost());
                    mArtifactData = null;
					UIHelper.setVisible (iconImage, false);
                    UIHelper.setVisible(buyNewHub, true);
                    // Cost text drops decimals through the "#" format before it is shortened by
                    // formatUnit.
                    UIHelper.setText(costText, LogicGeneral.formatUnit(mCost.ToString("#"), 3)); 
                    background.sprite = unlockArtifactIcon;
                    upateCostView(mCost);
                    displayStars2(0);
                    mythRankShow.SetActive(false);
                }
            }
            else if (pSlotIndex < pArtifactGroup.getMaxArtifactSlot())
            {
                // Only the first slot after the filled ones can be bought; later slots below the
                // maximum are hidden.
                if (pSlotIndex == nArtifactLength)
                {
                    // The last nRemainFromMilestone slots up to the maximum are locked because
                    // milestones grant them instead.
                    int nRemainFromMilestone = GameData.getInstance().objectiveGroup.getRemainArtifactFromMilestone();
                    if (pSlotIndex >= pArtifactGroup.getMaxArtifactSlot() - nRemainFromMilestone)
                    {
                        //for that milestone slots
                        mCurrentState = STATE_DISABLE;
                        mArtifactData = null;
                        UIHelper.setVisible(iconImage, false);
                        UIHelper.setVisible(buyNewHub, true);
                        UIHelper.setVisible(lockBg, false);
                        UIHelper.setVisible(buttonBuy, false);
                        background.sprite = lockArtifactIcon;
                        // Makes the card's own background image fully transparent so only the lock
                        // sprite shows; showEmptyCard restores full alpha.
                        GetComponent<Image>().color = new Color(1, 1, 1, 0);

                        displayStars2(0);
                        mythRankShow.SetActive(false);
                    }
                    else
                    {
                        mCurrentState = STATE_AVAIBLE_TO_PURCHASE;
                        setCost(pArtifactGroup.getSlotGemCost());
                        mArtifactData = null;
						UIHelper.setVisible (iconImage, false);
						UIHelper.setVisible(buyNewHub, true);
						UIHelper.setText (costText, LogicGeneral.formatUnit(mCost.ToString("#"), 3));
                        UIHelper.setVisible(lockBg, false);
                        background.sprite = purchaseSlotIcon;
                        GetComponent<Image>().color = new Color(1, 1, 1, 0);

                        upateCostView(mCost);
                        displayStars2(0);
                        mythRankShow.SetActive(false);
                    }
                    

                    
                }
                else
                {
                    mCurrentState = STATE_DISABLE;
                    UIHelper.setVisible(this, false);
                }
            }
            else
            {
                mCurrentState = STATE_DISABLE;
                UIHelper.setVisible(this, false);
            }
        }

        /// <summary>
        /// Fills the card with a given artifact. An artifact that has never been rolled is shown as
        /// a purchase offer at its upgrade cost instead of showing its icon.
        /// </summary>
        public void setMythData(ArtifactData pData)
        {
            showEmptyCard();

            mArtifactData = pData;

            if (mArtifactData != null)
            {
                mCurrentState = STATE_DATA;

                //set rarity for icon
                UIHelper.setSprite(rarityBg, SpritesCollection.instance.GetArtifactRarityBgIcon(mArtifactData.getRarity()));
                UIHelper.setVisible(rarityBg, true);
                
                if (!mArtifactData.isMyth())
                {
                    displayStars2(mArtifactData.getStars ());
                }
                else
                {
                    mythRankShow.SetActive(mArtifactData.getLevel()>0 && mArtifactData.getRerollTimes()>0);
                    txtMythRank.text = string.Format("{0}/{1}", mArtifactData.getLevel(), mArtifactData.getInfoData().maxLevel);
                }

                // A roll count of zero means the artifact is not owned yet, so the else branch
                // shows its price.
                if (mArtifactData.getRerollTimes() > 0)
                {
                    UIHelper.setSprite(iconImage, mArtifactData.getIcon());
                    UIHelper.setVisible(iconImage, true);
                    UIHelper.setVisible(buyNewHub, false);
                    iconImage.preserveAspect = true;
                }
                else
                {
                    setCost(mArtifactData.getUpgradeCost());
                    UIHelper.setVisible(iconImage, false);
                    UIHelper.setVisible(buyNewHub, true);
                    UIHelper.setText(costText, LogicGeneral.formatUnit(mCost.ToString("#"), 3));
                    background.sprite = unlockArtifactIcon;
                    UIHelper.setVisible(rarityBg, false);

                    upateCostView(mCost);
                }
            }
            else
            {
                // A null artifact hides the whole card.
                mCurrentState = STATE_DISABLE;
                UIHelper.setVisible(this, false);
            }
        }

        public ArtifactData getData()
        {
            return mArtifactData;
        }

        /// <summary>
        /// Removes earlier listeners so that calling this again replaces the click action instead
        /// of adding to it.
        /// </summary>
        public void setShowInfoOnclick(Action<ArtifactCard> pClickAtion)
        {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(delegate()
            {
                pClickAtion(this);
            });
        }

        public ArtifactRowList getRowParent()
        {
            return mRowParent;
        }

        /// <summary>
        /// The card listens for rune changes only while active, and OnDisable removes the listener.
        /// </summary>
        private void OnEnable()
        {
            RGame.addListener<RuneChangeEvent>(onRuneChanged);
        }

        private void OnDisable()
        {
            RGame.removeListener<RuneChangeEvent>(onRuneChanged);
        }

        /// <summary>
        /// Recolours the buy button whenever the rune balance changes, using the last stored cost.
        /// </summary>
        private void onRuneChanged(RuneChangeEvent e)
        {
            bool bCanPay = GameData.getInstance().getCurrencyGroup().canPayRune(mCost);
            buttonBuy.SwitchButtonColor(bCanPay);
        }

        /// <summary>
        /// Must run once before setSlot or setMythData, because the click handler and the row and
        /// view references are set up here.
        /// </summary>
        public ArtifactCard create(ArtifactRowList pRowParent, ArtifactView pArtifactView)
        {
            mRowParent = pRowParent;
            mArtifactView = pArtifactView;

            showEmptyCard();
            // Added once here. Unlike the info button, this listener is never cleared.
            buttonBuy.onClick.AddListener(buyArtifactOrSlot);

            return this;
        }

        /// <summary>
        /// Returns the card to a neutral visible state with no data, no stars, no rank and an
        /// opaque background.
        /// </summary>
        public void showEmptyCard()
        {
            mArtifactData = null;

            UIHelper.setVisible(this, true);
            UIHelper.setVisible(iconImage, false);
            UIHelper.setVisible(buyNewHub, false);
            UIHelper.setVisible(buttonBuy, true);
            UIHelper.setVisible(lockBg, true);
            UIHelper.setVisible(rarityBg, false);
            GetComponent<Image>().color = new Color(1, 1, 1, 1);

            displayStars2(0);
            mythRankShow.SetActive(false);
        }

        /// <summary>
        /// Acts by state. A gem slot buys a new slot. An unrolled myth is paid in runes and given
        /// its first roll at level 1. Every other case asks the group to unlock a new artifact.
        /// </summary>
        private void buyArtifactOrSlot()
        {
            GameData gameData = GameData.getInstance();
            ArtifactGroup group = gameData.getArtifactGroup();

            if (mCurrentState == STATE_AVAIBLE_TO_PURCHASE)
            {
                // The card refreshes only if the group reports that the slot purchase succeeded.
                if (group.purchaseNewSlot(gameData.getCurrencyGroup()))
                {
                    refresh();
                }
            }
            else if (mArtifactData != null && mArtifactData.isMyth() && mArtifactData.getRerollTimes() == 0)
            {
                // Nothing changes unless the rune payment succeeds.
                if (GameData.getInstance().getCurrencyGroup().payRune(mCost))
                {
                    mArtifactData.setRerollTimes(mArtifactData.getRerollTimes() + 1);
                    mArtifactData.setMythLevel(mArtifactData.getMythId(), 1);
                    MenuUI.instance.showPurchaseArtifactPanel(mArtifactData, transform.position);
                    // The handler unsubscribes itself when called, so each purchase refreshes the
                    // view once.
                    MenuUI.instance.purchaseArtifactPopup.onDidHideEvent += onPurchaseArtifatSceneDidHide;
                }
            }
            else
            {
                ArtifactData artifactData = group.unlockNewArtifact(gameData.getCurrencyGroup());
                // A null result means the unlock did not happen, so no popup is shown and no
                // achievement is counted.
                if (artifactData != null)
                {
                    MenuUI.instance.showPurchaseArtifactPanel(artifactData, transform.position);
                    MenuUI.instance.purchaseArtifactPopup.onDidHideEvent += onPurchaseArtifatSceneDidHide;

                    gameData.objectiveGroup.addAchievementCount(15, 1);
                }
            }
        }

        //this method will be call back by popup after hide to update UI
        private void onPurchaseArtifatSceneDidHide()
        {
            MenuUI.instance.purchaseArtifactPopup.onDidHideEvent -= onPurchaseArtifatSceneDidHide;
            mArtifactView.refresh();
        }

        public void refresh()
        {
            mArtifactView.refresh();
        }

        /// <summary>
        /// Picks the currency icon and button look: gems and canPayGem for a purchasable slot,
        /// runes and the rune balance in every other state. The buy button is enabled only when the
        /// cost can be paid.
        /// </summary>
        private void upateCostView(float pCost)
        {
            var c = GameData.getInstance().getCurrencyGroup();

            if (mCurrentState == STATE_AVAIBLE_TO_PURCHASE)
            {
                currencyIcon.sprite = gemIcon;
                currencyIcon.SetNativeSize();

                costText.color = Color.white;

                // The gem check wraps the float cost as a BigNumberAlpha.
                if (c.canPayGem(BigNumberAlpha.Create(pCost)))
                {
                    buttonBuy.enabled = true;
                    buttonImage.sprite = SpritesCollection.instance.GetCommonIcon("btnPurpleMedium2");
                    costTextOutline.effectColor = Utils.hexToColor("6A1370FF");
                }
                else
                {
                    buttonBuy.enabled = false;
                    buttonImage.sprite = SpritesCollection.instance.GetCommonIcon("btnGreenSmallDisable");
                    costTextOutline.effectColor = Utils.hexToColor("363636FF");
                }
            }
            else
            {
                currencyIcon.sprite = runeIcon;
                currencyIcon.SetNativeSize();

                costText.color = Utils.hexToColor("67E8FBFF");

                if (c.getCurrentRune() >= pCost)
                {
                    buttonBuy.enabled = true;
                    buttonImage.sprite = SpritesCollection.instance.GetCommonIcon("btnGreenSmall");
                    costTextOutline.effectColor = Utils.hexToColor("10581DFF");
                }
                else
                {
                    buttonBuy.enabled = false;
                    buttonImage.sprite = SpritesCollection.instance.GetCommonIcon("btnGreenSmallDisable");
                    costTextOutline.effectColor = Utils.hexToColor("363636FF");
                }
            }
        }

        /// <summary>
        /// Re-enables the layout group before PopulateStars15 lays out the star images.
        /// </summary>
        void displayStars2(int pNumberStar)
        {
            starsGrid.enabled = true;
            SpritesCollection.PopulateStars15(stars, pNumberStar, starsGrid);
        }

        public Button getBuyButton()
        {
            return buttonBuy;
        }
    }
}
