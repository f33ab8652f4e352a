/*
 * A ScriptableObject of sprite lists and rarity colours, loaded from Resources and cached on the
 * first read of instance. Most lookups scan a list for a sprite whose name equals the given
 * string, and the string constants here are those sprite names. Index lookups, star-row builders
 * and rarity-to-colour switches complete it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense {

	[CreateAssetMenu(menuName = "Idle Defense/Create Sprites Collection")]
	public class SpritesCollection : ScriptableObject {

		// Image Key-Value
		public const string ICON_GEM_BIG = "iconGemBig";
		public const string ICON_GOLD_BIG = "iconGoldBig";
		public const string ICON_RUNE_BIG = "iconFood";
		public const string ICON_CHEST_WOODEN = "iconChestWooden";
		public const string ICON_CHEST_GOLDEN = "iconChestGolden";
		public const string ICON_CHEST_SILVER = "iconChestSilver";
		public const string ICON_RARE_CARD = "reward_rare_card";
		public const string ICON_EPIC_CARD = "reward_epic_card";
		public const string ICON_NORMAL_CARD = "reward_normal_card";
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
		public const string ICON_WING_CLOCK 		= "iconQuickAscension";
		public const string ICON_OFFLINE_RUN		= "icon_OfflineRun";
		public const string ICON_LOCK_REWARD 		= "iconLockReward";
		public const string ICON_CHEST_ITEM			= "iconChestItem";
		public const string ICON_GOLD				= "iconGold";
		public const string ICON_GEM				= "iconGem";
		public const string ICON_RUNE				= "iconFood";
		public const string ICON_GOLD_SMALL 		= "iconGoldSmall";
		public const string ICON_GEM_SMALL			= "iconGemSmall";
		public const string ICON_RUNE_SMALL			= "iconFoodSmall";
		public const string ICON_ITEM 				= "reward_item";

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
		/// ICON_ACHIE_ is a format string whose {0} takes the achievement index: formatting 3 gives
		/// "iconAchievement3", the same value as ICON_ACHIE_3.
		/// </summary>
		public const string ICON_ACHIE_ 			= "iconAchievement{0}";
		public const string ICON_ACHIE_0			= "iconAchievement0";
		public const string ICON_ACHIE_1 			= "iconAchievement1";
		public const string ICON_ACHIE_2 			= "iconAchievement2";
		public const string ICON_ACHIE_3 			= "iconAchievement3";
		public const string ICON_ACHIE_4 			= "iconAchievement4";
		public const string ICON_ACHIE_5	 		= "iconAchievement5";
		public const string ICON_DAILY_QUEST_0 		= "iconDailyquest0"; 
		public const string ICON_DAILY_QUEST_1 		= "iconDailyquest1";
		public const string ICON_MILESTONE_0 		= "iconMilestone0";
		public const string ICON_MILESTONE_1 		= "iconMilestone1";
		public const string BTN_PINK_SMALL			= "btnPinkSmall";
		public const string ICON_CRYSTAL_SMALL		= "iconEmeraldSmall";
		public const string ICON_BONUS_X21_GOLD 	= "iconX2Gold1Hour";
		public const string ICON_BONUS_X28_GOLD 	= "iconX2Gold8Hours";
		public const string ICON_SOLO_BOSS			= "boss1Avatar";
		public const string ICON_WORLD_BOSS			= "boss2Avatar";
		public const string ICON_PIGGY_BANK			= "iconPiggyBank";
		public const string ICON_RANK_1				= "iconRankTop1"; 
		public const string ICON_RANK_2				= "iconRankTop2";
		public const string ICON_RANK_3				= "iconRankTop3";

		/// <summary>
		/// Indexed by star value minus one in GetStarSprite, so entry 0 is the one-star sprite.
		/// </summary>
		public List<Sprite> starRanksSprite;

		/// <summary>
		/// Text and outline colours are chosen by artifact rarity: 0 normal, 1 rare, 2 epic. Any
		/// other value, including negatives, gets the myth colours.
		/// </summary>
		public Color textColorNormal;
		public Color textColorRare;
		public Color textColorEpic;
		public Color textColorMyth;

		public Color outlineColorNormal;
		public Color outlineColorRare;
		public Color outlineColorEpic;
		public Color outlineColorMyth;


		//====================================
		// Instance
		//=====================================
		private static SpritesCollection mInstance;
		/// <summary>
		/// Same lazy load as PrefabCollection: a missing asset leaves the cache null, and the load
		/// is tried again on the next read.
		/// </summary>
		public static SpritesCollection instance {
			get {
				if (mInstance == null){
					mInstance = Resources.Load<SpritesCollection> ("Collections/SpritesCollection");
				}
				return mInstance;		
			}
		}

		//============================================
		// Member
		//============================================
		public List<Sprite> alliesBW = new List<Sprite>();
		public List<Sprite> alliesColor = new List<Sprite>();
		public List<Sprite> artifactIcons = new List<Sprite>();
		public List<Sprite> itemIcons = new List<Sprite>();
		public List<Sprite> skillIcons = new List<Sprite>();
		public List<Sprite> powerupIcons = new List<Sprite>();
		public List<Sprite> otherSprites = new List<Sprite>();
		public List<Sprite> rewardIcons = new List<Sprite>();
		public List<Sprite> artifactRarityBg = new List<Sprite>();
		public List<Sprite> ranksSprite = new List<Sprite>();
		public List<Sprite> skinIcons = new List<Sprite>();

		//=============================================
		// Function
		//=============================================
		/// <summary>
		/// pIsBW picks the black-and-white list, whose sprites bear the names of the coloured ones.
		/// </summary>
		public Sprite GetAllyIcon (int pIndex, bool pIsBW = false) {
			// The index overload has no range check, so an index past either list's Count throws.
			return pIsBW ? alliesBW [pIndex] : alliesColor [pIndex];
		}

		public Sprite GetAllyIcon (string pName, bool pIsBW = false) {
			return GetImage (pIsBW ? alliesBW : alliesColor, pName);
		}

		public Sprite GetArtifactIcon (string pName) {
			return GetImage (artifactIcons, pName);
		}

		public Sprite GetItemIcon (string pName) {
			return GetImage (itemIcons, pName);
		}

		public Sprite GetSkillIcon (string pName) {
			return GetImage (skillIcons, pName);
		}

		public Sprite GetPowerUpIcon (string pName) {
			return GetImage (powerupIcons, pName);
		}

		public Sprite GetCommonIcon (string pName) {
			return GetImage (otherSprites, pName);
		}

		public Sprite GetRewardIcon (string pName) {
			var icon = GetImage (rewardIcons, pName);
			// Rewards fall back to otherSprites. A name found in neither list logs "Lost image"
			// twice and returns null.
			if (icon == null) {
				icon = GetCommonIcon (pName);
			}
			return icon;
		}

		public Sprite GetOtherIcon (string pName) {
			return GetCommonIcon (pName);
		}

		public Sprite GetSkinIcon (string pName) {
			return GetImage (skinIcons, pName);
		}

		private Sprite GetImage (List<Sprite> pList, string pName) {
			// A linear scan that skips null entries and returns the first sprite whose name
			// matches exactly. A miss logs "Lost image" plus the name and returns null, so callers
			// must handle null.
			for (int i = 0; i < pList.Count; ++i) {
				if (pList [i] != null && pName == pList [i].name) {
					return pList [i];
				}
			}
			Debug.Log ("Lost image " + pName);
			return null;
		}

		public Sprite GetArtifactRarityBgIcon (int pRarity) {
			// Rarity outside 0..Count-1 returns null instead of throwing.
			if (pRarity >= 0 && pRarity < artifactRarityBg.Count) {
				return artifactRarityBg [pRarity];
			}
			return null;
		}

		public Sprite GetStarSprite (int pValue) {
			// The star value is clamped into the list: 0 or less gives the first sprite, and with
			// 5 sprites a value of 7 gives index 4. With an empty list the index becomes -1 and
			// the access throws.
			int index = pValue - 1;
			if (index < 0) { index = 0; }
			if (index >= starRanksSprite.Count) {
				index = starRanksSprite.Count - 1;
			}
			return starRanksSprite [index];
		}

		public static void PopulateStars15 (List<Image> stars, int pNumberStar, HorizontalLayoutGroup starsGrid) {
			// For each value from formatStar, a value above 0 adds one image that shows that
			// value's star sprite, and zeros add nothing. stars[0] is read after Free as the
			// template, so the list must still have an element there.
			var values = StarViewer.formatStar (pNumberStar);
			stars.Free ();
			for (int i = 0; i < values.Length; ++i) {
				int star = values [i];
				if (star > 0) {
					var imgStar = stars.Obtain (stars [0].gameObject, starsGrid.transform);
					imgStar.sprite = SpritesCollection.instance.GetStarSprite (star);
					imgStar.SetActive (true);
				}
			}
		}

		public static void PopulateStars15 (List<SpriteRenderer> stars, int pNumberStar, Transform starsGrid, float scale) {
			var values = StarViewer.formatStar (pNumberStar);
			stars.Free ();
			for (int i = 0; i < values.Length; ++i) {
				int star = values [i];
				if (star > 0) {
					// Same as the Image version, except that the parent is a plain Transform and
					// each star is scaled uniformly by scale.
					var imgStar = stars.Obtain (stars [0].gameObject, starsGrid);
					imgStar.sprite = SpritesCollection.instance.GetStarSprite (star);
					imgStar.SetActive (true);
					imgStar.transform.localScale = Vector3.one * scale;
				}
			}
		}

		internal Sprite GetRankSprite (string pName) {
			return GetImage (ranksSprite, pName);
		}

		internal Color GetTxtArtifactColor (int pRarity) {
			// A rarity of 3 or higher, or a negative rarity, takes the myth colour, the same as in
			// the outline variant below.
			switch (pRarity) {
			case 0:
				return textColorNormal;
			case 1:
				return textColorRare;
			case 2:
				return textColorEpic;
			default:
				return textColorMyth;
			}
		}

		internal Color GetTxtOutlineArtifactColor (int pRarity) {
			switch (pRarity) {
			case 0:
				return outlineColorNormal;
			case 1:
				return outlineColorRare;
			case 2:
				return outlineColorEpic;
			default:
				return outlineColorMyth;
			}
		}
	}
}
