/*
 * Drives the artifact screen: a grid of artifact cards split into a regular tab and a myth tab, a
 * reset button whose state follows the current stage, and a list of reset rewards. create must run
 * once before refresh, because it builds the card list and the reward pool, clones the reset and
 * attribute popups under the scene, and subscribes to stage changes; OnDestroy removes that
 * subscription. refresh keeps rows and cards around between calls: it adds rows when more are
 * needed and only hides the extra ones. It then fills every card with slot or myth data and
 * rebuilds the reward rows from pooled items.
 */
namespace IdleDefense
{
    using System.Collections.Generic;
    using Utilities.Common;
    using ralderix;
	using UnityEngine;
    using UnityEngine.UI;

	public class ArtifactView : MonoBehaviour
    {
        /// <summary>
        /// Both slot counts are divided by this to get row counts, and each new row is created with
        /// this many cards.
        /// </summary>
        private const int ITEMS_PER_ROW = 5;
        /// <summary>
        /// Least number of rows the regular tab shows, even when fewer slots exist.
        /// </summary>
        private const int DEFAULT_ROWS = 4;
        private const int MAX_RESET_REWARD_ROWS = 3;

        [Header("Prefabs")]
        public ArtifactRowList artifactRowList;
        public Button buttonReset;
        public RectTransform artifactContentPanel;
        public ArtifactInfoBoard artifactInfoBoard;
        [SerializeField] private ScrollRect mScrollView;

        [Header("* reset detail")]
        [SerializeField] private Text mResetNote;
        [SerializeField] private ResetDetailPopup mResetDetail;
        [SerializeField] private Image mImgResetButton;
        [SerializeField] private Transform mArtifactsRewardGrid;
        [SerializeField] private ArtifactReward mArtifactRewardPrefab;

        [Header("* attributes detail")]
        [SerializeField] private Button mBtnAttributesStatic;
        [SerializeField] private Text mTxtAttributesTotal;
        [SerializeField] private AttributesStaticPanel mAttributesStaticPanel;

        [Header("* tab")]
        public Button btnRegularArtifact;
        public Button btnMythArtifact;
        public Button btnRegularArtifactDisable;
        public Button btnMythArtifactDisable;
        /// <summary>
        /// mCurrentTab starts at 0, which is TAB_NORMAL, so the regular tab is shown until the myth
        /// tab is picked.
        /// </summary>
        public const int TAB_NORMAL = 0, TAB_MYTH = 1;
        private int mCurrentTab;

        /// <summary>
        /// Holds every card of every row ever created, in row order, so list index i is also slot
        /// index i; cards in hidden rows stay in the list.
        /// </summary>
        private List<ArtifactCard> mArtifactCardList;
        /// <summary>
        /// Pool for reward rows; create puts the serialized prefab in as element 0, and refresh
        /// clones element 0 as the template for each row.
        /// </summary>
        private List<ArtifactReward> mArtifactRewards = new List<ArtifactReward>();

        private BigPopUpScene mScene;

        private void OnEnable()
        {
            // Scrolls the card content back to the top each time the view is shown.
            artifactContentPanel.SetY(0);

            // reset
            if (GameManager.instance.currentStage >= LogicGeneral.calcStage(399))
            {
                mResetNote.enabled = false;
                buttonReset.enabled = true;
                mImgResetButton.sprite = SpritesCollection.instance.GetCommonIcon("btnGreenBig");
                // The button outline color is switched together with its sprite, so enabled and
                // disabled looks stay matched.
                mImgResetButton.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("10581DFF");
            }
            else
            {
                mResetNote.enabled = true;
                buttonReset.enabled = false;
                mImgResetButton.sprite = SpritesCollection.instance.GetCommonIcon("btnGreenBigDisable");
                mImgResetButton.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("363636FF");
            }
        }

        private void OnDisable()
        {
            mAttributesStaticPanel.hidePanel();
            mResetDetail.hidePanel();
        }

        private void OnDestroy()
        {
            // Removes the listener added in create so the stage event no longer reaches this view
            // once it is gone.
            RGame.removeListener<StageChangeEvent>(onStageChanged);
        }

