using System.Collections.Generic;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Active: by the effect chance each opponent in the aoe around the hero, bosses aside, is turned into a pig for the
    /// duration.
    /// </summary>
    public class A3PigTransformSkillBehavior : BaseSkillBehavior
    {
        protected override bool hasTarget()
        {
            return findPigs().Count > 0;
        }

        protected override void onSkillCast()
        {
            findPigs();
            for (int i = 0, count = mTargets.Count; i < count; i++)
            {
                if (checkChance())
                {
                    mTargets[i].addEffect(getCharacter(), DurationEffectGroup.TRANSFORM, getSkillDuration());
                }
            }
        }

        private List<GameCharacterController> findPigs()
        {
            findOpponentsInAoe();
            mTargets.RemoveAll(pTarget => pTarget.getData().isBossOrMiniBoss());
            return mTargets;
        }
    }

    /// <summary>
    /// Passive: power % more damage on opponents of one race, set by whoever equips it.
    /// </summary>
    public class A3MoreDmgRaceSkillBehavior : SkillBehavior
    {
        private int mRace;

        public A3MoreDmgRaceSkillBehavior setRace(int pRace)
        {
            mRace = pRace;
            return this;
        }

        public override void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref BigNumberAlpha pDamage)
        {
            if (pAttackTactics.target.getData().getRace() == mRace)
            {
                pDamage = LogicGeneral.calcBonusValue(pDamage, getSkillPower(), true);
            }
        }
    }

    /// <summary>
    /// Passive: whenever the hero finishes casting a skill it attacks power % faster for the duration.
    /// </summary>
    public class A3SpeedUpAfterCastSkillBehavior : SkillBehavior
    {
        public override void onSkillCastFinished()
        {
            startEffect(getCharacter(), EffectConst.ATTACK_SPEED_BONUS, getSkillDuration(), getSkillPower());
        }
    }
}
