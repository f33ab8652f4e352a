using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Active: heals every ally in the aoe (all when 0) by power % of its hp.
    /// </summary>
    public class A14HealingSkillBehavior : BaseSkillBehavior
    {
        protected override bool hasTarget()
        {
            return findWoundedAllies();
        }

        protected override void onSkillCast()
        {
            findWoundedAllies();
            for (int i = 0, count = mTargets.Count; i < count; i++)
            {
                heal(mTargets[i], getSkillPower());
            }
        }
    }

    /// <summary>
    /// Casts by itself whenever ready: a shield bash that, each by the effect chance, blocks the opponents in the aoe
    /// around the hero (stunned, they cannot act) for the duration.
    /// </summary>
    public class A14MultiBlockSkillController : BaseSkillBehavior
    {
        protected override bool isSkillAutoActive()
        {
            return true;
        }

        protected override bool hasTarget()
        {
            return findOpponentsInAoe().Count > 0;
        }

        protected override void onSkillCast()
        {
            findOpponentsInAoe();
            for (int i = 0, count = mTargets.Count; i < count; i++)
            {
                if (checkChance())
                {
                    mTargets[i].onBlocked(getSkillDuration(), true);
                }
            }
        }
    }

    /// <summary>
    /// Passive: by the effect chance an attack cleaves every other opponent within the aoe of its target for power % of
    /// its damage.
    /// </summary>
    public class A14CleaveSkillController : SkillBehavior
    {
        public override void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref BigNumberAlpha pDamage)
        {
            if (checkChance())
            {
                GameCharacterController target = pAttackTactics.target;
                findTargets(getCharacter().getOpponentArmy(), target.getCollisionRect().center, getSkillData().getAoe(), target);
                hitTargets(LogicGeneral.calcPercentage(pDamage, getSkillPower()));
            }
        }
    }
}
