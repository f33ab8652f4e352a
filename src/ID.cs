/*
 * Integer codes that name game concepts: rarities, buff and effect kinds, sizes, currencies,
 * reward types, hero and enemy identifiers, unit and item types, chests, power-ups, daily quests,
 * achievements, races, shop packs, ranking buckets, tickets and events. Each group is an
 * independent numbering, and many groups reuse the same small numbers. So a bare int such as 2 can
 * mean epic rarity, a boss, an accessory or a medium size, depending on context. Because they are
 * const ints, they can serve as case labels in switch statements.
 */
using System;
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// Holds only const members, read through the type name; instances carry no state.
    /// </summary>
    public class ID
    {
        #region Rarity
        /// <summary>
        /// Three rarities, numbered 0 to 2. The daily offer prices in GameConstants come in the
        /// same normal, rare and epic tiers, but nothing here links the two.
        /// </summary>
        public const int RARITY_NORMAL = 0;
        public const int RARITY_RARE = 1;
        public const int RARITY_EPIC = 2;
        #endregion

        #region Effect
        /// <summary>
        /// Buff codes run without gaps from 0 to 44, 45 codes in all; a new buff appended as 45
        /// keeps the range contiguous.
        /// </summary>
        public const int BUFF_UNIT_DMG = 0;
        public const int BUFF_BOUNTY = 1;
        public const int BUFF_CRIT_CHANCE = 2;
        public const int BUFF_CRIT_DMG = 3;
        public const int BUFF_UNIT_HP = 4;
        public const int BUFF_ATTACK_SPEED = 5;
        public const int BUFF_BOSS_BOUNTY = 6;
        public const int BUFF_REVIVAL_TIME = 7;
        public const int BUFF_PRESTIGE_REWARD = 8;
        public const int BUFF_SKILL_COOLDOWN = 9;
        public const int BUFF_SKILL_POWER = 10;
        public const int BUFF_OFFLINE_INCOME = 11;
        public const int BUFF_ONLINE_INCOME = 12;
        public const int BUFF_ITEM_DROP_RATE = 13;
        public const int BUFF_ITEM_POWER = 14;
        public const int BUFF_MELEE_DMG = 15;
        public const int BUFF_MELEE_ATK_SPEED = 16;
        public const int BUFF_RANGED_DMG = 17;
        public const int BUFF_RANGED_ATK_SPEED = 18;
        public const int BUFF_HP_REGEN = 19;
        public const int BUFF_HEALING_RECEIVE = 20;
        public const int BUFF_BLOCK = 21;
        public const int BUFF_EVASION = 22;
        public const int BUFF_LEVEL_UP_COST = 23;
        public const int BUFF_GOLD_PICK_UP = 24;
        public const int BUFF_TIME_POWER_UP_AUTO = 25;
        public const int BUFF_TIME_POWER_UP_STRENGTH = 26;
        public const int BUFF_TIME_POWER_UP_SPEEDUP = 27;
        public const int BUFF_TIME_POWER_UP_GOLD_DROP = 28;
        public const int BUFF_MAXIMUM_LEVEL_RETENTION = 29;
        public const int BUFF_INSTANT_REVIVE = 30;
        public const int BUFF_INSTANT_SKILL_COOLDOWN = 31;
        public const int BUFF_FREE_LEVEL_UP = 32;
        public const int BUFF_RAIN_GOLD_MULTIPLE = 33;
        public const int BUFF_RAIN_GOLD_CHANCE = 34;
        public const int BUFF_POWER_UP = 35;
        public const int BUFF_SKIP_WAVE_CHANCE = 36;
        public const int BUFF_REDUCE_ENEMY_HP = 37;
        public const int BUFF_REDUCE_ENEMY_DMG = 38;
        public const int BUFF_REDUCE_BOSS_HP = 39;
        public const int BUFF_REDUCE_BOSS_DMG = 40;
        public const int BUFF_REDUCE_FREE_CHEST_COOL_DOWN = 41;
        public const int BUFF_REDUCE_FREE_SPIN_COOL_DOWN = 42;
        public const int BUFF_INCREASE_CHICKEN_SPAWN = 43;
        public const int BUFF_MILESTONE_BONUS = 44;
        #endregion

        #region Size
        public const int SMALL = 0;
        public const int NORMAL = 1;
        public const int MEDIUM = 2;
        public const int BIG = 3;
        #endregion

        #region Currency
        /// <summary>
        /// Currency codes differ from the reward codes below. Gold is 0 here but REWARD_TYPE_GOLD
        /// is 2, while gem is 1 in both, so the two sets are not interchangeable.
        /// </summary>
        public const int ID_GOLD = 0;
        public const int ID_GEM = 1;
        public const int ID_RUNE = 2;
        public const int ID_MONEY = 3;
        public const int ID_CRYSTAL = 4;
        #endregion

        #region Reward
        /// <summary>
        /// Reward types start at 1, not 0, and run without gaps to 25, so a zero value matches no
        /// reward type here.
        /// </summary>
        public const int REWARD_TYPE_GEM = 1;
        public const int REWARD_TYPE_GOLD = 2;
        public const int REWARD_TYPE_ITEM = 3;
        public const int REWARD_TYPE_NORMAL_CARD = 4;
        public const int REWARD_TYPE_RARE_CARD = 5;
        public const int REWARD_TYPE_EPIC_CARD = 6;
        public const int REWARD_TYPE_CARDS = 7;
        public const int REWARD_TYPE_POWER_UP = 8;
        public const int REWARD_TYPE_RUNE = 9;
        public const int REWARD_TYPE_CHEST = 10;
        public const int REWARD_TYPE_OFFLINE_GOLD = 11;
        public const int REWARD_TYPE_ACTIVE_CARD = 12;
        public const int REWARD_TYPE_FREE_SPIN = 13;
        public const int REWARD_TYPE_POWER_UP_DURATION = 14;
        public const int REWARD_TYPE_X_GOLD_CURRENT_WAVE = 15;
        public const int REWARD_TYPE_UNLOCK_CARD = 16;
        public const int REWARD_TYPE_UPGRADE_SILO = 17;
        public const int REWARD_TYPE_UNLOCK_BIG_BOSS = 18;
        public const int REWARD_TYPE_ARTIFACT_SLOT = 19;
        public const int REWARD_TYPE_TICKET = 20;
        public const int REWARD_TYPE_CRYSTAL = 21;
        public const int REWARD_TYPE_UNLOCK_PRESTIGE_OPTION = 22;
        public const int REWARD_TYPE_MYTHICAL_ARTIFACT = 23;
        public const int REWARD_TYPE_UNLOCK_SKIP_STAGE = 24;
        public const int REWARD_TYPE_COSTUME = 25;
        #endregion

        #region EFFECT
        /// <summary>
        /// Effect codes 0 to 9 are numbered separately from the buff codes, so EFFECT_CRIT_CHANCE
        /// is 8 while BUFF_CRIT_CHANCE is 2.
        /// </summary>
        public const int EFFECT_BLOCK_DAMAGE = 0;
        public const int EFFECT_ATTACK_SPEED = 1;
        public const int EFFECT_TRANSFORM = 2;
        public const int EFFECT_HP_REGEN = 3;
        public const int EFFECT_BUFF_DAMAGE = 4;
        public const int EFFECT_MOVE_SPEED = 5;
        public const int EFFECT_EVASION = 6;
        public const int EFFECT_SKILL_POWER = 7;
        public const int EFFECT_CRIT_CHANCE = 8;
        public const int EFFECT_CRIT_DAMAGE = 9;
        #endregion

        #region Hero ID
        /// <summary>
        /// Hero codes 0 to 25 are contiguous, 26 in all. ID_ALLIES_99 sits apart at 99, so a range
        /// check up to 25 leaves it out.
        /// </summary>
        public const int ID_ALLIES_0 = 0;
        public const int ID_ALLIES_1 = 1;
        public const int ID_ALLIES_2 = 2;
        public const int ID_ALLIES_3 = 3;
        public const int ID_ALLIES_4 = 4;
        public const int ID_ALLIES_5 = 5;
        public const int ID_ALLIES_6 = 6;
        public const int ID_ALLIES_7 = 7;
        public const int ID_ALLIES_8 = 8;
        public const int ID_ALLIES_9 = 9;
        public const int ID_ALLIES_10 = 10;
        public const int ID_ALLIES_11 = 11;
        public const int ID_ALLIES_12 = 12;
        public const int ID_ALLIES_13 = 13;
        public const int ID_ALLIES_14 = 14;
        public const int ID_ALLIES_15 = 15;
        public const int ID_ALLIES_16 = 16;
        public const int ID_ALLIES_17 = 17;
        public const int ID_ALLIES_18 = 18;
        public const int ID_ALLIES_19 = 19;
        public const int ID_ALLIES_20 = 20;
        public const int ID_ALLIES_21 = 21;
        public const int ID_ALLIES_22 = 22;
        public const int ID_ALLIES_23 = 23;
        public const int ID_ALLIES_24 = 24;
        public const int ID_ALLIES_25 = 25;
        public const int ID_ALLIES_99 = 99;
        #endregion

        #region Enemy ID
        /// <summary>
        /// Enemy codes run from 0 to 30, 31 in all, and overlap the hero codes, so the same number
        /// names both a hero and an enemy.
        /// </summary>
        public const int ID_ENEMY_0 = 0;
        public const int ID_ENEMY_1 = 1;
        public const int ID_ENEMY_2 = 2;
        public const int ID_ENEMY_3 = 3;
        public const int ID_ENEMY_4 = 4;
        public const int ID_ENEMY_5 = 5;
        public const int ID_ENEMY_6 = 6;
        public const int ID_ENEMY_7 = 7;
        public const int ID_ENEMY_8 = 8;
        public const int ID_ENEMY_9 = 9;
        public const int ID_ENEMY_10 = 10;
        public const int ID_ENEMY_11 = 11;
        public const int ID_ENEMY_12 = 12;
        public const int ID_ENEMY_13 = 13;
        public const int ID_ENEMY_14 = 14;
        public const int ID_ENEMY_15 = 15;
        public const int ID_ENEMY_16 = 16;
        public const int ID_ENEMY_17 = 17;
        public const int ID_ENEMY_18 = 18;
        public const int ID_ENEMY_19 = 19;
        public const int ID_ENEMY_20 = 20;
        public const int ID_ENEMY_21 = 21;
        public const int ID_ENEMY_22 = 22;
        public const int ID_ENEMY_23 = 23;
        public const int ID_ENEMY_24 = 24;
        public const int ID_ENEMY_25 = 25;
        public const int ID_ENEMY_26 = 26;
        public const int ID_ENEMY_27 = 27;
        public const int ID_ENEMY_28 = 28;
        public const int ID_ENEMY_29 = 29;
        public const int ID_ENEMY_30 = 30;
        #endregion

        #region Unit type
        public const int MINION = 0;
        public const int MINI_BOSS = 1;
        public const int BOSS = 2;
        #endregion

        #region Item Type
        public const int WEAPON = 0;
        public const int ARMOR = 1;
        public const int ACCESSORY = 2;
        #endregion

        #region chest
        public const int ID_CHEST_0 = 0;
        public const int ID_CHEST_1 = 1;
        public const int ID_CHEST_2 = 2;
        public const int ID_CHEST_3 = 3;
        #endregion

        #region Type PowerUps
        /// <summary>
        /// Power-up types 0 to 4 are distinct from the power-up ids that follow, which start at 4,
        /// so TYPE_POWER_UP_X2_GOLD and ID_POWER_UP_SPEED_1 share the value 4.
        /// </summary>
        public const int TYPE_POWER_UP_SPEED = 0;
        public const int TYPE_POWER_UP_AUTO_SKILL = 1;
        public const int TYPE_POWER_UP_BONUS_DMG = 2;
        public const int TYPE_POWER_UP_OFFLINE_GOLD = 3;
        public const int TYPE_POWER_UP_X2_GOLD = 4;

        /// <summary>
        /// The ids come three per type from 4 to 12, then four offline gold ids from 13 to 16; no
        /// id here is listed for the x2 gold type.
        /// </summary>
        public const int ID_POWER_UP_SPEED_1  = 4;
        public const int ID_POWER_UP_SPEED_2  = 5;
        public const int ID_POWER_UP_SPEED_3  = 6;
        public const int ID_POWER_UP_AUTO_SKILL_1  = 7;
        public const int ID_POWER_UP_AUTO_SKILL_2 = 8;
        public const int ID_POWER_UP_AUTO_SKILL_3 = 9;
        public const int ID_POWER_UP_BONUS_DMG_1 = 10;
        public const int ID_POWER_UP_BONUS_DMG_2 = 11;
        public const int ID_POWER_UP_BONUS_DMG_3 = 12;
        public const int ID_POWER_UP_OFFLINE_GOLD_1 = 13;
        public const int ID_POWER_UP_OFFLINE_GOLD_2 = 14;
        public const int ID_POWER_UP_OFFLINE_GOLD_3 = 15;
        public const int ID_POWER_UP_OFFLINE_GOLD_4 = 16;
        #endregion

        #region EggEquipment
        /// <summary>
        /// Numbered 1 to 9, with each entry suffixed 2 placed just before its counterpart suffixed
        /// 1, so the suffix order does not follow the values.
        /// </summary>
        public const int EGG_POWER_UP_BONUS_DMG_2 = 1;
        public const int EGG_POWER_UP_BONUS_DMG_1 = 2;
        public const int EGG_POWER_UP_SPEED_2 = 3;
        public const int EGG_POWER_UP_SPEED_1 = 4;
        public const int EGG_EQUIPMENT_PACK = 5;
        public const int EGG_GOLD_CHEST = 6;
        public const int EGG_GOLD_BAG = 7;
        public const int EGG_GEM_EXTRA = 8;
        public const int EGG_GEM = 9;
        #endregion

        #region Daily Quest
        public const int ID_DAILY_Q_UPGRADE_CARDS = 1;
        public const int ID_DAILY_Q_GO_HOME = 2;
        public const int ID_DAILY_Q_BEAT_STAGES = 3;
        public const int ID_DAILY_Q_KILL_BOSSES = 4;
        public const int ID_DAILY_Q_FREE_CHESTS = 5;
        public const int ID_DAILY_Q_COMPLETE_ALL = 6;
        #endregion

        #region Achievements
        /// <summary>
        /// Achievement codes run from 1 to 17 without gaps.
        /// </summary>
        public const int ID_ACHI_REACH_CARD_LVL = 1;
        public const int ID_ACHI_REACH_CARD_RANK = 2;
        public const int ID_ACHI_UNLOCK_TOTAL_CARDS = 3;
        public const int ID_ACHI_REACH_STAGE = 4;
        public const int ID_ACHI_KILL_ENEMIES = 5;
        public const int ID_ACHI_TAP_CHICKEN_TIMES = 6;
        public const int ID_ACHI_RESET_TIMES = 7;
        public const int ID_ACHI_GET_ITEMS = 8;
        public const int ID_ACHI_UPGRADE_COMMON_HEROES = 9;
        public const int ID_ACHI_UPGRADE_RARE_HEROES = 10;
        public const int ID_ACHI_UPGRADE_EPIC_HEROES = 11;
        public const int ID_ACHI_COLLECT_GOLD = 12;
        public const int ID_ACHI_KILL_BOSSES = 13;
        public const int ID_ACHI_USE_CASINO_TIMES = 14;
        public const int ID_ACHI_GET_ARTIFACTS = 15;
        public const int ID_ACHI_USE_SKILL_TIMES = 16;
        public const int ID_ACHI_USE_POWER_UP_TIMES = 17;

        #endregion

        #region Missions
        public const int QUEST = 1;
        public const int MILESTONE = 2;
        public const int ACHIEVEMENT = 3;
        #endregion

        #region RACE
        /// <summary>
        /// Races start at 1, so 0 names no race here. ID_RACE_BIGBOSS at 6 is numbered in the same
        /// sequence as the ordinary races.
        /// </summary>
        public const int ID_RACE_ORC = 1;
        public const int ID_RACE_DEMON = 2;
        public const int ID_RACE_SEA_MONSTER = 3;
        public const int ID_RACE_UNDEAD = 4;
        public const int ID_RACE_BANDIT = 5;
        public const int ID_RACE_BIGBOSS = 6;
        #endregion

        #region BIG_BOSS
        /// <summary>
        /// Big boss codes are zero-based while their name suffixes start at 1: ID_BIG_BOSS_1 is 0
        /// and ID_BIG_BOSS_2 is 1.
        /// </summary>
        public const int ID_BIG_BOSS_1 = 0;
        public const int ID_BIG_BOSS_2 = 1;
        #endregion

        #region Shop packs
        public const int ID_SHOP_ITEM_SILO_UPGRADE = 4;
        #endregion

        #region PACK
        public const int PACK_TYPE_NORMAL = 0;
        public const int PACK_TYPE_STARTER = 1;
        public const int PACK_TYPE_EVENT = 2;
        #endregion

        #region Triggle
        public const int TRIGGER_BY_STAGE = 0;
        public const int TRIGGER_BY_MONEY_SPENT = 1;
        #endregion

        #region Mythical Artifact
        /// <summary>
        /// Artifact codes 1 to 7 have names that parallel buff codes such as BUFF_INSTANT_REVIVE at
        /// 30, but the numbers differ, so one cannot stand in for the other.
        /// </summary>
        public const int ID_MYTHICAL_ARTIFACT_INSTANT_REVIVE = 1;
        public const int ID_MYTHICAL_ARTIFACT_INSTANT_COOLDOWN = 2;
        public const int ID_MYTHICAL_ARTIFACT_POWER_UPS = 3;
        public const int ID_MYTHICAL_ARTIFACT_ITEM_POWER = 4;
        public const int ID_MYTHICAL_ARTIFACT_RAIN_GOLD = 5;
        public const int ID_MYTHICAL_ARTIFACT_FREE_LEVEL_UP = 6;
        public const int ID_MYTHICAL_ARTIFACT_MILESTONE_BONUS = 7;
        #endregion

        #region Rank Type
        /// <summary>
        /// Ranking buckets numbered 1 to 9. As named, the first three are exact places, 4 covers
        /// places 4 to 10, 5 covers 11 to 100, and 6 to 9 are percentage bands from the top 10
        /// percent to below 50 percent.
        /// </summary>
        public const int RANK_1 = 1;
        public const int RANK_2 = 2;
        public const int RANK_3 = 3;
        public const int RANK_4_TO_10 = 4;
        public const int RANK_11_TO_100 = 5;
        public const int RANK_IN_10_PERCENTAGE = 6;
        public const int RANK_IN_25_PERCENTAGE = 7;
        public const int RANK_IN_50_PERCENTAGE = 8;
        public const int RANK_BELOW_50_PERCENTAGE = 9;
        #endregion

        #region Ticket type
        public const int TICKET_SOLO_BOSS = 1;
        public const int TICKET_WORLD_BOSS = 2;
        #endregion
        #region Event
        /// <summary>
        /// Skin code 108 lies far above the hero codes 0 to 25. Its pack value 4 on the next line
        /// equals ID_SHOP_ITEM_SILO_UPGRADE numerically, though nothing here ties the two together.
        /// </summary>
        public const int SKIN_CHRISTMAS_2018_HERO_5 = 108;
        public const int SKIN_CHRISTMAS_2018_HERO_5_PACK = 4;

        /// <summary>
        /// Codes 1 to 3 for rank, gem or money, numbered separately from the currency codes, where
        /// gem is 1.
        /// </summary>
        public const int BY_RANK = 1;
        public const int BY_GEM = 2;
        public const int BY_MONEY = 3;

        /// <summary>
        /// Event codes start at 1, so 0 names no event here.
        /// </summary>
        public const int EVENT_CHRISTMAS = 1;
        public const int EVENT_EASTER = 2;
        #endregion
    }
}
