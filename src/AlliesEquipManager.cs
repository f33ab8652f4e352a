/*
 * Holds a fixed list of ally slots and forwards per-frame updates, equips, spawn requests and
 * cooldown resets to them. Lookups scan the list in order. Calls about a single ally stop at the
 * first slot that reports it handled them.
 */
using System.Collections.Generic;

namespace IdleDefense
{
	public class AlliesEquipManager
	{
		private List<AlliesEquipSlot> mSlots;

		public AlliesEquipManager(GameManager pGameManager, int pMaxEquip)
		{
			mSlots = new List<AlliesEquipSlot>();
			// Slot indices match list positions, so pMaxEquip of 3 gives slots 0, 1 and 2; zero or
			// a negative value leaves the list empty.
			for (int i = 0; i < pMaxEquip; ++i)
			{
				mSlots.Add(new AlliesEquipSlot(i, pGameManager));
			}
		}

		public int getMaxAlliesType()
		{
			return mSlots.Count;
		}

		public AlliesEquipSlot getSlotForId(int pAlliesId)
		{
			int length = mSlots.Count;

			for (int i = 0; i < length; i++)
			{
				var slot = mSlots[i];
				// Slots with no data are skipped, and the method returns null when no equipped
				// slot holds the id.
				if (slot.getData() != null && slot.getData().getId() == pAlliesId)
				{
					return slot;
				}
			}

			return null;
		}

		public void equipAllies(int pIndex, CharacterData pAllies, bool pNewGame, int pMax = -1)
		{
			int length = mSlots.Count;
			for (int i = 0; i < length; i++)
			{
				var slot = mSlots[i];
				// An index with no matching slot is ignored without any error.
				if (slot.getSlotIndex() == pIndex)
				{
					slot.equipAllies(pAllies, pNewGame, pMax);
					break;
				}
			}
		}

		public void update(float pSecondsElapsed)
		{
			for (int i = 0; i < mSlots.Count; i++)
			{
				mSlots[i].update(pSecondsElapsed);
			}
		}

		public void onAlliesQuantityChanged(GameCharacterController pAllies, bool pAdd)
		{
			for (int i = 0; i < mSlots.Count; i++)
			{
				if (mSlots[i].onQuantityChanged(pAllies, pAdd))
				{
					break;
				}
			}
		}

		public void fullSpawn()
		{
			for (int i = 0; i < mSlots.Count; i++)
			{
				mSlots[i].fullSpawn();
			}
		}

		public void resetSpawnCooldown(GameCharacterController pAllies)
		{
			for (int i = 0; i < mSlots.Count; i++)
			{
				if (mSlots[i].resetSpawnCooldown(pAllies))
				{
					break;
				}
			}
		}
	}
}
