namespace IdleDefense
{
    /// <summary>
    /// Ids of the duration effects that have their own effect class (see
    /// DurationEffectManager.createEffect), in the ID.EFFECT_* numbering.
    /// </summary>
    public class DurationEffectGroup
    {
        public const int TRANSFORM = ID.EFFECT_TRANSFORM;
        public const int HP_GAIN_LOST = ID.EFFECT_HP_REGEN;
        public const int MOVE_SPEED = ID.EFFECT_MOVE_SPEED;
    }

    /// <summary>
    /// Ids of the valued effects a character reads from its DurationEffectManager (which adds what
    /// its skills give for the same id). Values are percentages.
    /// </summary>
    public class EffectConst
    {
        public const int BLOCK_DAMAGE = ID.EFFECT_BLOCK_DAMAGE;
        public const int ATTACK_SPEED_BONUS = ID.EFFECT_ATTACK_SPEED;
        public const int DAMAGE_BONUS = ID.EFFECT_BUFF_DAMAGE;
        public const int EVASION = ID.EFFECT_EVASION;
        public const int CRIT_CHANCE_BONUS = ID.EFFECT_CRIT_CHANCE;
        public const int CRIT_DAMAGE_BONUS = ID.EFFECT_CRIT_DAMAGE;
        public const int RETURN_DAMAGE = 10;
    }

    public class EffectType
    {
        public const int HP = DurationEffectGroup.HP_GAIN_LOST;
    }

    public class AppConsts
    {
        public const int EFFECT_HP = DurationEffectGroup.HP_GAIN_LOST;
    }
}
