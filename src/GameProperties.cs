/*
 * Shared runtime switches for the game: playback speed, automatic skill and upgrade flags, a bonus
 * damage value, a gold-drop boost and a gold pick-up buff. Callers reach one lazily created
 * instance through getInstance and read or change these plain fields. setGameSpeed and setAutoPlay
 * return the instance, so calls can be chained.
 */
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// Game Variables Setting
    /// </summary>
    public class GameProperties
    {
        /// <summary>
        /// Starts at 1, so getGameTimeDelta equals Unity's frame delta until a speed is set.
        /// </summary>
        private float mGameSpeed = 1;

        private bool mAutoSkill;
        private int mBonusDamage;
        private static GameProperties mInstance;
        private bool mAutoUpgrade;
        private int mBoostGoldDrop;

        /// <summary>
        /// Pick up gold point bonus buff (in percentage)
        /// </summary>
        private int mPickUpGoldBuff = 100;
        /// <summary>
        /// Public, so code may still create separate instances that share no state with the one
        /// getInstance returns.
        /// </summary>
        public GameProperties()
        {

        }

        public static GameProperties getInstance()
        {
            // Created on the first call; every later call returns that same object.
            if (mInstance == null)
            {
                mInstance = new GameProperties();
            }
            return mInstance;
        }

        public GameProperties setGameSpeed(float pGameSpeed)
        {
            mGameSpeed = pGameSpeed;
            return this;
        }

        public float getGameSpeed()
        {
            return mGameSpeed;
        }

        public float getGameTimeDelta()
        {
            // Scales the frame time by the speed. For example, speed 2 with a 0.016 second frame
            // gives 0.032.
            return (getGameSpeed() * Time.deltaTime);
        }

        public GameProperties setAutoPlay(bool pAutoPlay)
        {
            mAutoSkill = pAutoPlay;
            // One call sets both flags, but setAutoUpgrade can later change the upgrade flag
            // alone, so the two can differ.
            mAutoUpgrade = pAutoPlay;
            return this;
        }

        public bool isAutoSkill()
        {
            return mAutoSkill;
        }

        public void setBonusDamage(int pBonusDamage)
        {
            mBonusDamage = pBonusDamage;
        }

        public void setBoostGoldDrop(int pvalue)
        {
            mBoostGoldDrop = pvalue;
        }

        public int getBonusDamage()
        {
            return mBonusDamage;
        }

        public void setAutoUpgrade(bool pValue)
        {
            mAutoUpgrade = pValue;
        }

        public bool isAutoUpgrade()
        {
            return mAutoUpgrade;
        }

        public int getBoostGoldDrop()
        {
            return mBoostGoldDrop;
        }

        public int getPickUpGoldBuff()
        {
            return mPickUpGoldBuff;
        }

        public void setPickUpGoldBuff(int pValue)
        {
            mPickUpGoldBuff = pValue;
        }
    }
}
