/*
 * Tracks one ally type equipped in a numbered slot and keeps its live units topped up to a
 * capacity measured in slot units. equipAllies sets that capacity and either spawns a full set at
 * once or, when the type changes, kills the current units and lets update respawn the new type
 * with no wait. update adds frame time and spawns one unit per elapsed respawn period while
 * needSpawn reports free capacity. mCurrentSlotAlloc rises in spawnAllies and falls only in
 * onQuantityChanged, which must be called whenever a managed unit is removed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace IdleDefense
{
    public class AlliesEquipSlot
    {
        private GameManager mGameManager;
        private CharacterData mAllies;
        private int mSlotIndex;
        /// <summary>
        /// Slot units held by live allies; each spawn adds the current type's getSlot() and each
        /// reported removal subtracts the removed unit's own getSlot().
        /// </summary>
        private int mCurrentSlotAlloc;
        /// <summary>
        /// Capacity in slot units, set by equipAllies.
        /// </summary>
        private int mMaxSlotQuantity;
        private float mSecondsElapsed;
        /// <summary>
        /// Set after a type switch and cleared by the next spawn; while set, getRespawnTime returns
        /// 0.
        /// </summary>
        private bool mJustSwitch;
        public List<GameCharacterController> mManageList;

        public AlliesEquipSlot(int pSlotIndex, GameManager pGameManager)
        {
            mSlotIndex = pSlotIndex;
            mGameManager = pGameManager;
            mManageList = new List<GameCharacterController>();
        }
        public int getSlotIndex()
        {
            return mSlotIndex;
        }
        public CharacterData getData()
        {
            return mAllies;
        }
        public void equipAllies(CharacterData pAllies, bool pNewGame, int pMax = -1)
        {
            // Example: pMax 3 with getSlot() 2 gives 6; the default pMax -1 gives a negative value
            // and is clamped to 1, while pMax 0 leaves 0 so nothing spawns.
            mMaxSlotQuantity = pMax * (pAllies != null ? pAllies.getSlot() : 1);
            if (mMaxSlotQuantity < 0) mMaxSlotQuantity = 1;
            // A new game, or the first equip of this slot, replaces everything and fills the slot
            // at once.
            if (pNewGame || mAllies == null)
            {
                mJustSwitch = false;
                mAllies = pAllies;
                mSecondsElapsed = 0;
                mCurrentSlotAlloc = 0;
                mManageList.Clear();
                fullSpawn();
            }
            else if (mAllies != pAllies)
            {
                mJustSwitch = true;
                // A copy of the list is walked because onDeath may report back through onQuantityChanged
                // and shrink the list during the loop.
                foreach (var ally in mManageList.ToArray())
                {
                    ally.onDeath(null);
                    ally.transform.position = new Vector3(10000, 10000);
                }
                mSecondsElapsed = 0;
                // The list is not cleared here, so capacity frees up only as the killed units
                // report through onQuantityChanged; the new type then spawns on the next update
                // with a zero wait.
                mAllies = pAllies;
            }
        }
        public bool needSpawn()
        {
            if (mAllies == null)
                return false;
            // Example: capacity 6, allocated 4, slot size 2 leaves 2, which is not below 2, so a
            // spawn fits; at 6 allocated the gap is 0 and spawning stops.
            if (mMaxSlotQuantity - mCurrentSlotAlloc < mAllies.getSlot())
                return false;
            return true;
        }
        public void update(float pSecondsElapsed)
        {
            if (needSpawn())
            {
                mSecondsElapsed += pSecondsElapsed;
                float respawnTime = getRespawnTime();
                // Several spawns can happen in one call: respawn 2 s with 5 s banked spawns twice
                // and keeps 1 s. After a switch respawnTime is 0 here, so the loop fills the slot
                // until needSpawn is false.
                while (mSecondsElapsed >= respawnTime && needSpawn())
                {
                    mSecondsElapsed -= respawnTime;
                    spawnAllies();
                }
            }
        }
        public bool onQuantityChanged(GameCharacterController pAllies, bool pAdd)
        {
            if (pAllies != null && !pAdd)
            {
                // Only units present in the list change the allocation; an unknown or already
                // removed unit returns false, and calls with pAdd true are ignored.
                if (mManageList.Remove(pAllies))
                {
                    mCurrentSlotAlloc -= pAllies.getData().getSlot();
                    return true;
                }
            }
            return false;
        }
        public bool resetSpawnCooldown(GameCharacterController pAllies)
        {
            if (pAllies != null && pAllies.getData() == mAllies)
            {
                // Banks more than a full period so the next update that has free capacity spawns
                // at once; units of a different type are refused.
                mSecondsElapsed = getRespawnTime() + 1000;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Fills all free capacity without waiting and restarts the timer.
        /// </summary>
        public void fullSpawn()
        {
            mSecondsElapsed = 0;
            while (needSpawn())
            {
                spawnAllies();
            }
        }
        private void spawnAllies()
        {
            mManageList.Add(mGameManager.spawnAllies(this));
            mCurrentSlotAlloc += mAllies.getSlot();
            mJustSwitch = false;
        }
        private float getRespawnTime()
        {
            return mJustSwitch ? 0 : mAllies.getRespawnTime();
        }
        public float getCooldownProgress()
        {
            if (mAllies != null)
            {
                float respawnTime = getRespawnTime();
                // Example: 1.5 s banked of a 3 s respawn gives 0.5; a zero respawn time reports 1,
                // and after resetSpawnCooldown the value goes above 1.
                return respawnTime > 0 ? mSecondsElapsed / respawnTime : 1;
            }
            return 0;
        }
    }
}
