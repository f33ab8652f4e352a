using ralderix;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
	#region ---------------- CURRENCY ----------------

	/// <summary>
	/// Event object dispatched when gold changed.
	/// </summary>
	public class GoldChangeEvent : ralderix.GameEvent
	{
		/// <summary>
		/// The amount added in this change, not the new total.
		/// </summary>
		public BigNumberAlpha additionalGold;

		public GoldChangeEvent( BigNumberAlpha pAdditionalGold )
		{
			additionalGold = pAdditionalGold;
		}
	}


	/// <summary>
	/// Event object dispatched when gem changed.
	/// </summary>
	public class GemChangeEvent : ralderix.GameEvent
	{
		public BigNumberAlpha additionalGem;

		public GemChangeEvent( BigNumberAlpha pAdditionalGem )
		{
			additionalGem = pAdditionalGem;
		}
	}

	public class CrystalChangeEvent : ralderix.GameEvent
	{
		/// <summary>
		/// Crystal amount added; the field name says gem but it holds the crystal change.
		/// </summary>
		public BigNumberAlpha additionalGem;

		public CrystalChangeEvent(BigNumberAlpha pAdditionalGem)
		{
			additionalGem = pAdditionalGem;
		}
	}

	/// <summary>
	/// Carries no amount; listeners must read the rune total themselves.
	/// </summary>
	public class RuneChangeEvent : ralderix.GameEvent
	{
	}
	#endregion

	#region ---------------- GAME FUNCTION ----------------

	/// <summary>
	/// Event object dispatch when Stage is Changed.
	/// </summary>
	public class StageChangeEvent : ralderix.GameEvent
	{
		/// <summary>
		/// Stage number after the change.
		/// </summary>
		public int currentStage;
	}

	public class FinishedMilestonesEvent : ralderix.GameEvent
	{
		/// <summary>
		/// Milestones finished in this update; more than one can arrive at once.
		/// </summary>
		public List<MilestoneData> milestonesData;
	}

	public class FinishedObjectiveEvent : ralderix.GameEvent
	{
		/// <summary>
		/// Type of the objective that was finished.
		/// </summary>
		public int objectiveType;
	}

	#region ---------------- UI HUD ------------------
	/// <summary>
	/// Event object to dispatch when an world changed.
	/// </summary>
	public class WorldChangedEvent : ralderix.GameEvent
	{
	}
	#endregion


	#region XNG/PowerUps

	/// <summary>
	/// Event object to dispatch when power up has been used.
	/// </summary>
	public class UsedPowerUpEvent : ralderix.GameEvent
	{
	    /// <summary>
	    /// Type of the power-up used; source is the transform it was used from, if any.
	    /// </summary>
	    public int powerUpType;
	    public Transform source;
	}
	#endregion

	#region Reborn
	/// <summary>
	/// Event object to dispatch when player confirm to do a prestige.
	/// </summary>
	public class ResetToBeginEvent : ralderix.GameEvent
	{

	}

	/// <summary>
	/// Event object to dispatch when player confirm to do a prestige.
	/// </summary>
	public class PrestigeEvent : ralderix.GameEvent
	{

	}
	#endregion

	/// <summary>
	/// Event object that is dispatched when player want to restore data from user cloud.
	/// </summary>
	public class RestoreDataEvent : ralderix.GameEvent
	{

	}
	#endregion

	#region FREE CHEST & IAPD/Shop

	/// <summary>
	/// Event object will be dispatched when a chest quantity changed.
	/// </summary>
	public class ChestQuantityChangedEvent : ralderix.GameEvent
	{
	    /// <summary>
	    /// Chest type whose count changed.
	    /// </summary>
	    public int chestType;
	}

	/// <summary>
	/// Event object will be dispatched when a daily offers has changed
	/// </summary>
	public class UpdateDailyOffersEvent : ralderix.GameEvent
	{

	}

	/// <summary>
	/// Event object that will be dispatched when a chest has been purchased.
	/// </summary>
	public class PurchasedChestEvent : ralderix.GameEvent
	{
	    public int chestType;
	    /// <summary>
	    /// True when the chest was gained for free instead of bought.
	    /// </summary>
	    public bool isFree;
	}

	/// <summary>
	/// Event object that will be dispatched when swicth IAP and Free Pack.
	/// </summary>
	public class ChangedIAPPackShowEvent : ralderix.GameEvent
	{
	}

	/// <summary>
	/// Event object that will be dispatched when a shop item has been purchased.
	/// </summary>
	public class PurchasedShopItemEvent : ralderix.GameEvent
	{
	    /// <summary>
	    /// Data of the shop item that was bought.
	    /// </summary>
	    public IAPItem itemData;
	}

	#endregion


	#region CHARCTER

	/// <summary>
	/// Event object to dispatch when a character get hit;
	/// </summary>
	public class GameCharacterGetHit : ralderix.GameEvent {
		public GameCharacterController character;

		public GameCharacterGetHit ( GameCharacterController pCharacter ) {
			this.character = pCharacter;
		}
	}

	/// <summary>
	/// Event object to dispatch when a character's died;
	/// </summary>
	public class GameCharacterDeath : ralderix.GameEvent {
		public GameCharacterController character;

		public GameCharacterDeath ( GameCharacterController pCharacter ) {
			this.character = pCharacter;
		}
	}

	/// <summary>
	/// Event object to dispatch when a character's spawn;
	/// </summary>
	public class GameCharacterSpawn : ralderix.GameEvent {
		public GameCharacterController character;

		public GameCharacterSpawn ( GameCharacterController pCharacter ) {
			this.character = pCharacter;
		}
	}
	#endregion

	public class CharacterRankedUpEvent : ralderix.GameEvent
	{
		/// <summary>
		/// Character data after the rank up.
		/// </summary>
		public CharacterData characterData;

		public CharacterRankedUpEvent(CharacterData pCharacterData)
		{
			characterData = pCharacterData;
		}
	}

	public class UnlockNewCharactersEvent : ralderix.GameEvent
	{
		/// <summary>
		/// Data of the character that was just unlocked.
		/// </summary>
		public CharacterData newCharacter;

	}

	public class HpUpgradeEvent : ralderix.GameEvent
	{
		public CharacterData character;
		/// <summary>
		/// Amount of hp added by the upgrade, not the new total.
		/// </summary>
		public BigNumberAlpha additionHp;

		public HpUpgradeEvent(CharacterData pCharacter, BigNumberAlpha pAdditionHp)
		{
			character = pCharacter;
			additionHp = pAdditionHp;
		}
	}

	public class ItemNotificationEvent : ralderix.GameEvent
	{
	}

	/// <summary>
	/// Event object to dispatch for start a Unity Tutorial Part.
	/// </summary>
	public class StartTutorialEvent : ralderix.GameEvent
	{
		/// <summary>
		/// Id of the tutorial part to start.
		/// </summary>
		public int tutorialId;
	}
}
