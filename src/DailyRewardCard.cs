/*
 * Shows one day's check-in reward as a card and forwards presses to the owning DailyRewardPanel,
 * which rebuilds and binds each card through setShow. The checkmark follows the data's claimed
 * flag when bound and later turns on through the data's onClaimed callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense {
    public class DailyRewardCard : MonoBehaviour {
        [SerializeField]
        private Text mTxtDay;
        [SerializeField]
        private Text mTxtAmount;
        [SerializeField]
        private Image mImgRewardIcon;
        [SerializeField]
        private Image mImgCheckedIcon;
        [SerializeField]
        private Button mBtnFocus;

        private DailyRewardPanel mDailyRewardPanel;

        void Start() {
            // The listener is added once in Start, and it relies on setShow having stored the
            // panel before the first press.
            mBtnFocus.onClick.AddListener(btnFocus_Pressed);
        }

        public void setShow(DailyRewardData pDailyRewardData, DailyRewardPanel pDailyRewardPanel) {
            mDailyRewardPanel = pDailyRewardPanel;

            mTxtDay.text = "DAY" + pDailyRewardData.day;
            mTxtAmount.text = "x" + pDailyRewardData.rewardAmount;
            // The icon depends on both the reward type and its id.
            mImgRewardIcon.sprite = LogicGeneral.getRewardIcon(pDailyRewardData.rewardType, pDailyRewardData.rewardId);
            if (pDailyRewardData.claimed) {
                mImgCheckedIcon.SetActive(true);
            }
            else {
                mImgCheckedIcon.SetActive(false);
            }
            // Plain assignment replaces any callback set earlier, so the checkmark that lights up
            // on claim belongs to the card that bound this data most recently.
            pDailyRewardData.onClaimed = () => {
                mImgCheckedIcon.SetActive(true);
            };
        }

        private void btnFocus_Pressed() {
            // The panel enlarges this card and moves it to the end of the grid.
            mDailyRewardPanel.focusToGift(gameObject.transform);
        }
    }
}
