/*
 * Holds one character card's stats and progress and recomputes its level-dependent values. The
 * static create builds the object and runs init, which turns the integer stats into BigNumberAlpha
 * values and registers the melee and range attacks. updateAttributes, reached through the base
 * card class, then fills current hp, bounty, biggest damage and average attack speed, and notifies
 * listeners. The collectable flag and current skin live in data entries added by the constructor.
 * Rank-up, unlock and item-craft hooks raise game events, update achievements and may launch
 * tutorials. Boss characters also need setBossConfig followed by calcBossInfo, which fills the
 * per-stage hp and attack tables.
 */
using System;
using System.Collections.Generic;
using ralderix;
namespace IdleDefense
{
    public class CharacterData : CardData
    {
        private const int COLLECTABLE = 4;

        /// <summary>
        /// Raw base hp from init; getBaseHp and getHpByLevel pass it through
        /// LogicGeneral.calcProgressValue instead of returning it directly.
        /// </summary>
        private BigNumberAlpha mBaseHp;
        private BigNumberAlpha mHpPerLevel;
        private BigNumberAlpha mBaseBounty;
        private BigNumberAlpha mBountyPerLevel;
        /// <summary>
        /// Current-level hp and bounty, replaced on every updateAttributes. mHp stays null until
        /// the first update, which is how the first call avoids reporting an hp gain.
        /// </summary>
        private BigNumberAlpha mHp;
        private BigNumberAlpha mBounty;
        /// <summary>
        /// Largest unbuffed damage among the attacks at the current level. updateAttributes resets
        /// it to null and rebuilds it, so it stays null for a character with no attacks.
        /// </summary>
        private BigNumberAlpha mBiggestDamage;

        /// <summary>
        /// Filled by addAttackAbility; when init receives both attacks, melee is added before
        /// range.
        /// </summary>
        private List<AttackData> mAttackAbility;

        private float mMaxMoveRange;
        private float mMoveSpeed;

        private float mRespawnTime;

        /// <summary>
        /// Largest max range over all added attacks. It starts at 0 and is only ever raised.
        /// </summary>
        private float mMaxAttackRange;

        private int mSlot;
        private int mUnitSize;
        private int mUnitType;
        private float mBulletSpeed;
        private float mBulletGravity;
        private float mSkillBulletSpeed;
        private float mSkillBulletGravity;

        /// <summary>
        /// Grants availability regardless of saved progress: above 0 makes isCollectable true, and
        /// 2 or more makes isUnlocked true and stops lockCharacter from resetting the character.
        /// </summary>
        private int mDefaultState;

        private int mBaseCritChance;
        private bool mHasRangeAttack;
        private bool mHasMeleeAttack;

        private AttackData mBiggestAttackData;

        private HeroSkill mSkillData;

        /// <summary>
        /// Saved with the card under key 4 and combined with mDefaultState in isCollectable.
        /// </summary>
        private BoolData mCollectable;
        private bool mHero;
        /// <summary>
        /// Saved skin id, -1 by default. getUnlockedIcon and getCurrentSkinName fall back when the
        /// skins group returns no skin for it.
        /// </summary>
        private IntegerData mCurrentSkin;

        /// <summary>
        /// Set by onRankUp and unlock. Because it is not serialized, it is never saved.
        /// </summary>
        [NonSerialized]
        public bool justRankedUp;

        /// <summary>
        /// Boss 
        /// </summary>
        public const int MAX_STAGE = 25;
        #region ---BOSS
        /// <summary>
        /// Boss-only values filled by setBossConfig and calcBossInfo. The stage arrays stay null
        /// until calcBossInfo runs, so getBossHP, getBossAtk and getMaxBossStage need it first.
        /// </summary>
        private float mRangeReduction;
        private BigNumberAlpha mBaseBossHp;
        private BigNumberAlpha mBaseBossAtk;
        private bool mIsWorldBoss;
        private BigNumberAlpha[] mBossHp;
        private BigNumberAlpha[] mBossAtk;
        #endregion

        /// <summary>
        /// onInfoChanged fires after attribute recalculation, unlock, card collection and item
        /// collection; onSkinChanged fires only on a real skin change. Both may be null and are
        /// null-checked at every call.
        /// </summary>
        public Action onInfoChanged;
        public Action onSkinChanged;

