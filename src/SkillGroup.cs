/*
 * Models skills and how they are looked up. SkillData keeps the fixed values it was created with.
 * After setCharacter and updateAttributes, it also holds a cooldown and a power adjusted by the
 * owning character's artifact and item bonuses. HeroSkill bundles the skills of one unit id and
 * forwards setCharacter and updateAttributes to each skill. SkillGroup parses the skills resource
 * into separate ally, enemy and big boss lists and finds a HeroSkill by linear search.
 */
using System.Collections.Generic;
using ralderix;
using System;
using UnityEngine;

namespace IdleDefense
{
    public class SkillData
    {
        private int mId;

        // string keys
        private int mNameKey;
        /// <summary>
        /// Key passed to Lang.get for the description text, which getDescription then fills with
        /// values.
        /// </summary>
        private int mDesKey;

        // SkillEffect
        private long mPower;
        private float mDuration;
        private float mCooldown;
        private float mAoe;
        private long mEffectDamage;
        private int mArc;
        private float mEffectChance;

        private bool mActiveType;
        private int mSkillGroup;
        private int mRankToUnlock;
        private bool mBuffPower;
        private string mSkillIconName;
        private float mSkillRange;
        private CharacterData mCharacter;
        /// <summary>
        /// Derived by updateAttributes; both stay 0 until it runs, so getCooldown and getPower
        /// return 0 before then.
        /// </summary>
        private float mRealCooldown;
        private long mRealPower;
        public SkillData()
        {
        }

        public string getName()
        {
            return Lang.get(mNameKey);
        }

        public int getId()
        {
            return mId;
        }

        /// <summary>
        /// Unmodified cooldown, unlike getCooldown, which returns the bonus-adjusted value.
        /// </summary>
        public float getBaseCooldown()
        {
            return mCooldown;
        }

        public float getCooldown()
        {
            return mRealCooldown;
        }

        public float getDuration()
        {
            return mDuration;
        }

        public float getAoe()
        {
            return mAoe;
        }

        public bool isActiveType()
        {
            return mActiveType;
        }

        /// <summary>
        /// Returns the bonus-adjusted power, not the base mPower.
        /// </summary>
        public long getPower()
        {
            return mRealPower;
        }

        /// <summary>
        /// Passes the adjusted power, the effect chance and the duration, in that order, to
        /// Utils.formatString together with the localized description.
        /// </summary>
        public string getDescription()
        {
            return Utils.formatString(Lang.get(mDesKey), getPower(), getEffectChance(), getDuration());
        }

        public void setCharacter(CharacterData pCharacter)
        {
            mCharacter = pCharacter;
        }

        public long getEffectDamage()
        {
            return mEffectDamage;
        }

        public int getArc()
        {
            return mArc;
        }

        public float getEffectChance()
        {
            return mEffectChance;
        }

        public int getSkillGroup()
        {
            return mSkillGroup;
        }

        /// <summary>
        /// Needs a character to be set first. The skill is unlocked once the character's current
        /// rank reaches mRankToUnlock, so rank 3 unlocks a skill that needs 3.
        /// </summary>
        public bool isUnlocked()
        {
            return (mCharacter.getCurrentRank() >= mRankToUnlock);
        }

        public bool isBuffPower()
        {
            return mBuffPower;
        }

        public string getSkillIconName()
        {
            return mSkillIconName;
        }

        public int getRankToUnlock()
        {
            return mRankToUnlock;
        }

        public CharacterData getCharacter()
        {
            return mCharacter;
        }

        public float getSkillRange()
        {
            return mSkillRange;
        }

        /// <summary>
        /// Power and effect damage arrive as int and are widened into the long fields.
        /// </summary>
        private void init(int pId, int pNameKey, int pDesKey, float pCooldown, float pDuration, float pAoe, int pPower, int pEffectDamage, int pArc, float pEffectChance, int pSkillGroup, int pRankToUnlock, bool pActiveType, bool pBuffPower, string pSkillIconName, float pSkillRange)
        {
            mId = pId;
            mNameKey = pNameKey;
            mDesKey = pDesKey;
            mActiveType = pActiveType;
            mCooldown = pCooldown;
            mDuration = pDuration;
            mAoe = pAoe;
            mPower = pPower;
            mEffectDamage = pEffectDamage;
            mEffectChance = pEffectChance;
            mArc = pArc;
            mSkillGroup = pSkillGroup;
            mRankToUnlock = pRankToUnlock;
            mBuffPower = pBuffPower;
            mSkillIconName = pSkillIconName;
            mSkillRange = pSkillRange;
        }

