namespace IdleDefense
{
    /// <summary>
    /// Artifact attributes read by the power-ups and the free chest, numbered as ID.BUFF_*.
    /// </summary>
    public class Artifact
    {
        public const int ALLIES_POWERUP_DURATION_UP = ID.BUFF_POWER_UP;
        public const int FREE_WHEEL = ID.BUFF_REDUCE_FREE_CHEST_COOL_DOWN;
    }

    public enum BuffType
    {
        SKILL_COOLDOWN = ID.BUFF_SKILL_COOLDOWN,
        SKILL_POWER = ID.BUFF_SKILL_POWER
    }

    public class Property
    {
        public enum KEY
        {
            ALLIES_SKILL_COOLDOWN_CHANCE = ID.BUFF_INSTANT_SKILL_COOLDOWN,
            FREE_UPGRADE_ALLIE_BY_CHANCE = ID.BUFF_FREE_LEVEL_UP
        }
    }
}
