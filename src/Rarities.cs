namespace IdleDefense
{
    /// <summary>
    /// Hero rarity as CharacterData.getRarity stores it, numbered as ID.RARITY_*.
    /// </summary>
    public class CHARACTER_RARITY
    {
        public const int NORMAL = ID.RARITY_NORMAL;
        public const int RARE = ID.RARITY_RARE;
        public const int EPIC = ID.RARITY_EPIC;
    }

    public enum Rarity
    {
        COMMON = ID.RARITY_NORMAL,
        RARE = ID.RARITY_RARE,
        EPIC = ID.RARITY_EPIC
    }

    /// <summary>
    /// Artifact rarity as ArtifactData.getRarity gives it: 0 to 2 by buff count, 3 for a myth.
    /// </summary>
    public class ARTIFACT_RARITY
    {
        public const int MYTH = 3;
    }

    /// <summary>
    /// RANDOM is the background after the four rarities in the sprite list.
    /// </summary>
    public enum ArtifactRarityEnum
    {
        RANDOM = ARTIFACT_RARITY.MYTH + 1
    }

    /// <summary>
    /// Hero rarities a shop package draws for its hero-bound rewards.
    /// </summary>
    public class Coupon
    {
        public const int RARITY = ID.RARITY_RARE;
    }

    public enum MirageIconIndex
    {
        PURCHASE = ID.RARITY_NORMAL,
        ASCEND = ID.RARITY_EPIC
    }

    /// <summary>
    /// Grades of a pack's item rewards, one item of each type of the chosen hero.
    /// </summary>
    public class IAPItemRarity
    {
        public const int S = ID.WEAPON;
        public const int A = ID.ARMOR;
        public const int B = ID.ACCESSORY;
    }
}
