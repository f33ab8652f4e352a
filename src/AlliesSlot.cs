/*
 * Drives one ally's card in the allies panel. It shows level, damage, HP, upgrade cost and a
 * milestone bar from CharacterData, handles hold-to-upgrade and the ally's skill button, and fades
 * a skill progress overlay. setUp must run first: it stores the GameManager used after upgrades
 * and subscribes to gold changes, which re-evaluate whether upgrading is enabled. equipData sets
 * the data and rolls the next upgrade cost. equipSkill then attaches the live character, and it
 * does nothing until data exists. A host calls onManagedUpdate each frame to run hold repeats,
 * auto upgrade, auto skill, the spawn cooldown display and fades.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ralderix;


namespace IdleDefense {
	public class AlliesSlot : MonoBehaviour {

		/// <summary>
		/// Alpha bytes for the skill progress overlay: 150 while the fill is above zero and drawn
		/// black, 200 when the fill is zero and drawn white.
		/// </summary>
		private const byte BLACK_OPACITY = 150;
		private const byte WHITE_OPACITY = 200;

        /// <summary>
        /// Hold-to-upgrade timing: the repeat interval starts at 0.75 seconds and shrinks by 2
        /// seconds per second held, down to 0.1. After 3 seconds of holding, every frame buys as
        /// many levels as gold allows.
        /// </summary>
        private const float HOLD_INTERVAL_START = 0.75f;
        private const float HOLD_INTERVAL_ACCEL = 2.0f;
        private const float HOLD_INTERVAL_MIN = 0.1f;
        private const float ALL_IN_SECONDS = 3.0f;

        /// <summary>
        /// Invoked after every successful upgrade, once the new level is saved and the display
        /// refreshed.
        /// </summary>
        public UnityAction onJustUpgraded;

        [Header("Base Info")]
        public Text levelText;
        public Text dmgPerSeconds;
        public Text hp;
        public Image characterImage;
        public RectTransform milestoneProgressHub;
        public RectTransform milestoneProgress;
        public RectTransform selfBorder;
        public RectTransform border;
        public Transform upgradeButton;
        public Transform skillButton;
        public Transform upgradeHub;

        [Header("Upgrade Info")]
        public Text cost;
        public ToggleTransform buttonUpgradeView;

        [Header("Skill Info")]
        public Image skillProgress;
        public RectTransform progressTransform;
        public GameObject notification;

        private GameCharacterController mCharacter;
        private float mLastFillPercentage;
        private AlliesEquipSlot mAlliesSlot;
        private bool mUpdateSpawnCoolDown;
        private GameManager mGameManager;
        private CharacterData mData;
        private bool mTouchDown;
        /// <summary>
        /// mTouchSecondsElapsed counts toward the next repeat. mTotalHoldSeconds measures the whole
        /// hold and drives both the shrinking interval and the all-in threshold.
        /// </summary>
        private float mTouchSecondsElapsed;
        private float mTotalHoldSeconds;
        /// <summary>
        /// Whether upgrading is currently affordable or free; updateButtonState sets the final
        /// value, and it gates both pointer and per-frame upgrades.
        /// </summary>
        private bool mEnableUpgrade;

        private float mSkillHoldingSeconds;
        private bool mSkillHolding;
        private SkillRangeViewer mSkillRangeViewer;
        [SerializeField]
        private Image mImgUpgrade;
        [SerializeField]
        private Sprite mSpriteMilestoneUpgradeBtn;
        [SerializeField]
        private Sprite mSpriteUpgradeBtn;

		public AlliesSlot setSkillRangeView(SkillRangeViewer pSkillRangeView) {
            this.mSkillRangeViewer = pSkillRangeView;
            return this;
		}
        public CharacterData getCharacterData() {
            return mData;
        }
        public bool isCanUpgrade()
        {
            return mEnableUpgrade;
        }

        /// <summary>
        /// State for fading the progress image's alpha from mFromAlpha to zero over half a second,
        /// started when the skill fill reaches zero.
        /// </summary>
        private bool mFading;
        private float mFadingSecondsElapsed;
        private float mFromAlpha;

        private Image mProgressImage;
        /// <summary>
        /// Looks up the Image on progressTransform once and caches it for the fade.
        /// </summary>
        private Image getProgressImage()
        {
            if (mProgressImage == null) 
            {
                mProgressImage = progressTransform.GetComponent<Image>();
            }
            return mProgressImage;
        }

        void OnDestroy()
        {
            // Pairs with the subscription made in setUp.
            RGame.removeListener<GoldChangeEvent>(onGoldChanged);
        }

        public void setUp(GameManager pGameManager) {

            mGameManager = pGameManager;
            mEnableUpgrade = false;
            notification.SetActive(false);
            RGame.addListener<GoldChangeEvent>(onGoldChanged);
        }

        public void equipData(CharacterData pData) {
            // The cost is rolled again only when different, non-null data arrives, so re-equipping
            // the same data keeps the current free-upgrade roll.
            bool pNeedCalc = pData != null && mData != pData; 

            mData = pData;
            if (mData != null) {
                if (pNeedCalc)
                {
                    calcUpgradeCost(mData.getLevel());
                }
                characterImage.sprite = mData.getIcon();
                characterImage.material = null;
            }
            // Runs even for null data, which hides the info widgets and disables upgrading.
            updateInfo();
		}

        public void equipSkill(AlliesEquipSlot pAlliesSlot, 
                               GameCharacterController pCharacter) {
            
            // Needs equipData to have run first; without data the slot keeps its previous
            // visibility and character.
            if (mData == null) {
                return;
            }
            mAlliesSlot = pAlliesSlot;

            // Despite the name, this is true when a character is supplied, and the slot is shown
            // only then.
            bool pEmptySlot = pCharacter != null;
            UIHelper.setVisible(this, pEmptySlot);

            if (pEmptySlot) {
                this.mCharacter = pCharacter;
                characterImage.sprite = mData.getIcon();
                characterImage.material = null;
                SkillController pController = mCharacter.getSkillController();
                if (pController != null) {
                    // From here on, the skill controller pushes its fill percentage into
                    // updateSkillProgress.
                    pController.setSkillProgressUpdate(updateSkillProgress);
                }
                updateSkillProgress(1.0f);
            } else {
                mCharacter = null;
            }
        }    

        void updateSkillProgress(float pFillPercentage) {
            // Skips all work when the fill value repeats, so calling this every frame stays cheap.
            if (mLastFillPercentage != pFillPercentage) {
                mLastFillPercentage = pFillPercentage;
                skillProgress.fillAmount = mLastFillPercentage;
                bool pHasPercentage = mLastFillPercentage > 0.0f;

                // A fill above zero gives a black overlay at alpha 150. A fill of zero gives white
                // at alpha 200, resets the fill to full and starts the half-second fade of the
                // progress image, which onManagedUpdate carries out.
                byte pAlpha = pHasPercentage ? BLACK_OPACITY : WHITE_OPACITY;
                if (skillProgress.color.a != pAlpha) {
                    byte pValue = (byte)(pHasPercentage ? 0 : 255);
                    skillProgress.color = new Color32(pValue, pValue, pValue, pAlpha);
                    if (!pHasPercentage) {
                        skillProgress.fillAmount = 1.0f;
                        mFading = true;
                        mFromAlpha = getProgressImage().color.a;
                        mFadingSecondsElapsed = 0.0f;
                    }
                }
            }
        }


		public void onManagedUpdate(float pSecondsElapsed) {
            if (mEnableUpgrade)
            {
                if (mTouchDown || GameProperties.getInstance().isAutoUpgrade())
                {
                    mTotalHoldSeconds += pSecondsElapsed;
                    // After 0.1 seconds held, the interval is 0.75 - 0.2 = 0.55. By 0.325 seconds
                    // it reaches the 0.1 floor, so upgrades then repeat every 0.1 seconds. Auto
                    // upgrade takes this path with no touch, and only onUpgradePointerDown resets
                    // mTotalHoldSeconds.
                    float pConstantInterval = HOLD_INTERVAL_START - (HOLD_INTERVAL_ACCEL * mTotalHoldSeconds);
                    if (pConstantInterval < HOLD_INTERVAL_MIN)
                    {
                        pConstantInterval = HOLD_INTERVAL_MIN;
                    }
                    mTouchSecondsElapsed += pSecondsElapsed;

                    bool pAllIn = mTotalHoldSeconds >= ALL_IN_SECONDS;
                    // Once all-in is reached, the condition holds on every frame, so each frame
                    // calls upgrade(true) regardless of the interval. Subtracting the interval
                    // keeps leftover time for the next repeat.
                    if (mTouchSecondsElapsed > pConstantInterval || pAllIn)
                    {
                        mTouchSecondsElapsed -= pConstantInterval;
                        upgrade(pAllIn);
                    }
                }
            }

            // While the ally waits to respawn, the overlay shows the remaining cooldown and the
            // portrait uses the grey material. The flag lets the first frame after respawn restore
            // a full overlay, once.
            if (mAlliesSlot != null && mAlliesSlot.needSpawn()) {
                updateSkillProgress(1.0f - mAlliesSlot.getCooldownProgress());
                mUpdateSpawnCoolDown = true;
                characterImage.material = AssetsCollection.instance.greyCoatMat;
            } else if (mUpdateSpawnCoolDown) {
                mUpdateSpawnCoolDown = false;
                updateSkillProgress(1.0f);
            }

            // Auto skill taps the skill button for the player whenever the skill can be cast.
            if (GameProperties.getInstance().isAutoSkill()) {
                doSkill();
            }

            // A press held for 0.5 seconds or more shows the active skill's range preview every
            // frame until release or exit.
            if (mSkillHolding) {
                mSkillHoldingSeconds += pSecondsElapsed;
                if(mSkillHoldingSeconds >= 0.5f && mSkillRangeViewer) {
                    SkillController pActiveSkill = mCharacter.getSkillController();
                    if(pActiveSkill) {
                        mSkillRangeViewer.showRange(pActiveSkill.getActiveSkill());
                    }
                }
            }

            if (mFading) {
                mFadingSecondsElapsed += pSecondsElapsed; 

                // Linear fade: at 0.25 seconds the ratio is 0.5, so alpha is halfway from
                // mFromAlpha to zero. At 0.5 seconds it reaches zero and fading stops.
                float pRatio = mFadingSecondsElapsed / 0.5f;
                if (pRatio >= 1.0f) {
                    pRatio = 1.0f;
                    mFading = false;
                }
                
                Image pImage = getProgressImage();;
                Color pColor = pImage.color;
                pImage.color = new Color(pColor.r, pColor.g, pColor.b, mFromAlpha + (pRatio * (0.0f - mFromAlpha)));
            }
		}

        private bool mUpgradeFree;
        /// <summary>
        /// Buys one level, or with pAllIn as many as gold allows, and pays the sum in one payGold
        /// call. On success it counts the daily quest, plays the sound, saves the level, rolls the
        /// next cost and refreshes.
        /// </summary>
        void upgrade(bool pAllIn) {
            if (mData != null) {
                int pCurLevel = mData.getLevel();
                // The current level's cost is zero when the last roll made this upgrade free.
                BigNumberAlpha pTotalCost = mUpgradeFree ? BigNumberAlpha.Create(0) : mData.calcUpgradeCost(pCurLevel);
                int pNewLevel = pCurLevel + 1;

                CurrencyGroup pCurrency = GameData.getInstance().getCurrencyGroup();
                if(pAllIn)
                {
                    BigNumberAlpha pLastCost = null;
                    // Adds next-level costs while the running total is affordable, then removes
                    // the last one, which broke affordability. Example with 100 gold and costs of
                    // 30 now, then 40 and 50: 30 fits; adding 40 gives 70, which fits; adding 50
                    // gives 120, which does not. Removing 50 pays 70 for two levels. Each
                    // calcUpgradeCost call here also re-rolls mUpgradeFree and may return zero.
                    while (pCurrency.canPayGold(pTotalCost))
                    {
                        pLastCost = calcUpgradeCost(pNewLevel);
                        pTotalCost += pLastCost;
                        pNewLevel += 1;
                    }
                    if (pLastCost != null)
                    {
                        pTotalCost -= pLastCost;
                        pNewLevel -= 1;
                    }
                }
                // If the loop never ran, only the single-level cost is offered to payGold.
                if (pCurrency.payGold(pTotalCost)) {
                    GameData.getInstance().objectiveGroup.addDailyQuestCount((int)Quest.KEY.UPGRADE, 1);
                    SoundManager.PlayUISFX(SoundsCollection.KEY.upgrade);
                    mData.setLevel(pNewLevel);
                    mData.save();
                    // Rolls the cost for the level after the new one, which sets mUpgradeFree for
                    // the next purchase and the FREE label.
                    calcUpgradeCost(pNewLevel);
                    updateInfo();
                    mGameManager.getGameScene().gameUI.playUpgradeFX(this.transform.position);
                    if(onJustUpgraded != null)
                        onJustUpgraded();
                }
            }
        }

        /// <summary>
        /// Shows or hides the info widgets by whether data exists and fills them from
        /// CharacterData. The mEnableUpgrade value set here is overwritten by updateButtonState.
        /// </summary>
        public void updateInfo() {
            bool pHasData = mData != null;
            levelText.gameObject.SetActive(pHasData);
            cost.gameObject.SetActive(pHasData);
            dmgPerSeconds.gameObject.SetActive(pHasData);
            milestoneProgress.gameObject.SetActive(pHasData);
            characterImage.gameObject.SetActive(pHasData);
            mEnableUpgrade = pHasData;
            if (pHasData) {
                int pLevel = mData.getLevel();
                UIHelper.setText(levelText, Utils.formatString("{0}", pLevel));
                UIHelper.setText(cost, mUpgradeFree ? "FREE" : mData.getUpgradeCost().GetKKKString());

                UIHelper.setText(dmgPerSeconds, mData.getBiggestAttackData().getDamage(false).GetKKKString());
                UIHelper.setText(hp, mData.getHp().GetKKKString());

                // Bar width is the level's position within its block of ten. Level 23 gives 3 / 10
                // = 0.3 of the hub width, and levels 20 and 30 give an empty bar.
                float pRatio = ((float)(pLevel % 10) * 1f) / 10.0f;
                Vector2 pSize = milestoneProgress.sizeDelta;
                milestoneProgress.sizeDelta = new Vector2(pRatio * milestoneProgressHub.sizeDelta.x, pSize.y);
            }
            updateButtonState();

            if (mData != null)
            {
                // When the next level is a multiple of ten, such as from level 9, the milestone
                // button sprite and an orange bar are used; otherwise the normal sprite and a
                // green bar.
                if ((mData.getLevel() + 1) % 10 == 0) // Check is milestone
                {
                    mImgUpgrade.sprite = mSpriteMilestoneUpgradeBtn;
                    ((Image)milestoneProgress.GetComponent<Image>()).color = Utils.hexToColor("FC6320FF"); 
                }
                else
                {
                    mImgUpgrade.sprite = mSpriteUpgradeBtn;
                    ((Image)milestoneProgress.GetComponent<Image>()).color = Utils.hexToColor("7BD13AFF");
                }
            }
        }

        /// <summary>
        /// Clears the enabled state and the toggle first, then enables both only when the upgrade
        /// is free or the current cost is affordable. The notification badge shows only when
        /// upgrading is possible and the upgrade hub is hidden.
        /// </summary>
        private void updateButtonState() {

            mEnableUpgrade = false;
            buttonUpgradeView.onValueChanged(false);

            if (mData != null) {
                bool pEnable = mUpgradeFree || GameData.getInstance().getCurrencyGroup().canPayGold(mData.getUpgradeCost());
                mEnableUpgrade = pEnable;
                buttonUpgradeView.onValueChanged(pEnable);
            }

            notification.SetActive(mEnableUpgrade && !upgradeHub.gameObject.activeSelf);
        }

		/// <summary>
		/// Starts timing a press only for a character that can be targeted; the range preview is
		/// hidden on every press.
		/// </summary>
		public void onSkillPointerDown() {
            if (mCharacter != null && mCharacter.canBeTarget()) {
                mSkillHolding = true;
                mSkillHoldingSeconds = 0.0f;
            }
            mSkillRangeViewer.hideRange();
        }

        /// <summary>
        /// Only a press that started on a targetable character casts on release.
        /// </summary>
        public void onSkillPointerUp() {
            if (mSkillHolding) {
                mSkillHolding = false;
                mSkillRangeViewer.hideRange();
                doSkill();
            }
        }
        
        /// <summary>
        /// Leaving the button cancels the press without casting.
        /// </summary>
        public void onSkillPointerExit(){
            mSkillHolding = false;
            mSkillRangeViewer.hideRange();
        }

        /// <summary>
        /// The first level is bought on the press itself. The timers reset afterwards, so repeats
        /// in onManagedUpdate count from this moment.
        /// </summary>
        public void onUpgradePointerDown() {
            if (mEnableUpgrade) {
                mTouchDown = true;
                upgrade(false);
                mTouchSecondsElapsed = 0.0f;
                mTotalHoldSeconds = 0.0f;
            }
        }

        public void onUpgradePointerUp() {
            mTouchDown = false;
        }

        /// <summary>
        /// After a successful manual cast, the allies artifact cooldown attribute is passed to
        /// MathUtils.randomChance with 100. When that passes, the skill cooldown is reset at once.
        /// </summary>
        void doSkill() {
            if (mCharacter != null) {
                bool pSuccess = mCharacter.doSkillManual();
                if (pSuccess) {
                    float pCooldownChance = GameData.getInstance().getArtifactGroup().getAlliesArtifactBonus().getAttribute((int)Property.KEY.ALLIES_SKILL_COOLDOWN_CHANCE);
                    if (MathUtils.randomChance(pCooldownChance, 100.0f)) {
                        mCharacter.resetSkillCoolDown(true);
                    }
                }
            }
        }

        /// <summary>
        /// Compact layout: 208-unit borders with the upgrade hub hidden. The badge mirrors
        /// mEnableUpgrade here to signal an affordable upgrade.
        /// </summary>
        public void switchToSkillState() {
            UIHelper.setVisible<Transform>(skillButton, true);
            UIHelper.setVisible<Transform>(upgradeButton, false);
            var sizeBorder = border.sizeDelta;
            border.sizeDelta = new Vector2(sizeBorder.x, 208);
            selfBorder.sizeDelta = new Vector2(sizeBorder.x, 208);
            UIHelper.setVisible<Transform>(upgradeHub, false);
            notification.SetActive(mEnableUpgrade);
        }

        /// <summary>
        /// Expanded layout: 340-unit borders with the upgrade hub visible, so the badge is turned
        /// off.
        /// </summary>
        public void switchToUpgradeState() {
            UIHelper.setVisible<Transform>(skillButton, true);
            UIHelper.setVisible<Transform>(upgradeButton, true);
            var sizeBorder = border.sizeDelta;
            border.sizeDelta = new Vector2(sizeBorder.x, 340);
            selfBorder.sizeDelta = new Vector2(sizeBorder.x, 340);       
            UIHelper.setVisible<Transform>(upgradeHub, true);
            notification.SetActive(false);
        }

        public void onGoldChanged(GoldChangeEvent pEvent) {
            // activeSelf checks only this object's own flag, so a slot under a hidden parent still
            // refreshes.
            if (!gameObject.activeSelf) {
                return;
            }
            updateButtonState();
        }

        /// <summary>
        /// Rolls whether the upgrade from pLevel is free and returns its cost. Upgrades that reach
        /// a multiple of ten are never free: pLevel 9 gives 10 % 10 == 0, so the full cost from
        /// CharacterData is returned and mUpgradeFree is cleared.
        /// </summary>
        private BigNumberAlpha calcUpgradeCost(int pLevel)
        {
            #region Feature free upgrade by chance
            float pFreeUpgradeBonus = GameData.getInstance().getArtifactGroup().getAlliesArtifactBonus().getAttribute((int)Property.KEY.FREE_UPGRADE_ALLIE_BY_CHANCE);

            if ((pLevel + 1) % 10 != 0 && MathUtils.randomChance(pFreeUpgradeBonus, 100.0f))
            {
                mUpgradeFree = true;
                return BigNumberAlpha.Create(0);
            }
            else
            {
                mUpgradeFree = false;
            #endregion
                return mData.calcUpgradeCost(pLevel);
            }
        }

	}
}
