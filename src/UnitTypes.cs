namespace IdleDefense
{
    public class UNIT_TYPE
    {
        public const int MINI_BOSS = ID.MINI_BOSS;
        public const int BOSS = ID.BOSS;
    }

    public class State
    {
        public const int DEAD = CHARACTER_STATE.DIE;
    }

    /// <summary>
    /// Which heroes a random pick draws from; each lower value is a wider pool.
    /// </summary>
    public class LOCKED_CHECK_STATUS
    {
        public const int ALL = 0;
        public const int ALLOW_COLLECT = 1;
        public const int UNLOCKED = 2;
        public const int TEAM_MEMBER = 3;
    }

    /// <summary>
    /// Item types (slot index of a hero), numbered as ID.WEAPON/ARMOR/ACCESSORY.
    /// </summary>
    public class ItemGroup
    {
        public const int WEAPON = ID.WEAPON;
        public const int ARMOR = ID.ARMOR;
        public const int ACCESSORY = ID.ACCESSORY;
    }

    public class EQUIPMENT_TYPE
    {
        public const int HELMET = ID.WEAPON;
        public const int GLOVE = ID.ARMOR;
        public const int ARMOUR = ID.ACCESSORY;
    }

    public class EquipmentUpgradeType
    {
        public const int EQUIP = REWARD_TYPE.ITEM;
    }
}