        public CharacterData(int pId)
            : base(pId)
        {
            mAttackAbility = new List<AttackData>();
            mHasRangeAttack = false;
            mHasMeleeAttack = false;

            mBounty = new BigNumberAlpha();

            mCollectable = addData<BoolData>(BoolData.create(4, false));

            mCurrentSkin = addData<IntegerData>(IntegerData.create(6, -1));
        }

        /// <summary>
        /// Bonus-adjusted hp at level 1. init seeds it with the raw base hp, and each
        /// updateAttributes replaces it with getHpByLevel(1).
        /// </summary>
        private BigNumberAlpha mHpLevelOne;


        public BigNumberAlpha getHp()
        {
            return mHp;
        }

        public BigNumberAlpha getHpLevelOne()
        {
            return mHpLevelOne;
        }

        public CharacterData setHp(BigNumberAlpha pHp)
        {
            mHp = pHp;
            return this;
        }


        /// <summary>
        /// pBuffPercentage >= 0 -> bonus MoveSpeed else pBuffPercentage < 0 -> reduce MoveSpeed
        /// </summary>
        /// <param name="pBuffPerentage"></param>
        /// <returns></returns>
        public float getMoveSpeed(float pBuffPerentage)
        {
            // The sign of pBuffPerentage picks an increase or a decrease and its absolute value is
            // the amount, so 20 and -20 change mMoveSpeed by the same size in opposite directions.
            float tmpSpeed = LogicGeneral.calcBonusValue(mMoveSpeed,
                ralderix.MathUtils.abs(pBuffPerentage), pBuffPerentage >= 0 ? true : false);

            return tmpSpeed;
        }

        public List<AttackData> getAttackAbility()
        {
            return mAttackAbility;
        }

        public float getMaxMoveRange()
        {
            return mMaxMoveRange;
        }

        public bool hasRangeAttack()
        {
            return mHasRangeAttack;
        }

        public bool hasMeleeAttack()
        {
            return mHasMeleeAttack;
        }

        public int getSlot()
        {
            return mSlot;
        }

        /// <summary>
        /// Get Respawn Time after dead, for ally only.
        /// </summary>
        /// <returns></returns>
        public float getRespawnTime()
        {

            // Artifact and item bonuses of type 7 are applied to the base respawn time. A result
            // below zero is clamped to 0, so a large reduction never yields a negative wait.
            float tmp = LogicGeneral.calcBonusValue(mRespawnTime,
                getArtifactBonus(),
                getItemBonus(), 7);
            if (tmp < 0)
            {
                tmp = 0;
            }

            return tmp;
        }

        public BigNumberAlpha getBounty()
        {
            return mBounty;
        }

        public int getRallyPointIndex()
        {
            return 0;
        }

        public float getMaxAttackRange()
        {
            return mMaxAttackRange;
        }

        /// <summary>
        /// Boss or Miniboss
        /// </summary>
        /// <returns></returns>
        public bool isBossOrMiniBoss()
        {
            return getUnitType() == UNIT_TYPE.MINI_BOSS
                || getUnitType() == UNIT_TYPE.BOSS;
        }

        public bool isBoss()
        {
            return getUnitType() == UNIT_TYPE.BOSS;
        }

        /// <summary>
        /// CritChance is %
        /// </summary>
        /// <returns></returns>
        public long getCritChance()
        {
            // The bonus is measured by applying it to 100 and keeping the difference, truncated to
            // long. For example, a base of 5 with bonuses that turn 100 into 112.5 gives 5 + 12 =
            // 17.
            return mBaseCritChance + (long)(LogicGeneral.calcBonusValue(
                100,
                getArtifactBonus(),
                getItemBonus(), 2) - 100);
        }

        /// <summary>
        /// Used when show Card in screen.
        /// </summary>
        public int getSkillId()
        {
            // The skill shares the character's id.
            return getId();
        }

        public int getUnitSize()
        {
            return mUnitSize;
        }

        public BigNumberAlpha getBiggestDamage()
        {
            return mBiggestDamage;
        }

        public AttackData getBiggestAttackData()
        {
            return mBiggestAttackData;
        }

