/*
 * Keeps the daily shop offers as saved data: three character slots and three equipment slots. Each
 * slot is a pair of an offer id and a buy count, stored in its own child data group. After
 * loading, checkDailyOffer may fill the slots from LogicGeneral. An end-of-day listener then
 * forces new offers each day. Getters read slot values, with -1 marking an empty slot or a bad
 * index, and the buy helpers raise the per-slot counts that the maxBuy checks compare against
 * fixed limits.
 */
namespace IdleDefense
{
    using ralderix;
    using System.Collections.Generic;
    using UnityEngine;

    public class DailyOfferGroup : DataGroup
    {
        private List<IntegerData> mCharacterIds = new List<IntegerData>();
        private List<IntegerData> mCharacterBuyCount = new List<IntegerData>();

        private List<IntegerData> mItemIds = new List<IntegerData>();
        private List<IntegerData> mItemBuyCount = new List<IntegerData>();

        private BoolData mCheckedOfferToDay;

        private DataGroup mCharacterOfferGroup;
        private DataGroup mItemOfferGroup;

        public DailyOfferGroup(int pId) : base(pId)
        {
            // Child groups 5 and 6 hold the character and item slots. Slot i uses data id i for
            // its offer id, which starts at -1 (empty), and data id 10+i for its buy count; for
            // example, slot 2 uses ids 2 and 12.
            mCharacterOfferGroup = addData(DataGroup.create(5));
            mItemOfferGroup = addData(DataGroup.create(6));

            for (var i = 0; i < 3; i++)
            {
                var id = mCharacterOfferGroup.addData(IntegerData.create(i, -1));
                var count = mCharacterOfferGroup.addData(IntegerData.create(10 + i));

                mCharacterIds.Add(id);
                mCharacterBuyCount.Add(count);
            }

            for (var i = 0; i < 3; i++)
            {
                var id = mItemOfferGroup.addData(IntegerData.create(i, -1));
                var count = mItemOfferGroup.addData(IntegerData.create(10 + i));

                mItemIds.Add(id);
                mItemBuyCount.Add(count);
            }

            // Starts false. Without a forced reset, checkDailyOffer makes new offers only while
            // this flag reads true.
            mCheckedOfferToDay = BoolData.create(7, false);
        }

        public override void postLoad()
        {
            base.postLoad();
            checkDailyOffer();
            // The listener is added after the first check, so end-of-day changes only begin once
            // loading has finished.
            RGame.addListener<EndOfDayEvent>(onEndOfDay);
        }

        public void addCharacterBuyCount(int index, int quantity = 1)
        {
            // There is no bounds check here, so an index outside 0..2 throws from the list
            // indexer.
            mCharacterBuyCount[index].addValue(quantity);
        }

        public int getCharacterBuyCount(int index)
        {
            return mCharacterBuyCount[index].getValue();
        }

        public int getItemBuyCount(int pIndex)
        {
            return mItemBuyCount[pIndex].getValue();
        }

        public int getCharacterId(int pIndex)
        {
            // A bad index returns -1, the same value an empty slot holds, so callers cannot tell
            // the two apart.
            if (pIndex >= 0 && pIndex < mCharacterIds.Count)
            {
                return mCharacterIds[pIndex].getValue();
            }

            return -1;
        }

        public int getItemId(int pIndex)
        {
            if (pIndex >= 0 && pIndex < mItemIds.Count)
            {
                return mItemIds[pIndex].getValue();
            }

            return -1;
        }

        public int countCharacterOffers()
        {
            var loCount = 0;
            // Counts only the filled slots; with one slot still at -1 the result is 2.
            foreach (var id in mCharacterIds)
            {
                if (id.getValue() != -1)
                    loCount++;
            }

            return loCount;
        }

        public int countItemOffers()
        {
            var loCount = 0;
            foreach (var id in mItemIds)
            {
                if (id.getValue() != -1)
                    loCount++;
            }

            return loCount;
        }

        public void resetDailyOffer()
        {
            checkDailyOffer(true);
        }

        public void buyItem(int pIndex)
        {
            // Grants the equipment through the reward flow at a 1.0 multiplier, then records the
            // purchase.
            LogicGeneral.collectRewardsFixedFX(EquipmentUpgradeType.EQUIP, 1.0F, mItemIds[pIndex].getValue(), false);
            mItemBuyCount[pIndex].addValue(1);
        }

        public bool maxBuyCharacter(int pIndex)
        {
            // A bad index counts as maxed out, so callers will not offer a purchase for it.
            if (pIndex < 0 || pIndex >= mCharacterBuyCount.Count)
                return true;

            // Uses a strict comparison: a count of 20 can still be bought and 21 is maxed. Items
            // use >= 50, so a count of 50 is already maxed.
            return (mCharacterBuyCount[pIndex].getValue() > 20);
        }

        public bool maxBuyItem(int pIndex)
        {
            if (pIndex < 0 || pIndex >= mItemBuyCount.Count)
                return true;

            return (mItemBuyCount[pIndex].getValue() >= 50);
        }

        private void checkDailyOffer(bool pResetOffers = false)
        {
            if (pResetOffers || mCheckedOfferToDay.getValue())
            {
                var loCharacters = LogicGeneral.calcCharacterOffers();
                // Only as many slots as the list returns are overwritten; any remaining slots keep
                // their old id and count.
                for (var i = 0; i < loCharacters.Count; i++)
                {
                    mCharacterIds[i].setValue(loCharacters[i].getId());
                    mCharacterBuyCount[i].setValue(0);
                }

                var loItems = LogicGeneral.calcEquipmentOffers();
                for (var i = 0; i < loItems.Count; i++)
                {
                    mItemIds[i].setValue(loItems[i].id);
                    mItemBuyCount[i].setValue(0);
                }

                mCheckedOfferToDay.setValue(true);

                // Raised after both lists and the flag are updated, so listeners see the finished
                // offers.
                RGame.raiseEvent(new UpdateDailyOffersEvent());
            }
        }

        private void onEndOfDay(EndOfDayEvent e)
        {
            // The flag is cleared and then a reset is forced, so new offers are always made and
            // the flag ends as true.
            mCheckedOfferToDay.setValue(false);
            checkDailyOffer(true);
        }
    }
}
