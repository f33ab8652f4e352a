using IdleDefense;

namespace Utilities.FirbaseMng
{
    /// <summary>
    /// Tutorial steps (TutorialManager ids) whose completion opens a HUD feature.
    /// </summary>
    public enum TutorialsPhase
    {
        SHOW_TOW_UPGRADE_BUTTON = 1,
        GET_FREE_CHEST = 8,
        SHOW_CASINO_BUTTON = GET_FREE_CHEST,
        VIDEO_AD_STORE = GET_FREE_CHEST
    }

    public enum StoreType
    {
        DAILY = StorePanel.REGION_DAILY_OFFER,
        CHEST = StorePanel.REGION_CHEST,
        VIDEO_AD = StorePanel.REGION_MISC,
        SHOP = StorePanel.REGION_SKIN
    }

    /// <summary>
    /// Chests by their price; the free and the 100-gem chest are both the wooden one.
    /// </summary>
    public class BoxType
    {
        public const int BOX_FREE = ChestType.WOODEN;
        public const int BOX_100 = ChestType.WOODEN;
        public const int BOX_500 = ChestType.SILVER;
        public const int BOX_1500 = ChestType.GOLDEN;
    }

    public enum SpecialEvent
    {
        Easter = EventTime.EASTER,
        Christmas = EventTime.CHRISTMAS
    }

    public enum GameModeType
    {
        NORMAL = GameManager.GAME_MODE_NORMAL
    }

    public enum Achievements
    {
        COLLECT_CHARACTERS = ID.ID_ACHI_UNLOCK_TOTAL_CARDS
    }
}
