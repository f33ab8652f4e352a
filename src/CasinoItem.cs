/*
 * Shows one roulette reward slot: initialize stores the reward definition, its start angle and
 * index, and sets the icon and amount label. For offline-gold rewards the label is recomputed from
 * the reward amount on every enable.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Utilities.Common;
using ralderix;

namespace IdleDefense
{
    public class CasinoItem : MonoBehaviour
    {
        [SerializeField] private Image mImgIcon;
        [SerializeField] private Text mTxtValue;

        internal float startAngle;

        internal CasinoRewardDefinition rewardData;

        private int mIndex;

        internal BigNumberAlpha offlineGold;

        internal int itemId
        {
            get { return rewardData.id; }
        }

        internal void initialize(float angle, CasinoRewardDefinition pRouletteData, int pIndex)
        {
            startAngle = angle;
            rewardData = pRouletteData;
            mImgIcon.sprite = pRouletteData.getIcon();
            mIndex = pIndex;

            int rewardAmount = pRouletteData.rewardAmount;
            int rewardType = pRouletteData.rewardType;

            // The amount label is hidden when rewardAmount is zero or negative. Otherwise non-gold
            // rewards show a multiplier, so rewardAmount 3 gives "x3".
            if (rewardAmount > 0)
            {
                if (rewardType == (int)Define.RewardType.OfflineGold)
                {
                    refeshOfflneGoldValue();
                }
                else
                {
                    mTxtValue.gameObject.SetActive(true);
                    mTxtValue.text = "x" + rewardAmount;
                }
            }
            else
            {
                mTxtValue.gameObject.SetActive(false);
            }
        }

        void refeshOfflneGoldValue()
        {
            // rewardAmount is multiplied by 60 before the gold calculation, so an amount of 5
            // passes 300. A null result is shown as "0".
            offlineGold = LogicGeneral.calcOfflineGold(rewardData.rewardAmount * 60, -1, true);
            mTxtValue.text = offlineGold == null ? "0" : offlineGold.GetKKKString();
        }

        //To refresh offline gold values base on current passed time
        void OnEnable()
        {
            if (rewardData.rewardType == (int)Define.RewardType.OfflineGold)
            {
                refeshOfflneGoldValue();
            }
        }
    }
}