        public BigNumberAlpha getBaseHp()
        {
            // Runs the raw base hp through calcProgressValue at level 1 without artifact or item
            // bonuses; getHpByLevel is the variant that adds them.
            return LogicGeneral.calcProgressValue(this, 1, mBaseHp);
        }
        public BigNumberAlpha getHpPerLevel()
        {
            return mHpPerLevel;
        }

        public BigNumberAlpha getBaseBounty()
        {
            return mBaseBounty;
        }
        public BigNumberAlpha getBountyPerLevel()
        {
            return mBountyPerLevel;
        }

        public int getUnitType()
        {
            return mUnitType;
        }

        public HeroSkill getSkillData()
        {
            return mSkillData;
        }

        public CharacterData setSkillData(HeroSkill pSkillData)
        {
            mSkillData = pSkillData;
            // Links the skill back to this character. A null skill is stored without linking.
            if (mSkillData != null)
            {
                mSkillData.setCharacter(this);
            }
            return this;
        }

        public bool isHero()
        {
            return mHero;
        }

        public float getBulletSpeed()
        {
            return mBulletSpeed;
        }

        public float getBulletGravity()
        {
            return mBulletGravity;
        }

        public float getSkillBulletSpeed()
        {
            return mSkillBulletSpeed;
        }
        public float getSkillBulletGravity()
        {
            return mSkillBulletGravity;
        }
        #region --Skin

        public void setCurrentSkin(int pSkinId)
        {
            // The early return on an unchanged id keeps onSkinChanged from firing when the same
            // skin is selected again.
            if (pSkinId == mCurrentSkin.getValue())
            {
                return;
            }
            mCurrentSkin.setValue(pSkinId);
            if (onSkinChanged != null)
            {
                onSkinChanged();
            }
        }

        public int getCurrentSkinId()
        {
            return mCurrentSkin.getValue();
        }

        #endregion

        public UnityEngine.Sprite getIcon()
        {
            // Characters that are collectable but not yet unlocked also show their real icon. Only
            // characters that are neither get the lock background.
            if (isUnlocked() || isCollectable())
            {
                return getUnlockedIcon();
            }
            else
            {
                return getInactiveIcon();
            }
        }

        UnityEngine.Sprite mDefaultIcon;
        public UnityEngine.Sprite getUnlockedIcon()
        {
            // The equipped skin's icon wins. With no skin, the default ally icon is looked up by
            // id once and cached in mDefaultIcon; for example, id 12 loads sprite i_allies_12.
            var curSkin = GameData.getInstance().skinsGroup.GetSkin(mCurrentSkin.getValue());
            if (curSkin == null)
            {
                if ((mDefaultIcon) != null)
                {
                    return mDefaultIcon;
                }
                string tmpSpriteName = "i_allies_" + getId();
                return mDefaultIcon = SpritesCollection.instance.GetAllyIcon(tmpSpriteName);
            }
            else
            {
                return curSkin.GetSkinIcon();
            }
        }

        public UnityEngine.Sprite getInactiveIcon()
        {
            return SpritesCollection.instance.GetCommonIcon("BgLock");
        }

        public bool isCollectable()
        {
            return mCollectable.getValue() || mDefaultState > 0;
        }

        public void setCollectable(bool value)
        {
            mCollectable.setValue(value);
        }

        public float getMileStoneBonus()
        {
            // Heroes start from 2.5 adjusted by bonus type 44, while non-heroes get a fixed 3.0
            // with no bonus.
            if (isHero())
            {
                return LogicGeneral.calcBonusValue(2.5f,
                    getArtifactBonus(),
                    getItemBonus(), 44);
            }
            return 3.0f;
        }

        /// <summary>
        /// Each @pStepPerMilestone will get a bonus milestone = getMileStoneBonus();
        /// </summary>
        /// <returns></returns>
        public int getStepPerMilestone()
        {
            // Heroes reach a milestone every 10 steps, other characters every 20.
            if (isHero())
            {
                return 10;
            }
            return 20;
        }

