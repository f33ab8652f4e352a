using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using IdleDefense;
using Player;
using ralderix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The battle jobs run in the game as the player starts it.</summary>
    public class BattleTests
    {
        private const string SLOT = "GameScene/upgradeButtonHub/alliesSlotPrefab(Clone)";
        private const string BOSS_CARD = "MenuUI/mBossPanel(Clone)/mBossesInfo";
        private const string TIME_OUT = "MenuUI/mTimeOutScene(Clone)";

        private static BigNumberAlpha gold()
        {
            return new BigNumberAlpha(GameData.getInstance().getCurrencyGroup().getCurrentGold());
        }

        /// <summary>Sets the two heroes a new game equips to pLevel.</summary>
        private static void levelTheTeam(int pLevel)
        {
            GameData data = GameData.getInstance();
            for (int i = 0; i < 2; i++) data.getAlliesGroup().getUnitById(data.getGamePlayGroup().getEquippedAllies().getValueAt(i)).setLevel(pLevel);
        }

        public static string text(string pPath)
        {
            return Program.find(pPath).GetComponent<Text>().text;
        }

        [Fact]
        public void J03_BattleKillsEnemiesAndPaysTheirBounty()
        {
            PlayerTests.startToTap();
            PlayerTests.completeTutorials();
            PlayerTests.enterGame();
            Assert.Equal(0, gold().CompareTo(0));
            Program.wait(60);
            // Enemies died on the allies' lanes and their coins reached the counter and the HUD.
            Assert.True(gold().CompareTo(0) > 0);
            Assert.Equal(gold().GetKKKString(), text("GameUI/mCurrencyHub/mTxGoldtAmount"));
        }

        [Fact]
        public void J04_UpgradeIsPaidWithGoldAndRefusedWithout()
        {
            PlayerTests.startToTap();
            PlayerTests.enterGame();
            CharacterData hero = GameData.getInstance().getAlliesGroup().getUnitById(
                GameData.getInstance().getGamePlayGroup().getEquippedAllies().getValueAt(0));
            BigNumberAlpha cost = hero.getUpgradeCost();
            GameData.getInstance().getCurrencyGroup().addGold(cost + 5);
            BigNumberAlpha before = gold();

            Assert.Equal("tapped " + SLOT + "/upgradeButton", Program.run("tap " + SLOT + "/upgradeButton"));
            Program.wait(0.1f);
            Assert.Equal(2, hero.getLevel());
            Assert.Equal("2", text(SLOT + "/levelText"));
            Assert.Equal(0, (before - cost).CompareTo(gold()));

            // Too little gold for level 3: nothing changes.
            BigNumberAlpha left = gold();
            Program.run("tap " + SLOT + "/upgradeButton");
            Program.wait(0.1f);
            Assert.Equal(2, hero.getLevel());
            Assert.Equal(0, left.CompareTo(gold()));

            // The free upgrade by chance is rolled when the label is set, and the tap pays what the label says.
            BuffData bonus = GameData.getInstance().getArtifactGroup().getAlliesArtifactBonus();
            bonus.setAttribute((int)Property.KEY.FREE_UPGRADE_ALLIE_BY_CHANCE, 100);
            cost = hero.getUpgradeCost();
            Assert.Equal(cost.GetKKKString(), text(SLOT + "/cost"));
            GameData.getInstance().getCurrencyGroup().addGold(cost - left);
            Program.run("tap " + SLOT + "/upgradeButton");
            Program.wait(0.1f);
            Assert.Equal(3, hero.getLevel());
            Assert.Equal(0, gold().CompareTo(0));
            Assert.Equal("FREE", text(SLOT + "/cost"));
            bonus.setAttribute((int)Property.KEY.FREE_UPGRADE_ALLIE_BY_CHANCE, 0);
            Program.run("tap " + SLOT + "/upgradeButton");
            Program.wait(0.1f);
            Assert.Equal(4, hero.getLevel());
            Assert.Equal(0, gold().CompareTo(0));
        }

        [Fact]
        public void J14_AutoPlayCastsEachHerosSkillAsItsCooldownEnds()
        {
            PlayerTests.startToTap();
            PlayerTests.completeTutorials();
            PlayerTests.enterGame();
            // Heroes strong enough to outlast the window, whatever the waves bring.
            levelTheTeam(100);
            GameData.getInstance().getCurrencyGroup().addGem(new BigNumberAlpha(10L));
            Program.run("tap GameUI/btnStorePanel");
            Program.wait(3);
            Program.run("tap MenuUI/StorePanel/mPowersupGrid/mBuyPowerupPrefab(Clone)[2]/mBtnBuy");
            Program.wait(1);
            Assert.Equal("Auto Play", text("MenuUI/mPowerUpInfoPopup(Clone)/mTxtTitle"));
            Program.run("tap MenuUI/mPowerUpInfoPopup(Clone)/mBtnConfirm");
            Program.run("tap MenuUI/mPowerUpInfoPopup(Clone)/mBtnClose");
            Program.run("tap MenuUI/StorePanel/mBtnClose");

            // A cast refills the cooldown: count each hero's refills over 40 s.
            Dictionary<GameCharacterController, int> casts = new Dictionary<GameCharacterController, int>();
            Dictionary<GameCharacterController, float> last = new Dictionary<GameCharacterController, float>();
            for (int second = 0; second < 40; second++)
            {
                Program.wait(1);
                foreach (GameCharacterController hero in GameManager.instance.getAliveTroops())
                {
                    float fill = hero.getSkillController().getActiveSkill().getFillPercentage();
                    if (fill > last.GetValueOrDefault(hero) + 0.5f) casts[hero] = casts.GetValueOrDefault(hero) + 1;
                    last[hero] = fill;
                }
            }
            Assert.NotEmpty(GameManager.instance.getAliveTroops());
            Assert.All(GameManager.instance.getAliveTroops(), hero => Assert.True(casts.GetValueOrDefault(hero) >= 2));
        }

        [Fact]
        public void J22_OfflineGoldIsOfferedForTheTimeAway()
        {
            string dataPath = PlayerTests.startToTap();
            PlayerTests.enterGame();
            GameData data = GameData.getInstance();
            // The offer comes after the first two tutorials, and waits while a tutorial runs.
            PlayerTests.completeTutorials();
            // The player quits with the last battle gold stamped now, and ten minutes pass: the device's clocks, kept at
            // quit, have lain that long, and so has the last offline check the quit recorded.
            data.getGamePlayGroup().onGoldReceivedInBattle();
            Program.run("quit");
            string clock = Path.Combine(dataPath, RNative.CLOCK_FILE);
            File.SetLastWriteTimeUtc(clock, File.GetLastWriteTimeUtc(clock).AddMinutes(-10));

            PlayerTests.startToTap(dataPath);
            data = GameData.getInstance();
            Assert.InRange(data.getGamePlayGroup().getOfflineSeconds(), 600, 630);
            StringData lastCheck = field<StringData>(data.playTrackingGroup, "mLastTimeCheckOffilneGold");
            lastCheck.setValue(DateTime.Parse(lastCheck.getValue()).AddMinutes(-10).ToString());
            PlayerTests.enterGame();
            Program.wait(10);
            GameObject popup = Program.find("MenuUI/mOfflineGoldPopup(Clone)");
            Assert.NotNull(popup);
            Assert.True(popup.activeInHierarchy);
            Assert.Contains("gold", text("MenuUI/mOfflineGoldPopup(Clone)/mTxtMessage"));

            BigNumberAlpha before = gold();
            Assert.StartsWith("tapped", Program.run("tap MenuUI/mOfflineGoldPopup(Clone)/mBtnConfirm"));
            Program.wait(5);
            Assert.True(gold().CompareTo(before) > 0);
        }

        [Fact]
        public void J22_WhenNoAdCanPlayAtTheDoubleTapClosingStillPaysTheGold()
        {
            const string POPUP = "MenuUI/mOfflineGoldPopup(Clone)";
            BigNumberAlpha offlineGold = new BigNumberAlpha(100L);
            PlayerTests.startToTap();
            PlayerTests.completeTutorials();
            PlayerTests.enterGame();
            PlayerTests.untilInputIsFree();
            MenuUI.instance.showOfflineGoldPanel(offlineGold, 0f, false, 0);
            Program.wait(1);
            // The ad that was ready when the popup opened is gone by the tap.
            UnityEngine.Advertisements.Advertisement.Initialize(null);
            Assert.StartsWith("tapped", Program.run("tap " + POPUP + "/mBtnX2ByAd"));
            Assert.StartsWith("tapped", Program.run("tap " + POPUP + "/mBtnClose"));
            // The gold flies in as coins; the battle alone earns far less in that time.
            for (int i = 0; i < 150 && gold().CompareTo(offlineGold) < 0; i++) Program.wait(0.1f);
            Assert.True(gold().CompareTo(offlineGold) >= 0);
        }

        [Fact]
        public void J18_BossFightHitsBothSidesAndPaysTheClearedBars()
        {
            PlayerTests.startToTap();
            PlayerTests.completeTutorials();
            PlayerTests.enterGame();
            GameData data = GameData.getInstance();
            // A player at the stage-100 milestone: it unlocks the boss, and the heroes are levelled as there.
            LogicGeneral.collectRewards(REWARD_TYPE.UNLOCK_MODE, 1, 0);
            levelTheTeam(100);
            int heroHits = 0;
            Action<GameCharacterGetHit> onHit = e => heroHits += e.character is TroopController ? 1 : 0;
            RGame.addListener(onHit);

            Program.run("tap GameUI/btnChallengePanel");
            Program.wait(1);
            Assert.Equal("tapped " + BOSS_CARD + "/mBtnFight", Program.run("tap " + BOSS_CARD + "/mBtnFight"));
            Assert.Equal(4, data.getTicketGroup().getTotalTickets());
            // The minute runs from the arena's start, after the mode change's transition.
            for (int i = 0; i < 90 && !(Program.find(TIME_OUT)?.activeInHierarchy ?? false); i++) Program.wait(1);
            RGame.removeListener(onHit);

            // The boss fought the heroes in view, the heroes emptied bars, and the cleared bars' rewards were paid (the first: 20 gems).
            Assert.True(heroHits > 0);
            BossFightInfo boss = data.getBossFightManager().getCurrentBossFight();
            Assert.Contains("You dealt " + boss.calcTotalDamage().GetKKKString() + " damage", text(TIME_OUT + "/textDescription"));
            Assert.True(boss.getStageIndex() > 0);
            Assert.True(new BigNumberAlpha(data.getCurrencyGroup().getCurrentGem()).CompareTo(20) >= 0);
            Assert.StartsWith("tapped", Program.run("tap " + TIME_OUT + "/btnQuit"));
            Program.wait(1);
            Assert.Equal(0, GameManager.instance.getCurrentGameMode());
        }

        private static T field<T>(object pOwner, string pName)
        {
            return (T)pOwner.GetType().GetField(pName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pOwner);
        }
    }
}
