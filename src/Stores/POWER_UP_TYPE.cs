using IdleDefense;

namespace Stores
{
    /// <summary>
    /// Power-up types of the store rows, numbered as ID.TYPE_POWER_UP_*.
    /// </summary>
    public class POWER_UP_TYPE
    {
        public const int SPEED_UP = ID.TYPE_POWER_UP_SPEED;
        public const int INSTANT_SPAWN = ID.TYPE_POWER_UP_AUTO_SKILL;
        public const int INSTANT_DMG = ID.TYPE_POWER_UP_BONUS_DMG;
        public const int OFFLINE_GOLD = ID.TYPE_POWER_UP_OFFLINE_GOLD;
        public const int DOUBLE_GEM = ID.TYPE_POWER_UP_X2_GOLD;
    }
}
