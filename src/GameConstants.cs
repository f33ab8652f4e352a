/*
 * Compile-time tuning numbers for an idle defense game: unit and upgrade costs, growth rates,
 * milestone spacing, tower hit points, chest and offer prices, drop chances, cooldowns, stage
 * gates for features and screen design sizes. Nothing here computes anything. Each value only gets
 * its meaning from the code that reads it, so units such as hours, seconds or percent are set
 * there. Because every member is const, C# copies each value into its callers at compile time, so
 * a change needs a rebuild of every assembly that uses it.
 */
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// Holds only const members, which C# treats as static, so they are read through the type name
    /// and an instance of this class carries no state.
    /// </summary>
    public class GameConstants
    {
        #region Hero
        public const int UNIT_COST_COEFFIENCE = 182;
        public const int ALLIES_GROWTH_RATE = 150;
        #endregion

        #region Enemy
        public const int ENEMY_GROWTH_RATE = 130;
        #endregion

        #region Milestones        
        public const int LEVELS_PER_MILESTONE = 10;
        public const int MILESTONE_COST_MODIFIER = 2;
        /// <summary>
        /// Declared float, unlike the integer cost modifier above, so arithmetic that mixes it with
        /// ints produces a float result.
        /// </summary>
        public const float MILESTONE_BONUS = 2.5f;
        #endregion

        #region Enemy Milestones
        public const int STAGE_PER_ENEMY_MILESTONE = 20;
        public const int ENEMY_MILESTONE_BONUS = 3;
        public const int ENEMY_WAVE_STEP = 10;
        #endregion

        #region Equipments
        public const int MAX_EQUIP_ALLIES_TYPE = 5;
        public const int MAX_ALLIES_SLOT = 1;
        #endregion

        #region UIConstant
        public const float ELLIPSE_FACTOR = 0.5f;
        /// <summary>
        /// These design sizes give a 4:3 aspect (1920 / 1440 = 1.33). GameResolutionManager works
        /// from its own 1920 by 1080 literals instead, so editing these does not change its camera
        /// sizing.
        /// </summary>
        public const float SCREEN_DESIGN_WIDTH = 1920f;
        public const float SCREEN_DESIGN_HEIGHT = 1440f;
        #endregion

        #region Receipt
        public const int ALLIES_SPAWN_RECEIPT = 1;
        #endregion

        #region Rune
        public const int RUNE_EXPONENTIAL_MILESTONE = 7500;
        public const float RUNE_EXPONENTIAL_COEFF = 1.4f;
        #endregion

        #region Tower
        public const int TOWER_BASE_HP = 150;
        public const int TOWER_HP_PER_LEVEL = 125;
        #endregion

        #region Enemy Tower
        public const int ENEMY_TOWER_BASE_HP = 125;
        public const int ENEMY_TOWER_HP_PER_LEVEL = 80;
        #endregion
        /// <summary>
        /// Float constants may be written with integer literals; the compiler widens 21 and 30 to
        /// 21f and 30f.
        /// </summary>
        public const float BULLET_SPEED = 21;
        public const float GRAVITY = 30;

        #region Chest Cost
        public const int CHEST_GOLDEN_COST = 1000;
        public const int CHEST_SILVER_COST = 300;
        public const int CHEST_WOODEN_COST = 100;
        #endregion

        #region Card Rank cost (crystals)

        public const int BASE_RANK_COST = 5;
        public const float RANK_COST_COEFFIENCE = 1.25f;

        #endregion

        public const float RANK_BONUS_COEFFIENCE = 1.5f;
        public const int CHEST_FREE_COOLDOWN = 8;


        #region Daily Offer
        public const int DAILY_OFFER_NORMAL_COST = 25;
        public const int DAILY_OFFER_NORMAL_COST_BONUS = 5;
        public const int DAILY_OFFER_RARE_COST = 100;
        public const int DAILY_OFFER_RARE_COST_BONUS = 10;
        public const int DAILY_OFFER_EPIC_COST = 200;
        public const int DAILY_OFFER_EPIC_COST_BONUS = 25;
        #endregion

        public const float OFFLINE_INCOME_FACTOR = 0.75f;
        public const int WAVE_PER_WORLD = 300;
        /// <summary>
        /// Same value as WAVE_PER_WORLD, but the two are separate names, so changing one leaves the
        /// other at 300.
        /// </summary>
        public const int WAVE_PER_ENEMY_MILESTONE = 300;

        #region Drop by enemy
        public const int MINION_ITEM_DROP_RATE = 0; //In 1000
        public const int MINION_EMERALDS_DROP_RATE = 0; //In 1000
        public const int MINION_EMERALDS_DROP = 1;

        public const int MINI_BOSS_ITEM_DROP_RATE = 0; //In 1000
        /// <summary>
        /// 10 of 1000 is a 1 percent rate, paired with 5 emeralds per drop. The boss tier below
        /// uses 50 of 1000, or 5 percent, with 10 emeralds.
        /// </summary>
        public const int MINI_BOSS_EMERALDS_DROP_RATE = 10; //In 1000
        public const int MINI_BOSS_EMERALDS_DROP = 5;

        public const int BOSS_ITEM_DROP_RATE = 0; //In 1000
        public const int BOSS_EMERALDS_DROP_RATE = 50; //In 1000
        public const int BOSS_EMERALDS_DROP = 10;
        #endregion
        #region Free roullete
        public const int ROULETTE_FREE_COOLDOWN = 24;
        #endregion

        #region Free Courier

        public const int COURIER_COOLDOWN_FIRST = 60;
        public const int COURIER_COOLDOWN = 120;
        #endregion

        #region reset constant
        public const int MIN_RESETABLE_WAVE = 399;
        public const int SPEED_UP_REWARD_PER_RESET = 1;
        #endregion

        public const int STARTING_CRIT_CHANCE = 5;
        public const int MAX_SILO_LEVEL = 2;
        public const int STAGE_TO_UNLOCK_STORE = 30;

        public const int SPIN_COST = 60;
        public const int MAXIMUM_ATTACK_SPEED_BUFF = 300;
        public const int MIN_STAGE_TO_SHOW_CHECKIN = 20;
        public const int GEM_FOR_WATCHING_AD = 10;

        public const int TICKET_RECOVER_TIME = 120;
        public const int MAXIMUM_TICKET = 5;
        public const int STAGE_TO_UNLOCK_BOSS_MODE = 100;
        public const int STAGE_TO_UNLOCK_WORLD_BOSS = 200;

        /// <summary>
        /// Paired with the 1.5 coefficient below, just as the rune section pairs 7500 with 1.4. In
        /// both pairs the milestone is an int and the coefficient is a float.
        /// </summary>
        public const int ITEM_EXPONENTIAL_MILESTONE = 2500;
        public const float ITEM_EXPONENTIAL_COEFF = 1.5f;

        public const string ANDROIDLEADERBOARD = "YOUR_ANDROID_LEADERBOARD_ID";
        public const string IOSLEADERBOARD = "SH_Leaderboard_01";

        public const int CHEST_ITEM_COST = 200;
        public const int BASE_LEVEL_COST = 100;
        public const int LEVEL_COST_GROWTH = 50;
        public const float BASE_PIECES_COST = 3f;
        public const float PIECES_COST_GROWTH = 1.5f;
        public const float ITEM_BASE_RANK_COST = 100f;
        public const float RANK_COST_GROWTH = 1;
        public const int PRESTIGE_OPTION_COST = 100;


        public const int ITEM_OFFER_COST = 20;
        public const int ITEM_OFFER_INCREASE = 2;

        #region ticket config
        public const int TICKET_PRICE = 10;
        #endregion
        public const int MIN_TIME_CHECK_OFFLINE = 300;

        public const int AD_COOLDOWN = 3600;

        public const int DAILY_OFFER_MAX_BUY_HERO = 20;
        public const int DAILY_OFFER_MAX_BUY_ITEM = 50;
        
    }
}