        public void create(BigPopUpScene pScene)
        {
            mScene = pScene;
            mArtifactCardList = new List<ArtifactCard>();

            // *** reset
            mArtifactRewards.Add(mArtifactRewardPrefab);
            // Releases the pool right after the template is added, which is the same call refresh
            // makes before obtaining new rows.
            ComponentExtension.Free<ArtifactReward>(mArtifactRewards);
            RGame.addListener<StageChangeEvent>(onStageChanged);
            buttonReset.onClick.AddListener(btnReset_pressed);
            artifactInfoBoard.create();

            // Replaces the serialized reference with a copy parented to the scene, so every later
            // call uses the copy; the popup gets a reference back to this view.
            mResetDetail = Instantiate(mResetDetail, mScene.transform);
            mResetDetail.initialize();
            mResetDetail.setArtifactView(this);
            mResetDetail.SetActive(false);

            // attributes
            mBtnAttributesStatic.onClick.AddListener(btnAttributesStatic_Pressed);
            // Like the reset popup, the serialized reference is swapped for a clone under the
            // scene and starts hidden.
            mAttributesStaticPanel = Instantiate(mAttributesStaticPanel, mScene.transform);
            mAttributesStaticPanel.SetActive(false);

            // The note text is built from the same stage threshold that enables the reset button.
            mResetNote.text = string.Format("Available at stage {0}", LogicGeneral.calcStage(399) - 1);

            btnRegularArtifact.onClick.AddListener(setTabRegular);
            btnMythArtifact.onClick.AddListener(setTabMyth);

            // The grey buttons switch tabs as well, so a press works whichever look a tab
            // currently has.
            btnRegularArtifactDisable.onClick.AddListener(setTabRegular);
            btnMythArtifactDisable.onClick.AddListener(setTabMyth);
        }

        public void setTabRegular()
        {
            mCurrentTab = TAB_NORMAL;
            refresh();
        }

        private void setTabMyth()
        {
            mCurrentTab = TAB_MYTH;
            refresh();
        }

        #region buttons

        private void onStageChanged(StageChangeEvent e)
        {
            // this == null is Unity's check for a destroyed object, since the event can still
            // arrive after destruction; a hidden view is skipped and rechecked in OnEnable.
            if (this == null || !base.isActiveAndEnabled)
            {
                return;
            }

            if (GameManager.instance.currentStage >= LogicGeneral.calcStage(399))
            {
                mResetNote.enabled = false;
                buttonReset.enabled = true;
                mImgResetButton.sprite = SpritesCollection.instance.GetCommonIcon("btnGreenBig");
                mImgResetButton.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("10581DFF");
            }
            else
            {
                mResetNote.enabled = true;
                buttonReset.enabled = false;
                mImgResetButton.sprite = SpritesCollection.instance.GetCommonIcon("btnGreenBigDisable");
                mImgResetButton.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("363636FF");
            }
        }

        private void btnReset_pressed()
        {
            // The popup is activated before show is called on it.
            mResetDetail.SetActive(true);
            mResetDetail.show();
        }

        /// <summary>
        /// Closes both child popups first, because they live under the scene and not under this
        /// view.
        /// </summary>
        public void hideScene()
        {
            mAttributesStaticPanel.hidePanel();
            mResetDetail.hidePanel();
            mScene.hideScene();
        }

