namespace IdleDefense
{
    /// <summary>
    /// Active: the allies in the aoe (all when 0) deal power % more damage for the duration.
    /// </summary>
    public class A7BuffDmgSkillBehavior : BaseSkillBehavior
    {
        protected override void onSkillCast()
        {
            buffAllies(EffectConst.DAMAGE_BONUS, getSkillPower());
        }
    }

    /// <summary>
    /// Passive: up to power % more damage, in proportion to the hp the hero has lost.
    /// </summary>
    public class A7BuffDmgLowHpSkillBehavior : SkillBehavior
    {
        public override long getEffectValue(int pId, bool pUseSkill)
        {
            return pId == EffectConst.DAMAGE_BONUS ? (long)(getSkillPower() * getMissingHpRatio()) : 0;
        }
    }

    /// <summary>
    /// Passive: up to power % faster attacks, in proportion to the hp the hero has lost.
    /// </summary>
    public class A7BuffAtkLowHpSkillBehavior : SkillBehavior
    {
        public override long getEffectValue(int pId, bool pUseSkill)
        {
            return pId == EffectConst.ATTACK_SPEED_BONUS ? (long)(getSkillPower() * getMissingHpRatio()) : 0;
        }
    }
}
