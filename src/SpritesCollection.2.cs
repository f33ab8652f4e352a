/*
 * Holds the game's sprite lists in one ScriptableObject asset, loaded lazily from Resources, and
 * looks sprites up by name or by index. The string constants are sprite names that callers pass to
 * the name lookups. Most getters hand one of the lists to a single linear name search, and reward
 * lookups fall back to the general sprite list. Two static helpers build star rows for UI Images
 * or SpriteRenderers: they turn a star count into per-slot values and map each value to a sprite
 * from the clamped star list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using IdleDefense;

[CreateAssetMenu(menuName = "Idle Defense/Create Sprites Collection")]
public class SpritesCollection : ScriptableObject
{
    //key for icon

	public const string ICON_GEM_BIG = "iconGemBig";
	public const string ICON_GOLD_BIG = "iconGoldBig";
    public const string ICON_RUNE_BIG = "iconFood";

    //keys for chest

    public const string ICON_CHEST_WOODEN = "iconChestWooden";
    public const string ICON_CHEST_GOLDEN = "iconChestGolden";
    public const string ICON_CHEST_SILVER = "iconChestSilver";
    public const string ICON_RARE_CARD = "reward_rare_card";
    public const string ICON_EPIC_CARD = "reward_epic_card";
    public const string ICON_NORMAL_CARD = "reward_normal_card";

    //lucky card spin

	public const string ICON_LUCKY_SPIN = "iconLuckySpin";
    public const string ICON_POWER_UP_AUTO_SKILL = "auto_skill";
    public const string ICON_POWER_UP_DMG = "strength";
    public const string ICON_POWER_UP_GOLD = "offline_gold";
    public const string ICON_POWER_UP_SPEED = "speed_up";

    public const string ICON_BOSS_MODE = "iconUnlockBossMode";
    public const string ICON_ARTIFACT_SLOT = "iconPlusSlot";
    public const string ICON_TICKET_SOLO_BOSS = "iconTicketBig1";
    public const string ICON_TICKET_WORLD_BOSS = "iconTicketMed";
	public const string ICON_CRYSTAL = "iconEmerald";
	public const string ICON_WING_CLOCK = "iconQuickAscension";
	public const string ICON_OFFLINE_RUN = "icon_OfflineRun";
	public const string ICON_LOCK_REWARD = "iconLockReward";
	public const string ICON_CHEST_ITEM = "iconChestItem";
	public const string ICON_GOLD = "iconGold";
	public const string ICON_GEM = "iconGem";
	public const string ICON_RUNE = "iconFood";
	public const string ICON_GOLD_SMALL = "iconGoldSmall";
	public const string ICON_GEM_SMALL = "iconGemSmall";
	public const string ICON_RUNE_SMALL = "iconFoodSmall";
	public const string ICON_ITEM = "reward_item";

	public const string BTN_PURPLE_MEDIUM = "btnPurpleMedium2";
	public const string BTN_GREEN_MEDIUM = "btnGreenMedium2";
	public const string BTN_GREY_MEDIUM = "btnPurpleMedium2Disable";
	public const string BTN_GREEN_SMALL = "btnGreenSmall";
	public const string BTN_GREY_SMALL = "btnGreenSmallDisable";
	public const string BTN_GREEN_BIG = "btnGreenBig";
	public const string BTN_GREY_BIG = "btnGreenBigDisable";
    public const string BTN_PURPLE_BIG = "btnPurpleExtra";
	public const string ICON_BLANK_SQUARE = "square32";
		
	public const string ICON_LOCKED_CARD = "BgLock";
	public const string BTN_GREEN_SQUARE = "btnGreenSquare";
	public const string BTN_GREY_SQUARE = "btnGreenSquareDisable";
    /// <summary>
    /// Format pattern rather than a key: formatting it with 3 gives the same string as
    /// ICON_ACHIE_3.
    /// </summary>
    public const string ICON_ACHIE_ = "iconAchievement{0}";
    public const string ICON_ACHIE_0 = "iconAchievement0";
    public const string ICON_ACHIE_1 = "iconAchievement1";
    public const string ICON_ACHIE_2 = "iconAchievement2";
    public const string ICON_ACHIE_3 = "iconAchievement3";
    public const string ICON_ACHIE_4 = "iconAchievement4";
    public const string ICON_ACHIE_5 = "iconAchievement5";
    public const string ICON_DAILY_QUEST_0 = "iconDailyquest0";
    public const string ICON_DAILY_QUEST_1 = "iconDailyquest1";
    public const string ICON_MILESTONE_0 = "iconMilestone0";
    public const string ICON_MILESTONE_1 = "iconMilestone1";

	public const string BTN_PINK_SMALL = "btnPinkSmall";

	public const string ICON_CRYSTAL_SMALL = "iconEmeraldSmall";
	public const string ICON_BONUS_X21_GOLD = "iconX2Gold1Hour";
	public const string ICON_BONUS_X28_GOLD = "iconX2Gold8Hours";
	public const string ICON_SOLO_BOSS = "boss1Avatar";
	public const string ICON_WORLD_BOSS = "boss2Avatar";
	public const string ICON_PIGGY_BANK = "iconPiggyBank";
	public const string ICON_RANK_1 = "iconRankTop1";
	public const string ICON_RANK_2 = "iconRankTop2";
	public const string ICON_RANK_3 = "iconRankTop3";

	/// <summary>
	/// Cached asset, set the first time instance is read.
	/// </summary>
	static SpritesCollection mInstance;

	/// <summary>
	/// The asset is loaded from the Resources path only while the cache is null. If the asset is
	/// missing, Resources.Load returns null and every later access tries the load again.
	/// </summary>
	public static SpritesCollection instance {
		get { 
			if (mInstance == null) {
				mInstance = Resources.Load<SpritesCollection> ("Collections/SpritesCollection");
			}
			return mInstance;
		}
	}

	/// <summary>
	/// Entries are matched by each sprite's asset name, so sprites must be named exactly like the
	/// key constants or the strings callers pass.
	/// </summary>
	public List<Sprite> alliesBW = new List<Sprite> ();
	public List<Sprite> alliesColor = new List<Sprite> ();
	public List<Sprite> artifactIcons = new List<Sprite> ();
	public List<Sprite> itemIcons = new List<Sprite> ();
	public List<Sprite> skillIcons = new List<Sprite> ();
	public List<Sprite> powerupIcons = new List<Sprite> ();
	public List<Sprite> otherSprites = new List<Sprite> ();
	public List<Sprite> rewardIcons = new List<Sprite> ();
	public List<Sprite> artifactRarityBg = new List<Sprite> ();
	public List<Sprite> starRanksSprite;
    public List<Sprite> ranksSprite = new List<Sprite>();

    public Sprite GetAllyIcon(string pName, bool pIsBW = false)
	{
		if (pIsBW) {
			return GetImage (alliesBW, pName);
		} else {
			return GetImage (alliesColor, pName);
		}
	}

	/// <summary>
	/// This index overload does no bounds check, so an index outside the chosen list throws instead
	/// of returning null.
	/// </summary>
	public Sprite GetAllyIcon(int pIndex, bool pIsBW = false)
	{
		if (pIsBW) {
			return alliesBW [pIndex];
		} else {
			return alliesColor [pIndex];
		}
	}

	public Sprite GetArtifactIcon(string pName)
	{
		return GetImage (artifactIcons, pName);
	}

	public Sprite GetItemIcon(string pName)
	{
		return GetImage (itemIcons, pName);
	}

	public Sprite GetSkillIcon(string pName)
	{
		return GetImage (skillIcons, pName);
	}

    public Sprite GetPowerUpIcon(string pName)
	{
		return GetImage (powerupIcons, pName);
	}

	public Sprite GetOtherIcon(string pName)
	{
		return GetImage (otherSprites, pName);
	}

	/// <summary>
	/// Searches rewardIcons first and then otherSprites, so a sprite that exists only in
	/// otherSprites is still found. The miss in rewardIcons is still logged by GetImage.
	/// </summary>
	public Sprite GetRewardIcon(string pName)
	{
		Sprite result = GetImage (rewardIcons, pName);
		if (result == null) {
			result = GetOtherIcon(pName);
		}
		return result;
	}

    internal Sprite GetRankSprite(string pName)
    {
        return GetImage(ranksSprite, pName);
    }

    //private
	Sprite GetImage(List<Sprite> pList, string pName)
	{
		for (int i = 0; i < pList.Count; i++) {
			if (pList [i] != null && pName == pList [i].name) {
				return pList [i];
			}
		}

        Debug.Log("Lost image " + pName);
        return null;
	}
		
	/// <summary>
	/// Rarity is a zero-based index into artifactRarityBg. Out-of-range values return null without
	/// logging, unlike the name lookups.
	/// </summary>
	public Sprite GetArtifactRarityBgIcon(int pRarity)
	{
		if (pRarity >= 0 && pRarity < artifactRarityBg.Count) {
			return artifactRarityBg [pRarity];
		}

		return null;
	}

    /// <summary>
    /// Treats pValue as one-based and clamps it into the list. For example, with five sprites, 0
    /// maps to index 0, 3 to index 2 and 9 to index 4. With an empty list the index becomes -1 and
    /// the indexer throws.
    /// </summary>
    public Sprite getStarSprite(int pValue)
    {
        int index = pValue - 1;
        if (index < 0)
        {
            index = 0;
        }
        if (index >= starRanksSprite.Count)
        {
            index = starRanksSprite.Count - 1;
        }

        return starRanksSprite[index];
    }

    /// <summary>
    /// Rebuilds a star row. formatStar turns the count into per-slot byte values, and each nonzero
    /// value gets one Image obtained with stars[0]'s GameObject as the template, its sprite chosen
    /// by getStarSprite. Zero slots produce no star.
    /// </summary>
    public static void populateStars15(List<Image> stars, int pNumberStar, HorizontalLayoutGroup starsGrid)
    {
        byte[] stringFormated = StarViewer.formatStar(pNumberStar);
        stars.free();
        for (int i = 0; i < stringFormated.Length; ++i)
        {
            int value = stringFormated[i];
            if (value > 0)
            {
                Image star = stars.obtain(stars[0].gameObject, starsGrid.transform);
                star.sprite = instance.getStarSprite(value);
                star.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Same as the Image version but for SpriteRenderers under a Transform. It also sets each
    /// star's uniform local scale, so a scale of 0.5 gives (0.5, 0.5, 0.5).
    /// </summary>
    public static void populateStars15(List<SpriteRenderer> stars, int pNumberStar, Transform starsGrid, float scale)
    {
        byte[] stringFormated = StarViewer.formatStar(pNumberStar);
        stars.free();
        for (int i = 0; i < stringFormated.Length; ++i)
        {
            int value = stringFormated[i];
            if (value > 0)
            {
                SpriteRenderer star = stars.obtain(stars[0].gameObject, starsGrid.transform);
                star.sprite = instance.getStarSprite(value);
                star.SetActive(true);
                star.transform.localScale = Vector3.one * scale;
            }
        }
    }
}
