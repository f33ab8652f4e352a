/*
 * Keeps one BossFightInfo per unit of the boss group given to the constructor, each created with
 * its unit's index as id. It also holds the reward table read from a JSON text file and the boss
 * fight currently selected. Lookups by index or id go through mInfoGroup, and the scans below
 * separate world bosses from the rest.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class BossFightManager : DataGroup
    {
        private const int ID_INFO = 0;

        private DataGroup mInfoGroup;
        /// <summary>
        /// A plain field, not a registered child; it is set through setCurrentBossFight.
        /// </summary>
        private BossFightInfo mCurrentBossFight;
        private BossRewardList mBossRewardList;

        public BossFightManager(int pId, UnitGroup pBossGroup) : base(pId)
        {
            // Rewards are parsed from text with JsonUtility once, and getRewardById forwards to
            // that list.
            mBossRewardList = JsonUtility.FromJson<BossRewardList>(ParserUtils.getTextContent("data/BossRewards", true));
            mInfoGroup = addData(DataGroup.create(ID_INFO));
            int bossAmount = pBossGroup.getTotalUnit();
            for (int i = 0; i < bossAmount; i++)
            {
                // The id is the loop index, so getBossFightInfoById finds the same entry as
                // getBossFightInfoByIndex for an equal number.
                mInfoGroup.addData<BossFightInfo>(new BossFightInfo(i, this, pBossGroup.getUnitByIndex(i)));
            }
        }

        public BossFightInfo getBossFightInfoByIndex(int pIndex)
        {
            return mInfoGroup.getDataByIndex<BossFightInfo>(pIndex);
        }

        public BossFightInfo getBossFightInfoById(int pBossId)
        {
            return mInfoGroup.getDataById<BossFightInfo>(pBossId);
        }

        public void setCurrentBossFight(BossFightInfo pBossFight)
        {
            mCurrentBossFight = pBossFight;
        }

        public BossFightInfo getCurrentBossFight()
        {
            return mCurrentBossFight;
        }

        public BossReward getRewardById(int pId)
        {
            return mBossRewardList.getRewardById(pId);
        }

        public int getTotalUnits()
        {
            return mInfoGroup.size();
        }

        public void resetSoloBosses()
        {
            // Every non-world boss entry is reset.
            for (int i = 0, range = mInfoGroup.size(); i < range; i++)
            {
                BossFightInfo info = getBossFightInfoByIndex(i);
                if (!info.getCharacterData().isWorldBoss())
                {
                    info.reset();
                }
            }
        }

        /// <summary>
        /// Returns the first non-world boss that has a reward, or null when none has.
        /// </summary>
        public BossFightInfo getUnclaimReward()
        {
            for (int i = 0, range = mInfoGroup.size(); i < range; i++)
            {
                BossFightInfo info = getBossFightInfoByIndex(i);
                if (!info.getCharacterData().isWorldBoss() && info.hasReward())
                {
                    return info;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first world boss in index order, or null when there is none.
        /// </summary>
        public BossFightInfo getWorldBossInfo()
        {
            for (int i = 0, range = mInfoGroup.size(); i < range; i++)
            {
                BossFightInfo info = getBossFightInfoByIndex(i);
                if (info.getCharacterData().isWorldBoss())
                {
                    return info;
                }
            }

            return null;
        }

        //Show new boss icon on UI.
        public void unlockBoss(int pId)
        {
            for (int i = 0, range = mInfoGroup.size(); i < range; i++)
            {
                BossFightInfo info = getBossFightInfoByIndex(i);
                if (info.getCharacterData().getId() == pId)
                {
                    info.unlock();
                    break;
                }
            }
        }
    }
}
