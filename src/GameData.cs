using System;
using System.Collections.Generic;
using System.Text;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// Root of the saved game: every data group is a child saved under its own id, through the
    /// saver given to newInstance. Also holds what the groups share and never save: item
    /// definitions, the wave table, the two towers and the skills.
    /// </summary>
    public class GameData : DataGroup
    {
        private const int ID_VERSION = 0;
        private const int ID_CURRENCY = 1;
        private const int ID_GAME_PLAY = 2;
        private const int ID_ALLIES = 3;
        private const int ID_ENEMIES = 4;
        private const int ID_BIG_BOSSES = 5;
        private const int ID_ARTIFACT = 6;
        private const int ID_POWER_UP = 7;
        private const int ID_TICKET = 8;
        private const int ID_BOSS_FIGHT = 9;
        private const int ID_CROSS_PROMOTE = 10;
        private const int ID_OBJECTIVE = 11;
        private const int ID_ONLINE_EVENT = 12;
        private const int ID_PLAY_TRACKING = 13;
        private const int ID_REWARD = 14;
        private const int ID_SHOP_ITEMS = 15;
        private const int ID_SKINS = 16;
        private const int ID_DAILY_OFFER = 17;
        private const int ID_COURIER_REWARDS = 18;
        private const int ID_TUTORIAL = 19;
        private const int ID_FREE_SPIN = 20;

        private const int ID_ALLIES_TOWER = 0;
        private const int ID_ENEMY_TOWER = 1;

        /// <summary>
        /// Enemy ids of the first world; GameManager shifts them to the current world.
        /// </summary>
        private const int ENEMIES_PER_WORLD = 5;
        private const int WAVES_PER_STAGE = 10;

        private static GameData mInstance;

        private VersionManager mVersionManager;
        private CurrencyGroup mCurrencyGroup;
        private GamePlayGroup mGamePlayGroup;
        private AlliesGroup mAlliesGroup;
        private EnemiesGroup mEnemiesGroup;
        private BigBossGroup mBigBossGroup;
        private ArtifactGroup mArtifactGroup;
        private PowerUpGroup mPowerUpGroup;
        private TicketGroup mTicketGroup;
        private BossFightManager mBossFightManager;
        private CrossPromoteGroup mCrossPromoteGroup;
        private ObjectiveGroup mObjectiveGroup;
        private OnlineEventGroup mOnlineEventGroup;
        private PlayTrackingGroup mPlayTrackingGroup;
        private RewardGroup mRewardGroup;
        private ShopItemsGroup mShopItemsGroup;
        private SkinsGroup mSkinsGroup;
        private DailyOfferGroup mDailyOfferGroup;
        private CourierRewardsGroup mCourierRewardsGroup;
        private TutorialGroup mTutorialGroup;
        private TimerTask mFreeSpinTask;

        private SkillGroup mSkillGroup;
        private CharacterData mAlliesTower;
        private CharacterData mEnemyTower;
        private WaveRow[] mWaveRows;

        private List<ItemAtt> mItemAtts = new List<ItemAtt>();
        private Dictionary<int, ItemAtt> mItemAttsById = new Dictionary<int, ItemAtt>();
        private Dictionary<int, List<ItemAtt>> mItemAttsByHero = new Dictionary<int, List<ItemAtt>>();
        private Dictionary<int, ItemBonus> mItemBonuses = new Dictionary<int, ItemBonus>();
        private Dictionary<int, string> mItemBonusNames = new Dictionary<int, string>();

        /// <summary>
        /// One wave of a stage (Data/Waves, in stage order): how many minions, mini bosses and
        /// bosses come.
        /// </summary>
        [Serializable]
        private class WaveRow
        {
            public int minions;
            public int miniBosses;
            public int bosses;
        }

        /// <summary>
        /// The save records the version of its data layout. A save recorded before
        /// MIN_COMPATIBLE_VERSION (or with no record) is wiped before loading.
        /// </summary>
        public class VersionManager
        {
            private const int CURRENT_VERSION = 1;
            private const int MIN_COMPATIBLE_VERSION = 1;

            private IntegerData mVersion;

            public VersionManager(IntegerData pVersion)
            {
                mVersion = pVersion;
            }

            public void load()
            {
                mVersion.load();
            }

            public bool isSaveDataNeedToBeCleared()
            {
                return mVersion.getValue() < MIN_COMPATIBLE_VERSION;
            }

            public void recordVersion()
            {
                mVersion.setValue(CURRENT_VERSION);
                mVersion.save();
            }
        }

        public static GameData newInstance(string pKey, OneKeyDataSaver pSaver)
        {
            mInstance = new GameData(pKey, pSaver);
            return mInstance;
        }

        public static GameData getInstance()
        {
            return mInstance;
        }

        private GameData(string pKey, OneKeyDataSaver pSaver) : base(pKey, pSaver)
        {
            // Units look the instance up while their stats are built below.
            mInstance = this;
            loadItemDefinitions();
            mWaveRows = JsonHelper.getJsonArray<WaveRow>(ParserUtils.getTextContent("Data/Waves", true));

            mVersionManager = new VersionManager(addData(IntegerData.create(ID_VERSION, 0)));
            mCurrencyGroup = addData(new CurrencyGroup(ID_CURRENCY));
            mGamePlayGroup = addData(new GamePlayGroup(ID_GAME_PLAY));
            mPlayTrackingGroup = addData(new PlayTrackingGroup(ID_PLAY_TRACKING));
            mSkinsGroup = addData(new SkinsGroup(ID_SKINS));
            mArtifactGroup = addData(new ArtifactGroup(ID_ARTIFACT));
            mAlliesGroup = addData(new AlliesGroup(ID_ALLIES));
            mEnemiesGroup = addData(new EnemiesGroup(ID_ENEMIES));
            mBigBossGroup = addData(new BigBossGroup(ID_BIG_BOSSES));
            CharacterDataParser.parser("Data/BigBosses", mBigBossGroup);
            mBossFightManager = addData(new BossFightManager(ID_BOSS_FIGHT, mBigBossGroup));
            mPowerUpGroup = addData(new PowerUpGroup(ID_POWER_UP));
            mTicketGroup = addData(new TicketGroup(ID_TICKET));
            mCrossPromoteGroup = addData(new CrossPromoteGroup(ID_CROSS_PROMOTE));
            mObjectiveGroup = addData(new ObjectiveGroup(ID_OBJECTIVE));
            mOnlineEventGroup = addData(new OnlineEventGroup(ID_ONLINE_EVENT));
            mRewardGroup = addData(new RewardGroup(ID_REWARD));
            mShopItemsGroup = addData(new ShopItemsGroup(ID_SHOP_ITEMS));
            mDailyOfferGroup = addData(new DailyOfferGroup(ID_DAILY_OFFER));
            mCourierRewardsGroup = addData(new CourierRewardsGroup(ID_COURIER_REWARDS));
            mTutorialGroup = addData(new TutorialGroup(ID_TUTORIAL));
            mFreeSpinTask = addData(new TimerTask(ID_FREE_SPIN, RGame.getInstance().getTimerTaskManager()));

            mAlliesTower = createTower(ID_ALLIES_TOWER, GameConstants.TOWER_BASE_HP, GameConstants.TOWER_HP_PER_LEVEL);
            mEnemyTower = createTower(ID_ENEMY_TOWER, GameConstants.ENEMY_TOWER_BASE_HP, GameConstants.ENEMY_TOWER_HP_PER_LEVEL);

            mSkillGroup = new SkillGroup();
            mAlliesGroup.setSkills(mSkillGroup);
            mEnemiesGroup.setSkills(mSkillGroup);
            mBigBossGroup.setSkills(mSkillGroup);

            // The artifact group keeps these two buffs and refills them whenever artifacts change.
            BuffData alliesBonus = mArtifactGroup.getAlliesArtifactBonus();
            BuffData enemiesBonus = mArtifactGroup.getEnemiesArtifactBonus();
            mAlliesGroup.setArtifactBonus(alliesBonus);
            mAlliesTower.setArtifactBonus(alliesBonus);
            mEnemiesGroup.setArtifactBonus(enemiesBonus);
            mBigBossGroup.setArtifactBonus(enemiesBonus);
            mEnemyTower.setArtifactBonus(enemiesBonus);
        }

        private void loadItemDefinitions()
        {
            ItemAtt[] atts = JsonHelper.getJsonArray<ItemAtt>(ParserUtils.getTextContent("Data/ItemAtts", true));
            for (int i = 0; i < atts.Length; i++)
            {
                ItemAtt att = atts[i];
                mItemAtts.Add(att);
                mItemAttsById[att.id] = att;
                if (!mItemAttsByHero.ContainsKey(att.heroID))
                {
                    mItemAttsByHero.Add(att.heroID, new List<ItemAtt>());
                }
                mItemAttsByHero[att.heroID].Add(att);
            }

            ItemBonusParse[] bonuses = JsonHelper.getJsonArray<ItemBonusParse>(ParserUtils.getTextContent("Data/ItemBonus", true));
            for (int i = 0; i < bonuses.Length; i++)
            {
                ItemBonusParse row = bonuses[i];
                mItemBonuses[row.id] = ItemBonus.create(row.id, 0, 1, 1, row.maximum, row.type, -1, row.gainPerStar);
                mItemBonusNames[row.id] = row.name;
            }
        }

        /// <summary>
        /// A tower is a unit with HP only; its level follows the stage.
        /// </summary>
        private CharacterData createTower(int pId, int pBaseHp, int pHpPerLevel)
        {
            CharacterData tower = CharacterData.create(pId, 0, pBaseHp, pHpPerLevel, 0f, 0f, 0, 0f, 0, 0,
                ID.RARITY_NORMAL, ID.BIG, null, null, ID.MINION, 0f, 0f, 0f, 0f, 2, false, 0, 0);
            tower.setSoundConfig(string.Empty, string.Empty, string.Empty, string.Empty);
            return tower;
        }

        #region groups

        public VersionManager getVersionManager()
        {
            return mVersionManager;
        }

        public CurrencyGroup getCurrencyGroup()
        {
            return mCurrencyGroup;
        }

        public GamePlayGroup getGamePlayGroup()
        {
            return mGamePlayGroup;
        }

        public AlliesGroup getAlliesGroup()
        {
            return mAlliesGroup;
        }

        public EnemiesGroup getEnemyGroup()
        {
            return mEnemiesGroup;
        }

        public ArtifactGroup getArtifactGroup()
        {
            return mArtifactGroup;
        }

        public PowerUpGroup getPowerUpGroup()
        {
            return mPowerUpGroup;
        }

        public TicketGroup getTicketGroup()
        {
            return mTicketGroup;
        }

        public BossFightManager getBossFightManager()
        {
            return mBossFightManager;
        }

        public CrossPromoteGroup getCrossPromoteGroup()
        {
            return mCrossPromoteGroup;
        }

        public ObjectiveGroup objectiveGroup
        {
            get { return mObjectiveGroup; }
        }

        public OnlineEventGroup onlineEventGroup
        {
            get { return mOnlineEventGroup; }
        }

        public PlayTrackingGroup playTrackingGroup
        {
            get { return mPlayTrackingGroup; }
        }

        public RewardGroup rewardGroup
        {
            get { return mRewardGroup; }
        }

        public ShopItemsGroup shopItemsGroup
        {
            get { return mShopItemsGroup; }
        }

        public SkinsGroup skinsGroup
        {
            get { return mSkinsGroup; }
        }

        public DailyOfferGroup dailyOfferGroup
        {
            get { return mDailyOfferGroup; }
        }

        public CourierRewardsGroup courierRewardsGroup
        {
            get { return mCourierRewardsGroup; }
        }

        public TutorialGroup tutGroup
        {
            get { return mTutorialGroup; }
        }

        #endregion

        #region save

        /// <summary>
        /// After the save text was swapped (cloud import, rollback), checks the new text's version
        /// the way the start of the game does.
        /// </summary>
        public void refresh()
        {
            mVersionManager.load();
            if (mVersionManager.isSaveDataNeedToBeCleared())
            {
                getDataSaver().clearData();
                mVersionManager.recordVersion();
            }
        }

        /// <summary>
        /// Stats depend on saved levels, items and artifacts, so every unit is rebuilt once all
        /// groups are loaded.
        /// </summary>
        public override void postLoad()
        {
            base.postLoad();
            equipStartingTeam();
            mAlliesGroup.refreshAttributes();
            mBigBossGroup.refreshAttributes();
            updateEnemyAndTowerLevel(mGamePlayGroup.getCurrentWave());
        }

        /// <summary>
        /// A new game's team: the heroes unlocked from the start stand in the first slots.
        /// </summary>
        private void equipStartingTeam()
        {
            IntArrayString equipped = mGamePlayGroup.getEquippedAllies();
            for (int i = 0; i < equipped.getTotalValues(); i++)
            {
                if (equipped.getValueAt(i) >= 0) return;
            }
            List<CharacterData> unlocked = mAlliesGroup.getUnlockedCharacters();
            for (int i = 0; i < unlocked.Count && i < equipped.getTotalValues(); i++)
            {
                equipped.setValueAt(i, unlocked[i].getId());
            }
        }

        /// <summary>
        /// Saves the whole tree and writes it to the device now.
        /// </summary>
        public void saveGame()
        {
            save();
            commit();
        }

        /// <summary>
        /// Back to the first stage: gold is lost, heroes restart at pLevel; items, artifacts and
        /// gems are kept.
        /// </summary>
        public void prestige(int pLevel)
        {
            mCurrencyGroup.prestige();
            mGamePlayGroup.prestige();
            int level = Mathf.Max(1, pLevel);
            for (int i = 0; i < mAlliesGroup.getTotalUnit(); i++)
            {
                mAlliesGroup.getUnitByIndex(i).setLevel(level);
            }
            mAlliesGroup.save();
        }

        #endregion

        #region items

        public ItemAtt getItemAtt(int pId)
        {
            ItemAtt att;
            return mItemAttsById.TryGetValue(pId, out att) ? att : null;
        }

        /// <summary>
        /// Item definitions by hero id.
        /// </summary>
        public Dictionary<int, List<ItemAtt>> getItemAtts()
        {
            return mItemAttsByHero;
        }

        public List<ItemAtt> getAllItemAtts()
        {
            return mItemAtts;
        }

        /// <summary>
        /// The definition of pOwner's item of type pItemType, or null.
        /// </summary>
        public ItemAtt getItemInfo(CharacterData pOwner, int pItemType)
        {
            List<ItemAtt> atts;
            if (pOwner != null && mItemAttsByHero.TryGetValue(pOwner.getId(), out atts))
            {
                for (int i = 0; i < atts.Count; i++)
                {
                    if (atts[i].itemType == pItemType)
                    {
                        return atts[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// One line per attribute the buff raises, e.g. "Damage +300%".
        /// </summary>
        public string getItemInfo(BuffData pBuff)
        {
            StringBuilder result = new StringBuilder();
            List<int> ids = pBuff.getAttIdList();
            for (int i = 0; i < ids.Count; i++)
            {
                float value = pBuff.getAttribute(ids[i]);
                if (value > 0)
                {
                    result.Append(getItemBonusName(ids[i])).Append(" +").Append(value.ToString("0.#")).Append("%\n");
                }
            }
            return result.ToString();
        }

        public Sprite getItemIcon(CharacterData pCharacter, int pItemType)
        {
            ItemAtt att = getItemInfo(pCharacter, pItemType);
            return att != null ? att.getIcon() : null;
        }

        /// <summary>
        /// How items add to a buff id; null for ids no item carries.
        /// </summary>
        public ItemBonus getItemBonus(int pId)
        {
            ItemBonus bonus;
            return mItemBonuses.TryGetValue(pId, out bonus) ? bonus : null;
        }

        public string getItemBonusName(int pId)
        {
            string name;
            return mItemBonusNames.TryGetValue(pId, out name) ? name : string.Empty;
        }

        #endregion

        #region battle

        public CharacterData getAlliesTower()
        {
            return mAlliesTower;
        }

        public CharacterData getEnemyTower()
        {
            return mEnemyTower;
        }

        /// <summary>
        /// Enemies and towers take the stage of pWave as their level.
        /// </summary>
        public void updateEnemyAndTowerLevel(int pWave)
        {
            int stage = LogicGeneral.calcStage(pWave);
            for (int i = 0; i < mEnemiesGroup.getTotalUnit(); i++)
            {
                mEnemiesGroup.getUnitByIndex(i).setLevel(stage);
            }
            mAlliesTower.setLevel(stage);
            mEnemyTower.setLevel(stage);
        }

        /// <summary>
        /// The wave at its place in the stage (Data/Waves) filled with first-world enemy ids of
        /// the right unit type. Minions are drawn at random, or in id order when pRandom is false
        /// so the same wave always gives the same enemies.
        /// </summary>
        public WaveData getEnemyWave(int pWave, bool pRandom = false)
        {
            WaveRow row = mWaveRows[(Mathf.Max(1, pWave) - 1) % WAVES_PER_STAGE % mWaveRows.Length];
            List<int> minions = new List<int>();
            List<int> miniBosses = new List<int>();
            List<int> bosses = new List<int>();
            for (int id = 0; id < ENEMIES_PER_WORLD; id++)
            {
                CharacterData enemy = mEnemiesGroup.getUnitById(id);
                if (enemy == null)
                {
                    continue;
                }
                if (enemy.getUnitType() == ID.BOSS)
                {
                    bosses.Add(id);
                }
                else if (enemy.getUnitType() == ID.MINI_BOSS)
                {
                    miniBosses.Add(id);
                }
                else
                {
                    minions.Add(id);
                }
            }
            int[] quantities = new int[ENEMIES_PER_WORLD];
            addToWave(quantities, minions, row.minions, pRandom);
            addToWave(quantities, miniBosses, row.miniBosses, pRandom);
            addToWave(quantities, bosses, row.bosses, pRandom);
            return WaveData.create(quantities);
        }

        private static void addToWave(int[] pQuantities, List<int> pIds, int pCount, bool pRandom)
        {
            for (int i = 0; i < pCount && pIds.Count > 0; i++)
            {
                int id = pRandom ? pIds[UnityEngine.Random.Range(0, pIds.Count)] : pIds[i % pIds.Count];
                pQuantities[id]++;
            }
        }

        #endregion

        #region free spin

        /// <summary>
        /// Seconds until the next free spin; 0 when it is ready.
        /// </summary>
        public float getFreeSpinCooldown()
        {
            return mFreeSpinTask.getRemainSeconds();
        }

        /// <summary>
        /// Starts the wait for the next free spin: 24 hours, shortened by the free-spin artifact.
        /// </summary>
        public void cooldownFreeSpin()
        {
            BuffData buff = mArtifactGroup.getAlliesArtifactBonus();
            int seconds = GameConstants.ROULETTE_FREE_COOLDOWN * 3600;
            seconds = (int)LogicGeneral.calcBonusValueDirectlty(seconds, buff.getAttribute(ID.BUFF_REDUCE_FREE_SPIN_COOL_DOWN), false);
            mFreeSpinTask.start(Mathf.Max(1, seconds));
        }

        #endregion
    }
}
