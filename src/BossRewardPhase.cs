/*
 * Places one reward marker along a boss HP bar and shows its mark once the boss has lost enough HP
 * to reach that marker's stage.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
    public class BossRewardPhase : MonoBehaviour
    {
        private const float FIXED_MAX_HP_BAR = 0.907f;

        [SerializeField]
        private Image mImgIconReward;

        [SerializeField]
        private Image mImgMark;

        /// <summary>
        /// Example: stage 10 on a 500-wide bar gives 10/25 = 0.4, so X = 0.4 × 500 × 0.907 = 181.4.
        /// The mark shows once 100 − pHPProgress ≥ 40, which means pHPProgress ≤ 60.
        /// </summary>
        internal void setInfo(RewardWillShow pReward, float pBarWidth, float pHPProgress)
        {
            Sprite rewardIcon = LogicGeneral.getRewardIcon(pReward.rewardType, pReward.rewardId);
            mImgIconReward.sprite = rewardIcon;
            float num = (float)pReward.stage / 25f;
            RectTransform component = GetComponent<RectTransform>();
            component.SetX(num * pBarWidth * 0.907f);
            mImgMark.SetActive(100f - pHPProgress >= num * 100f);
        }
    }
}