        protected override void onRankUp()
        {
            // The flag and CharacterRankedUpEvent come first. The rank achievement is then set to
            // the highest rank across all allies, not to this character's rank.
            justRankedUp = true;
            RGame.raiseEvent(new CharacterRankedUpEvent(this));

            GameData GameDataInstance = GameData.getInstance();

            AlliesGroup tmpAttack = GameDataInstance.getAlliesGroup();

            ObjectiveGroup tmpObjective = GameDataInstance.objectiveGroup;

            tmpObjective.setAchievementCount(2, tmpAttack.getHighestRank());

            //Auto check to unlock skin!
            var allSkins = GameData.getInstance().skinsGroup.GetSkins(getId());
            foreach (var skin in allSkins)
            {
                // Only skins whose unlock condition is 1 and whose unlock value equals the new
                // rank are unlocked and equipped, so a rank-up touches only skins tied to that
                // exact rank.
                if (skin.baseData.unlockCondition == 1
                    && skin.baseData.unlockValue == getCurrentRank())
                {
                    skin.Unlock();
                    skin.Equip();
                }
            }
        }

        protected override void updateAttributes(int pLevel, int pWave)
        {
            base.updateAttributes(pLevel, pWave);
            // The previous hp is captured before recomputing so the gain can be reported. On the
            // first call it is null and the gain is zero; hp going from 500 to 650 raises
            // HpUpgradeEvent with 150.
            BigNumberAlpha tmpPreHp = mHp;
            mHpLevelOne = getHpByLevel(1);
            mHp = getHpByLevel(pLevel);
            BigNumberAlpha tmpGainedHp = tmpPreHp != null ? mHp - tmpPreHp : new BigNumberAlpha();
            // Characters built with zero base bounty and zero per-level bounty have no bounty
            // base, so their bounty is always zero.
            if (mBaseBounty != null)
            {
                mBounty = getBountyByLevel(pLevel);
            }
            else
            {
                mBounty = new BigNumberAlpha();
            }

            // Each attack is moved to the new level and then compared on damage without bonuses.
            // Only a strictly larger damage replaces the current biggest, so on a tie the earlier
            // attack (melee before range) is kept.
            mBiggestDamage = null;
            float tmpAveragerAttackSpeed = 0f;
            int tmpLoopCount = mAttackAbility.Count;
            for (int i = 0; i < tmpLoopCount; i++)
            {
                AttackData tmpAttackData = mAttackAbility[i];
                tmpAttackData.setLevel(pLevel, pWave);
                //Don't bonus when calc Upgrade result
                BigNumberAlpha tmpDamage = tmpAttackData.getDamage(false);

                if (mBiggestDamage == null)
                {
                    mBiggestDamage = tmpDamage;
                    mBiggestAttackData = tmpAttackData;
                }
                else
                {
                    if (mBiggestDamage.CompareTo(tmpDamage) < 0)
                    {
                        mBiggestDamage = tmpDamage;
                        mBiggestAttackData = tmpAttackData;
                    }
                }

                tmpAveragerAttackSpeed += tmpAttackData.getAttackSpeed();
            }

            // The average is written only when the summed speed is non-zero. With no attacks, or
            // speeds summing to zero, the previous average is kept.
            if (tmpAveragerAttackSpeed != 0f)
            {
                mAvergeAttackSpeed = tmpAveragerAttackSpeed / mAttackAbility.Count;
            }

            // Only a positive gain is reported; an unchanged or lowered hp raises nothing.
            if (tmpGainedHp.CompareTo(0) > 0)
            {
                RGame.raiseEvent(new HpUpgradeEvent(this, tmpGainedHp));
            }

            if (mSkillData != null)
            {
                mSkillData.updateAttributes();
            }

            if (onInfoChanged != null)
            {
                onInfoChanged();
            }

            GameManager tmpGameManager = GameManager.instance;
            // The refresh is skipped when no GameManager instance exists. The implicit bool test
            // also treats a destroyed Unity object as absent.
            if (tmpGameManager)
            {
                tmpGameManager.refreshCharacterInfo(this);
            }

            // The level achievement tracks the highest level among allies and is updated only from
            // unlocked heroes.
            if (isHero() && isUnlocked())
            {
                AlliesGroup tmpAlliesGroup = GameData.getInstance().getAlliesGroup();
                ObjectiveGroup tmpObjective = GameData.getInstance().objectiveGroup;

                tmpObjective.setAchievementCount(1,
                    tmpAlliesGroup.getHighestLevel());
            }
        }

