using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Active: one super bullet at the nearest opponent within the skill range, power % damage.
    /// </summary>
    public class A6SuperBulletSkillBehavior : BaseSkillBehavior
    {
        protected override bool hasTarget()
        {
            return findNearestTarget(false) != null;
        }

        protected override void onSkillCast()
        {
            GameCharacterController target = findNearestTarget(false);
            if (target != null)
            {
                hit(target, calcSkillDamage(getSkillPower()), false);
            }
        }
    }

    /// <summary>
    /// Passive: power % more critical hit chance.
    /// </summary>
    public class A6BuffCritSkillBehavior : SkillBehavior
    {
        public override long getEffectValue(int pId, bool pUseSkill)
        {
            return pId == EffectConst.CRIT_CHANCE_BONUS ? (long)getSkillPower() : 0;
        }
    }

    /// <summary>
    /// Passive: power % more damage on bosses and mini bosses.
    /// </summary>
    public class A6MoreDmgOnBossSkillBehavior : SkillBehavior
    {
        public override void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref BigNumberAlpha pDamage)
        {
            if (pAttackTactics.target.getData().isBossOrMiniBoss())
            {
                pDamage = LogicGeneral.calcBonusValue(pDamage, getSkillPower(), true);
            }
        }
    }
}
