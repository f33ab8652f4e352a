/*
 * Gives the power-up type numbers of ID.TYPE_POWER_UP_* three names: the POWERUP_TYPES enum, the
 * IDKey enum and the PowerUpTypeConfig.PowerUpType int constants. Because each name is set
 * straight from the same ID constant, a value cast from one form to another keeps its number.
 */
namespace IdleDefense
{
    /// <summary>
    /// Power-up types, numbered as ID.TYPE_POWER_UP_*.
    /// </summary>
    public enum POWERUP_TYPES
    {
        GAME_SPEED = ID.TYPE_POWER_UP_SPEED,
        AUTO_PLAY = ID.TYPE_POWER_UP_AUTO_SKILL,
        BONUS_DAMAGE = ID.TYPE_POWER_UP_BONUS_DMG,
        OFFLINE_GOLD = ID.TYPE_POWER_UP_OFFLINE_GOLD,
        BOOST_GOLD_DROP = ID.TYPE_POWER_UP_X2_GOLD
    }

    /// <summary>
    /// IDKey has no member taken from ID.TYPE_POWER_UP_X2_GOLD; its other four members match
    /// POWERUP_TYPES one for one.
    /// </summary>
    public enum IDKey
    {
        POWER_SPEED_UP = ID.TYPE_POWER_UP_SPEED,
        POWER_AUTO_SKILL = ID.TYPE_POWER_UP_AUTO_SKILL,
        POWER_DAMAGE = ID.TYPE_POWER_UP_BONUS_DMG,
        POWER_GOLD_PACK = ID.TYPE_POWER_UP_OFFLINE_GOLD
    }

    public class PowerUpTypeConfig
    {
        public class PowerUpType
        {
            public const int SpeedUp = ID.TYPE_POWER_UP_SPEED;
            public const int AutoUpgrade = ID.TYPE_POWER_UP_AUTO_SKILL;
            public const int DamageBoost = ID.TYPE_POWER_UP_BONUS_DMG;
            public const int OfflineGold = ID.TYPE_POWER_UP_OFFLINE_GOLD;
            public const int x2Gold = ID.TYPE_POWER_UP_X2_GOLD;
        }
    }
}
