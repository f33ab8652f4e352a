namespace IdleDefense
{
    /// <summary>
    /// Achievement ids (ID.ID_ACHI_*) and daily quest ids (ID.ID_DAILY_Q_*) under the names the
    /// callers use.
    /// </summary>
    public class AchievementType
    {
        public const int CASINO_TICKET = ID.ID_ACHI_USE_CASINO_TIMES;
    }

    public enum StatisticType
    {
        POWER_UP_USED = ID.ID_ACHI_USE_POWER_UP_TIMES
    }

    public class DailyObjectiveType
    {
        public const int BUY_CHEST = ID.ID_DAILY_Q_FREE_CHESTS;
    }

    public class Quest
    {
        public enum KEY
        {
            UPGRADE = ID.ID_DAILY_Q_UPGRADE_CARDS
        }
    }
}
