using System;
using System.Collections.Generic;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// A hero's item in one slot: collecting the first piece gives level 1, crystals level it up,
    /// and spare pieces plus crystals raise its rank (star). Its attributes are rebuilt from level
    /// and star, not saved.
    /// </summary>
    public class ItemCraftInfo : DataGroup
    {
        private const int ID_LEVEL = 0;
        private const int ID_STAR = 1;
        private const int ID_QUANTITY = 2;

        public Action onUpgraded;

        private UpgradableData mOwner;
        private IntegerData mLevel;
        private IntegerData mStar;
        private LongData mQuantity;
        private ItemData mItem;

        public ItemCraftInfo(int pItemType, UpgradableData pOwner) : base(pItemType)
        {
            mOwner = pOwner;
            mLevel = addData(IntegerData.create(ID_LEVEL, 0));
            mStar = addData(IntegerData.create(ID_STAR, 1));
            mQuantity = addData(LongData.create(ID_QUANTITY));
            mItem = new ItemData(pItemType);
            mItem.setCraftInfo(this);
        }

        public CharacterData getOwer()
        {
            return mOwner as CharacterData;
        }

        public int getItemType()
        {
            return getId();
        }

        public int getLevel()
        {
            return mLevel.getValue();
        }

        public int getStar()
        {
            return mStar.getValue();
        }

        /// <summary>
        /// Spare pieces, used up by rank-ups.
        /// </summary>
        public long getQuantity()
        {
            return mQuantity.getValue();
        }

        public bool isCollected()
        {
            return getLevel() > 0;
        }

        /// <summary>
        /// Crystals for the next level: 100, then 50 more each level.
        /// </summary>
        public long getCostToLevelUp()
        {
            return GameConstants.BASE_LEVEL_COST + GameConstants.LEVEL_COST_GROWTH * (long)(getLevel() - 1);
        }

        /// <summary>
        /// Pieces for the next rank: 3 at star 1, x1.5 each star.
        /// </summary>
        public long getPiecesToRankUp()
        {
            return (long)(GameConstants.BASE_PIECES_COST * MathUtils.pow(GameConstants.PIECES_COST_GROWTH, getStar() - 1));
        }

        /// <summary>
        /// Crystals for the next rank: 100 at star 1, 100 more each star.
        /// </summary>
        public long getCostToRankUp()
        {
            return (long)(GameConstants.ITEM_BASE_RANK_COST * (1 + GameConstants.RANK_COST_GROWTH * (getStar() - 1)));
        }

        public void collect(int pQuantity)
        {
            if (!isCollected())
            {
                mLevel.setValue(1);
                pQuantity--;
            }
            mQuantity.addValue(pQuantity);
            save();
            if (onUpgraded != null)
            {
                onUpgraded();
            }
        }

        public void levelUp()
        {
            mLevel.addValue(1);
            onChanged();
        }

        public void rankUp()
        {
            mQuantity.addValue(-getPiecesToRankUp());
            mStar.addValue(1);
            onChanged();
        }

        /// <summary>
        /// The item buff at the current level and star.
        /// </summary>
        public ItemData getItem()
        {
            ItemAtt att = GameData.getInstance().getItemInfo(getOwer(), getItemType());
            if (isCollected() && att != null)
            {
                LogicGeneral.createItemAtt(this, mItem);
                mItem.setInfoId(att.id);
            }
            else
            {
                mItem.resetAllAtt();
            }
            mItem.updateRealAtt(true);
            return mItem;
        }

        /// <summary>
        /// The main and sub attributes now and after one more level (pLevelUp) or one more rank.
        /// </summary>
        public List<ItemAttDescription> getNextInfo(bool pLevelUp)
        {
            List<ItemAttDescription> result = new List<ItemAttDescription>();
            GameData gameData = GameData.getInstance();
            ItemAtt att = gameData.getItemInfo(getOwer(), getItemType());
            if (att == null)
            {
                return result;
            }
            BuffData current = getItem().getBaseBuffData();
            ItemData next = new ItemData(getItemType());
            LogicGeneral.createItemAtt(this, next, pLevelUp ? getLevel() + 1 : getLevel(), pLevelUp ? getStar() : getStar() + 1);
            int[] ids = new int[] { att.mainAtt, att.subAtt1, att.subAtt2 };
            for (int i = 0; i < ids.Length; i++)
            {
                float value = current.getAttribute(ids[i]);
                float nextValue = next.getBaseBuffData().getAttribute(ids[i]);
                result.Add(new ItemAttDescription()
                {
                    id = ids[i],
                    name = gameData.getItemBonusName(ids[i]),
                    current = formatValue(value),
                    next = nextValue != value ? formatValue(nextValue) : string.Empty,
                });
            }
            return result;
        }

        private static string formatValue(float pValue)
        {
            return pValue > 0 ? "+" + pValue.ToString("0.#") + "%" : string.Empty;
        }

        private void onChanged()
        {
            save();
            mOwner.refreshAttributes();
            if (onUpgraded != null)
            {
                onUpgraded();
            }
        }
    }
}
