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
            return findNearestTarget(false) != null;
        }

        protected override void onSkillCast()
        {
            if (findNearestTarget(true) != null)
            {
                hitAndAfflict(true);
            }
        }
    }

    /// <summary>
    /// Casts by itself whenever ready: a breath of fire, the poison spray of A12PoisonSkillBehavior with a burn for the
    /// poison.
    /// </summary>
    public class A9FireBreathSkillController : A12PoisonSkillBehavior
    {
        protected override bool isSkillAutoActive()
        {
            return true;
        }

        protected override bool isBurn()
        {
            return true;
        }
    }

    /// <summary>
    /// Passive: A12PoisonAttackSkillBehavior with a burn for the poison.
    /// </summary>
    public class A9BurningAttackSkillBehavior : A12PoisonAttackSkillBehavior
    {
        protected override bool isBurn()
        {
            return true;
        }
    }
}
