namespace IdleDefense
{
    /// <summary>
    /// Active: the hero heals itself by power % of its hp.
    /// </summary>
    public class A5HeallingSkillBehavior : BaseSkillBehavior
    {
        protected override bool hasTarget()
        {
            return getMissingHpRatio() > 0;
        }

        protected override void onSkillCast()
        {
            heal(getCharacter(), getSkillPower());
        }
    }

    /// <summary>
    /// Passive: power % chance to evade a hit.
    /// </summary>
    public class A5EvasionSkillBehavior : SkillBehavior
    {
        public override long getEffectValue(int pId, bool pUseSkill)
        {
            return pId == EffectConst.EVASION ? (long)getSkillPower() : 0;
        }
    }

    /// <summary>
    /// Passive: the hero sends power % of the damage it takes back to the attacker.
    /// </summary>
    public class A5ReturnDamageSkillBehavior : SkillBehavior
    {
        public override long getEffectValue(int pId, bool pUseSkill)
        {
            return pId == EffectConst.RETURN_DAMAGE ? (long)getSkillPower() : 0;
        }
    }
}
