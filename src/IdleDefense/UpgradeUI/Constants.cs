namespace IdleDefense.UpgradeUI
{
    /// <summary>
    /// Game states of GameManager (numbered as GAME_STATE) and the ids it passes to the data
    /// groups.
    /// </summary>
    public class Constants
    {
        public const int GAME_INITIALIZING = GAME_STATE.HOME;
        public const int GAME_STARTED = GAME_STATE.RUNNING;
        public const int PAUSED = GAME_STATE.PAUSE;
        public const int GAME_WIN = GAME_STATE.WIN;
        public const int GAME_LOST = GAME_STATE.LOST;
        public const int PRESTIGING = GAME_STATE.PRESTIGE;
        public const int CHALLENING = GAME_STATE.SWITCH_GAME_MODE;
        public const int ROLLBACKING = GAME_STATE.RESET;

        /// <summary>
        /// PRESTIGE is the power-up each prestige adds to the stock.
        /// </summary>
        public class PowerUp
        {
            public const int PRESTIGE = ID.ID_POWER_UP_SPEED_1;
        }

        public class Achievement
        {
            public const int REACH_STAGE = ID.ID_ACHI_REACH_STAGE;
            public const int RESET = ID.ID_ACHI_RESET_TIMES;
        }

        public class QuestData
        {
            public const int RESET = ID.ID_DAILY_Q_GO_HOME;
            public const int WIN_LEVELS = ID.ID_DAILY_Q_BEAT_STAGES;
        }

        /// <summary>
        /// The first two tutorial steps (TutorialManager ids 0 and 1).
        /// </summary>
        public class Tutorial
        {
            public const int SHOW_TUT_0 = 0;
            public const int SHOW_TUT_1 = 1;
        }

        public class Artifact
        {
            public class Attribute
            {
                public const int RUNE_PLUS_X = ID.BUFF_PRESTIGE_REWARD;
                public const int ALLIES_REFRESH_STILL_SPAWN = ID.BUFF_INSTANT_REVIVE;
                public const int LOST_RECEIVE_X_PERCENT_GOLD = ID.BUFF_RAIN_GOLD_MULTIPLE;
                public const int GOLD_WHEN_LOST = ID.BUFF_RAIN_GOLD_CHANCE;
                public const int ALLIES_IGNORE_BOSS = ID.BUFF_SKIP_WAVE_CHANCE;
            }
        }
    }
}
