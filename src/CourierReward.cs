/*
 * Loads the courier reward table from a JSON resource when the group is constructed, then hands
 * out rewards by weighted chance or by id.
 */
using System;
using System.Collections.Generic;

namespace IdleDefense
{
	[Serializable]
	public class CourierRewardDefinition
	{
		public int id;
		public int rewardType;
		public float rewardAmount;
		public int rewardId;
		public float rate;
		public bool video;
	}

	public class CourierRewardsGroup : ralderix.DataGroup
	{
		private List<CourierRewardDefinition> rewards;

		private string PATH = "Data/ChickenEggCollection";

		public CourierRewardsGroup (int pId)
			: base (pId)
		{
			init();
		}

		public void init ()
		{
			string json = ParserUtils.getTextContent (PATH, true);
			rewards = JsonHelper.getJsonList<CourierRewardDefinition> (json);
		}

		public CourierRewardDefinition getRandomReward(){
			float total = 0;
			for (int i = 0; i < rewards.Count; i++) {
				total += rewards [i].rate;
			}
			// Integer Random.Range excludes its upper bound, so target runs from 0 to total - 1
			// after truncation. With rates 50, 30 and 20, a target of 60 passes cumulative sums 50
			// and then 80 and returns the second entry.
			int target = UnityEngine.Random.Range (0, (int)total);
			float compare = 0f; 
			for (int i = 0; i < rewards.Count; i++) {
				compare += rewards [i].rate;
				if (compare > target) {
					return rewards[i];
				}
			}
			// Reached when no cumulative sum exceeds the target, for example when every rate is
			// zero.
			return null;
		}

		public CourierRewardDefinition get(int id){
			foreach (var r in rewards) {
				if (r.id == id) {
					return r;
				}
			}
			return null;
		}
	}
}
