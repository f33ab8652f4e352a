/*
 * Keeps the player's artifact state: regular artifacts unlocked one after another with runes, a
 * slot count with a cost state per slot, and mythical artifacts unlocked by id. The constructor
 * reads the static bonus and mythical definitions from data files and registers the saved children
 * under fixed ids. load rebuilds the child lists from saved data. postLoad then trims extra
 * artifacts with a refund, repairs slot states, recalculates stale artifact bonuses and finally
 * calls updateBonusInfo. updateBonusInfo sums every artifact into the ally buff and copies
 * selected attributes into the enemy buff. Unlock paths save their lists and call
 * onArtifactUnlockOrUpgrade so the ally and enemy groups refresh their attributes.
 */
using System.Collections.Generic;

namespace IdleDefense
{
    public class ArtifactGroup : ralderix.DataGroup
    {
        /// <summary>
        /// Ids of the child entries registered in the constructor, one per saved child of this
        /// group.
        /// </summary>
        private const int ID_GROUP = 0;

        private const int ID_SLOT = 1;

        private const int ID_SLOT_COST_STATE = 2;

        private const int ID_MYTH_ARTIFACTS = 3;

        private const int ID_MYTH_ARTIFACT_IDS = 4;

        /// <summary>
        /// Per-slot cost states held in mSlotCostState by slot index. UNVAIABLE is passed when that
        /// array is created, and postLoad turns any index below the slot count that still holds it
        /// into PURCHASE.
        /// </summary>
        private static readonly int STATE_COST_UNVAIABLE = -1;

        private static readonly int STATE_COST_FREE = 0;

        private static readonly int STATE_COST_MILESTONE = 1;

        private static readonly int STATE_COST_PURCHASE = 2;

        /// <summary>
        /// Starting slot count. The constructor also marks this many leading slots FREE, so they
        /// never raise the gem price in getSlotGemCost.
        /// </summary>
        private static readonly int DEFAULT_ARTIFACT_SLOT = 5;

        /// <summary>
        /// Regular artifacts in unlock order; each is created with an id equal to its index at that
        /// moment.
        /// </summary>
        private ralderix.DataGroup mArtifactList;

        private ralderix.IntegerData mArtifactSlot;

        private ralderix.IntArrayString mSlotCostState;

        /// <summary>
        /// Mythical artifacts keyed by definition id. mMythIdsUnlocked records the ids so load can
        /// recreate the entries.
        /// </summary>
        private ralderix.DataGroup mMythArtifactList;

        /// <summary>
        /// Rebuilt by updateBonusInfo: the ally buff sums every artifact, and the enemy buff takes
        /// only the attributes copied from it.
        /// </summary>
        private BuffData mAlliesArtifactBonus;
        private BuffData mEnemiesArtifactBonus;

        private List<ArtifactBonus> mBonusInfoList;

        private List<MythArtifactData> mMythInfoList;

        private ralderix.IntArrayString mMythIdsUnlocked;

