using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Active: three arrows at the three nearest opponents within the skill range, power % damage each.
    /// </summary>
    public class A2TripleArrowSkillBehavior : BaseSkillBehavior
    {
        private const int ARROWS = 3;

        protected override bool hasTarget()
        {
            return findNearestTarget(false) != null;
        }

        protected override void onSkillCast()
        {
            GameCharacterController character = getCharacter();
            findTargets(character.getOpponentArmy(), character.getCollisionRect().center, getSkillData().getSkillRange());
            mTargets.Sort((pA, pB) => character.getDistanceToTarget(pA).CompareTo(character.getDistanceToTarget(pB)));
            if (mTargets.Count > ARROWS)
            {
                mTargets.RemoveRange(ARROWS, mTargets.Count - ARROWS);
            }
            hitTargets(calcSkillDamage(getSkillPower()));
        }
    }

    /// <summary>
    /// Passive: by the effect chance a second arrow follows the attack, dealing power % of its damage.
    /// </summary>
    public class A2DoubleShotSkillBehavior : SkillBehavior
    {
        public override void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref BigNumberAlpha pDamage)
        {
            if (checkChance())
            {
                hit(pAttackTactics.target, LogicGeneral.calcPercentage(pDamage, getSkillPower()), pCrit);
            }
        }
    }

    /// <summary>
    /// Passive: by the effect chance an attack also shoots every other opponent within the skill range for power % of
    /// its damage.
    /// </summary>
    public class A2BonusShotsSkillBehaviour : SkillBehavior
    {
        public override void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref BigNumberAlpha pDamage)
        {
            if (checkChance())
            {
                GameCharacterController character = getCharacter();
                findTargets(character.getOpponentArmy(), character.getCollisionRect().center, getSkillData().getSkillRange(), pAttackTactics.target);
                hitTargets(LogicGeneral.calcPercentage(pDamage, getSkillPower()));
            }
        }
    }
}
