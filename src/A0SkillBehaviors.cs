using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Active: the allies in the aoe (all when 0) attack power % faster for the duration.
    /// </summary>
    public class A0BuffAtkSpeedSkillBehavior : BaseSkillBehavior
    {
        protected override void onSkillCast()
        {
            buffAllies(EffectConst.ATTACK_SPEED_BONUS, getSkillPower());
        }
    }

    /// <summary>
    /// Passive: by the effect chance an attack is a head shot dealing power % of its damage.
    /// </summary>
    public class A0HeadShotSkillBehavior : SkillBehavior
    {
        public override void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref BigNumberAlpha pDamage)
        {
            if (checkChance())
            {
                pDamage = LogicGeneral.calcPercentage(pDamage, getSkillPower());
            }
        }
    }

    /// <summary>
    /// Passive: the hero deals power % more damage.
    /// </summary>
    public class A0BuffDmgSkillBehavior : SkillBehavior
    {
        public override long getEffectValue(int pId, bool pUseSkill)
        {
            return pId == EffectConst.DAMAGE_BONUS ? (long)getSkillPower() : 0;
        }
    }
}
