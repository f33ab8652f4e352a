using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Active: power % damage to the opponents in the aoe around the hero; by the effect chance the survivors move effect-damage %
    /// slower for the duration.
    /// </summary>
    public class A8DmgSlowBehavior : BaseSkillBehavior
    {
        protected override bool hasTarget()
        {
            return findOpponentsInAoe().Count > 0;
        }

        protected override void onSkillCast()
        {
            findOpponentsInAoe();
            hitTargets(calcSkillDamage(getSkillPower()));
            afflictSurvivors(pTarget => startEffect(pTarget, DurationEffectGroup.MOVE_SPEED, getSkillDuration(), -getSkillData().getEffectDamage()));
        }
    }

    /// <summary>
    /// Passive: while the hero is in battle, every ally of its side has power % more max hp.
    /// </summary>
    public class A8BuffMaxHpSkillBehavior : SkillBehavior
    {
        public override void onAnCharacterSpawn(GameCharacterSpawn pEvent)
        {
            applyOnSpawnedAllies(pEvent, pAlly =>
            {
                BigNumberAlpha hp = pAlly.getData().getHp();
                pAlly.getHealthController().resetData(LogicGeneral.calcBonusValue(hp, getSkillPower(), true), LogicGeneral.calcPercentage(hp, getSkillPower()));
            });
        }
    }

    /// <summary>
    /// Passive: while the hero is in battle, every ally of its side has power % more skill power.
    /// </summary>
    public class A8BuffSkillPowerSkillBehavior : SkillBehavior
    {
        public override void onAnCharacterSpawn(GameCharacterSpawn pEvent)
        {
            applyOnSpawnedAllies(pEvent, pAlly => startEffect(pAlly, ID.EFFECT_SKILL_POWER, -1, getSkillData().getPower()));
        }

        public override void onAnCharacterDeath(GameCharacterDeath pEvent)
        {
            if (pEvent.character == getCharacter())
            {
                var allies = getAllies();
                for (int i = 0, count = allies.Count; i < count; i++)
                {
                    allies[i].getDurationEffectManager().removeEffect(this, ID.EFFECT_SKILL_POWER);
                }
            }
        }
    }
}
