/*
 * Describes one power-up. Its fixed stats come from a parsed row (type, bonus value, duration in
 * minutes, gem price, icon, visibility), and a stock count is kept as child 0. Durations are
 * converted to seconds, and game-speed and auto-play durations are lengthened by the allies
 * artifact percentage. Descriptions and offline gold are derived from those seconds. use takes
 * units from stock, then either passes the duration to the power-up group's timers or raises an
 * offline-gold collect event.
 */
using System;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class PowerUpData : DataGroup
    {
        public delegate void OnInfoChangedDelegate();

        /// <summary>
        /// Invoked by addToStock after every stock change and again at the end of use, so one use
        /// call notifies listeners twice.
        /// </summary>
        public OnInfoChangedDelegate onInfoChanged;

        private int mPowerUpType;
        private int mBonusValue;
        private float mDuration;
        private int mGemPrice;
        private IntegerData mQuantityInStock;
        private Sprite mSprite;
        private string mIconName;
        private int mIdName;
        private bool mVisible;

        public PowerUpData(int pId) : base(pId)
        {
            mQuantityInStock = addData(IntegerData.create(0, 0));
        }

        public int getPowerUpType()
        {
            return mPowerUpType;
        }

        public int getBonusValue()
        {
            return mBonusValue;
        }

        /// <summary>
        /// Example: mDuration 5 gives 300 seconds; with a 20% artifact bonus on GAME_SPEED that
        /// becomes 300 + 60 = 360. Other types ignore the bonus, and the int cast drops any
        /// fraction.
        /// </summary>
        public int getSecondsDuration()
        {
            var gameData = GameData.getInstance();
            float secondsDuration = mDuration * 60;
            if(mPowerUpType == (int)POWERUP_TYPES.GAME_SPEED || mPowerUpType == (int)POWERUP_TYPES.AUTO_PLAY) {
                 float durationBonus = GameData.getInstance().getArtifactGroup().getAlliesArtifactBonus().getAttribute((int) Artifact.ALLIES_POWERUP_DURATION_UP);
                 float bonus = secondsDuration * durationBonus / 100;
                 secondsDuration = bonus + secondsDuration;
            }
            return (int)secondsDuration;
        }

        public string getDisplayDuration()
        {
            string strDuration = Utils.FormatTimeHMsFull2(getSecondsDuration());
            return strDuration;
        }

        /// <summary>
        /// What one unit gives: its duration (for a gold pack, the offline time its gold is worth).
        /// </summary>
        public string getDescription()
        {
            return getDisplayDuration();
        }

        public string getDetailDescription()
        {
            float origin = mDuration * 60;
            // origin is the base seconds without any bonus, so timeBonus is zero for types that
            // get no duration bonus.
            float timeBonus = getSecondsDuration() - origin;
            // The same artifact attribute, taken as a percentage of mBonusValue: 20 with bonus
            // value 200 gives 40.
            float damageBonus = GameData.getInstance().getArtifactGroup().getAlliesArtifactBonus().getAttribute((int) Artifact.ALLIES_POWERUP_DURATION_UP) / 100 * mBonusValue;

            string strOrigin = Utils.FormatTimeHMsFull2(origin);
            string strBonus = Utils.FormatTimeHMsFull2(timeBonus);
            // Case numbers are hard-coded type values; type 3 and unlisted types return an empty
            // string.
            switch (mPowerUpType)
            {
                case 0: //"GAME_SPEED UP"
                    if (timeBonus > 0){
                        return string.Format("<b>{0}</b> <color=#00ff00ff>+{1}</color> x{2} speed", strOrigin,strBonus,mBonusValue);
                    } else {
                        return string.Format("<b>{0}</b> x{1} speed", strOrigin,mBonusValue);
                    }
                case 1: //"AUTO PLAY"
                    if (timeBonus > 0){
                        return string.Format("<b>{0}</b> <color=#00ff00ff>+{1}</color> auto play", strOrigin,strBonus);
                    } else {
                        return string.Format("<b>{0}</b> auto play", strOrigin);
                    }
                case 2: //"DMG UP"
                    if (damageBonus > 0){
                        return string.Format("<b>{0}</b> x{1}<color=#00ff00ff>+{2}</color>% damage", strOrigin,mBonusValue,damageBonus);
                    } else {
                        return string.Format("<b>{0}</b> x{1}% damage", strOrigin,mBonusValue);
                    }
                case 4: //"BOOST GOLD"
                    if (damageBonus > 0){
                        return string.Format("<b>{0}</b> x{1}<color=#00ff00ff>+{2}</color>% gold drop", strOrigin,mBonusValue,damageBonus);
                    } else {
                        return string.Format("<b>{0}</b> x{1}% gold drop", strOrigin,mBonusValue);
                    }
            }
            return string.Empty;
        }
        
        public int getIdName()
        {
            return mIdName;
        }
        
        public string getDefaultName()
        {
            switch (mPowerUpType)
            {
                case 0://"GAME_SPEED UP"
                    return "SPEED UP";
                case 1://"AUTO PLAY"
                    return "AUTO PLAY";
                case 2://"DMG UP"
                    return "DMG UP";
                case 3://"OFFLINE GOLD"
                    return "GOLD";
                case 4://"BOOST GOLD"
                    return "BOOST GOLD";
            }
            return string.Empty;
        }

        public bool isVisible()
        {
            return mVisible;
        }

        public int getGemPrice()
        {
            return mGemPrice;
        }

        /// <summary>
        /// Negative quantities are how stock is removed. The result is clamped at zero, then the
        /// group is saved.
        /// </summary>
        public void addToStock(int pQuantity)
        {
            mQuantityInStock.addValue(pQuantity);
            if (mQuantityInStock.getValue() < 0)
            {
                mQuantityInStock.setValue(0);
            }
            save();
            if (onInfoChanged != null)
            {
                onInfoChanged();
            }
        }

        public int getQuantityInStock()
        {
            return mQuantityInStock.getValue();
        }

        /// <summary>
        /// Converts units by their durations: 3 units of 10 minutes into 4-minute units gives 7.5,
        /// rounded up to 8. The source stock is zeroed. A type mismatch only logs and changes
        /// nothing, and this method does not save.
        /// </summary>
        public void transferPowerUp(PowerUpData pFrom)
        {
            if (pFrom.getType() != mPowerUpType)
            {
                Debug.Log("Power up must be same type to be transfered");
                return;
            }
            float nTransfered = pFrom.mQuantityInStock.getValue() * pFrom.mDuration / mDuration;
            mQuantityInStock.addValue(Mathf.CeilToInt(nTransfered));
            pFrom.mQuantityInStock.setValue(0);
        }

        private void init(int pPowerType, int pBonusValue, float pDuration, int pGemPrice, string pIconName,
            int pIdName, bool pVisible)
        {
            mPowerUpType = pPowerType;
            mBonusValue = pBonusValue;
            mDuration = pDuration;
            mGemPrice = pGemPrice;
            mIconName = pIconName;
            mIdName = pIdName;
            mVisible = pVisible;
        }

        public void use(int quantity, Transform pSource = null)
        {
            // Stock is reduced before the effect is applied; because addToStock clamps at zero,
            // use does not require enough units in stock.
            addToStock(-quantity);
            switch (mPowerUpType)
            {
                case (int) POWERUP_TYPES.GAME_SPEED:
                case (int) POWERUP_TYPES.AUTO_PLAY:
                case (int) POWERUP_TYPES.BONUS_DAMAGE:
                case (int) POWERUP_TYPES.BOOST_GOLD_DROP:
                    // Timed types pass the bonus-adjusted seconds to the group, which extends a
                    // running timer or starts an idle one.
                    GameData.getInstance().getPowerUpGroup().onPowerUpUse(mPowerUpType, getSecondsDuration(), pSource);
                    break;
                // Offline gold has no timer; the event carries the gold worth this unit's duration
                // in seconds.
                case (int) POWERUP_TYPES.OFFLINE_GOLD:
                    // -> special event to deal with offline gold
                    var ev = new CollectOfflineGoldEvent()
                    {
                        offlineGold = calcOfflineGold(),
                        bonusWithAds = false
                    };
                    RGame.raiseEvent(ev);
                    break;
                default:
                    break;
            }

            if (onInfoChanged != null)
            {
                onInfoChanged();
            }
        }

        public void useOfflineGold(int quantity, BigNumberAlpha pGold)
        {
            // Takes stock and adds the given gold directly, with no event raised.
            addToStock(-quantity);
            GameData.getInstance().getCurrencyGroup().addGold(pGold);
        }

        internal BigNumberAlpha calcOfflineGold()
        {
            return LogicGeneral.calcOfflineGold(getSecondsDuration());
        }

        public BigNumberAlpha getOfflineGold()
        {
            return calcOfflineGold();
        }

        public int getType()
        {
            return mPowerUpType;
        }

        public Sprite getIcon()
        {
            if (mSprite != null) return mSprite;
            // The looked-up sprite is cached; a null result is looked up again on the next call.
            return mSprite = SpritesCollection.instance.GetPowerUpIcon(mIconName);
        }
        
        public static PowerUpData create(PowerUpDataParse pParseData)
        {
            var data = new PowerUpData(pParseData.id);
            data.init(pParseData.type, pParseData.bonusValue, pParseData.duration, pParseData.price,
                pParseData.iconName, pParseData.idName, pParseData.visible);
            return data;
        }
    }

    [Serializable]
    public class PowerUpDataParse
    {
        public int id;
        public int type;
        public int bonusValue;
        public float duration;
        public int price;
        public string iconName;
        public int idName;
        public bool visible;
    }
}