        /// <summary>
        /// Static definitions are parsed before any child is registered, so the bonus and mythical
        /// lists exist even when there is no saved data.
        /// </summary>
        public ArtifactGroup(int pId)
            : base(pId)
        {
            mBonusInfoList = new List<ArtifactBonus>();
            BuffDataParser.parserArtifactBonus("Data/ArtifactBonus", mBonusInfoList);

            JsonArrayData<MythArtifactDataSerial> rawData = JsonHelper.loadFile<MythArtifactDataSerial>("Data/MythicalArtifact");
            List<MythArtifactDataSerial> dataList = rawData.data;
            mMythInfoList = new List<MythArtifactData>();
            for (int i = 0; i < dataList.Count; i++)
            {
                MythArtifactDataSerial serial = dataList[i];
                // BaseCost and CostPerLevel go through toNumber, then ToString, then int.Parse, so
                // a value whose text form is not an integer makes int.Parse throw.
                MythArtifactData data = new MythArtifactData(serial.ID, Lang.get(serial.NameID),
                    int.Parse(LogicGeneral.toNumber(serial.BaseCost).ToString()),
                    int.Parse(LogicGeneral.toNumber(serial.CostPerLevel).ToString()),
                     serial.MaxLevel,
                    serial.Base1,
                    serial.Growth1,
                    serial.Base2,
                    serial.Growth2,
                    Lang.get(serial.DescriptionID),
                    serial.Buff1ID,
                    serial.Buff2ID,
                    serial.ImageID);

                mMythInfoList.Add(data);
            }

            // The slot cost array is created and then gets DEFAULT_ARTIFACT_SLOT FREE entries
            // appended. With 5 default slots, indexes 0 to 4 become FREE.
            mArtifactList = addData(ralderix.DataGroup.create(ID_GROUP));
            mArtifactSlot = addData(ralderix.IntegerData.create(ID_SLOT, DEFAULT_ARTIFACT_SLOT));
            mSlotCostState = addData(ralderix.IntArrayString.create(ID_SLOT_COST_STATE, STATE_COST_UNVAIABLE));
            for (int i = 0; i < DEFAULT_ARTIFACT_SLOT; i++)
            {
                mSlotCostState.addValue(STATE_COST_FREE);
            }

            mMythArtifactList = addData(ralderix.DataGroup.create(ID_MYTH_ARTIFACTS));
            mMythIdsUnlocked = addData(ralderix.IntArrayString.create(ID_MYTH_ARTIFACT_IDS, 0));

            mAlliesArtifactBonus = new BuffData(0);
            mEnemiesArtifactBonus = new BuffData(0);
        }

        public ArtifactData getArtifactByIndex(int pIndex)
        {
            return mArtifactList.getDataByIndex<ArtifactData>(pIndex);
        }

        public int getTotalSlots()
        {
            return mArtifactSlot.getValue();
        }

        public int getTotalArtifactUnlocked()
        {
            return mArtifactList.size();
        }

        public BuffData getAlliesArtifactBonus()
        {
            return mAlliesArtifactBonus;
        }

        public BuffData getEnemiesArtifactBonus()
        {
            return mEnemiesArtifactBonus;
        }

        public List<ArtifactBonus> getBonusInfoList()
        {
            return mBonusInfoList;
        }

        /// <summary>
        /// The cost depends only on how many artifacts are unlocked. With 3 unlocked, the next one
        /// costs calcArtifactUnlockCost(3). postLoad refunds removed artifacts with the same
        /// formula per index.
        /// </summary>
        public float getNextArtifactCost()
        {
            return LogicGeneral.calcArtifactUnlockCost(getTotalArtifactUnlocked());
        }

        /// <summary>
        /// Cap shared by purchaseNewSlot, addNewSlot and the trimming in postLoad.
        /// </summary>
        public int getMaxArtifactSlot()
        {
            return 35;
        }

        /// <summary>
        /// Only PURCHASE slots raise the price; FREE and MILESTONE slots don't count. For example,
        /// two purchased slots cost 60 gems, and five or more cost 100.
        /// </summary>
        public long getSlotGemCost()
        {
            List<int> state = mSlotCostState.listValues();
            int total = state.Count;
            int bought = 0;
            for (int i = 0; i < total; i++)
            {
                if (state[i] == STATE_COST_PURCHASE)
                {
                    bought++;
                }
            }
            switch (bought)
            {
                case 0:
                    return 20;
                case 1:
                    return 40;
                case 2:
                    return 60;
                case 3:
                    return 80;
                default:
                    return 100;
            }
        }

        /// <summary>
        /// Linear search over the definitions; returns null when no definition has that id.
        /// </summary>
        public MythArtifactData getMythDataById(int pId)
        {
            foreach (MythArtifactData data in mMythInfoList)
            {
                if (data.id == pId)
                {
                    return data;
                }
            }
            return null;
        }

        public ArtifactData getMythArtifactByIndex(int pIndex)
        {
            return mMythArtifactList.getDataByIndex<ArtifactData>(pIndex);
        }

        /// <summary>
        /// Compares by reference. If no entry matches, it returns the last index, which is -1 for
        /// an empty list.
        /// </summary>
        public int getMythArtifactIndex(ArtifactData pData)
        {
            for (int i = 0; i < mMythArtifactList.size(); i++)
            {
                if (getMythArtifactByIndex(i) == pData)
                {
                    return i;
                }
            }
            return mMythArtifactList.size() - 1;
        }

