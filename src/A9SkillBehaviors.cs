using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Active: a fireball at the nearest opponent within the skill range explodes for power % damage on everyone in
    /// the aoe around it; by the effect chance the survivors burn for effect-damage % each second for the duration.
    /// </summary>
    public class A9FireBallSkillBehavior : BaseSkillBehavior
    {
        protected override bool hasTarget()
        {
            return findNearestOpponent(getSkillData().getSkillRange()) != null;
        }

        protected override void onSkillCast()
        {
            GameCharacterController target = findNearestOpponent(getSkillData().getSkillRange());
            if (target != null)
            {
                findTargets(getCharacter().getOpponentArmy(), target.getCollisionRect().center, getSkillData().getAoe());
                hitAndAfflict(true);
            }
        }
    }

    /// <summary>
    /// Casts by itself whenever ready: a breath of fire on the opponents in the aoe and arc ahead, power % damage, and
    /// by the effect chance a burn of effect-damage % each second for the duration.
    /// </summary>
    public class A9FireBreathSkillController : BaseSkillBehavior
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
            hitAndAfflict(true);
        }
    }

    /// <summary>
    /// Passive: by the effect chance an attack sets its target burning for power % of the attack's damage each second
    /// for the duration.
    /// </summary>
    public class A9BurningAttackSkillBehavior : SkillBehavior
    {
        public override void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref BigNumberAlpha pDamage)
        {
            if (checkChance())
            {
                addDamageOverTime(pAttackTactics.target, LogicGeneral.calcPercentage(pDamage, getSkillPower()), true);
            }
        }
    }
}
