/*
 * Runs a hold-to-upgrade button for one ally's CharacterData. It displays level, cost, damage, HP
 * and milestone progress, and enables the button only when the cost is affordable. A press pays
 * once immediately. onManagedUpdate, called each frame, then repeats payments with an interval
 * that shrinks as the hold goes on.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using Utilities.Common;

namespace IdleDefense {
	public class ButtonUpgradeAllies : MonoBehaviour {

        /// <summary>
        /// The repeat interval starts at 0.75 seconds and shrinks by 2 seconds per second held,
        /// with a floor of 0.1.
        /// </summary>
        private const float HOLD_INTERVAL_START = 0.75f;
        private const float HOLD_INTERVAL_ACCEL = 2.0f;
        private const float HOLD_INTERVAL_MIN = 0.1f;
                         
        public Text cost;
        public Text levelText;
        public Text dmgPerSeconds;
        public Text hp;
        public Image characterImage;
        public RectTransform milestoneProgressHub;
        public RectTransform milestoneProgress;
        public ToggleTransform buttonUpgradeView;

		private GameManager mGameManager;
		private CharacterData mData;
        private bool mTouchDown;
        private float mTouchSecondsElapsed;
        private float mTotalHoldSeconds;
        private bool mEnableButton;

		public void setUp(GameManager pGameManager) {
			this.mGameManager = pGameManager;
            mEnableButton = false;
		}

		public void equipData(CharacterData pData) {
            mData = pData;
            // Null data returns before touching the display, so the previous widgets stay as they
            // were.
            if (mData == null) {
                return;
            }

            Sprite pIcon = mData.getIcon();
            characterImage.sprite = pIcon;
            characterImage.SetActive(pIcon != null);
            updateInfo();
		}

        /// <summary>
        /// Pays the current cost from CharacterData, and refreshes only when payGold reports
        /// success.
        /// </summary>
        private void upgrade() {
            if (mData != null) {
                BigNumberAlpha pCost = mData.getUpgradeCost();
                if (GameData.getInstance().getCurrencyGroup().payGold(pCost)) {
                    updateInfo();
                }
            }
        }

        private void updateInfo() {
            bool pHasData = mData != null;
            levelText.gameObject.SetActive(pHasData);
            cost.gameObject.SetActive(pHasData);
            dmgPerSeconds.gameObject.SetActive(pHasData);
            milestoneProgress.gameObject.SetActive(pHasData);
            characterImage.gameObject.SetActive(pHasData);
            mEnableButton = pHasData;
            if (pHasData) {
                int pLevel = mData.getLevel();
                UIHelper.setText(levelText, Utils.formatString("{0}", pLevel));
                UIHelper.setText(cost, mData.getUpgradeCost().GetKKKString());
                UIHelper.setText(dmgPerSeconds, mData.getBiggestDamage().GetKKKString());
                UIHelper.setText(hp, mData.getHp().GetKKKString());

                // Level 17 gives 7 / 10, so the milestone bar spans 70 percent of the hub width.
                float pRatio = ((float) (pLevel % 10) * 1f) / 10.0f;
                Vector2 pSize = milestoneProgress.sizeDelta;
                milestoneProgress.sizeDelta = new Vector2(pRatio * milestoneProgressHub.sizeDelta.x, pSize.y);
            }
            updateButtonState();
        }

        /// <summary>
        /// Disables first, then re-enables the button and its toggle view only when gold covers the
        /// current cost.
        /// </summary>
        public void updateButtonState() {

            mEnableButton = false;
            buttonUpgradeView.onValueChanged(false);

            if (mData != null) {
                bool pEnable = GameData.getInstance().getCurrencyGroup().canPayGold(mData.getUpgradeCost());
                mEnableButton = pEnable;
                buttonUpgradeView.onValueChanged(pEnable);
            }


        }

		public void onPointerDown() {
            if (mEnableButton) {
                mTouchDown = true;
                upgrade();
                mTouchSecondsElapsed = 0.0f;
                mTotalHoldSeconds = 0.0f;
            }
		}

        public void onPointerUp() {
            mTouchDown = false;
        }

		public void onManagedUpdate(float pSecondsElapsed) {
            if (mEnableButton && mTouchDown) {
                mTotalHoldSeconds += pSecondsElapsed;
                // After 0.2 seconds held, the interval is 0.75 - 0.4 = 0.35. From 0.325 seconds on
                // it stays at 0.1, so payments repeat every 0.1 seconds, and leftover time carries
                // over by subtraction.
                float pConstantInterval = HOLD_INTERVAL_START - (HOLD_INTERVAL_ACCEL * mTotalHoldSeconds);
                if (pConstantInterval < HOLD_INTERVAL_MIN) {
                    pConstantInterval = HOLD_INTERVAL_MIN;
                }
                mTouchSecondsElapsed += pSecondsElapsed;

                if (mTouchSecondsElapsed > pConstantInterval) {
                    mTouchSecondsElapsed -= pConstantInterval;
                    upgrade();
                }
            }
		}
	}
}
