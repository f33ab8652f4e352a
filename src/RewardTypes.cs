/*
 * Names the reward type numbers of ID.REWARD_TYPE_* for the rest of the game. REWARD_TYPE holds
 * them as int constants, and every other type here except Define.BonusType and Define.PowerUpType
 * takes its values from REWARD_TYPE, so one number can carry several names. For example TANKER,
 * CHARACTER_NORMAL, RewardType.MIRAGE_PURCHASE and RewardTypeEnum.CARD are all
 * ID.REWARD_TYPE_NORMAL_CARD.
 */
namespace IdleDefense
{
    /// <summary>
    /// Reward types of collectRewards, numbered as ID.REWARD_TYPE_*.
    /// </summary>
    public class REWARD_TYPE
    {
        public const int GEM = ID.REWARD_TYPE_GEM;
        public const int GOLD = ID.REWARD_TYPE_GOLD;
        public const int ITEM = ID.REWARD_TYPE_ITEM;
        public const int CHARACTER_NORMAL = ID.REWARD_TYPE_NORMAL_CARD;
        public const int CHARACTER_RARE = ID.REWARD_TYPE_RARE_CARD;
        public const int CHARACTER_EPIC = ID.REWARD_TYPE_EPIC_CARD;
        public const int CHARACTER = ID.REWARD_TYPE_CARDS;
        public const int POWER_UP = ID.REWARD_TYPE_POWER_UP;
        public const int RUNE = ID.REWARD_TYPE_RUNE;
        public const int CHEST = ID.REWARD_TYPE_CHEST;
        public const int GOLD_FIXED = ID.REWARD_TYPE_OFFLINE_GOLD;
        public const int COLLECT_CHARACTER = ID.REWARD_TYPE_ACTIVE_CARD;
        public const int SPIN_TURN = ID.REWARD_TYPE_FREE_SPIN;
        public const int AUTO_SKILL = ID.REWARD_TYPE_POWER_UP_DURATION;
        public const int AUTO_FARM = ID.REWARD_TYPE_X_GOLD_CURRENT_WAVE;
        public const int UNLOCK_CHARACTER = ID.REWARD_TYPE_UNLOCK_CARD;
        public const int SILO = ID.REWARD_TYPE_UPGRADE_SILO;
        public const int UNLOCK_MODE = ID.REWARD_TYPE_UNLOCK_BIG_BOSS;
        public const int PLUS_SLOT = ID.REWARD_TYPE_ARTIFACT_SLOT;
        public const int TICKET = ID.REWARD_TYPE_TICKET;
        public const int CRYSTAL = ID.REWARD_TYPE_CRYSTAL;
        public const int QUICK_ASCENSION = ID.REWARD_TYPE_UNLOCK_PRESTIGE_OPTION;
        public const int MYTH_ARTIFACT = ID.REWARD_TYPE_MYTHICAL_ARTIFACT;
        public const int SKIP_STAGE = ID.REWARD_TYPE_UNLOCK_SKIP_STAGE;
        public const int SKIN = ID.REWARD_TYPE_COSTUME;

        // Roulette class rewards: a hero card of the rarity the roulette checks for each class.
        public const int TANKER = CHARACTER_NORMAL;
        /// <summary>
        /// TANKER, ARCHER and MAGE equal the normal, rare and epic card constants, so they can't
        /// label cases next to those constants in one switch, since C# rejects duplicate case
        /// values.
        /// </summary>
        public const int ARCHER = CHARACTER_RARE;
        public const int MAGE = CHARACTER_EPIC;
    }