        /// <summary>
        /// After the base load, placeholders are created for every index from the current size up
        /// to the value of getLastChildAdded, and then the list loads them. For example, an empty
        /// list with getLastChildAdded of 4 gets entries 0 to 3.
        /// </summary>
        public override void load()
        {
            base.load();
            //artifact slots.
            int totalSlots = mArtifactList.getLastChildAdded();
            int totalUnlocked = mArtifactList.size();
            for (int i = totalUnlocked; i < totalSlots; i++)
            {
                mArtifactList.addData<ArtifactData>(createArtifact(i));
            }
            mArtifactList.load();

            // Mythical entries are recreated from the saved id list. Ids already present are
            // skipped, so a repeated id yields one entry.
            List<int> mythId = mMythIdsUnlocked.listValues();
            foreach (int id in mythId)
            {
                if (!mMythArtifactList.containsId(id))
                {
                    mMythArtifactList.addData<ArtifactData>(createArtifact(id));
                }
            }
            mMythArtifactList.load();
        }

        /// <summary>
        /// Clears the regular artifacts and both aggregated buffs. This method does not itself
        /// clear the mythical list or its id list; removeAllMythArtifact does that.
        /// </summary>
        public override void resetData()
        {
            base.resetData();
            mArtifactList.getChildDatas().Clear();
            mAlliesArtifactBonus.resetData();
            mEnemiesArtifactBonus.resetData();
        }

        public override void postLoad()
        {
            base.postLoad();
            int maxSlot = getMaxArtifactSlot();
            int totalUnlocked = getTotalArtifactUnlocked();
            // Walks down from the last index to the cap, so each deletion leaves the lower indexes
            // unchanged. With 37 unlocked and a cap of 35, indexes 36 and 35 are removed, and
            // calcArtifactUnlockCost(36) plus calcArtifactUnlockCost(35) is refunded as runes.
            if (totalUnlocked > maxSlot)
            {
                float extraCost = 0;
                for (int i = totalUnlocked - 1; i >= maxSlot; i--)
                {
                    extraCost = extraCost + LogicGeneral.calcArtifactUnlockCost(i);
                    mArtifactList.deleteDataByIndex(i);
                }
                //refund
                if (extraCost > 0)
                {
                    GameData.getInstance().getCurrencyGroup().addRune(extraCost);
                }
            }

            // The slot count is raised to at least the number of artifacts. Then every slot below
            // it still in the UNVAIABLE state becomes PURCHASE, which counts toward
            // getSlotGemCost.
            int totalInList = mArtifactList.size();
            if (mArtifactSlot.getValue() < totalInList)
            {
                mArtifactSlot.setValue(totalInList);
            }
            for (int i = 0; i < mArtifactSlot.getValue(); i++)
            {
                if (mSlotCostState.getValueAt(i) == STATE_COST_UNVAIABLE)
                {
                    mSlotCostState.setValueAt(i, STATE_COST_PURCHASE);
                }
            }
            // Recalculates the bonus of each artifact whose matching bonus info is not visible. An
            // artifact whose info id matches no entry keeps needUpdateDescription true and is
            // skipped.
            totalUnlocked = getTotalArtifactUnlocked();
            for (int i = 0; i < totalUnlocked; i++)
            {
                ArtifactData data = getArtifactByIndex(i);
                int infoId = data.getInfoId();
                bool needUpdateDescription = true;
                List<ArtifactBonus> infoList = getBonusInfoList();
                foreach (ArtifactBonus bonus in infoList)
                {
                    if (bonus.getId() == infoId)
                    {
                        needUpdateDescription = bonus.isVisible();
                        break;
                    }
                }
                if (!needUpdateDescription)
                {
                    LogicGeneral.calcArtifactBonus(data, this, false);
                }
            }
            // Recalculates the bonus when base power is zero or less, the upgrade cost is zero or
            // less, or the artifact has no buff effect. A missing base power is first rebuilt from
            // the unlock cost of the artifact's index.
            totalUnlocked = getTotalArtifactUnlocked();
            for (int i = 0; i < totalUnlocked; i++)
            {
                ArtifactData data = getArtifactByIndex(i);
                //Buff rune power for artifact
                bool needUpdateRunePower = data.getBasePower() <= 0;
                if (!needUpdateRunePower)
                {
                    needUpdateRunePower = LogicGeneral.calcArtifactUpgradeCost(data) <= 0;
                    if (!needUpdateRunePower)
                    {
                        needUpdateRunePower = !data.hasBuffEffect();
                    }
                }
                if (needUpdateRunePower)
                {
                    if (data.getBasePower() <= 0)
                    {
                        data.setBasePower(LogicGeneral.calcArtifactRunePower(0, LogicGeneral.calcArtifactUnlockCost(i)));
                    }
                    LogicGeneral.calcArtifactBonus(data, this, false);
                }
            }
            // The mythical level follows the reroll count: 1 or more becomes the level, and 0 or
            // less sets -1.
            for (int i = 0; i < mMythArtifactList.size(); i++)
            {
                ArtifactData data = mMythArtifactList.getDataByIndex<ArtifactData>(i);
                if (data.getRerollTimes() >= 1)
                {
                    data.setMythLevel(data.getId(), data.getRerollTimes());
                }
                if (data.getRerollTimes() <= 0)
                {
                    data.setMythLevel(data.getId(), -1);
                }
            }
            // Runs last so the aggregated buffs include every recalculation above.
            updateBonusInfo();
        }

