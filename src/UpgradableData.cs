using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// A unit that levels up and carries three item slots (weapon, armor, accessory). Its bonuses
    /// are the artifact buff of its side and the buff summed from its collected items.
    /// </summary>
    public class UpgradableData : DataGroup
    {
        private const int ID_LEVEL = 0;
        private const int ID_ITEMS = 1;
        private const int TOTAL_ITEM_SLOTS = 3;

        private IntegerData mLevel;
        private DataGroup mItems;
        private BuffData mArtifactBonus;
        private BuffData mItemBonus;

        public UpgradableData(int pId) : base(pId)
        {
            mLevel = addData(IntegerData.create(ID_LEVEL, 1));
            mItems = addData(DataGroup.create(ID_ITEMS));
            for (int i = 0; i < TOTAL_ITEM_SLOTS; i++)
            {
                mItems.addData(new ItemCraftInfo(i, this));
            }
            mArtifactBonus = BuffData.ZERO;
            mItemBonus = new BuffData(0);
        }

        public int getLevel()
        {
            return mLevel.getValue();
        }

        public void setLevel(int pLevel)
        {
            mLevel.setValue(pLevel);
            refreshAttributes();
        }

        /// <summary>
        /// Gold to go from pLevel to the next level: 182 at level 1, growing like the hero's power
        /// (x1.5 a level); reaching a milestone level costs double. The level-up cost buff lowers it.
        /// </summary>
        public BigNumberAlpha calcUpgradeCost(int pLevel)
        {
            BigNumberAlpha cost = LogicGeneral.calcCostToUpgrade(pLevel, BigNumberAlpha.Create(GameConstants.UNIT_COST_COEFFIENCE),
                GameConstants.ALLIES_GROWTH_RATE, GameConstants.LEVELS_PER_MILESTONE, GameConstants.MILESTONE_COST_MODIFIER);
            return LogicGeneral.calcBonusValue(cost, getArtifactBonus(), getItemBonus(), ID.BUFF_LEVEL_UP_COST);
        }

        public BigNumberAlpha getUpgradeCost()
        {
            return calcUpgradeCost(getLevel());
        }

        public BuffData getArtifactBonus()
        {
            return mArtifactBonus;
        }

        public void setArtifactBonus(BuffData pBonus)
        {
            mArtifactBonus = pBonus;
        }

        public BuffData getItemBonus()
        {
            return mItemBonus;
        }

        public ItemCraftInfo getItemInfoAtSlot(int pItemType)
        {
            return mItems.getDataById<ItemCraftInfo>(pItemType);
        }

        /// <summary>
        /// The item in the slot, or null while it has not been collected.
        /// </summary>
        public ItemCraftInfo getEquippedItemAtSlot(int pItemType)
        {
            ItemCraftInfo info = getItemInfoAtSlot(pItemType);
            return info.isCollected() ? info : null;
        }

        public int getTotalEquippedItems()
        {
            int count = 0;
            for (int i = 0; i < TOTAL_ITEM_SLOTS; i++)
            {
                if (getItemInfoAtSlot(i).isCollected())
                {
                    count++;
                }
            }
            return count;
        }

        public virtual void collectItemCraft(int pItemType, int pQuantity)
        {
            getItemInfoAtSlot(pItemType).collect(pQuantity);
            refreshAttributes();
        }

        public void refreshAttributes()
        {
            updateAttributes(getLevel(), GameData.getInstance().getGamePlayGroup().getCurrentWave());
        }

        /// <summary>
        /// Rebuilds the item buff; subclasses derive their stats after calling this.
        /// </summary>
        protected virtual void updateAttributes(int pLevel, int pWave)
        {
            mItemBonus.resetAllAtt();
            for (int i = 0; i < TOTAL_ITEM_SLOTS; i++)
            {
                ItemCraftInfo info = getItemInfoAtSlot(i);
                if (info.isCollected())
                {
                    info.getItem().fillTo(mItemBonus);
                }
            }
        }
    }
}