        #endregion
        internal ResetDetailPopup getResetDetailPanel()
        {
            return mResetDetail;
        }
        public void refresh()
        {
            var gameData = GameData.getInstance();

            var artifactGroup = gameData.getArtifactGroup();

            // The myth tab counts as available only if a myth artifact exists at index 0;
            // otherwise the view falls back to the regular tab.
            bool hasMythData = artifactGroup.getMythArtifactByIndex(0) != null;

            if (!hasMythData) mCurrentTab = TAB_NORMAL;

            // Each tab has a bright and a grey button: the current tab shows its bright one and
            // the other tab its grey one, and both myth buttons stay hidden without myth data.
            UIHelper.setVisible(btnMythArtifact, mCurrentTab == TAB_MYTH && hasMythData);
            UIHelper.setVisible(btnRegularArtifactDisable, mCurrentTab == TAB_MYTH);

            UIHelper.setVisible(btnRegularArtifact, mCurrentTab == TAB_NORMAL);
            UIHelper.setVisible(btnMythArtifactDisable, mCurrentTab == TAB_NORMAL && hasMythData);

            artifactInfoBoard.hideBoard();

            // The myth tab always uses two rows; only the regular tab computes its row count.
            int artifactRowCount = 2;

            if (mCurrentTab == TAB_NORMAL)
            {
                var totalSlot = artifactGroup.getTotalSlots();

                // One row more than the rows the slots fill, capped by the maximum slots and
                // raised to DEFAULT_ROWS. Example: 12 slots give 12/5 = 2, plus 1 is 3, raised to
                // 4; 23 slots give 5 rows, cut to 4 if the maximum is 20.
                int numRow = MathUtils.floorToInt(totalSlot / ITEMS_PER_ROW) + 1;

                if (numRow > artifactGroup.getMaxArtifactSlot() / ITEMS_PER_ROW)
                {
                    numRow = artifactGroup.getMaxArtifactSlot() / ITEMS_PER_ROW;
                }

                if (numRow < DEFAULT_ROWS)
                {
                    numRow = DEFAULT_ROWS;
                }

                artifactRowCount = numRow;
            }

            // setup rows & cards
            int rowCount = artifactContentPanel.childCount;
            // Rows are created only when too few exist, and their cards are added to
            // mArtifactCardList with the info callback attached; extra rows are hidden, never
            // destroyed.
            if (rowCount < artifactRowCount)
            { // more rows
                for (int i = rowCount; i < artifactRowCount; ++i)
                {
                    var newRow = UIHelper.instantiate(artifactRowList, artifactContentPanel).create(this, ITEMS_PER_ROW);
                    var cards = newRow.getCardsArray();
                    for (int j = 0; j < cards.Length; ++j)
                    {
                        mArtifactCardList.Add(cards[j]);
                        cards[j].setShowInfoOnclick(showArtifactInfo);
                    }
                }
            }
            else
            { // less rows
                for (int i = artifactRowCount; i < rowCount; ++i)
                {
                    UIHelper.setVisible(artifactContentPanel.transform.GetChild(i), false);
                }
            }
            //显示rows的数量
            for (int i = 0; i < artifactRowCount; ++i)
            {
                UIHelper.setVisible(artifactContentPanel.transform.GetChild(i), true);
            }

            // seting slot data
            var cardSize = mArtifactCardList.Count;

            switch (mCurrentTab)
            {
                case TAB_NORMAL:
                    for (int i = 0; i < cardSize; ++i)
                    {
                        var card = mArtifactCardList[i];
                        card.setSlot(i, artifactGroup);
                    }
                    break;
                case TAB_MYTH:
                    for (int i = 0; i < cardSize; ++i)
                    {
                        var card = mArtifactCardList[i];
                        // Index i can run past the existing myth artifacts; each card gets
                        // whatever the group returns for its index.
                        card.setMythData(artifactGroup.getMythArtifactByIndex(i));
                    }
                    break;
            }

            // *** process reset
            ComponentExtension.Free<ArtifactReward>(mArtifactRewards);
            // Rebuilds three reward rows in a fixed order: the rune value for the stage, the bonus
            // runes, and one power-up.
            int wave = gameData.getGamePlayGroup().getCurrentWave();
            int currentStage = GameManager.instance.currentStage;
            //get the missing rune at current stage
            float totalMissingRune = LogicGeneral.calcRunePoint(wave, 0f);
            // Base rune value is computed with a bonus of 0, and the bonus row takes the
            // difference made by the rune-bonus attribute. Example: base 100 and 130 with the
            // bonus gives 30, and the saved rune is added to that.
            float currentMissingRune = LogicGeneral.calcRunePoint(wave, artifactGroup.getAlliesArtifactBonus().getAttribute(Id.Val01_RunePointPlus)) - totalMissingRune;

            long previousMissingRune = gameData.rewardGroup.getSavedRune();

            ArtifactReward item;

            // Current stage missing rune.
            item = ComponentExtension.Obtain<ArtifactReward>(mArtifactRewards, mArtifactRewards[0].gameObject, mArtifactsRewardGrid);
            item.setReward(Utils.formatString("Stage {0}", currentStage), totalMissingRune, SpritesCollection.instance.GetCommonIcon("iconFoodSmall"));
            item.SetActive(true);
            item.transform.Reset();

            // Bonus missing rune %
            item = ComponentExtension.Obtain<ArtifactReward>(mArtifactRewards, mArtifactRewards[0].gameObject, mArtifactsRewardGrid);
            item.setReward("Bonus", currentMissingRune + previousMissingRune, SpritesCollection.instance.GetCommonIcon("iconFoodSmall"));
            item.SetActive(true);
            item.transform.Reset();

            // Powerup
            PowerUpData powerUpData = gameData.getPowerUpGroup().getPowerUpById((int)PowerUpGroup.Type.Front); // id = 4
            item = ComponentExtension.Obtain<ArtifactReward>(mArtifactRewards, mArtifactRewards[0].gameObject, mArtifactsRewardGrid);
            // The power-up row always shows a quantity of 1, with the icon of the Front power-up.
            item.setReward("Power Up", 1f, powerUpData.getIcon());
            item.SetActive(true);
            item.transform.Reset();
        }

