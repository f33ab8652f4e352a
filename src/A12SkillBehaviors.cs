using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Active: poison sprayed on the opponents in the aoe and arc ahead, power % damage, and by the effect chance
    /// effect-damage % each second for the duration.
    /// </summary>
    public class A12PoisonSkillBehavior : BaseSkillBehavior
    {
        protected override bool hasTarget()
        {
            return findOpponentsInAoe().Count > 0;
        }

        protected override void onSkillCast()
        {
            findOpponentsInAoe();
            hitAndAfflict(isBurn());
        }

        /// <summary>Burn instead of poison (A9FireBreathSkillController).</summary>
        protected virtual bool isBurn()
        {
            return false;
        }
    }

    /// <summary>
    /// Passive: by the effect chance an attack poisons its target for power % of the attack's damage each second for
    /// the duration.
    /// </summary>
    public class A12PoisonAttackSkillBehavior : SkillBehavior
    {
        public override void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref BigNumberAlpha pDamage)
        {
            if (checkChance())
            {
                addDamageOverTime(pAttackTactics.target, LogicGeneral.calcPercentage(pDamage, getSkillPower()), isBurn());
            }
        }

        /// <summary>Burn instead of poison (A9BurningAttackSkillBehavior).</summary>
        protected virtual bool isBurn()
        {
            return false;
        }
    }

    /// <summary>
    /// Casts by itself whenever ready: a poison cloud on the nearest opponent within the skill range poisons everyone in
    /// the aoe around it for power % of the hero's damage each second for the duration.
    /// </summary>
    public class A12PoisonCloudSkillBehavior : BaseSkillBehavior
    {
        protected override bool isSkillAutoActive()
        {
            return true;
        }

        protected override bool hasTarget()
        {
            return findNearestTarget(false) != null;
        }

        protected override void onSkillCast()
        {
            if (findNearestTarget(true) != null)
            {
                BigNumberAlpha damagePerSecond = calcSkillDamage(getSkillPower());
                for (int i = 0, count = mTargets.Count; i < count; i++)
                {
                    addDamageOverTime(mTargets[i], damagePerSecond, false);
                }
            }
        }
    }
}
