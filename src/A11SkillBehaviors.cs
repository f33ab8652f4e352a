using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Active: the hook hits the opponents in the aoe around the hero for power % damage and pulls out of each gold worth
    /// effect-damage % of its bounty.
    /// </summary>
    public class A11PullGoldSkillBehavior : BaseSkillBehavior
    {
        protected override bool hasTarget()
        {
            return findOpponentsInAoe().Count > 0;
        }

        protected override void onSkillCast()
        {
            findOpponentsInAoe();
            hitTargets(calcSkillDamage(getSkillPower()));
            for (int i = 0, count = mTargets.Count; i < count; i++)
            {
                A11LuckyHookSkillBehavior.hookGold(mTargets[i], getSkillData().getEffectDamage());
            }
        }
    }

    /// <summary>
    /// Passive: by the effect chance an attack hooks gold worth power % of the target's bounty out of it.
    /// </summary>
    public class A11LuckyHookSkillBehavior : SkillBehavior
    {
        public override void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref BigNumberAlpha pDamage)
        {
            if (checkChance())
            {
                hookGold(pAttackTactics.target, getSkillPower());
            }
        }

        /// <summary>
        /// Throws gold worth pPercentage of pTarget's bounty out of it, for the player to pick up.
        /// </summary>
        public static void hookGold(GameCharacterController pTarget, float pPercentage)
        {
            BigNumberAlpha gold = LogicGeneral.calcPercentage(pTarget.getData().getBounty(), pPercentage);
            if (gold.CompareTo(0) > 0)
            {
                GiftsManager.instance.throwOutGold(pTarget.transform.position, gold);
            }
        }
    }
}