    /// <summary>
    /// Reward types of shop packages. Hero-bound rewards resolve to a hero, then pay out as that
    /// hero's cards.
    /// </summary>
    public class RewardType
    {
        /// <summary>
        /// HERO is the general card type, while COUPON, MIRAGE_PURCHASE and MIRAGE_ASCEND take the
        /// rare, normal and epic card numbers, so by number alone they read the same as plain card
        /// rewards.
        /// </summary>
        public const int HERO = REWARD_TYPE.CHARACTER;
        public const int COUPON = REWARD_TYPE.CHARACTER_RARE;
        public const int MIRAGE_PURCHASE = REWARD_TYPE.CHARACTER_NORMAL;
        public const int MIRAGE_ASCEND = REWARD_TYPE.CHARACTER_EPIC;
        public const int ARTIFACT = REWARD_TYPE.ITEM;
        public const int SILO_PURCHASE = REWARD_TYPE.SILO;
    }

    /// <summary>
    /// Holds 19 of the 25 REWARD_TYPE constants; GOLD_FIXED, AUTO_SKILL, AUTO_FARM, SILO, TICKET
    /// and SKIN have no member here, and CARD, CARD_RARE and CARD_EPIC are the normal, rare and
    /// epic card types.
    /// </summary>
    public enum RewardTypeEnum
    {
        GEM = REWARD_TYPE.GEM,
        GOLD = REWARD_TYPE.GOLD,
        ITEM = REWARD_TYPE.ITEM,
        CARD = REWARD_TYPE.CHARACTER_NORMAL,
        CARD_RARE = REWARD_TYPE.CHARACTER_RARE,
        CARD_EPIC = REWARD_TYPE.CHARACTER_EPIC,
        SPECIAL_CARD = REWARD_TYPE.CHARACTER,
        POWER_UP = REWARD_TYPE.POWER_UP,
        RUNE = REWARD_TYPE.RUNE,
        CHEST = REWARD_TYPE.CHEST,
        HERO_UPGRADE = REWARD_TYPE.COLLECT_CHARACTER,
        RANDOM_CARD = REWARD_TYPE.SPIN_TURN,
        CARD_UPGRADE = REWARD_TYPE.UNLOCK_CHARACTER,
        BOSS_MODE = REWARD_TYPE.UNLOCK_MODE,
        ITEM_PLUSSLOT = REWARD_TYPE.PLUS_SLOT,
        EMERALD = REWARD_TYPE.CRYSTAL,
        QUICK_ASCENSION = REWARD_TYPE.QUICK_ASCENSION,
        ARTIFACT_BOX = REWARD_TYPE.MYTH_ARTIFACT,
        OFFLINE_STAGE = REWARD_TYPE.SKIP_STAGE
    }

    public enum ShopRewardType
    {
        GEM = REWARD_TYPE.GEM
    }

    /// <summary>
    /// Milestone reward types that the objective group looks for.
    /// </summary>
    public class IReward
    {
        public enum Type
        {
            /// <summary>
            /// BossTicket and Artifact share their numbers with RewardTypeEnum.BOSS_MODE and
            /// ITEM_PLUSSLOT, so either name matches the same milestone reward.
            /// </summary>
            BossTicket = REWARD_TYPE.UNLOCK_MODE,
            Artifact = REWARD_TYPE.PLUS_SLOT
        }
    }

    public class Define
    {
        public enum BonusType
        {
            /// <summary>
            /// Unlike the reward types here, this takes a buff id (ID.BUFF_*), and RuneIncrease
            /// below takes a power-up id (ID.ID_POWER_UP_*).
            /// </summary>
            AlliesRuneIncrease = ID.BUFF_PRESTIGE_REWARD
        }

        /// <summary>
        /// RuneIncrease is the power-up granted by each prestige.
        /// </summary>
        public enum PowerUpType
        {
            RuneIncrease = ID.ID_POWER_UP_SPEED_1
        }

        public enum RewardType
        {
            /// <summary>
            /// Same number as REWARD_TYPE.GOLD_FIXED, which RewardTypeEnum has no member for, so
            /// this is its only enum name in this file.
            /// </summary>
            OfflineGold = REWARD_TYPE.GOLD_FIXED
        }
    }
}
