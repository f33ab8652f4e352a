/*
 * Defines the check-in reward kinds and two pairs of classes, each pairing a flat serializable row
 * with a DataGroup-backed record built by a static factory. DailyRewardData keeps one stored flag,
 * claimed, as child 0. Claim sets that flag once, saves, grants the reward and then calls
 * onClaimed. ChestRewardData splits '#'-separated strings from its row into int arrays and keeps a
 * stored buy count that starts at 1.
 */
using System;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class CheckinRewardKind
    {
        public const int FIRST_WEEK = 0;
        public const int WEEKLY = 1;
        public const int MONTHLY = 2;
        /// <summary>
        /// LOGIN and WEEK are aliases equal to FIRST_WEEK (0) and WEEKLY (1), so either name
        /// matches the same stored rewardKind.
        /// </summary>
        public const int LOGIN = FIRST_WEEK;
        public const int WEEK = WEEKLY;
    }
    
    [Serializable]
    public class DailyRewardDataParse
    {
        public int id;
        public int day;
        public int rewardKind;
        public int rewardType;
        public int rewardId;
        public float rewardAmount;
        public int idDescription;
        public string defaultDescription;
    }
    public class DailyRewardData : DataGroup
    {
        public Action onClaimed;
        
        public int day;
        public int rewardKind;
        public int rewardType;
        public int rewardId;
        public float rewardAmount;
        public int idDescription;
        public string defaultDescription;
        
        private BoolData mClaimed;

        public DailyRewardData(int pId) : base(pId)
        {
            // The claimed flag is child 0 of this group and starts false; it is the only value
            // here kept through the group, while the other fields are plain and filled by Create.
            mClaimed = addData(BoolData.create(0, false));
        }

        public bool claimed {
            get
            {
                return mClaimed.getValue();
            }
            set
            {
                mClaimed.setValue(value);
            }
        }

        public void Claim()
        {
            // This guard makes Claim idempotent: a second call returns before saving and before
            // the reward is granted again.
            if (claimed) return;
            claimed = true;
            // The flag is set and saved before the reward is granted and before onClaimed runs, so
            // listeners already see claimed as true.
            save();
            LogicGeneral.collectRewardsFixedFX(rewardType, rewardAmount, rewardId);
            if (onClaimed != null)
            {
                onClaimed();
            }
        }

        /// <summary>
        /// Copies every parsed field onto a new record whose group id is fromData.id; claimed is
        /// not touched here.
        /// </summary>
        public static DailyRewardData Create(DailyRewardDataParse fromData)
        {
            var data = new DailyRewardData(fromData.id);
            data.day = fromData.day;
            data.rewardKind = fromData.rewardKind;
            data.rewardType = fromData.rewardType;
            data.rewardId = fromData.rewardId;
            data.rewardAmount = fromData.rewardAmount;
            data.defaultDescription = fromData.defaultDescription;
            data.idDescription = fromData.idDescription;
            return data;
        }
    }

    [Serializable]
    public class ChestRewardDataParse
    {
        public int id ;
        public int chestId;
        public string name;
        public int chance;
        public string rewardTypes;
        public string ratios;
        public string rewardAmountMin;
        public string rewardAmountMax;
        public string rewardId;
        public string description;
    }

    public class ChestRewardData : DataGroup
    {
        public int chestId;
        public string name;
        public int chance;
        public int[] rewardTypes;
        public int[] ratios;
        public int[] rewardAmountMin;
        public int[] rewardAmountMax;
        public int[] rewardId;
        public string description;
        
        private IntegerData mBuyCount;

        public ChestRewardData(int pId) : base(pId)
        {
            // The buy count is child 0 and starts at 1, not 0.
            mBuyCount = addData(IntegerData.create(0, 1));
        }

        public int buyCount
        {
            get { return mBuyCount.getValue();}
            set { mBuyCount.setValue(value); }
        }
        public static ChestRewardData create(ChestRewardDataParse fromData)
		{
			var data = new ChestRewardData(fromData.id);
            data.chestId = fromData.chestId;
            data.name = fromData.name;
            data.chance = fromData.chance;
            // The five arrays are parsed independently, so nothing here requires them to have
            // matching lengths.
            data.rewardTypes = getIntArray(fromData.rewardTypes);
            data.ratios = getIntArray(fromData.ratios);
            data.rewardAmountMin = getIntArray(fromData.rewardAmountMin);
            data.rewardAmountMax = getIntArray(fromData.rewardAmountMax);
            data.rewardId = getIntArray(fromData.rewardId);
            data.description = fromData.description;

            return data;
		}

        /// <summary>
        /// Example: "1#2#30" gives {1, 2, 30}. Parts are not trimmed or skipped, so an empty string
        /// or a stray '#' makes int.Parse throw FormatException, and a null string throws on Split.
        /// </summary>
        private static int[] getIntArray(string str)
        {
            var temp = str.Split('#');
            var intArr = new int[temp.Length];
            for (var i = 0; i < temp.Length; i++)
            {
                intArr[i] = int.Parse(temp[i]);
            }
            return intArr;
        }
    }
}