        /// <summary>
        /// Sets every parsed field in one call, but mCharacter stays unset until setCharacter is
        /// called.
        /// </summary>
        public static SkillData create(int pId, int pNameKey, int pDesKey, float pCooldown, float pDuration, float pAoe, int pPower, int pEffectDamage, int pArc, float pEffectChance, int pSkillGroup, int pRankToUnlock, bool pActiveType, bool pBuffPower, string pSkillIconName, float pSkillRange)
        {
            SkillData data = new SkillData();
            data.init(pId, pNameKey, pDesKey, pCooldown, pDuration, pAoe, pPower, pEffectDamage, pArc, pEffectChance, pSkillGroup, pRankToUnlock, pActiveType, pBuffPower, pSkillIconName, pSkillRange);
            return data;
        }

        /// <summary>
        /// Requires setCharacter first. Cooldown always goes through the SKILL_COOLDOWN bonus.
        /// Power goes through the SKILL_POWER bonus only for buff-power skills, and that result is
        /// truncated to long; other skills keep their base power unchanged.
        /// </summary>
        public void updateAttributes()
        {
            mRealCooldown = LogicGeneral.calcBonusValue(mCooldown, mCharacter.getArtifactBonus(), mCharacter.getItemBonus(), new int[]{ (int)BuffType.SKILL_COOLDOWN});
            mRealPower = isBuffPower() ? (long)LogicGeneral.calcBonusValue(mPower, mCharacter.getArtifactBonus(), mCharacter.getItemBonus(), new int[] { (int)BuffType.SKILL_POWER }) : mPower;
        }

    }

    public class HeroSkill
    {
        /// <summary>
        /// Unit id matched by the SkillGroup lookups.
        /// </summary>
        public int id;

        public List<SkillData> skills;

        public HeroSkill()
        {
            this.skills = new List<SkillData>();
        }

        public void setCharacter(CharacterData characterData)
        {
            for (int i = 0; i < skills.Count; i++)
            {
                skills[i].setCharacter(characterData);
            }
        }

        public void updateAttributes()
        {
            for (int i = 0; i < skills.Count; i++)
            {
                skills[i].updateAttributes();
            }
        }

        /// <summary>
        /// The first skill in the list counts as the active one; null when the list is empty.
        /// </summary>
        public SkillData getActiveSkill()
        {
            if (skills.Count > 0)
            {
                return skills[0];
            }
            return null;
        }

        /// <summary>
        /// Out-of-range indices, including negative ones, return null instead of throwing.
        /// </summary>
        public SkillData getSkillByIndex(int pIndex)
        {
            if (pIndex >= 0 && pIndex < skills.Count)
            {
                return skills[pIndex];
            }

            return null;
        }
    }

    public class SkillGroup
    {
        private List<HeroSkill> mAlliesSkills;
        private List<HeroSkill> mEnemySkills;
        private List<HeroSkill> mBigBossSkills;

        /// <summary>
        /// SkillParser fills all three lists in place from the single skills resource.
        /// </summary>
        public SkillGroup()
        {
            mAlliesSkills = new List<HeroSkill>();
            mEnemySkills = new List<HeroSkill>();
            mBigBossSkills = new List<HeroSkill>();
            SkillParser.parser("Data/Skills", mAlliesSkills, mEnemySkills, mBigBossSkills);
        }

        public HeroSkill getAlliesSkillById(int pId)
        {
            return getUnitSkillById(pId, mAlliesSkills);
        }

        public HeroSkill getEnemySkillById(int pId)
        {
            return getUnitSkillById(pId, mEnemySkills);
        }

        public HeroSkill getBigBossSkillById(int pId)
        {
            return getUnitSkillById(pId, mBigBossSkills);
        }

        /// <summary>
        /// Linear search that returns the first HeroSkill with the id, or null; a later entry with
        /// a duplicate id is never returned.
        /// </summary>
        private HeroSkill getUnitSkillById(int pId, List<HeroSkill> pList)
        {
            int count = pList.Count;
            for (int i = 0; i < count; i++)
            {
                HeroSkill heroSkill = pList[i];
                if (heroSkill.id == pId)
                {
                    return heroSkill;
                }
            }
            return null;
        }
    }

}
