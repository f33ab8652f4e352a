namespace IdleDefense
{
    public enum CurrencyType
    {
        MONEY = ID.ID_MONEY
    }

    public class IAPConstants
    {
        public const string DOLLAR_SIGN = "$";
    }

    /// <summary>
    /// What shows a shop item: a stage reached (ID.TRIGGER_BY_STAGE), money spent
    /// (ID.TRIGGER_BY_MONEY_SPENT), or nothing.
    /// </summary>
    public class ShopItemTrigger
    {
        public const int STAGE = ID.TRIGGER_BY_STAGE;
        public const int INVESTMENT = ID.TRIGGER_BY_MONEY_SPENT;
        public const int FREE = 2;
    }

    /// <summary>
    /// Chest ids of the store and the reward stock, numbered as ID.ID_CHEST_*.
    /// </summary>
    public class ChestType
    {
        public const int WOODEN = ID.ID_CHEST_0;
        public const int SILVER = ID.ID_CHEST_1;
        public const int GOLDEN = ID.ID_CHEST_2;
    }

    /// <summary>
    /// GOLD skins show their unlock value as price (paid with gems), CASH skins a gem price that
    /// buys a rank skin early.
    /// </summary>
    public enum TypeSkinUnlockType
    {
        CASH = SkinsGroup.CONDITION_RANK,
        GOLD = SkinsGroup.CONDITION_PAY_GEM
    }

    public enum EventType
    {
        EASTER = EventTime.EASTER,
        CHRISTMAS = EventTime.CHRISTMAS
    }

    public class GameMode
    {
        public const int CHALLENGE = GameManager.GAME_MODE_BOSS;
    }
}
