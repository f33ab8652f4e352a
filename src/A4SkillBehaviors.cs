namespace IdleDefense
{
    /// <summary>
    /// Active: heals the most hurt ally in the aoe (anywhere when 0) by power % of its hp.
    /// </summary>
    public class A4HealingSkillBehavior : BaseSkillBehavior
    {
        protected override bool hasTarget()
        {
            return findMostHurtAlly() != null;
        }

        protected override void onSkillCast()
        {
            GameCharacterController weakest = findMostHurtAlly();
            if (weakest != null)
            {
                heal(weakest, getSkillPower());
            }
        }
    }

    /// <summary>
    /// A14HealingSkillBehavior that casts by itself whenever ready and an ally is hurt.
    /// </summary>
    public class A4HeallingAoeSkillBehavior : A14HealingSkillBehavior
    {
        protected override bool isSkillAutoActive()
        {
            return true;
        }
    }

    /// <summary>
    /// Casts by itself whenever ready: the allies in the aoe regain power % of their hp each second for the duration.
    /// </summary>
    public class A4HpRegenSkillBehavior : BaseSkillBehavior
    {
        protected override bool isSkillAutoActive()
        {
            return true;
        }

        protected override void onSkillCast()
        {
            buffAllies(DurationEffectGroup.HP_GAIN_LOST, getSkillPower());
        }
    }
}