        public ArtifactData unlockMythArtifact(int pId)
        {
            // A non-negative id that is already owned is treated like -1, so a random id that is
            // not yet owned is picked instead.
            if(pId > -1 && existMythicalArtifact(pId))
            {
                pId = -1;
            }
            int id = pId;
            if (id < 0)
            {
                List<int> ids = new List<int>();
                for (int i = 0; i < mMythInfoList.Count; i++)
                {
                    ids.Add(mMythInfoList[i].id);
                }

                int count = mMythArtifactList.size();
                for (int i = 0; i < count; i++)
                {
                    int unlockId = mMythArtifactList.getDataByIndex<ArtifactData>(i).getId();
                    ids.Remove(unlockId);
                }
                // When every definition is already owned, the id stays negative and the method
                // returns null.
                if (ids.Count > 0)
                {
                    id = ralderix.MathUtils.random<int>(ids);
                }
            }

            if (id >= 0)
            {
                // Both the entry list and the id list are saved, so load can rebuild this entry.
                ArtifactData data = mMythArtifactList.addData<ArtifactData>(createArtifact(id));
                mMythIdsUnlocked.addValue(id);
                if (data.getRerollTimes() > 1)
                {
                    data.setMythLevel(id, data.getRerollTimes());
                }
                if (data.getRerollTimes() == 0)
                {
                    data.setMythLevel(id, -1);
                }
                mMythArtifactList.save();
                mMythIdsUnlocked.save();
                onArtifactUnlockOrUpgrade();
                return data;
            }
            return null;
        }

        /// <summary>
        /// Empties the recorded mythical ids and the mythical entries, then saves the entries.
        /// </summary>
        public void removeAllMythArtifact()
        {
            mMythIdsUnlocked.clearValue();
            mMythArtifactList.resetData();
            mMythArtifactList.save();
        }

