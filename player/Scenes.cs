using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
    /// <summary>
    /// Supplies what the missing scene and prefab files would: the root objects of the loading scene and of "Game",
    /// built with the game's own classes, the references between them, and which serialized fields hold prefabs.
    /// Every other unassigned serialized reference is filled by the engine stand-in with a blank child.
    /// </summary>
    public static class Scenes
    {
        public const string LOADING = "Loading";
        public const string GAME = "Game";

        /// <summary>Fields that hold prefabs besides those whose name says "prefab": the code instantiates them or asks IsPrefab().</summary>
        private static readonly HashSet<string> PREFAB_FIELDS = new HashSet<string>
        {
            "ArtifactScene.artifactView", "ArtifactView.mResetDetail", "ArtifactView.mAttributesStaticPanel", "ArtifactView.artifactRowList",
            "EquipCharacterScene.equipCharacterView", "EquipCharacterView.btnNav", "EquipCharacterView.itemInfoBoard", "EquipCharacterView.characterCard",
            "GameScene.skillRangeView", "GiftsManager.mCourier", "PowerUpTimersHUD.mRootForNonCanvasObj", "BigBossInfo.piggyEffect",
            "TowerController.alliesTowerFx", "TowerController.enemyTowerFx", "TowerController.explosionFx", "StarViewer.firstStar",
        };

        /// <summary>Lists whose first element the code clones as a template: the prefab holds one.</summary>
        private static readonly HashSet<string> TEMPLATE_LISTS = new HashSet<string>
        {
            "AttributesStaticPanel.mInfoLines", "BossIntroductionPanel.mBossesInfo", "BossIntroductionPanel.mWorldBossesInfo",
            "CourierPopup.mDisplayRewards", "DailyRewardPanel.mDailyRewardCards", "ResetDetailPopup.mResetNotes",
            "PackRewardShow.mImgIcons", "SoloBossInfoShow.mImgRewardIcons", "SpecialPackPopup.mRewardsShow", "txtDescriptions",
            "CurrencyView.mTxtGoldFXs", "CurrencyView.mTxtGemFXs",
            // The artifact star rows (SpritesCollection.PopulateStars15 clones stars[0]).
            "PurchaseArtifactPopup.mStars", "ArtifactCard.stars", "RerollArtifactPopup.mImgStars1", "RerollArtifactPopup.mImgStars2",
            "ChestRewardPopup.mRewardCards", "SkinManagerPanel.mSkinItems", "WorldBossFightEndPopup.mRewardsIcon",
            "LeaderboardRewardLine.mImgRewardIcons",
        };

        /// <summary>The row that the item template of these scroll views is: the leaderboard's rows read their panel by index.</summary>
        private static readonly Dictionary<string, Type> SCROLL_ROWS = new Dictionary<string, Type>
        {
            { "LeaderboardPanel.mPlayerScrollView", typeof(IdleDefense.LeaderboardPlayerInfo) },
            { "LeaderboardPanel.mRewardSCrollView", typeof(IdleDefense.LeaderboardRewardLine) },
        };

        /// <summary>Lists the prefab fills with a fixed number of entries.</summary>
        private static readonly Dictionary<string, int> LIST_LENGTHS = new Dictionary<string, int>
        {
            // The gem, consumable and equipment groups of a limited pack; five rating stars; a bar colour per stage of a group of five.
            { "LimitedPackShow.mRewardsShow", 3 }, { "ReviewRequestPopup.mReviewStars", 5 }, { "BigBossHp.hpFrames", 5 },
        };

        /// <summary>Objects that sit in a holder of their own: the code shows and hides their parent.</summary>
        private static readonly HashSet<string> HELD_FIELDS = new HashSet<string>
        {
            "GameUI.btnRecommendAd", "ChestRewardPopup.mImgSkillIcon", "PurchaseCharacterPopup.mImgSkillIcon", "LimitedPackShow.mTxtFakePrice",
            "LimitedPackShow.mImgMainRewardIcon", "BasicPackShow.mTxtFakePrice", "BasicPackPopup.mTxtFakePrice", "ObjectiveProgress.mTxtRewardCurrency",
            "OfflineGoldPopup.mTxtGemValue", "PiggyInfo.txtLevel",
            "ResetDetailPopup.mBtnResetWithCost", "AdventureInfoNote.mTxtDescription",
            "SkinItem.mTxtPrice", "SkinManagerPanel.mTxtSkinCost",
        };

        /// <summary>Objects that carry an EventTrigger sending pointer events (by type name) to methods of the field's owner.</summary>
        private static readonly Dictionary<string, string[]> EVENT_TRIGGERS = new Dictionary<string, string[]>
        {
            { "AlliesSlot.upgradeButton", new[] { "PointerDown", "onUpgradePointerDown", "PointerUp", "onUpgradePointerUp" } },
            { "AlliesSlot.skillButton", new[] { "PointerDown", "onSkillPointerDown", "PointerUp", "onSkillPointerUp", "PointerExit", "onSkillPointerExit" } },
            // The review stars send their own pointer events to themselves.
            { "ReviewRequestPopup.mReviewStars", new[] { "PointerEnter", "onPointerEnter", "PointerClick", "onPoiterClick" } },
        };

        /// <summary>Components that sit on the object behind another field of the same owner (animation events reach only the animator's object).</summary>
        private static readonly Dictionary<string, string> SHARED_OBJECTS = new Dictionary<string, string>
        {
            { "StageTransitionFXController.fxListener", "animator" },
            // The tutorial arrow's animator plays on the arrow.
            { "TutorialUI.arrowAnimator", "tutArrow" },
        };

        /// <summary>
        /// The controllers of the scene's animators: per state its clip length, the state after it, the bool that leads into it and the
        /// clip's events. The stage transition closes the view (on a reset or a new world), reports there, then opens it and reports the end.
        /// </summary>
        private static readonly Dictionary<string, Engine.AnimatorState[]> ANIMATORS = new Dictionary<string, Engine.AnimatorState[]>
        {
            { "StageTransitionFXController.animator", new[] {
                new Engine.AnimatorState { name = "idle" },
                new Engine.AnimatorState { name = "newWorldTransition", length = 1f, eventTimes = new[] { 1f }, eventMethods = new[] { "onNewWorldAnimEnd" } },
                new Engine.AnimatorState { name = "closeSceneOnReset", when = "closeSceneOnReset", length = 1f, next = "newWorldTransition", eventTimes = new[] { 1f }, eventMethods = new[] { "onNewWorldStart" } },
                new Engine.AnimatorState { name = "endWorld", when = "endWorld", length = 1f, next = "newWorldTransition", eventTimes = new[] { 1f }, eventMethods = new[] { "onNewWorldStart" } },
            } },
        };

        /// <summary>Components that objects behind these fields carry besides the field's own type.</summary>
        private static readonly Dictionary<string, Type[]> EXTRA_COMPONENTS = new Dictionary<string, Type[]>
        {
            { "ArtifactView.mImgResetButton", new[] { typeof(UnityEngine.UI.Outline) } },
            { "RewardPopup.mTxtRewardAmount", new[] { typeof(UnityEngine.UI.Outline) } },
            { "ObjectiveProgress.mBtnClaim", new[] { typeof(UnityEngine.UI.Outline) } },
            { "AttributesStaticPanel.mEmptyLine", new[] { typeof(UnityEngine.UI.Image) } },
            { "ChallengeTimeOutPopup.rewardFrame", new[] { typeof(UnityEngine.UI.Image) } },
            { "StarViewer.firstStar", new[] { typeof(UnityEngine.UI.Image) } },
            { "AlliesSlot.milestoneProgress", new[] { typeof(UnityEngine.UI.Image) } },
            { "AlliesSlot.progressTransform", new[] { typeof(UnityEngine.UI.Image) } },
            { "SoloBossInfoShow.mRewardBarRt", new[] { typeof(UnityEngine.UI.Image) } },
            { "CardInfoView.rankText", new[] { typeof(UnityEngine.UI.Outline) } },
            { "CharacterCard.rarityText", new[] { typeof(UnityEngine.UI.Outline) } },
            { "ReviewRequestPopup.mReviewStars", new[] { typeof(UnityEngine.UI.Image) } },
            { "NewItemNotificationPanel.mUIRootPrefab", new[] { typeof(UnityEngine.UI.Button) } },
            { "GiftsManager.mCourierEggPrefab", new[] { typeof(IdleDefense.CourierEgg) } },
            { "CasinoPanel.mItemPrefab", new[] { typeof(IdleDefense.CasinoItem) } },
            // The intro's skip button shows its "Skip" label itself (IntroManager.fadeInOutButtonSkip fades it).
            { "IntroManager.mBtnSkip", new[] { typeof(UnityEngine.UI.Text) } },
            // The slots' hub and the upgrade/skill toggle are the battle screen's HUD: they sit on a canvas, not in the world the camera moves over.
            { "GameScene.upgradeButtonHub", new[] { typeof(Canvas) } }, { "GameScene.buttonToggleSpellAllies", new[] { typeof(Canvas) } },
            // Components whose objects carry an Image, wherever they stand.
            { "ArtifactCard", new[] { typeof(UnityEngine.UI.Image) } },
        };

        /// <summary>Children that the scene's objects behind these fields hold: the code fetches them by position.</summary>
        private static readonly Dictionary<string, string> CHILDREN = new Dictionary<string, string>
        {
            // The misc grid's last row is the cross-promotion item (StorePanel.iEInitialize).
            { "StorePanel.mMicsGrid", "IdleDefense.CrossAppItem" },
            // Tab and button backgrounds hold their label.
            { "TabButton.background", "UnityEngine.UI.Text" },
            // The challenge button's first child is the icon of the mode it switches to (GameManager.startGame).
            { "GameUI.btnChallengePanel", "UnityEngine.UI.Image" },
            // The time-out popup's frame holds its reward ribbon.
            { "ChallengeTimeOutPopup.rewardFrame", "UnityEngine.UI.Image" },
        };

        /// <summary>A child with children of its own that the object behind these fields holds: the child's component, then its children's.</summary>
        private static readonly Dictionary<string, string[]> NESTED_CHILDREN = new Dictionary<string, string[]>
        {
            // The time-out popup's reward slot, cloned per reward: it plays its appear animation and shows the icon and the amount.
            { "ChallengeTimeOutPopup.rewardList", new[] { "UnityEngine.Animator", "UnityEngine.UI.Image", "UnityEngine.UI.Text" } },
        };

        /// <summary>A child the scene's object holds: count copies, each with these components (UI or game class names) and children.</summary>
        private sealed class Child
        {
            public int count = 1;
            public string[] components = new string[0];
            public Child[] children = new Child[0];
        }

        private static Child child(int pCount, string pComponents, params Child[] pChildren)
        {
            return new Child { count = pCount, components = pComponents.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), children = pChildren };
        }

        /// <summary>Children, with their own components and children, that the objects behind these fields hold: the code fetches them by position.</summary>
        private static readonly Dictionary<string, Child[]> HIERARCHIES = new Dictionary<string, Child[]>
        {
            // The five places of the team's equip slots (EquipCharacterView.create).
            { "EquipCharacterView.equipSlotsRoot", new[] { child(5, "") } },
            // The item board: weapon, armour and accessory icons with their pieces label; one row of name, current and next value
            // (cloned for more); each tab toggle holds its off look and a holder of its on look.
            { "ItemInfoBoard.itemSlot", new[] { child(3, "Image Button", child(1, "Text")) } },
            { "ItemInfoBoard.tInfoHub", new[] { child(1, "", child(3, "Text")) } },
            { "ItemInfoBoard.bLevelUpTab", new[] { child(1, "Image"), child(1, "", child(1, "Image")) } },
            { "ItemInfoBoard.bRankUpTab", new[] { child(1, "Image"), child(1, "", child(1, "Image")) } },
        };

        /// <summary>Components that objects behind fields of a [Serializable] value carry, by "Owner.valueField.field".</summary>
        private static readonly Dictionary<string, string> VALUE_COMPONENTS = new Dictionary<string, string>
        {
            // The Credits sub-panel scrolls its credits (SettingPanel.btnCredit_Pressed shows it).
            { "SettingPanel.mCreditPanel.content", "IdleDefense.CreditSubPanel" },
        };

        /// <summary>
        /// Objects that sit under the object behind another field of the same owner, by "Owner.parentField" ("value.field" reaches
        /// into a [Serializable] value, a list names its first entry, a held field its holder): the code shows and hides them with it.
        /// </summary>
        private static readonly Dictionary<string, string[]> PARENTS = new Dictionary<string, string[]>
        {
            // The tutorial's board, message, focus and arrow go when a step hides the input blocker (setSceneVisible).
            { "TutorialUI.blockInputLayer", new[] { "focusFX", "messageBoard", "tutArrow" } }, { "TutorialUI.messageBoard", new[] { "message" } },
            // A milestone row not reached hides its bar (ObjectiveProgress.setData), and the fill and progress text on it; a finished row
            // hides the bar as the fill's parent.
            { "ObjectiveProgress.mProcessBar", new[] { "mImgProgressValue", "mTxtProgress" } },
            // The chest's hero box holds what only a hero reward sets (ChestRewardPopup.showReward hides the box for any other card).
            { "ChestRewardPopup.mHeroInfoBox", new[] { "mTxtRewardName", "mTxtBarValue", "mImgProcessBorder", "mImgProcessValue", "mTxtProcessValue",
                "mCharacterShow" } },
            // A rank-up's texts and new skill show with the character (ChestRewardPopup.iEProcessRewardHero), in the hero
            // popup in place of the description (PurchaseCharacterPopup.iEPlayRankUpFX).
            { "ChestRewardPopup.mCharacterShow", new[] { "mTxtRankUpHP", "mTxtRankUpAtk", "mImgSkillIcon" } },
            { "PurchaseCharacterPopup.mRankUpInfo", new[] { "mTxtRankUpHP", "mTxtRankUpAtk", "mImgSkillIcon" } },
            // The courier popup offers watch and ignore for a video gift, confirm for another (CourierPopup.setShow).
            { "CourierPopup.mWatchAdsOption", new[] { "mBtnWatchAds", "mBtnIgnoreAds" } }, { "CourierPopup.mSimpleOption", new[] { "mBtnConfirm" } },
            // The artifact remake's cards show, move and hide with their parts (RerollArtifactPopup.onDidShow, selectItem).
            { "RerollArtifactPopup.mItem1", new[] { "mStarsGroup1", "mStarsGrid1", "mImgIconBg1", "mImgIcon1", "mTxtName1", "mTxtDescription1", "mBtnSelect1" } },
            { "RerollArtifactPopup.mItem2", new[] { "mStarsGroup2", "mStarsGrid2", "mImgIconBg2", "mImgIcon2", "mTxtName2", "mTxtDescription2", "mBtnSelect2" } },
            // The check-in's claim card goes after the claim with its texts, icon and button (DailyRewardPanel.DisableClaimCard).
            { "DailyRewardPanel.mClaimCardShow", new[] { "mClaimCard.txtDay", "mClaimCard.txtAmount", "mClaimCard.imgRewardIcon", "mClaimCard.btnClaim" } },
            // Values shown only with their holder: the gold pack's value, a result's rewards, a myth artifact's rank.
            { "PowerUpInfoPopup.mValue", new[] { "mTxtValue", "mImgValue" } }, { "WorldBossFightEndPopup.mRewardsShow", new[] { "mRewardsGrid" } },
            { "PurchaseArtifactPopup.mMythRankShow", new[] { "mTxtMythRank" } },
            // Template lists' blank entries sit where the code obtains their clones: the boss rewards' grid, the artifact stars' grid,
            // the silo block that PiggyInfo.active switches.
            { "WorldBossFightEndPopup.mRewardsGrid", new[] { "mRewardsIcon" } }, { "PurchaseArtifactPopup.mStarsGrid", new[] { "mStars" } },
            { "PiggyDealPopup.mLevel1Info.txtLevel", new[] { "mLevel1Info.txtDescriptions" } },
            { "PiggyDealPopup.mLevel2Info.txtLevel", new[] { "mLevel2Info.txtDescriptions" } },
            // Prices, levels and values inside the box, button or holder that the code switches.
            { "PiggyDealPopup.mBtnBuy", new[] { "mTxtPrice" } }, { "ObjectiveProgress.mTxtRewardCurrency", new[] { "mImgRewardCurrency" } },
            { "ShopItemCard.mItemLevel", new[] { "mTxtItemLevel" } }, { "StorePanel.mSkinsBox", new[] { "mTxtEventCountdown", "mSkinsGrid" } },
            { "PurchaseCharacterPopup.mBtnOption1", new[] { "mTxtOption1", "mTxtOption1Price" } },
            { "PurchaseCharacterPopup.mBtnOption2", new[] { "mTxtOption2", "mTxtOption2Price" } },
            { "ResetDetailPopup.mBtnResetWithCost", new[] { "mTxtPrice", "mTxtOptionDescription" } }, { "CharacterCard.levelHub", new[] { "levelText" } },
            { "ItemInfoBoard.bLevelUp", new[] { "tLevelUpPrice" } }, { "ItemInfoBoard.bRankUp", new[] { "tRankUpPrice" } },
            { "CasinoPanel.mPriceBox", new[] { "mTxtPrice", "mImgCurrencyIcon" } },
            // An artifact card's buy hub holds its button and background, the button its cost; the myth rank shows with its box.
            { "ArtifactCard.buyNewHub", new[] { "buttonBuy", "background" } },
            { "ArtifactCard.buttonBuy", new[] { "costText", "currencyIcon", "buttonImage", "costTextOutline" } },
            { "ArtifactCard.mythRankShow", new[] { "txtMythRank" } },
            // The boss bar: a solo boss's health, a world boss's damage (BigBossHp.startGame shows one of the two).
            { "BigBossHp.hpShow", new[] { "bigBossHpProgress", "bigBossHpBloom", "bigBossStage", "bigBossHpStage", "bigBossHpBackground", "bossHeartAnimation" } },
            { "BigBossHp.dmgShow", new[] { "txtSessionDmgReceived" } },
            // The hero show-off's model shows and hides with its backdrop (CanvasFX.HideShowOffCharacter switches only the image).
            { "CanvasFX.mImgShowOffCharacter", new[] { "mShowOffCharacterModel" } },
            // The question popup's answer labels are its buttons' (showOnlySelectAnswer hides one button).
            { "QuestionPopup.mBtnYes", new[] { "mTxtYes" } }, { "QuestionPopup.mBtnNo", new[] { "mTxtNo" } },
            // The settings screens: each sub-panel's content holds its controls (SettingPanel.PushPanel shows one at a time).
            { "SettingPanel.mOptionsPanel.content", new[] { "mToggleMusic", "mToggleSound", "mToggleNotification", "mBtnCloudSave", "mBtnLanguage",
                "mBtnAchievement", "mBtnLeaderboard", "mBtnFacebook", "mBtnCommunity", "mBtnGiftCode", "mBtnCredit", "mBtnFeedback" } },
            { "SettingPanel.mGiftCodePanel.content", new[] { "mBtnConfimCode", "mFieldCode", "mTxtCodeMessage", "mBtnPasteCode" } },
            { "SettingPanel.mRestorePanel.content", new[] { "mTxtPlayerName", "mTxtSyncTime", "mTxtHighestStage", "mTxtCurrentStage", "mTxtResetTime",
                "mBtnRestore", "mBtnBackUp" } },
        };

        /// <summary>Fields a prefab leaves unset: the team's list card (also cloned into the team places) has no item slots; only the big card's open the item board.</summary>
        private static readonly Dictionary<string, string[]> UNSET = new Dictionary<string, string[]>
        {
            { "EquipCharacterView.characterCard", new[] { "weaponSlot", "armorSlot", "accessorySlot" } },
        };

        /// <summary>The collections Resources holds, by type: the asset a field of that type refers to.</summary>
        private static readonly Dictionary<string, string> COLLECTIONS = new Dictionary<string, string>
        {
            { "PrefabCollection", "Collections/PrefabsCollection" }, { "SpritesCollection", "Collections/SpritesCollection" },
            { "SoundsCollection", "Collections/SoundsCollection" }, { "AssetsCollection", "Collections/AssetsCollection" },
        };

        /// <summary>Scene objects and prefabs that start inactive: the code shows them when it needs them.</summary>
        private static readonly HashSet<string> INACTIVE = new HashSet<string>
        {
            // The intro overlay stops game time while it is on; playNewWorldIntro switches it on.
            "SuperUI.introManager",
            // The processing layer and the question popup show only when called (showProcessingLayer, showQuestionPopup).
            "SuperUI.processingLayer", "SuperUI.questionPopup",
            // The store opens from showStorePanel; the artifact scene prefab is made on first access and waits for it (the tutorials poll
            // activeSelf). The team scene is active in its prefab: showEquipCharacterScene refreshes it before it shows it.
            "MenuUI.storePanel", "MenuUI.mArtifactScene",
            // The popup prefabs are saved hidden, so that their OnEnable runs once per show.
            "MenuUI.mPayGemPopup", "MenuUI.mChestDetailPopup", "MenuUI.mChestRewardPopup", "MenuUI.mSelectItemPopup",
            "MenuUI.mPurchaseArtifactPopup", "MenuUI.mRerollArtifactPopup", "MenuUI.mCasinoPanel", "MenuUI.mNewItemNotiPanel",
            "MenuUI.mObjectivePanel", "MenuUI.mOfflineGoldPopup", "MenuUI.mSettingPanel", "MenuUI.mMilestonePopup",
            "MenuUI.mServerNotiPopup", "MenuUI.mRewardPopup", "MenuUI.mCourierPopup", "MenuUI.mDailyRewardPanel",
            "MenuUI.mLikeRequestPopup", "MenuUI.mBossPanel", "MenuUI.mQuitSessionPanel", "MenuUI.mTimeOutScene",
            "MenuUI.mSpecialPackPopup", "MenuUI.mBasicPackPopup", "MenuUI.mReviewPopup", "MenuUI.mPiggyDealPopup",
            "MenuUI.mPowerUpInfoPopup", "MenuUI.mWorldBossFightEndPopup", "MenuUI.mSkinManagerPanel", "MenuUI.mChristmasPopup",
            "MenuUI.mEasterPopup",
            // The crash popup shows only on an exception; the world boss card is a template the boss panel clones.
            "SuperUI.messagePopup", "BossIntroductionPanel.mWorldBossesInfo",
            // The world boss leaderboard shows from showLeaderboard, once the card knows the event its OnEnable loads.
            "BossIntroductionPanel.mLeaderboardPanel",
            // The item boards show when an item slot is tapped (ItemSlot.create); ArtifactView's stats panel when its button is.
            "ItemSlot.itemInfoBoard", "EquipCharacterView.itemInfoBoard", "ArtifactView.mAttributesStaticPanel",
            // The intro's skip button shows for an intro seen before, or once the intro waits (IntroManager.iEPlayIntro).
            "IntroManager.mBtnSkip",
            // The tutorial's skip button: every message hides it (TutorialUI.showMessage, no step lets one skip).
            "TutorialUI.btnSkipTutorial",
            // The tutorial overlay shows when a step starts (TutorialUI.setSceneVisible).
            "TutorialUI.blockInputLayer",
            // The settings' debug menu: nothing shows it.
            "SettingPanel.mDebugMenu",
            // The chest's character show comes with a rank-up.
            "ChestRewardPopup.mCharacterShow",
            // The hero show-off comes with a hero reward or a skin; a limited pack shows only the reward groups it fills.
            "CanvasFX.mImgShowOffCharacter", "LimitedPackShow.mRewardsShow",
        };

        /// <summary>Resets the engine on the data folder, registers the scenes and loads the first one.</summary>
        public static void start(string pDataPath)
        {
            Engine.Reset(pDataPath);
            // The events the missing skeleton files carry, by animation: E20Bullet's "hit" fires "turnout", the intro's
            // "play" fires "wait" then "end"; any other animation one "event" (egg explosion, artifact reveal).
            Spine.SkeletonData.PlaceholderEvents["hit"] = new[] { "turnout" };
            Spine.SkeletonData.PlaceholderEvents["play"] = new[] { "wait", "end" };
            Spine.SkeletonData.PlaceholderEvents["*"] = new[] { "event" };
            // The skins the missing skeleton files hold: those the game's skin data names.
            Spine.SkeletonData.PlaceholderSkins.Clear();
            foreach (IdleDefense.SkinDefinition skin in IdleDefense.JsonHelper.getJsonList<IdleDefense.SkinDefinition>(IdleDefense.ParserUtils.getTextContent("Data/Skins", true)))
                if (!Spine.SkeletonData.PlaceholderSkins.Contains(skin.skinName)) Spine.SkeletonData.PlaceholderSkins.Add(skin.skinName);
            Engine.ExtraComponents = f => EXTRA_COMPONENTS.TryGetValue(f.DeclaringType.Name + "." + f.Name, out Type[] extra)
                || EXTRA_COMPONENTS.TryGetValue(elementType(f.FieldType).Name, out extra) ? extra : Type.EmptyTypes;
            Engine.ExtraChildren = f => CHILDREN.TryGetValue(f.DeclaringType.Name + "." + f.Name, out string child) ? new[] { findType(child) } : Type.EmptyTypes;
            Engine.IsTemplateList = f => TEMPLATE_LISTS.Contains(f.DeclaringType.Name + "." + f.Name) || TEMPLATE_LISTS.Contains(f.Name);
            Engine.ListLength = f => LIST_LENGTHS.TryGetValue(f.DeclaringType.Name + "." + f.Name, out int length) ? length : 0;
            Engine.IsHeld = f => HELD_FIELDS.Contains(f.DeclaringType.Name + "." + f.Name);
            Engine.SharesObjectWith = f => SHARED_OBJECTS.TryGetValue(f.DeclaringType.Name + "." + f.Name, out string other) ? other : null;
            Engine.SetUpBlank = setUpBlank;
            Engine.RegisterScene(LOADING, buildLoading);
            Engine.RegisterScene(GAME, buildGame);
            UnityEngine.SceneManagement.SceneManager.LoadScene(LOADING);
        }

        private static void setUpBlank(object pOwner, FieldInfo pField, UnityEngine.Object pBlank)
        {
            string key = pField.DeclaringType.Name + "." + pField.Name;
            if (pBlank is Animator animator && ANIMATORS.TryGetValue(key, out Engine.AnimatorState[] states)) Engine.SetAnimatorController(animator, states);
            // The game's UI skeletons (intro, chests, tutorials) play on while game time is frozen.
            if (pBlank is Spine.Unity.SkeletonGraphic graphic) graphic.unscaledTime = true;
            // A collection that Resources holds is that asset wherever a field refers to it.
            if (pBlank is ScriptableObject && COLLECTIONS.TryGetValue(pBlank.GetType().Name, out string asset)) pField.SetValue(pOwner, Resources.Load(asset, pBlank.GetType()));
            if (NESTED_CHILDREN.TryGetValue(key, out string[] nested))
            {
                Transform parent = ((Component)pBlank).transform;
                foreach (string typeName in nested)
                {
                    Type type = findType(typeName);
                    GameObject child = new GameObject(type.Name);
                    child.AddComponent<RectTransform>().SetParent(parent, false);
                    child.AddComponent(type);
                    // The first is the child, the rest are its children.
                    if (parent == ((Component)pBlank).transform) parent = child.transform;
                }
            }
            // The courier's path: a right-to-left sweep about a screen wide.
            if (pBlank is LeanTweenPath path && key == "GiftsManager.mTweenPath")
            {
                foreach (float x in new[] { 11f, 7f, 3f, 0f })
                {
                    GameObject node = new GameObject("node");
                    node.transform.SetParent(path.transform, false);
                    node.transform.localPosition = new Vector3(x, 0f, 0f);
                }
            }
            GameObject blankObject = pBlank is GameObject ? (GameObject)pBlank : (pBlank as Component)?.gameObject;
            if (UNSET.TryGetValue(key, out string[] unset))
            {
                foreach (string name in unset)
                {
                    FieldInfo field = pBlank.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    UnityEngine.Object.DestroyImmediate(((Component)field.GetValue(pBlank)).gameObject);
                    field.SetValue(pBlank, null);
                }
            }
            if (blankObject != null && HIERARCHIES.TryGetValue(key, out Child[] children)) addChildren(blankObject.transform, children);
            if (blankObject != null && !(pOwner is Component) && VALUE_COMPONENTS.TryGetValue(valueKey(pOwner, blankObject) + "." + pField.Name, out string extra))
            {
                blankObject.AddComponent(findType(extra));
                Engine.FillBlankReferences(blankObject, isPrefabField);
            }
            if (pBlank is Utilities.Components.OptimizedVerticalScrollView list && SCROLL_ROWS.TryGetValue(key, out Type row)) makeRows(pOwner, list, row);
            if (blankObject != null && INACTIVE.Contains(key)) blankObject.SetActive(false);
            if (pOwner is Component holder) placeUnderParents(holder);
            if (!(pOwner is Component owner) || !EVENT_TRIGGERS.TryGetValue(key, out string[] calls)) return;
            GameObject go = pBlank is GameObject ? (GameObject)pBlank : ((Component)pBlank).gameObject;
            EventTrigger trigger = go.AddComponent<EventTrigger>();
            for (int i = 0; i < calls.Length; i += 2)
            {
                EventTrigger.Entry entry = new EventTrigger.Entry { eventID = (EventTriggerType)Enum.Parse(typeof(EventTriggerType), calls[i]) };
                // A method the blank's own component has goes to it (the review stars), any other to the field's owner.
                Component target = pBlank is Component self && self.GetType().GetMethod(calls[i + 1]) != null ? self : owner;
                Engine.AddPersistentListener(entry.callback, target, calls[i + 1]);
                trigger.triggers.Add(entry);
            }
        }

        private static void addChildren(Transform pParent, Child[] pChildren)
        {
            foreach (Child spec in pChildren)
            {
                for (int i = 0; i < spec.count; i++)
                {
                    GameObject go = new GameObject(spec.components.Length > 0 ? spec.components[0] : "child");
                    go.AddComponent<RectTransform>().SetParent(pParent, false);
                    foreach (string component in spec.components) go.AddComponent(findType("UnityEngine.UI." + component) ?? findType("IdleDefense." + component));
                    addChildren(go.transform, spec.children);
                }
            }
        }

        /// <summary>Moves the owner's objects named in PARENTS (a held one with its holder) under their parent object, once both are there.</summary>
        private static void placeUnderParents(Component pOwner)
        {
            // Entries are named by the type that declares the fields: the owner's own or a base (PurchaseCharacterPopupV2's).
            for (Type type = pOwner.GetType(); type != null; type = type.BaseType)
            {
                string prefix = type.Name + ".";
                foreach (KeyValuePair<string, string[]> entry in PARENTS.Where(e => e.Key.StartsWith(prefix)))
                {
                    Transform parent = transformOf(pOwner, entry.Key.Substring(prefix.Length));
                    foreach (string name in entry.Value)
                    {
                        Transform child = transformOf(pOwner, name);
                        if (child != null && parent != null && child.parent != parent) child.SetParent(parent, false);
                    }
                }
            }
        }

        /// <summary>Makes pList's item template a pRow of pPanel in place of the blank base item.</summary>
        private static void makeRows(object pPanel, Utilities.Components.OptimizedVerticalScrollView pList, Type pRow)
        {
            const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.NonPublic;
            FieldInfo template = pList.GetType().GetField("mItemTemplate", FIELDS);
            Component blank = (Component)template.GetValue(pList);
            Component item = blank.gameObject.AddComponent(pRow);
            pRow.GetField("mLeaderboardPanel", FIELDS).SetValue(item, pPanel);
            Engine.FillBlankReferences(blank.gameObject, isPrefabField);
            template.SetValue(pList, item);
            UnityEngine.Object.DestroyImmediate(blank);
        }

        /// <summary>"Owner.field" of the component above pBlank whose field holds the [Serializable] value pValue.</summary>
        private static string valueKey(object pValue, GameObject pBlank)
        {
            foreach (Component c in pBlank.GetComponentsInParent<Component>(true))
            {
                FieldInfo field = c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(f => f.GetValue(c) == pValue);
                if (field != null) return c.GetType().Name + "." + field.Name;
            }
            return "";
        }

        /// <summary>The object behind a field of pOwner ("value.field" reaches into a [Serializable] value): a list's first entry, a held
        /// field's holder.</summary>
        private static Transform transformOf(Component pOwner, string pField)
        {
            object value = pOwner;
            FieldInfo field = null;
            foreach (string name in pField.Split('.'))
            {
                // A base type's private field is found only on that type (PurchaseCharacterPopupV2's options).
                field = null;
                for (Type type = value?.GetType(); field == null && type != null; type = type.BaseType)
                    field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                value = field?.GetValue(value);
            }
            if (value is System.Collections.IList list) value = list.Count > 0 ? list[0] : null;
            Transform found = (value as Component)?.transform ?? (value as GameObject)?.transform;
            return found != null && HELD_FIELDS.Contains(field.DeclaringType.Name + "." + field.Name) ? found.parent : found;
        }

        private static Type elementType(Type pType)
        {
            return pType.IsArray ? pType.GetElementType() : pType.IsGenericType ? pType.GetGenericArguments()[0] : pType;
        }

        public static bool isPrefabField(FieldInfo pField)
        {
            if (pField.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0) return true;
            // MenuUI's "Prefab Panels": the private serialized panels it instantiates on first access.
            if (pField.DeclaringType.Name == "MenuUI" && pField.IsPrivate) return true;
            return PREFAB_FIELDS.Contains(pField.DeclaringType.Name + "." + pField.Name);
        }

        private static void buildLoading()
        {
            List<Component> scene = roots(null, "UnityEngine.EventSystems.EventSystem", "IdleDefense.GameInit", "IdleDefense.SuperUI", "IdleDefense.CanvasFX",
                "IdleDefense.PreloadManager", "IdleDefense.LoadingScene");
            // The global FX sit on the overlay's canvas, on from the start.
            Component superUI = scene.First(c => c.GetType().Name == "SuperUI"), canvasFX = scene.First(c => c.GetType().Name == "CanvasFX");
            superUI.gameObject.AddComponent<Canvas>();
            canvasFX.gameObject.AddComponent<RectTransform>().SetParent(superUI.transform, false);
            canvasFX.gameObject.SetActive(true);
            finish(scene);
        }

        private static void buildGame()
        {
            GameObject cameraObject = new GameObject("Main Camera");
            cameraObject.SetActive(false);
            cameraObject.tag = "MainCamera";
            Camera camera = cameraObject.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 5;
            GameObject menu = new GameObject("MenuUI");
            menu.SetActive(false);
            menu.AddComponent<Canvas>().worldCamera = camera;
            // GameResolutionManager sizes the camera to the game's 19.2-unit-wide view before anything measures it.
            List<Component> scene = roots(null, "UnityEngine.EventSystems.EventSystem", "IdleDefense.GameResolutionManager", "IdleDefense.GameScene", "IdleDefense.GameManager",
                "IdleDefense.CameraRenderer", "IdleDefense.PoolsManager", "IdleDefense.UpgradeUI.GameBackgroundManager", "IdleDefense.GameUI",
                "IdleDefense.TutorialUI", "IdleDefense.WaveStateProgress", "IdleDefense.BigBossHp", "IdleDefense.GiftsManager",
                "ralderix.FXController", "IdleDefense.DebugManager");
            // The tutorial overlay is a canvas of its own; the HUD an overlay canvas, on the screen wherever the camera moves.
            foreach (Component c in scene.Where(c => c.GetType().Name == "TutorialUI").ToList()) c.gameObject.AddComponent<Canvas>().worldCamera = camera;
            foreach (Component c in scene.Where(c => c.GetType().Name == "GameUI").ToList()) c.gameObject.AddComponent<Canvas>();
            scene.Add(camera);
            scene.AddRange(roots(cameraObject, "IdleDefense.CameraFollower"));
            scene.AddRange(roots(menu, "IdleDefense.MenuUI"));
            scene.AddRange(roots(menu.transform, "IdleDefense.StorePanel", "IdleDefense.PurchaseCharacterPopupV2"));
            finish(scene);
        }

        /// <summary>
        /// The scene's objects by class name: on pOwner (a GameObject), under it (a Transform), or as inactive roots
        /// (null: Unity wakes a scene only once it is loaded). A class not in the build is reported and left out.
        /// </summary>
        private static List<Component> roots(object pOwner, params string[] pTypeNames)
        {
            List<Component> result = new List<Component>();
            foreach (string typeName in pTypeNames)
            {
                Type type = findType(typeName);
                if (type == null)
                {
                    Console.WriteLine("player: " + typeName + " is not in the build; the scene is built without it");
                    continue;
                }
                GameObject go = pOwner as GameObject;
                if (go == null)
                {
                    go = new GameObject(type.Name);
                    // An object under a canvas is a UI object: it has a RectTransform.
                    if (pOwner is Transform) go.AddComponent<RectTransform>().SetParent((Transform)pOwner, false);
                    else go.SetActive(false);
                }
                result.Add(go.AddComponent(type));
            }
            return result;
        }

        /// <summary>The game's scripts, loaded before anything asks for their classes by name.</summary>
        public static readonly Assembly GAME_SCRIPTS = Assembly.Load("Assembly-CSharp");

        public static Type findType(string pFullName)
        {
            return GAME_SCRIPTS.GetType(pFullName) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(pFullName)).FirstOrDefault(t => t != null);
        }

        /// <summary>
        /// Points every unassigned serialized field whose type is one of the scene's own objects at that object,
        /// lets the engine fill the rest, then activates the roots.
        /// </summary>
        private static void finish(List<Component> pRoots)
        {
            foreach (Component owner in pRoots)
            {
                foreach (FieldInfo field in serializedFields(owner.GetType()))
                {
                    if (field.GetValue(owner) as UnityEngine.Object != null || isPrefabField(field)) continue;
                    Component match = pRoots.FirstOrDefault(r => r != owner && field.FieldType.IsInstanceOfType(r));
                    if (match != null) field.SetValue(owner, match);
                    else if (field.FieldType == typeof(GameObject))
                    {
                        Component same = pRoots.FirstOrDefault(r => r != owner && r.name == field.Name);
                        if (same != null) field.SetValue(owner, same.gameObject);
                    }
                }
            }
            HashSet<GameObject> rootObjects = new HashSet<GameObject>(pRoots.Select(r => r.transform.root.gameObject));
            foreach (GameObject go in rootObjects) Engine.FillBlankReferences(go, isPrefabField);
            foreach (Component owner in pRoots)
            {
                foreach (FieldInfo field in serializedFields(owner.GetType()))
                {
                    if (!INACTIVE.Contains(field.DeclaringType.Name + "." + field.Name)) continue;
                    object value = field.GetValue(owner);
                    (value as GameObject ?? ((Component)value).gameObject).SetActive(false);
                }
            }
            foreach (GameObject go in rootObjects) go.SetActive(true);
        }

        public static IEnumerable<FieldInfo> serializedFields(Type pType)
        {
            for (Type t = pType; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)) continue;
                    if (f.IsPublic ? f.IsDefined(typeof(NonSerializedAttribute)) : !f.IsDefined(typeof(SerializeField))) continue;
                    yield return f;
                }
            }
        }
    }
}
