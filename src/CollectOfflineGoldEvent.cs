/*
 * Game event carrying the offline gold amount, a gem amount and three flags about the collection.
 */
namespace IdleDefense
{
	public class CollectOfflineGoldEvent : ralderix.GameEvent
	{
		public ralderix.BigNumberAlpha offlineGold = new ralderix.BigNumberAlpha ();
		public bool afterSleep;
		public float gem;
		public bool bonusWithAds;
		public bool isSiloBonus;
	}
}
