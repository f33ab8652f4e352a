/*
 * Serializable field containers that init copies into shop items, plus the BonusReward entries
 * that getBonusAmount sums by type.
 */
using System;
using UnityEngine;

namespace IdleDefense
{
	[Serializable]
	public class ShopItemDataParse
	{
		public int id;
		public int idName;
		public int currencyType;
		public float price;
		public int rewardType;
		public float rewardAmount;
		public int rewardId;
		public bool visible;
		public string iconName;
		public string iapPackage;
		public int triggerCondition;
		public int valueToTrigger;
		public float duration;
    	public float refreshCooldown;
    
    	/// <summary>
    	/// A parsed item with no eventId gets 0 here, not IAPItem's -1.
    	/// </summary>
    	public int eventId = 0;
    
    	public int maxBuy = -1;
    	public int maxBuySession = -1;
    }
    
    [Serializable]
    public class BonusReward
    {
    	public int id;
		public int packId;
		public int rewardType;
    	public int rewardId;
    	public float rewardAmount;
  	}
}