        private void showArtifactInfo(ArtifactCard pCard)
        {
            ArtifactData artifactData = pCard.getData();
            // A myth artifact whose reroll count is 0 opens no info board and causes no scrolling.
            if (artifactData != null && artifactData.isMyth() && artifactData.getRerollTimes() == 0) return;
            artifactInfoBoard.showInfo(pCard);

            // move content so the card is fully visible
            WaitUtil.Start(0.05f, (float pAlpha) =>
            {
                ArtifactRowList rowCard = pCard.getRowParent();
                var rowCardRT = rowCard.GetComponent<RectTransform>();
                // Treats the row's anchored y as its center and measures downward from the content
                // top. Example: y = -150 and height 100 give a top of 100 and a bottom of 200.
                float rowTopInCont = -(rowCardRT.anchoredPosition.y + rowCardRT.rect.height * 0.5f);
                float rowBottomInCont = rowTopInCont + rowCardRT.rect.height;

                float viewHeight = (mScrollView.content.parent.GetComponent<RectTransform>()).rect.height;

                // The content's anchored y grows as it scrolls up, so it equals the view top in
                // content space. Example: y 0 and view height 150 put the view bottom at 150; a
                // row ending at 200 moves the content by 50.
                float viewTopInCont = mScrollView.content.anchoredPosition.y;
                float viewBottomInCont = viewTopInCont + viewHeight;

                // Only rows that run past the bottom are handled; a row above the view is left
                // where it is.
                if (rowBottomInCont > viewBottomInCont)
                {
                    float distance = rowBottomInCont - viewBottomInCont;
                    mScrollView.content.SetY(mScrollView.content.anchoredPosition.y + distance);
                    // Stops any leftover scroll inertia so it cannot move the content away from
                    // the new position.
                    mScrollView.StopMovement();
                }
            });
        }



        

        /// <summary>
        /// Get first artifact card
        /// </summary>
        public ArtifactCard getFistArtifactCard()
        {
            // Returns null until refresh has created at least one row.
            if(mArtifactCardList.Count > 0)
            {
                return mArtifactCardList[0];
            }
            return null;
        }

        private void btnAttributesStatic_Pressed()
        {
            // The panel rebuilds its lines in its own OnEnable, so activating it is enough to
            // refresh it.
            mAttributesStaticPanel.SetActive(true);
        }

        public void LockScrollView(bool pValue)
        {
            // Passing true turns off vertical scrolling; false turns it back on.
            mScrollView.vertical = !pValue;
        }
    }
}
