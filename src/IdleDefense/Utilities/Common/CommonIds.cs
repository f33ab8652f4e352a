namespace IdleDefense.Utilities.Common
{
    public class CharacterConfig
    {
        public enum Rarity
        {
            NORMAL = ID.RARITY_NORMAL,
            RARE = ID.RARITY_RARE,
            EPIC = ID.RARITY_EPIC
        }
    }

    /// <summary>
    /// Artifact attribute ids, numbered as ID.BUFF_*. The four timed power-up buffs also take the
    /// power-up bonus that counts for all of them.
    /// </summary>
    public class Id
    {
        public const int Val01_ExpForAll = ID.BUFF_POWER_UP;
        public const int Val01_ExpForAll1 = ID.BUFF_TIME_POWER_UP_AUTO;
        public const int Val01_ExpForAll2 = ID.BUFF_TIME_POWER_UP_STRENGTH;
        public const int Val01_ExpForAll3 = ID.BUFF_TIME_POWER_UP_SPEEDUP;
        public const int Val01_ExpForAll4 = ID.BUFF_TIME_POWER_UP_GOLD_DROP;
        public const int Val01_RunePointPlus = ID.BUFF_PRESTIGE_REWARD;
    }

    public class ItemDefinition
    {
        /// <summary>
        /// Reward types of packs: gems, and the timed power-up bonus (id 4 = x2 gold).
        /// </summary>
        public class ItemType
        {
            public const int Gem = REWARD_TYPE.GEM;
            public const int SpecialPack = REWARD_TYPE.AUTO_SKILL;
        }
    }
}
