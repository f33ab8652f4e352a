using IdleDefense;
using Player;
using ralderix;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>What the team is bought beyond levels: items (J08), artifacts (J09) and the reset (J10).</summary>
    public class UpgradeTests
    {
        private const string ITEM_BOARD = "MenuUI/mEquipCharacterScene(Clone)/itemInfoBoard(Clone)";
        private const string ARTIFACTS = "MenuUI/mArtifactScene(Clone)/framePrefabs(Clone)/contentHub/artifactView(Clone)";
        private const string ROW = ARTIFACTS + "/artifactContentPanel/artifactRowList(Clone)";
        private const string RESET = "MenuUI/mArtifactScene(Clone)/mResetDetail(Clone)";
        private const string REMAKE = "MenuUI/mRerollArtifactPopup(Clone)";

        private static BigNumberAlpha crystals()
        {
            return new BigNumberAlpha(GameData.getInstance().getCurrencyGroup().getCurrentCrystal());
        }

        [Fact]
        public void J08_AnItemsLevelUpAndRankUpArePaidWithCrystals_ARankUpWithoutThemIsRefused()
        {
            PlayerTests.startToTap();
            PlayerTests.completeTutorials();
            PlayerTests.enterGame();
            GameData data = GameData.getInstance();
            // The first hero's weapon, found with 7 spare pieces (3 for rank 2, 4 for rank 3), and 200 crystals: a level-up
            // (100) and one rank-up (100), not the next (200).
            CharacterData hero = data.getAlliesGroup().getUnitById(data.getGamePlayGroup().getEquippedAllies().getValueAt(0));
            hero.collectItemCraft(0, 8);
            ItemCraftInfo weapon = hero.getItemInfoAtSlot(0);
            data.getCurrencyGroup().addCrystal(new BigNumberAlpha(200L));
            Program.run("tap GameUI/btnCharactersPanel");
            Program.wait(1);
            Program.run("tap MenuUI/mEquipCharacterScene(Clone)/framePrefabs(Clone)/contentHub/equipCharacterView(Clone)/Card_Robin/weaponSlot/button");

            Assert.Equal("tapped " + ITEM_BOARD + "/bLevelUp", Program.run("tap " + ITEM_BOARD + "/bLevelUp"));
            Assert.Equal(2, weapon.getLevel());
            Assert.Equal("Lv. 2", BattleTests.text(ITEM_BOARD + "/tCurrentHeader"));
            Assert.Equal(0, crystals().CompareTo(100));

            Program.run("tap " + ITEM_BOARD + "/bRankUpTab");
            Assert.Equal("tapped " + ITEM_BOARD + "/bRankUp", Program.run("tap " + ITEM_BOARD + "/bRankUp"));
            Assert.Equal(2, weapon.getStar());
            Assert.Equal(4, weapon.getQuantity());
            Assert.Equal(0, crystals().CompareTo(0));

            // Rank 3 costs 200 crystals: the button is off, and its handler pays and ranks nothing.
            Assert.Equal("tap: " + ITEM_BOARD + "/bRankUp not interactable", Program.run("tap " + ITEM_BOARD + "/bRankUp"));
            Program.find(ITEM_BOARD + "/bRankUp").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(2, weapon.getStar());
            Assert.Equal(4, weapon.getQuantity());
        }

        [Fact]
        public void J09_RunesBuyAnArtifactThenCostMore_GemsBuyASlot_ARemakeReplacesTheBonus()
        {
            PlayerTests.startToTap();
            PlayerTests.completeTutorials();
            PlayerTests.enterGame();
            CurrencyGroup currencies = GameData.getInstance().getCurrencyGroup();
            ArtifactGroup artifacts = GameData.getInstance().getArtifactGroup();
            currencies.addRune(1000f);
            currencies.addGem(new BigNumberAlpha(30L));
            float runes = currencies.getCurrentRune();
            BigNumberAlpha gems = StoreTests.gems();
            Program.run("tap GameUI/btnArtifactsPanel");
            Program.wait(1);

            // The first artifact (100 runes), shown in its popup; closed, the next card asks more.
            Assert.Equal("100", BattleTests.text(ROW + "/listHub/artifactCardPrefab_0/buyNewHub/buttonBuy/costText"));
            Assert.Equal("tapped " + ROW + "/listHub/artifactCardPrefab_0/buyNewHub/buttonBuy", Program.run("tap " + ROW + "/listHub/artifactCardPrefab_0/buyNewHub/buttonBuy"));
            Assert.Equal(runes - 100, currencies.getCurrentRune());
            Assert.Equal(1, artifacts.getTotalArtifactUnlocked());
            Program.wait(3);
            Program.run("tap MenuUI/mPurchaseArtifactPopup(Clone)/mBtnSubmit");
            Program.wait(3);
            Assert.True(int.Parse(BattleTests.text(ROW + "/listHub/artifactCardPrefab_1/buyNewHub/buttonBuy/costText")) > 100);
            // The owned card offers no buy button, nor its cost.
            Assert.DoesNotContain("buttonBuy", Program.run("show " + ROW + "/listHub/artifactCardPrefab_0"));

            // The sixth slot, after the five a new game has, for 20 gems.
            Assert.Equal("20", BattleTests.text(ROW + "[1]/listHub/artifactCardPrefab_0/buyNewHub/buttonBuy/costText"));
            Program.run("tap " + ROW + "[1]/listHub/artifactCardPrefab_0/buyNewHub/buttonBuy");
            Assert.Equal(6, artifacts.getTotalSlots());
            Assert.Equal(0, (gems - 20).CompareTo(StoreTests.gems()));

            // The remake is paid with runes, and the new artifact chosen in its popup replaces the old one's bonus.
            Program.run("tap " + ROW + "/listHub/artifactCardPrefab_0/button");
            runes = currencies.getCurrentRune();
            Assert.Equal("tapped " + ROW + "/artifactInfoBoard/buttonRemake", Program.run("tap " + ROW + "/artifactInfoBoard/buttonRemake"));
            Assert.True(currencies.getCurrentRune() < runes);
            Program.run("tap " + REMAKE + "/mBtnTapOutside");
            string offered = BattleTests.text(REMAKE + "/mItem2/mTxtDescription2");
            Assert.Equal("tapped " + REMAKE + "/mItem2/mBtnSelect2", Program.run("tap " + REMAKE + "/mItem2/mBtnSelect2"));
            Program.wait(3);
            Program.run("tap " + ROW + "/listHub/artifactCardPrefab_0/button");
            Assert.Equal(offered, BattleTests.text(ROW + "/artifactInfoBoard/artifactDescription"));

            // A myth artifact won at a milestone is in the save at once: a game loaded from it has it.
            artifacts.unlockMythArtifact(1);
            GameData reloaded = GameData.newInstance("g0", OneKeyDataSaver.create("gD", PrefFileData.create()));
            reloaded.load();
            reloaded.postLoad();
            Assert.True(reloaded.getArtifactGroup().existMythicalArtifact(1));
        }

        /// <summary>Opens the artifact screen's go-home popup, taps pButton there and waits until the reset is done.</summary>
        private static void goHome(string pButton)
        {
            GamePlayGroup play = GameData.getInstance().getGamePlayGroup();
            int resets = play.resetTime;
            Program.run("tap GameUI/btnArtifactsPanel");
            Program.wait(1);
            Assert.Equal("tapped " + ARTIFACTS + "/buttonReset", Program.run("tap " + ARTIFACTS + "/buttonReset"));
            Assert.Equal("tapped " + RESET + "/" + pButton, Program.run("tap " + RESET + "/" + pButton));
            // The reset runs after a countdown in game time, which an intro playing holds.
            for (int i = 0; i < 300 && play.resetTime == resets; i++) Program.wait(0.1f);
            Assert.Equal(resets + 1, play.resetTime);
        }

        [Fact]
        public void J10_GoingHomeFreeReturnsToStageOneAndPaysRunes_ThePaidOneTakesItsGemsOnceForDoubleRunes()
        {
            PlayerTests.startToTap();
            PlayerTests.completeTutorials();
            GameData data = GameData.getInstance();
            // A player at stage 41, past the stage 40 that opens going home, who won the paid option at a milestone.
            data.getGamePlayGroup().setCurrentWave(401);
            LogicGeneral.collectRewards(REWARD_TYPE.QUICK_ASCENSION, 1, 0);
            PlayerTests.enterGame();

            goHome("mBtnReset");
            Assert.Equal(1, GameManager.instance.currentStage);
            Assert.Equal(1, data.getGamePlayGroup().getCurrentWave());
            float runes = data.getCurrencyGroup().getCurrentRune();
            Assert.True(runes > 0);

            // Back at stage 41 with gems for two paid resets: 100 are taken, once, and the runes are doubled.
            GameManager.instance.startGameFromBegin(401);
            data.getCurrencyGroup().addGem(new BigNumberAlpha(250L));
            BigNumberAlpha gems = StoreTests.gems();
            goHome("mBtnResetWithCostHolder/mBtnResetWithCost");
            Assert.Equal(0, (gems - 100).CompareTo(StoreTests.gems()));
            // Twice the free reset's runes, each paid in whole runes.
            Assert.InRange(data.getCurrencyGroup().getCurrentRune() - runes, 2 * runes, 2 * runes + 1);
            Assert.Equal(1, GameManager.instance.currentStage);
        }
    }
}
