/*
 * Describes one reward to display: its type, amount, id, optional bonus and stage, plus internal
 * display state. The main constructor fills the public fields and starts the internal ones empty;
 * the copy constructor copies another instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using ralderix;
using Utilities.Common;

namespace IdleDefense
{
    [System.Serializable]
    public class RewardWillShow
    {
        /// <summary>
        /// The Header attributes only group these fields in the inspector; the class is
        /// Serializable so it can appear there.
        /// </summary>
        [UnityEngine.Header("Definitions")]
        public int rewardType;
        public float rewardAmount;
        public int rewardId;

        [UnityEngine.Header("Advanced Fields")]
        public float bonusAmount;
        public int stage;
        internal Dictionary<int, List<UnityEngine.Vector2>> itemDic;
        internal int preLevel;
        internal string preAmountStr;
        internal string rewardAmountStr;

        public RewardWillShow(int pRewardType, float pRewardAmount, int pRewardId, float pBonusAmount = 0, int pStage = 0)
        {
            rewardType = pRewardType;
            rewardAmount = pRewardAmount;
            rewardId = pRewardId;
            bonusAmount = pBonusAmount;
            stage = pStage;

            // Cached as text when constructed; later changes to rewardAmount do not update it.
            this.rewardAmountStr = this.rewardAmount.ToString();
            this.preLevel = 0;
            this.preAmountStr = string.Empty;
            this.itemDic = new Dictionary<int, List<UnityEngine.Vector2>>();
        }

        public RewardWillShow(RewardWillShow pOther)
        {
            rewardType = pOther.rewardType;
            rewardAmount = pOther.rewardAmount;
            rewardId = pOther.rewardId;
            bonusAmount = pOther.bonusAmount;
            stage = pOther.stage;

            // Rebuilt from the copied amount rather than taken from pOther.rewardAmountStr.
            this.rewardAmountStr = this.rewardAmount.ToString();
            this.preLevel = pOther.preLevel;
            this.preAmountStr = pOther.preAmountStr;
            // The copy shares the same dictionary instance as pOther, so changes through either
            // one show in both.
            this.itemDic = pOther.itemDic;
        }
    }
}
