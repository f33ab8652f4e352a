using System.Reflection;
using IdleDefense;
using ralderix;
using IdleDefense.UpgradeUI;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game started as the player starts it: its scene builders, its frames and its commands.</summary>
    public class PlayerTests
    {
        /// <summary>Starts a fresh game in pDataPath (or a new folder), signed in as pPlayer, and runs its loading scene through to
        /// the tap button; the sign-in service, its listeners, the device's settings and the game's
        /// properties (speed, Auto Play) start afresh, as in a new process.</summary>
        public static string startToTap(string pDataPath = null, string pPlayer = "player")
        {
            string dataPath = pDataPath ?? TestSetup.newDataFolder();
            typeof(FreeSaver).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(GameProperties).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            GPlayManager.OnUserChanged = null;
            GPlayManager.newInstance();
            GPlayManager.localPlayer = pPlayer;
            Engine.LogToConsole = false;
            Scenes.start(dataPath);
            Program.wait(4);
            return dataPath;
        }

        /// <summary>A player who has been through the tutorials (they pause the battle until followed).</summary>
        public static void completeTutorials()
        {
            for (int id = 0; id <= 12; id++) GameData.getInstance().tutGroup.setTutCompleted(id);
        }

        public static void enterGame()
        {
            Assert.Equal("tapped LoadingScene/btnTapAnyWhere", Program.run("tap LoadingScene/btnTapAnyWhere"));
            Program.wait(3);
        }

        [Fact]
        public void J01_LoadingFillsThenTapOpensTheGameScene()
        {
            startToTap();
            // The bar's last stage climbs in whole percent to 99 within the 2.5 s minimum.
            Assert.True(Program.find("LoadingScene/imgProgress").GetComponent<Image>().fillAmount >= 0.99f);
            Assert.True(Program.find("LoadingScene/btnTapAnyWhere").activeInHierarchy);

            enterGame();
            Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Null(Program.find("LoadingScene"));
            // The persistent roots of the loading scene live on; GameScene started the battle.
            Assert.NotNull(GameInit.instance);
            Assert.NotNull(GameManager.instance);
            Assert.NotEmpty(Object.FindObjectsOfType<TroopController>());
        }

        [Fact]
        public void Commands_SayWhyATapDoesNothingAndShowTheHierarchy()
        {
            startToTap();
            Assert.StartsWith("tap: no object at", Program.run("tap LoadingScene/nothing"));
            Program.find("LoadingScene/btnTapAnyWhere").SetActive(false);
            Assert.Equal("tap: LoadingScene/btnTapAnyWhere inactive", Program.run("tap LoadingScene/btnTapAnyWhere"));
            Program.find("LoadingScene/btnTapAnyWhere").SetActive(true);
            Program.find("LoadingScene/btnTapAnyWhere").GetComponent<Button>().interactable = false;
            Assert.Equal("tap: LoadingScene/btnTapAnyWhere not interactable", Program.run("tap LoadingScene/btnTapAnyWhere"));

            string shown = Program.run("show LoadingScene");
            Assert.Contains("LoadingScene/imgProgress fill=0.99", shown);
            Assert.Contains("LoadingScene/btnTapAnyWhere (button, not interactable)", shown);
            Assert.StartsWith("type: no input field", Program.run("type LoadingScene/imgProgress 42"));
            Assert.StartsWith("unknown command", Program.run("jump"));
        }

        [Fact]
        public void Quit_SavesSoASecondRunFindsTheGame()
        {
            string dataPath = startToTap();
            enterGame();
            GameData.getInstance().getCurrencyGroup().addGold(new ralderix.BigNumberAlpha(1234L));
            Assert.Equal("quitting", Program.run("quit"));
            Assert.True(Engine.QuitRequested);

            startToTap(dataPath);
            Assert.True(new ralderix.BigNumberAlpha(GameData.getInstance().getCurrencyGroup().getCurrentGold()).CompareTo(1234) >= 0);
        }

        private const string SLOT = "GameScene/upgradeButtonHub/alliesSlotPrefab(Clone)";

        [Fact]
        public void J04_J05_HoldingBuysLevelsOnAndPreviewsTheSkillRange()
        {
            startLaunched();
            CharacterData hero = GameData.getInstance().getAlliesGroup().getUnitById(
                GameData.getInstance().getGamePlayGroup().getEquippedAllies().getValueAt(0));
            GameData.getInstance().getCurrencyGroup().addGold(new ralderix.BigNumberAlpha(1000000000L));
            untilInputIsFree();
            // Repeats speed up while held, and after 3 s a repeat buys all the levels the gold allows.
            Assert.Equal("held " + SLOT + "/upgradeButton for 3.5 s", Program.run("hold " + SLOT + "/upgradeButton 3.5"));
            Assert.True(hero.getLevel() > 20);
            Assert.True(new ralderix.BigNumberAlpha(GameData.getInstance().getCurrencyGroup().getCurrentGold()).CompareTo(hero.getUpgradeCost()) < 0);

            // The skill button shows the range once held for half a second, and hides it on release.
            SkillRangeViewer range = Object.FindObjectOfType<SkillRangeViewer>();
            System.Func<bool> shown = () => range.normalRangeView.gameObject.activeSelf || range.fullRangeView.gameObject.activeSelf;
            // A skill is held only for a hero on the field (not dead, not walking in).
            GameCharacterController troop = System.Array.Find(Object.FindObjectsOfType<TroopController>(), t => t.getData() == hero);
            for (int i = 0; i < 600 && !troop.canBeTarget(); i++) Program.wait(0.1f);
            Assert.Null(EventSystem.SimulatePress(Program.find(SLOT + "/skillButton")));
            Program.wait(0.3f);
            Assert.False(shown());
            Program.wait(0.4f);
            Assert.True(shown());
            EventSystem.SimulateRelease();
            Program.wait(0.1f);
            Assert.False(shown());
        }

        [Fact]
        public void J06_ACardTappedThenASlotEquipsItWithWaitsBetween()
        {
            startToTap();
            completeTutorials();
            enterGame();
            GameData.getInstance().getAlliesGroup().getUnitById(2).unlock();
            const string VIEW = "MenuUI/mEquipCharacterScene(Clone)/framePrefabs(Clone)/contentHub/equipCharacterView(Clone)";
            Program.run("tap GameUI/btnCharactersPanel");
            Program.wait(1);
            Program.run("tap " + VIEW + "/characterListRoot/slot_2/Card_Lina/button");
            Program.wait(1);
            // Slot 2 sits under the fourth child of the slots' root.
            Program.run("tap " + VIEW + "/equipSlotsRoot/child[3]/btnNav(Clone)");
            Program.wait(1);
            Program.run("tap MenuUI/mEquipCharacterScene(Clone)/framePrefabs(Clone)/headerHub/headerPrefab(Clone)/buttonClose");
            Assert.Equal(2, GameData.getInstance().getGamePlayGroup().getEquippedAllies().getValueAt(2));
        }

        /// <summary>A game launched anew on pDataPath (or a new folder), past its tutorials: the intro that opens it plays once a launch
        /// (the scene starts behind the transition's black layer, which the intro's end lifts).</summary>
        private static string startLaunched(string pDataPath = null)
        {
            string dataPath = launchToTap(pDataPath);
            completeTutorials();
            enterGame();
            return dataPath;
        }

        /// <summary>As startToTap, for a launch: the game scene that opens next plays the intro.</summary>
        private static string launchToTap(string pDataPath = null)
        {
            typeof(IntroManager).GetField("mJustStartedGame", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, true);
            return startToTap(pDataPath);
        }

        // The intro holds game time, and it and the stage transitions take no input (nor the back key), while they play.
        internal static void untilInputIsFree()
        {
            for (int i = 0; i < 600 && SuperUI.instance.isLockInput(); i++) Program.wait(0.1f);
        }

        [Fact]
        public void J20_TheCourierIsTouchedOnlyWhileTheCameraShowsItAndTheHudWhereverItIs()
        {
            startLaunched();
            // The chicken comes after a minute and crosses the screen, out of view at each end.
            const string COURIER = "mTempPool/mCourier(Clone)", HUD = "GameUI/btnObjectivePanel";
            System.Func<string, bool> inView = pPath =>
            {
                Vector3 point = Camera.main.WorldToScreenPoint(Program.find(pPath).transform.position);
                return point.x >= 0 && point.x <= Screen.width;
            };
            System.Func<bool> courierOut = () => Program.find(COURIER)?.activeInHierarchy == true;
            for (int i = 0; i < 1500 && !(courierOut() && !inView(COURIER)); i++) Program.wait(0.1f);
            Assert.Equal("tap: " + COURIER + " off screen", Program.run("tap " + COURIER));
            Courier courier = Program.find(COURIER).GetComponent<Courier>();
            Assert.True(courier.allowGetHit);

            // Once the camera has moved off the spot in the world where the HUD's objects stand, the HUD and the heroes' slots
            // are still on the screen.
            for (int i = 0; i < 1500 && inView(HUD); i++) Program.wait(0.1f);
            Assert.False(inView(HUD));
            Assert.Equal("tapped " + SLOT + "/upgradeButton", Program.run("tap " + SLOT + "/upgradeButton"));
            Assert.Equal("tapped " + HUD, Program.run("tap " + HUD));
            Assert.Equal("tapped MenuUI/mObjectivePanel(Clone)/mButtonClosePanel", Program.run("tap MenuUI/mObjectivePanel(Clone)/mButtonClosePanel"));

            // The chicken crosses into view, or comes again when the camera swept away from its path while it ran. Its gift is a video
            // gift, whose popup offers watching or ignoring the ad, and no confirm that pays the gift without it.
            FieldInfo rewards = typeof(CourierRewardsGroup).GetField("rewards", BindingFlags.NonPublic | BindingFlags.Instance);
            CourierRewardsGroup group = GameData.getInstance().courierRewardsGroup;
            rewards.SetValue(group, ((System.Collections.Generic.List<CourierRewardDefinition>)rewards.GetValue(group)).FindAll(r => r.video));
            for (int i = 0; i < 3000 && !(courierOut() && inView(COURIER)); i++) Program.wait(0.1f);
            untilInputIsFree();
            Assert.StartsWith("tapped " + COURIER, Program.run("tap " + COURIER));
            Assert.False(courier.allowGetHit);
            string popup = Program.run("show MenuUI/mCourierPopup(Clone)");
            Assert.Contains("mBtnWatchAds", popup);
            Assert.Contains("mBtnIgnoreAds", popup);
            Assert.DoesNotContain("mBtnConfirm", popup);
        }

        [Fact]
        public void J17_AQuestRowShowsItsBarUntilClaimedThenCompleted_AMilestoneNotReachedNoBar()
        {
            const string PANEL = "MenuUI/mObjectivePanel(Clone)", ROW = PANEL + "/mGrid/progressRootObj(Clone)";
            startToTap();
            completeTutorials();
            enterGame();
            // The daily quest "go home once" (the tab's second row) is done.
            GameData.getInstance().objectiveGroup.addDailyQuestCount(2, 1);
            Program.run("tap GameUI/btnObjectivePanel");
            Program.run("tap " + PANEL + "/button");
            Program.wait(1);
            string shown = Program.run("show " + ROW);
            Assert.Contains(ROW + "/mProcessBar/mTxtProgress \"1/1\"", shown);
            Assert.DoesNotContain("mTxtCompleted", shown);

            BigNumberAlpha gems = StoreTests.gems();
            Assert.Equal("tapped " + ROW + "/mBtnClaim", Program.run("tap " + ROW + "/mBtnClaim"));
            Program.wait(3);
            Assert.True(StoreTests.gems().CompareTo(gems) > 0);
            shown = Program.run("show " + ROW);
            Assert.Contains(ROW + "/mTxtCompleted", shown);
            // Neither the bar, its fill nor its text.
            Assert.DoesNotContain("mProcessBar", shown);
            Assert.DoesNotContain("Progress", shown);
            Assert.DoesNotContain("mBtnClaim", shown);

            // Milestones: stage 5 is not reached.
            Program.run("tap " + PANEL + "/button[1]");
            Program.wait(1);
            shown = Program.run("show " + ROW);
            Assert.Contains(ROW + "/mNonProcessBar", shown);
            Assert.DoesNotContain("/mProcessBar", shown);
            Assert.DoesNotContain("Progress", shown);
        }

        [Fact]
        public void J31_J35_BackgroundSchedulesTheReminderAndBackClosesThenAsksToQuitEachTime()
        {
            startLaunched();
            untilInputIsFree();
            Program.run("background");
            Assert.Single(LocalNotification.pendingNotifications);
            Program.run("foreground");
            Assert.Empty(LocalNotification.pendingNotifications);

            // Notifications switched off in Settings: none is scheduled.
            Program.run("tap GameUI/btnSettingPanel");
            Program.run("tap MenuUI/mSettingPanel(Clone)/content/mToggleNotification/mButton");
            Program.run("background");
            Assert.Empty(LocalNotification.pendingNotifications);
            Program.run("foreground");
            Program.wait(1);

            // The back key closes the settings, then asks to quit, then closes the question.
            untilInputIsFree();
            Program.run("back");
            Program.wait(1);
            Assert.False(Program.find("MenuUI/mSettingPanel(Clone)").activeSelf);
            untilInputIsFree();
            Program.run("back");
            Assert.True(Program.find("SuperUI/questionPopup").activeSelf);
            Assert.Equal(Lang.get(334), Program.find("SuperUI/questionPopup/mTxtQuestion").GetComponent<Text>().text);
            untilInputIsFree();
            Program.run("back");
            Program.wait(1);
            Assert.False(Program.find("SuperUI/questionPopup").activeSelf);
            // It asks again each time back is pressed there (the press that shows it does not answer it).
            untilInputIsFree();
            Program.run("back");
            Assert.True(Program.find("SuperUI/questionPopup").activeSelf);
        }

        [Fact]
        public void J23_MusicSwitchedOffStaysOffAfterARestart()
        {
            const string MUSIC = "MenuUI/mSettingPanel(Clone)/content/mToggleMusic";
            string dataPath = startLaunched();
            untilInputIsFree();
            Program.run("tap GameUI/btnSettingPanel");
            Assert.Equal("tapped " + MUSIC + "/mButton", Program.run("tap " + MUSIC + "/mButton"));
            Assert.False(SoundManager.getInstance().isMusicEnable());
            Assert.Equal("quitting", Program.run("quit"));

            startLaunched(dataPath);
            Assert.False(SoundManager.getInstance().isMusicEnable());
            untilInputIsFree();
            Program.run("tap GameUI/btnSettingPanel");
            string shown = Program.run("show " + MUSIC);
            Assert.Contains(MUSIC + "/mButton (button)", shown);
            Assert.DoesNotContain(MUSIC + "/mView/onState", shown);
        }

        [Fact]
        public void J25_TheSkillStepIsCompletedByFollowingItAndStaysDoneAfterARestart()
        {
            const string MESSAGE = "TutorialUI/blockInputLayer/messageBoard/message";
            System.Func<string, bool> says = pText => Program.find(MESSAGE).activeInHierarchy && Program.find(MESSAGE).GetComponent<Text>().text == pText;
            string dataPath = launchToTap();
            // Past the opening message: the skill step comes next, once the first hero can cast.
            GameData.getInstance().tutGroup.setTutCompleted(9);
            enterGame();
            for (int i = 0; i < 600 && !says(Lang.get(197)); i++) Program.wait(0.1f);
            Assert.Equal("tapped " + SLOT + "/skillButton", Program.run("tap " + SLOT + "/skillButton"));
            for (int i = 0; i < 50 && !says(Lang.get(198)); i++) Program.wait(0.1f);
            Assert.False(GameData.getInstance().tutGroup.isTutCompleted(0));
            Program.run("tap TutorialUI");
            Program.wait(0.5f);
            Assert.True(GameData.getInstance().tutGroup.isTutCompleted(0));
            Assert.Equal("quitting", Program.run("quit"));

            launchToTap(dataPath);
            enterGame();
            untilInputIsFree();
            Program.wait(5);
            Assert.True(GameData.getInstance().tutGroup.isTutCompleted(0));
            Assert.False(says(Lang.get(197)));
        }

        [Fact]
        public void J26_TheFirstIntroHasNoSkipAndEndsByItself_StartedAgainItsSkipShowsAtOnceAndOneTapCloses()
        {
            const string INTRO = "SuperUI/introManager";
            System.Func<bool> playing = () => Program.find(INTRO).activeSelf;
            string dataPath = launchToTap();
            Program.run("tap LoadingScene/btnTapAnyWhere");
            for (int i = 0; i < 100 && !playing(); i++) Program.wait(0.05f);
            Program.wait(0.05f);
            Assert.NotNull(Program.find(INTRO + "/introsCinematic_0(Clone)"));
            Assert.False(Program.find(INTRO + "/mBtnSkip").activeSelf);
            Assert.Equal(0, Time.timeScale);
            // It stops at its wait point, shows the skip button there, and goes on and ends 6 s after each of its two events.
            for (int i = 0; i < 300 && playing(); i++) Program.wait(0.1f);
            Assert.False(playing());
            Assert.Equal(1, Time.timeScale);
            Assert.Equal("quitting", Program.run("quit"));

            // Seen before: the button shows at once, and a tap before the wait point closes the intro.
            launchToTap(dataPath);
            Program.run("tap LoadingScene/btnTapAnyWhere");
            for (int i = 0; i < 100 && !playing(); i++) Program.wait(0.05f);
            Program.wait(0.05f);
            Assert.Equal("tapped " + INTRO + "/mBtnSkip", Program.run("tap " + INTRO + "/mBtnSkip"));
            Assert.False(playing());
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void J26_BackFromABossFightTheUnseenIntroOfThePlayersWorldPlays()
        {
            const string INTRO = "SuperUI/introManager", BOSS_CARD = "MenuUI/mBossPanel(Clone)/mBossesInfo";
            System.Func<bool> playing = () => Program.find(INTRO).activeSelf;
            // A player at stage 21, in the second world, with the boss mode unlocked: the launch plays the first world's intro.
            launchToTap();
            completeTutorials();
            GameData.getInstance().getGamePlayGroup().setCurrentWave(201);
            LogicGeneral.collectRewards(REWARD_TYPE.UNLOCK_MODE, 1, 0);
            enterGame();
            for (int i = 0; i < 300 && playing(); i++) Program.wait(0.1f);
            untilInputIsFree();

            // The boss arena lies in the first world; quitting the fight goes back to the second, whose intro is unseen.
            Program.run("tap GameUI/btnChallengePanel");
            Program.wait(1);
            Assert.Equal("tapped " + BOSS_CARD + "/mBtnFight", Program.run("tap " + BOSS_CARD + "/mBtnFight"));
            Program.wait(3);
            Program.run("back");
            Program.wait(1);
            Assert.StartsWith("tapped", Program.run("tap MenuUI/mQuitSessionPanel(Clone)/mBntQuit"));
            for (int i = 0; i < 50 && !playing(); i++) Program.wait(0.1f);
            Program.wait(0.05f);
            Assert.NotNull(Program.find(INTRO + "/introsCinematic_1(Clone)"));
        }

        [Fact]
        public void J33_ADamagedSaveOpensTheErrorPopupWhoseButtonSendsOneReportMailAndQuits()
        {
            const string POPUP = "SuperUI/messagePopup";
            string dataPath = startToTap();
            Assert.Equal("quitting", Program.run("quit"));
            // The gold saved as a text that is no number.
            StringData gold = (StringData)GameData.getInstance().getCurrencyGroup().getChildDatas().Find(d => d is StringData);
            gold.setValue("damaged");
            gold.save();
            gold.commit();

            // Loading it throws in the loading scene: the popup shows and holds game time.
            startToTap(dataPath);
            Assert.True(Program.find(POPUP).activeInHierarchy);
            Assert.Equal(0, Time.timeScale);
            // The mail goes out through the device's mail app (a mailto: link), with the exception in its body.
            var mails = new System.Collections.Generic.List<string>();
            Application.logMessageReceived += (pText, pTrace, pType) => { if (pText.StartsWith("OpenURL: mailto:")) mails.Add(pText); };
            Assert.Equal("tapped " + POPUP + "/mBtnSendEmail", Program.run("tap " + POPUP + "/mBtnSendEmail"));
            Assert.Single(mails);
            Assert.StartsWith("OpenURL: mailto:" + GameConfig.emailTo + "?", mails[0]);
            Assert.Contains("damaged", System.Uri.UnescapeDataString(mails[0]));
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void J34_WithDebugOffTheDebugPanelRemovesItselfAndOffersNoCheat()
        {
            // The panel is a root of the game scene, with its cheat buttons under it.
            startLaunched();
            Assert.NotNull(GameManager.instance);
            Assert.Null(Program.find("DebugManager"));
            Assert.Empty(Object.FindObjectsOfType<DebugManager>());
            Assert.StartsWith("tap: no object at", Program.run("tap DebugManager/btnCheat_1kGem"));
        }
    }
}
