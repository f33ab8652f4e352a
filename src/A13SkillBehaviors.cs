namespace IdleDefense
{
    /// <summary>
    /// Active: Tinker Bell comes to the most hurt ally in the aoe (anywhere when 0) and heals it power % of its hp each
    /// second for the duration.
    /// </summary>
    public class A13SpawnTinkerBellSkillBehavior : BaseSkillBehavior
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
                startEffect(weakest, DurationEffectGroup.HP_GAIN_LOST, getSkillDuration(), getSkillPower());
            }
        }
    }

    /// <summary>
    /// Passive: when an ally falls while the hero is in battle, by the effect chance the fairies avenge it with power %
    /// of the hero's damage on every opponent in the aoe around it.
    /// </summary>
    public class A13FairyRevengeSkillBehavior : SkillBehavior
    {
        public override void onAnCharacterDeath(GameCharacterDeath pEvent)
        {
            GameCharacterController fallen = pEvent.character;
            if (fallen != getCharacter() && isMySide(fallen) && isInBattle() && checkChance())
            {
                findTargets(getCharacter().getOpponentArmy(), fallen.getCollisionRect().center, getSkillData().getAoe());
                hitTargets(calcSkillDamage(getSkillPower()));
            }
        }
    }

    /// <summary>
    /// Passive: each ally joining the battle while the hero is in it is blessed with power % more damage for the
    /// duration.
    /// </summary>
    public class A13FairyBlessingSkillBehavior : SkillBehavior
    {
        public override void onAnCharacterSpawn(GameCharacterSpawn pEvent)
        {
            applyOnSpawnedAllies(pEvent, pAlly => startEffect(pAlly, EffectConst.DAMAGE_BONUS, getSkillDuration(), getSkillPower()));
        }
    }
}