        public bool existMythicalArtifact(int pId)
        {
            int count = mMythArtifactList.size();
            for (int i = 0; i < count; i++)
            {
                int unlockId = mMythArtifactList.getDataByIndex<ArtifactData>(i).getId();
                if(pId == unlockId)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Runes are paid first; if payment fails, nothing changes and null is returned. The new id
        /// equals the current count, so ids stay equal to their list indexes.
        /// </summary>
        public ArtifactData unlockNewArtifact(CurrencyGroup pCurrencyGroup)
        {
            float goldCost = getNextArtifactCost();
            if (pCurrencyGroup.payRune(goldCost))
            {
                ArtifactData nData = mArtifactList.addData<ArtifactData>(createArtifact(getTotalArtifactUnlocked()));
                nData.unlock(goldCost);
                LogicGeneral.calcArtifactBonus(nData, this, false);
                mArtifactList.save();
                onArtifactUnlockOrUpgrade();

                return nData;
            }

            return null;
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so payGem only runs while below the cap. The new slot is
        /// marked PURCHASE, which raises the next price.
        /// </summary>
        public bool purchaseNewSlot(CurrencyGroup pCurrencyGroup)
        {
            ralderix.BigNumberAlpha cost = ralderix.BigNumberAlpha.Create(getSlotGemCost());
            if (getTotalSlots() < getMaxArtifactSlot() && pCurrencyGroup.payGem(cost))
            {
                addNewSlot(false);
                return true;
            }

            return false;
        }

        public void onArtifactUnlockOrUpgrade()
        {
            GameData data = GameData.getInstance();
            data.getAlliesGroup().refreshAttributes();
            data.getEnemyGroup().refreshAttributes();
        }

        private ArtifactData createArtifact(int pId)
        {
            return new ArtifactData(pId, this);
        }

        /// <summary>
        /// Effects that target enemies are first summed into the ally buff and then copied into the
        /// enemy buff, so the ally buff must be complete before the copies. Each bonus info then
        /// reads its current allocation from the ally buff.
        /// </summary>
        public void updateBonusInfo()
        {
            mAlliesArtifactBonus.resetAllAtt();
            int count = mArtifactList.size();
            for (int i = 0; i < count; i++)
            {
                ArtifactData data = mArtifactList.getDataByIndex<ArtifactData>(i);
                data.fillTo(mAlliesArtifactBonus);
            }
            count = mMythArtifactList.size();
            for (int i = 0; i < count; i++)
            {
                ArtifactData data = mMythArtifactList.getDataByIndex<ArtifactData>(i);
                data.fillTo(mAlliesArtifactBonus);
            }

            mEnemiesArtifactBonus.resetAllAtt();
            mEnemiesArtifactBonus.copyAttribulte(BuffData.ATT_GROUP_SPEED_ENEMY, mAlliesArtifactBonus, 0f);
            mEnemiesArtifactBonus.copyAttribulte(BuffData.ATT_HP_GROUP_ENEMY, mAlliesArtifactBonus, 0f);
            mEnemiesArtifactBonus.copyAttribulte(BuffData.ATT_MORE_TIME_ENEMY, mAlliesArtifactBonus, 0f);
            mEnemiesArtifactBonus.copyAttribulte(40, mAlliesArtifactBonus, 0f);
            mEnemiesArtifactBonus.copyAttribulte(38, mAlliesArtifactBonus, 0f);
            mEnemiesArtifactBonus.copyAttribulte(BuffData.ATT_GROUP_KNOCK_MELEE_ENEMY, mAlliesArtifactBonus, 0f);
            mEnemiesArtifactBonus.copyAttribulte(BuffData.ATT_GROUP_KNOCK_RANGE_ENEMY, mAlliesArtifactBonus, 0f);
            
            for (int i = 0; i < mBonusInfoList.Count; i++)
            {
                ArtifactBonus info = mBonusInfoList[i];
                info.setCurrentAlloc(mAlliesArtifactBonus.getAttribute(info.getId()));
            }
            // Computed on a base of 100. Only values above 100 are pushed to GameProperties, so a
            // later result of 100 or less leaves the previous setting in place.
            int pickupGoldBuff = (int)LogicGeneral.calcBonusValue(100, mAlliesArtifactBonus, BuffData.ZERO, BuffData.ATT_GOLD_PICK_UP);
            if (pickupGoldBuff > 100)
            {
                GameProperties.getInstance().setPickUpGoldBuff(pickupGoldBuff);
            }
        }

        /// <summary>
        /// Does nothing at the cap. Otherwise the new slot's index is the new count minus one: a
        /// count of 5 becomes 6, and index 5 gets MILESTONE or PURCHASE.
        /// </summary>
        public void addNewSlot(bool pFromMilestone)
        {
            if (mArtifactSlot.getValue() < getMaxArtifactSlot())
            {
                mArtifactSlot.addValue(1);
                mArtifactSlot.save();
                mSlotCostState.setValueAt(mArtifactSlot.getValue() - 1, pFromMilestone ? STATE_COST_MILESTONE : STATE_COST_PURCHASE);
            }
        }

        /// <summary>
        /// Calls clearData on each direct child of this group; the aggregated buffs and the
        /// definition lists are untouched.
        /// </summary>
        public void clearAllArtifacts()
        {
            List<ralderix.FunData> datas = getChildDatas();
            for (int i = 0; i < datas.Count; i++)
            {
                datas[i].clearData();
            }
        }
    }
}