        public int getRace()
        {
            return mRace;
        }

        public override bool isUnlocked()
        {
            // A default state of 2 or more counts as unlocked even without the base unlock.
            return base.isUnlocked() || mDefaultState >= 2;
        }

        public void lockCharacter()
        {
            // Resets rank, the collectable flag and the equipped state. Characters that are not
            // unlocked are left as they are.
            if (isUnlocked() && mDefaultState < 2)//if IsDefault = 2 cannot lock
            {
                setCurrentRank(0);
                setCollectable(false);
                setEquipped(false);
            }
        }

        public override void unlock()
        {
            base.unlock();
            // Unlocking also marks the character collectable, raises UnlockNewCharactersEvent and
            // sets justRankedUp, so a new character is flagged the same way as a rank-up.
            setCollectable(true);
            RGame.raiseEvent(new UnlockNewCharactersEvent() { newCharacter = this });
            justRankedUp = true;
            if (onInfoChanged != null)
            {
                onInfoChanged();
            }
        }

        private float mAvergeAttackSpeed;
        public float getAverageAttackSpeed()
        {
            return mAvergeAttackSpeed;
        }
        private const int MAX_WAITING_ITEM_EACH_SLOT = 1;

        public override void collectItemCraft(int pItemType, int pQuantity)
        {
            // The item's level is read before and after the base collect to spot a first craft:
            // level going from 0 to 1 in a slot not yet in slotsHasNewItem.
            var tmpItemInfo = getItemInfoAtSlot(pItemType);
            int tmpCurrentItemLevel = tmpItemInfo.getLevel();
            base.collectItemCraft(pItemType, pQuantity);
            int check = tmpItemInfo.getLevel();
            bool showItemNoti = false;
            if (check == 1 && tmpCurrentItemLevel == 0 && !slotsHasNewItem.Contains(pItemType))
            {
                showItemNoti = true;
                slotsHasNewItem.Add(pItemType);
                TutorialManager.getInstance().launch(3, 1.0f);

            }
            // Both checks run for their side effects only. Their results are discarded, but each
            // may launch its tutorial when the item is affordable.
            checkItemCanRankUp(tmpItemInfo);
            checkItemCanLevelUp(tmpItemInfo);

            if (onInfoChanged != null)
            {
                onInfoChanged();
            }

            if (showItemNoti)
            {
                // Raised after onInfoChanged, so listeners already see the updated info.
                RGame.raiseEvent(new ItemNotificationEvent());
            }

            // The collected quantity is added to achievement counter 8 on every collect, whether
            // or not the level changed.
            GameData.getInstance().objectiveGroup.addAchievementCount(8, pQuantity);
        }

        /// <summary>
        /// Slots whose first item has already been announced. Because it is not serialized, it is
        /// never saved and starts empty for each new object.
        /// </summary>
        [NonSerialized]
        internal List<int> slotsHasNewItem = new List<int>();

