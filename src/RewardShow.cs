/*
 * Plain data holder grouping a reward's type, id, base amount and bonus amount.
 */
using UnityEngine;

namespace IdleDefense
{
    public class RewardShow
    {
        public int rewardType;
        public float rewardAmount;
        public float bonusAmount;
        public int rewardId;

        public RewardShow()
        {
        }
    }
}
