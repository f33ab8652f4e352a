/*
 * Holds one character's attack stats. Base damage, base attack speed and ranges are fixed by
 * createMelee or createRange. Damage, critical damage and attack speed are derived by setLevel
 * from the character's artifact and item buffs. setCharacter must be called before setLevel,
 * setDamage, getDamageByLevel or getBaseDps, because they all read mCharacter. Ranges are shifted
 * by a range addition and never go below zero.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class AttackData
    {
        private bool mMelee;
        private BigNumberAlpha mBaseDamage;
        private BigNumberAlpha mDamagePerLevel;

        private float mBaseAttackSpeed;
        private float mLookingSight;
        private float mMinAttackRange;
        private float mMaxAttackRange;

        private BigNumberAlpha mDamage;
        private BigNumberAlpha mCritDamage;
        private BigNumberAlpha mDmgLevelOne;

        private float mAttackSpeed;
        private CharacterData mCharacter;

        private float mRangeAddition = 0;

        public AttackData()
        {
        }
        public AttackData setCharacter(CharacterData pChar)
        {
            mCharacter = pChar;
            return this;
        }
        /// <summary>
        /// A negative buff is passed as its magnitude plus a flag set to true, a positive one with
        /// the flag false. The result never goes below 0.
        /// </summary>
        public float getAttackSpeed(float pBuffPerentage = 0)
        {
            float value = LogicGeneral.calcBonusValue(mAttackSpeed, MathUtils.abs(pBuffPerentage), pBuffPerentage >= 0 ? false : true);
            if(value < 0)
            {
                value = 0;
            }
            return value;
        }

        public float getBaseAttackSpeed()
        {
            return mBaseAttackSpeed;
        }

        public BigNumberAlpha getDamage(bool pCrit)
        {
            return pCrit ? mCritDamage : mDamage;
        }

        public bool isMelee()
        {
            return mMelee;
        }

        public bool isRange()
        {
            return !isMelee();
        }

        /// <summary>
        /// The range addition can be negative; the sum is clamped at 0.
        /// </summary>
        public float getMinAttackRange()
        {
            float value = mMinAttackRange + mRangeAddition;
            if (value < 0)
            {
                value = 0;
            }
            return value;
        }

        public float getMaxAttackRange()
        {
            float value = mMaxAttackRange + mRangeAddition;
            if (value < 0)
            {
                value = 0;
            }
            return value;
        }

        public float getBaseMaxAttackRange()
        {
            return mMaxAttackRange;
        }

        public float getLookingSight()
        {
            return mLookingSight;
        }

        /// <summary>
        /// mDmgLevelOne is recomputed on every call. Attack speed combines the general bonus with
        /// the melee or range bonus, and a smaller value means faster attacks.
        /// </summary>
        public void setLevel(int pLevel, int pWave)
        {
            mDmgLevelOne = getDamageByLevel(1);
            setDamage(getDamageByLevel(pLevel));
            mAttackSpeed = LogicGeneral.calcBonusValue(getBaseAttackSpeed(), mCharacter.getArtifactBonus(), mCharacter.getItemBonus(), BuffData.ATT_ATTACK_SPEED, isMelee() ? BuffData.ATT_ATTACK_SPEED_MELEE : BuffData.ATT_ATTACK_SPEED_RANGE);

            float maxSpeedUp = 300;

            // Caps the speed-up at 300%. With base 2 and computed 0.4, 2*100/0.4 = 500 > 400, so
            // the value becomes 2/4 = 0.5. A non-positive value is also replaced this way.
            if (mAttackSpeed <= 0 || mBaseAttackSpeed * 100 / mAttackSpeed > (100 + maxSpeedUp))
            {
                mAttackSpeed = mBaseAttackSpeed / (1 + maxSpeedUp / 100);
            }
        }

        /// <summary>
        /// Level-one damage divided by the base attack speed, with no buffs applied.
        /// </summary>
        public BigNumberAlpha getBaseDps(bool isHero)
        {
            BigNumberAlpha dmgLevelOne = LogicGeneral.calcProgressValue(mCharacter, 1, mBaseDamage);
            return dmgLevelOne / getBaseAttackSpeed();
        }

        public BigNumberAlpha getBaseDamage()
        {
            return mBaseDamage;
        }

        public BigNumberAlpha getDamagePerLevel()
        {
            return mDamagePerLevel;
        }

        public BigNumberAlpha getDmgLevelOne()
        {
            return mDmgLevelOne;
        }

        /// <summary>
        /// 1 or less counts as FAST, 2 or more as SLOW, and anything in between as NORMAL.
        /// </summary>
        public string getAttackSpeedDescription()
        {
            float baseSpeed = getBaseAttackSpeed();
            if(baseSpeed <= 1)
            {
                return "FAST";
            }
            else if(baseSpeed >= 2)
            {
                return "SLOW";
            }

            return "NORMAL"; 
        }

        public AttackData setRangeAddition(float pAdd)
        {
            mRangeAddition = pAdd;
            return this;
        }

        /// <summary>
        /// Critical damage is twice the damage plus the critical damage bonus. Setting damage
        /// through here keeps the two values in step.
        /// </summary>
        public void setDamage(BigNumberAlpha pDamage)
        {
            mDamage = pDamage;
            mCritDamage = LogicGeneral.calcBonusValue(mDamage * 2f, mCharacter.getArtifactBonus(), mCharacter.getItemBonus(), BuffData.ATT_CRITICAL_DMG);
        }

        /// <summary>
        /// Heroes use the all-damage attribute plus the melee or range damage attribute. Other
        /// characters use the numeric ids listed instead, and bosses get one extra.
        /// </summary>
        public BigNumberAlpha getDamageByLevel(int pLevel)
        {
            int[] attNeedTo = new int[] { BuffData.ATT_DMG_ALL, isMelee() ? BuffData.ATT_DMG_MELEE : BuffData.ATT_DMG_RANGE };
            if (!mCharacter.isHero())
            {
                if (mCharacter.isBoss())
                {
                    attNeedTo = new int[] { 38, 40 };
                }
                else
                {
                    attNeedTo = new int[] { 38 };
                }
            }
            return LogicGeneral.calcBonusValue(LogicGeneral.calcProgressValue(mCharacter, pLevel, mBaseDamage),
                mCharacter.getArtifactBonus(), mCharacter.getItemBonus(), attNeedTo);
        }

        private void init(bool pMelee, int pBaseDamage, int pDamagePerLevel, float pAttackSpeed, float pMinAttackRange, float pMaxAttackRange, float pLookingSight)
        {
            mMelee = pMelee;
            mBaseDamage = BigNumberAlpha.Create(pBaseDamage);
            mDamagePerLevel = BigNumberAlpha.Create(pDamagePerLevel);
            mBaseAttackSpeed = pAttackSpeed;
            mMinAttackRange = pMinAttackRange;
            mMaxAttackRange = pMaxAttackRange;
            mLookingSight = pLookingSight;
        }

        /// <summary>
        /// The damage arguments are stored as base damage and damage per level. Melee gets a
        /// minimum range of 0, while ranged attacks use the maximum range as looking sight.
        /// </summary>
        public static AttackData createMelee(int pMinDamage, int pMaxDamage, float pAttackSpeed, float pMaxAttackRange, float pLookingSight)
        {
            AttackData nData = new AttackData();
            nData.init(true, pMinDamage, pMaxDamage, pAttackSpeed, 0, pMaxAttackRange, pLookingSight);
            return nData;
        }

        public static AttackData createRange(int pMinDamage, int pMaxDamage, float pAttackSpeed, float pMinAttackRange, float pMaxAttackRange)
        {
            AttackData nData = new AttackData();
            nData.init(false, pMinDamage, pMaxDamage, pAttackSpeed, pMinAttackRange, pMaxAttackRange, pMaxAttackRange);
            return nData;
        }

        public void drawDebug(GameCharacterController pTarget)
        {
            Vector2 center = pTarget.getCollisionRect().center;
            if (isMelee())
            {
                Vector2 vMacAttack = LogicGeneral.getEllipseRange(getMaxAttackRange());
            }
            else
            {
                Vector2 vMaxAttack = LogicGeneral.getEllipseRange(getMaxAttackRange());
                Vector2 vMinAtack = LogicGeneral.getEllipseRange(getMinAttackRange());
            }
        }
    }
}