        internal List<int> checkItemsCanRankUp()
        {
            List<int> result = new List<int>();

            // Scans item slots 0 and 1. Any exception ends the scan and returns the slots found so
            // far instead of propagating.
            try
            {
                for (int i = 0; i < 2; i++)
                {
                    var tmpItemInfo = getItemInfoAtSlot(i);
                    if (checkItemCanRankUp(tmpItemInfo))
                    {
                        result.Add(i);
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        internal bool checkItemCanRankUp(ItemCraftInfo itemInfo)
        {
            // Items not yet crafted (level 0 or below) can never rank up.
            if (itemInfo.getLevel() <= 0)
            {
                return false;
            }
            long costToRankUp = itemInfo.getCostToRankUp();
            long piecesToRankUp = itemInfo.getPiecesToRankUp();
            long tmpQuantity = itemInfo.getQuantity();
            // Rank-up needs enough pieces and enough crystals. When both hold, tutorial 11 is
            // launched as a side effect of the check.
            if (piecesToRankUp <= tmpQuantity)
            {
                var currencyGroup = GameData.getInstance().getCurrencyGroup();
                if (currencyGroup.canPayCrystal(BigNumberAlpha.Create(costToRankUp)))
                {
                    TutorialManager.getInstance().launch(11, 1);
                    return true;
                }
            }
            return false;
        }

        internal List<int> checkItemsCanLevelUp()
        {
            List<int> result = new List<int>();

            // Same scan over slots 0 and 1 as checkItemsCanRankUp, with exceptions swallowed the
            // same way.
            try
            {
                for (int i = 0; i < 2; i++)
                {
                    var tmpItemInfo = getItemInfoAtSlot(i);
                    if (checkItemCanLevelUp(tmpItemInfo))
                    {
                        result.Add(i);
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        internal bool checkItemCanLevelUp(ItemCraftInfo pItem)
        {
            if (pItem.getLevel() <= 0)
            {
                return false;
            }
            // Level-up checks only the crystal cost, not pieces. Tutorial 12 launches when the
            // cost is affordable.
            long tmpItemCrystalCost = pItem.getCostToLevelUp();

            var currencyGroup = GameData.getInstance().getCurrencyGroup();
            if (currencyGroup.canPayCrystal(BigNumberAlpha.Create(tmpItemCrystalCost)))
            {
                TutorialManager.getInstance().launch(12, 1);
                return true;
            }
            return false;
        }

        public BigNumberAlpha getHpByLevel(int pLevel)
        {
            // Heroes, bosses and all other units use different hp bonus types. Minibosses fall
            // into the last case because isBoss checks only the BOSS type.
            int bonusType = 4;

            if (isHero())
            {
                bonusType = 4;
            }
            else if (isBoss())
            {
                bonusType = 39;
            }
            else
            {
                bonusType = 37;
            }

            return LogicGeneral.calcBonusValue(LogicGeneral.calcProgressValue(this, pLevel, mBaseHp),
                getArtifactBonus(), getItemBonus(), bonusType);
        }

        public BigNumberAlpha getBountyByLevel(int pLevel)
        {
            // Bosses and minibosses use a different bounty bonus type from regular units. The
            // trailing argument is the same in both cases.
            return LogicGeneral.calcBonusValue(LogicGeneral.calcProgressValue(this, pLevel, mBaseBounty),
                getArtifactBonus(),
                getItemBonus(),
                isBossOrMiniBoss() ? 6 //Bonus Crytal
                : 1, 12);
        }

        public override void collectCard(long pQuantity)
        {

            // Rank is read before base.collectCard, so a character collected at rank 0 is
            // unlocked, and its unlock event fired, before the cards are added.
            int tmpRankBeforeCollect = getCurrentRank();
            if (tmpRankBeforeCollect == 0)
            {
                //Unlock
                unlock();
            }

            base.collectCard(pQuantity);

            if (onInfoChanged != null)
            {
                onInfoChanged();
            }
        }

        #region SOUND

        private string mSfxSkill;
        private string mSfxAttackRange;
        private string mSfxAttackMelee;
        private string mSfxDie;
        private int mRace;

        #endregion
        public static CharacterData create(int pId,
            int pNameKey,
            int pBaseHp,
            int pHpPerLevel,
            float pMoveSpeed,
            float pMaxMoveRange,
            int pSlot,
            float pRespawnTime,
            int pBaseBounty,
            int pBountyPerLevel,
            int pRarity,
            int pSize,
            AttackData pMeleeAttack,
            AttackData pRangeAttack,
            int pUnitType,
            float pBulletSpeed,
            float pBulletGravity,
            float pSkillBulletSpeed,
            float pSkillBulletGravity,
            int pDefaultState,
            bool pHero,
            int pRace,
            int pBaseCritChance)
        {
            // The constructor only sets up the list and the saved entries, so init must run before
            // the object is usable.
            CharacterData tmpResult = new CharacterData(pId);
            tmpResult.init(pNameKey,
            pBaseHp,
            pHpPerLevel,
            pMoveSpeed,
            pMaxMoveRange,
            pSlot,
            pRespawnTime,
            pBaseBounty,
            pBountyPerLevel,
            pRarity,
            pSize,
            pMeleeAttack,
            pRangeAttack,
            pUnitType,
            pBulletSpeed,
            pBulletGravity,
            pSkillBulletSpeed,
            pSkillBulletGravity,
            pDefaultState,
            pHero,
            pRace,
            pBaseCritChance);
            return tmpResult;
        }

        private void init(int pNameKey,
            int pBaseHp,
            int pHpPerLevel,
            float pMoveSpeed,
            float pMaxMoveRange,
            int pSlot,
            float pRespawnTime,
            int pBaseBounty,
            int pBountyPerLevel,
            int pRarity,
            int pSize,
            AttackData pMeleeAttack,
            AttackData pRangeAttack,
            int pUnitType,
            float pBulletSpeed,
            float pBulletGravity,
            float pSkillBulletSpeed,
            float pSkillBulletGravity,
            int pDefaultState,
            bool pHero,
            int pRace,
            int pBaseCritChance)
        {
            init(pNameKey);
            mBaseHp = BigNumberAlpha.Create(pBaseHp);
            mHpLevelOne = mBaseHp;
            mHpPerLevel = BigNumberAlpha.Create(pHpPerLevel);
            mMoveSpeed = pMoveSpeed;
            mMaxMoveRange = pMaxMoveRange;
            mSlot = pSlot;
            mRespawnTime = pRespawnTime;
            // Bounty bases are created only when either value is non-zero; otherwise they stay
            // null and updateAttributes uses a zero bounty.
            if (pBaseBounty != 0 || pBountyPerLevel != 0)
            {
                mBaseBounty = BigNumberAlpha.Create(pBaseBounty);
                mBountyPerLevel = BigNumberAlpha.Create(pBountyPerLevel);
            }
            // Melee is added before range, which decides tie-breaks in the biggest-attack search.
            if (pMeleeAttack != null)
            {
                addAttackAbility(pMeleeAttack);
            }
            if (pRangeAttack != null)
            {
                addAttackAbility(pRangeAttack);
            }
            setRarity(pRarity);
            mUnitSize = pSize;
            mUnitType = pUnitType;
            mBulletSpeed = pBulletSpeed;
            mBulletGravity = pBulletGravity;
            mSkillBulletSpeed = pSkillBulletSpeed;
            mSkillBulletGravity = pSkillBulletGravity;
            mDefaultState = pDefaultState;
            mHero = pHero;
            mRace = pRace;
            mBaseCritChance = pBaseCritChance;
        }

        private CharacterData addAttackAbility(AttackData pAttackData)
        {
            // Each attack is linked back to this character and may raise mMaxAttackRange. Any
            // attack that is not melee sets the range flag.
            pAttackData.setCharacter(this);
            mAttackAbility.Add(pAttackData);
            if (pAttackData.isMelee())
            {
                mHasMeleeAttack = true;
            }
            else
            {
                mHasRangeAttack = true;
            }

            if (pAttackData.getMaxAttackRange() > mMaxAttackRange)
            {
                mMaxAttackRange = pAttackData.getMaxAttackRange();
            }
            return this;
        }

        #region Sound

        public CharacterData setSoundConfig(string pSfxSkill, string pSfxAtkRange, string pSfxAtkMelee, string pSfxDie)
        {
            mSfxSkill = pSfxSkill;
            mSfxAttackRange = pSfxAtkRange;
            mSfxAttackMelee = pSfxAtkMelee;
            mSfxDie = pSfxDie;
            return this;
        }

        public string getSfxDie()
        {
            return mSfxDie;
        }
        public string getSfxSkill()
        {
            return mSfxSkill;
        }
        public string getSfxAttack(bool pRange)
        {
            // true selects the range sound, false the melee one.
            return pRange ? mSfxAttackRange : mSfxAttackMelee;
        }

        #endregion

        #region Boss logic

        public float getRangeRedution()
        {
            return mRangeReduction;
        }

        /// <summary>
        /// calc boss
        /// </summary>
        /// <param name="pRangeReduce"></param>
        /// <param name="pHp"></param>
        /// <param name="pAtk"></param>
        /// <returns></returns>
        public CharacterData setBossConfig(float pRangeReduce, string pHp, string pAtk, bool pIsWorldBoss)
        {
            // Only stores the inputs; calcBossInfo must be called afterwards to build the
            // per-stage tables.
            mRangeReduction = pRangeReduce;
            mBaseBossHp = LogicGeneral.toNumber(pHp);
            mBaseBossAtk = LogicGeneral.toNumber(pAtk);
            mIsWorldBoss = pIsWorldBoss;
            return this;
        }

        /// <summary>
        /// Calc Stage for
        /// </summary>
        /// <param name="pFightStage"></param>
        /// <returns></returns>
        public CharacterData calcBossInfo(int pFightStage)
        {
            // Worked example for pFightStage 150: tmpStage = 50 / 25 = 2, the stage is shifted to
            // 150 - 2 * 26 = 98 and raised back to 101, and the step becomes max(5, 2) = 5. The 25
            // entries therefore use levels 101, 106, ..., 221. Any pFightStage at or below 101
            // starts at 101.
            int tmpFightStage = MathUtils.max(101, pFightStage);
            BigNumberAlpha tmpBaseHp = mBaseBossHp;
            BigNumberAlpha tmpBaseAtk = mBaseBossAtk;

            int tmpMaxStage = MAX_STAGE;

            int tmpStage = (tmpFightStage - 100) / tmpMaxStage;

            //Tinh lai Stage so voi pFightStage mới
            tmpFightStage = tmpFightStage - tmpStage * (tmpMaxStage + 1);

            //Calcfightstage về lại level 101+
            tmpFightStage = MathUtils.max(101, tmpFightStage);

            //Nếu tmpStage >0 thì tăng hp thêm siu nhiều
            //Nếu tmpStage = 0 thì thui :)
            tmpStage = MathUtils.max(5, tmpStage); //at least x5 HP

            //Khởi tạo cho stage index
            mBossHp = new BigNumberAlpha[MAX_STAGE];
            mBossAtk = new BigNumberAlpha[MAX_STAGE];
            // Each stage index applies the same base values at a level one step above the previous
            // index.
            for (int i = 0; i < MAX_STAGE; i++)
            {
                mBossHp[i] = calcBossInfo(tmpBaseHp, tmpFightStage);
                mBossAtk[i] = calcBossInfo(tmpBaseAtk, tmpFightStage);
                tmpFightStage += tmpStage;
            }

            return this;
        }

        private BigNumberAlpha calcBossInfo(BigNumberAlpha pBaseValue, int pLevel)
        {
            BigNumberAlpha tmpOut = BigNumberAlpha.Create(pBaseValue.ToString());
            // The result is base * 1.3^level * 3^(level / 20), with integer division in the second
            // exponent. At level 101 the extra factor is 3^5 = 243, and it triples at levels 120,
            // 140 and so on.
            BigNumberAlpha tmpGrowFactor = BigNumberAlpha.Create(1.3f).Pow(pLevel);

            BigNumberAlpha tmpBonus = BigNumberAlpha.Create(3).Pow(pLevel / 20);

            BigNumberAlpha tmpMultipleVal = tmpOut * tmpGrowFactor;

            BigNumberAlpha tmpActualVal = tmpMultipleVal * tmpBonus;

            return tmpActualVal;
        }

        /// <summary>
        /// pStageIndex from 0->24
        /// </summary>
        /// <param name="pStageIndex"></param>
        /// <returns></returns>
        public BigNumberAlpha getBossAtk(int pStageIndex)
        {
            // Throws if calcBossInfo has not run or if the index is outside 0 to 24.
            return mBossAtk[pStageIndex];
        }

        /// <summary>
        /// pStageIndex from 0->24
        /// </summary>
        /// <param name="pStageIndex"></param>
        /// <returns></returns>
        public BigNumberAlpha getBossHP(int pStageIndex)
        {
            return mBossHp[pStageIndex];
        }

        public int getMaxBossStage()
        {
            // The highest valid stage index, which is 24 for MAX_STAGE entries.
            return mBossAtk.Length - 1;
        }

        public bool isWorldBoss()
        {
            return mIsWorldBoss;
        }


        #endregion


        public string getCurrentSkinName()
        {
            var curSkin = GameData.getInstance().skinsGroup.GetSkin(mCurrentSkin.getValue());
            if (curSkin != null)
            {
                return curSkin.baseData.skinName;
            }
            // Returned when the current skin id matches no skin.
            return String.Empty;
        }

    }
}
