using System.Collections.Generic;
using IdleDefense;
using Player;
using ralderix;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The store's in-app packs (J11): the billing stand-in answers unpaid unless the test's own call answers; its chests (J13),
    /// daily hero offers (J07) and silo (J12); the skins the team screen sells (J15) and the casino's wheel (J21).</summary>
    public class StoreTests
    {
        private const string PACK = "MenuUI/StorePanel/mGemsGrid/mShopItemPrefab";

        public static BigNumberAlpha gems()
        {
            return new BigNumberAlpha(GameData.getInstance().getCurrencyGroup().getCurrentGem());
        }

        [Fact]
        public void J11_APackGrantsItsRewardsOnceWhenPaidAndNothingUnpaid()
        {
            PlayerTests.startToTap();
            PlayerTests.completeTutorials();
            PlayerTests.enterGame();
            // The store opens on the daily offers that GameUI's end-of-day badge targets.
            MenuUI.instance.storePanel.setTargetStore(StorePanel.REGION_DAILY_OFFER, false);
            Program.run("tap GameUI/btnStorePanel");
            Program.wait(3);
            BigNumberAlpha reward = new BigNumberAlpha(Program.find(PACK + "/mTxtRewadAmount").GetComponent<Text>().text);
            BigNumberAlpha before = gems();

            Assert.Equal("tapped " + PACK + "/mBtnBuy", Program.run("tap " + PACK + "/mBtnBuy"));
            Program.wait(3);
            Assert.Equal(0, before.CompareTo(gems()));

            string asked = null;
            GamePayment.testPaymentAnswer = pPackage => { asked = pPackage; return true; };
            try
            {
                Program.run("tap " + PACK + "/mBtnBuy");
                Program.wait(3);
            }
            finally
            {
                GamePayment.testPaymentAnswer = null;
            }
            Assert.NotNull(asked);
            // Granted once.
            Assert.Equal(0, (before + reward).CompareTo(gems()));

            // The gem pack that PromotionPackShow offers after a chest comes in its popup, also when it is not on sale.
            MenuUI.instance.showBasicPackPopup(GameData.getInstance().shopItemsGroup.getShopItemDataById(1));
            Program.wait(1);
            Assert.True(Program.find("MenuUI/mBasicPackPopup(Clone)").activeInHierarchy);

            // That target was spent by the opening: a later one (the chests' badge) is taken for the next.
            Assert.Equal("tapped MenuUI/StorePanel/mBtnCloseStore", Program.run("tap MenuUI/StorePanel/mBtnCloseStore"));
            MenuUI.instance.storePanel.setTargetStore(StorePanel.REGION_CHEST, false);
            Assert.Equal(StorePanel.REGION_CHEST, MenuUI.instance.storePanel.GetTargetedStore());

            // Outside both event windows (offline none is set) no pack is promoted as the event's pack.
            Assert.Null(GameData.getInstance().shopItemsGroup.getEventPack(new System.DateTime(2030, 6, 15)));
        }

        [Fact]
        public void J13_AChestPaidWithGemsShowsTheHeroInfoOnlyOnHeroCards()
        {
            const string POPUP = "MenuUI/mChestRewardPopup(Clone)";
            PlayerTests.startToTap();
            PlayerTests.completeTutorials();
            PlayerTests.enterGame();
            GameData data = GameData.getInstance();
            // The chest's hero cards: one pick of 12 for a locked hero, two rank-ups at once (0 to 2, then 3).
            CharacterData hero = data.getAlliesGroup().getAllCharacters().Find(pHero => pHero.getRarity() == 1 && pHero.getCurrentRank() == 0);
            ChestRewardData cards = data.rewardGroup.getRewardOfChest(ChestType.GOLDEN)[1];
            cards.chance = 1;
            cards.ratios = new[] { 1 };
            cards.rewardTypes = new[] { REWARD_TYPE.CHARACTER_RARE };
            cards.rewardId = new[] { hero.getId() };
            cards.rewardAmountMin = cards.rewardAmountMax = new[] { 12 };
            data.getCurrencyGroup().addGem(new BigNumberAlpha(1000L));
            BigNumberAlpha before = gems();
            Program.run("tap GameUI/btnStorePanel");
            Program.wait(3);
            // The golden chest: gold, then hero cards, then gems and crystals.
            Program.run("tap MenuUI/StorePanel/mChestsGrid/mBuyChestPrefab(Clone)[1]/mBtnBuy");
            Program.wait(2);
            Assert.Equal("tapped MenuUI/mChestDetailPopup(Clone)/buttonBuy", Program.run("tap MenuUI/mChestDetailPopup(Clone)/buttonBuy"));
            Program.wait(4);
            // Paid, less the gems the chest itself holds.
            Assert.True(gems().CompareTo(before) < 0);

            int heroCards = 0, currencyCardsAfterAHero = 0;
            // Each reveal: the next card, then a touch that ends a rank-up's show.
            for (int i = 0; i < 12 && Program.find(POPUP).activeSelf; i++)
            {
                Program.run("tap " + POPUP + "/mBtnGetReward");
                Program.wait(3);
                string shown = Program.run("show " + POPUP);
                string[] lines = shown.Split('\n');
                if (System.Array.IndexOf(lines, POPUP + "/mHeroInfoBox") >= 0) heroCards++;
                if (System.Array.IndexOf(lines, POPUP + "/mCurrencyInfoBox") >= 0 && heroCards > 0)
                {
                    currencyCardsAfterAHero++;
                    Assert.DoesNotContain("mTxtRewardName", shown);
                    Assert.DoesNotContain("mTxtProcessValue", shown);
                }
                Program.run("tap " + POPUP);
                Program.wait(3);
            }
            Assert.True(heroCards > 0);
            Assert.True(currencyCardsAfterAHero > 0);
            // The hero card ends on the hero's rank.
            Assert.Equal(3, hero.getCurrentRank());
            Assert.Equal("3", Program.find(POPUP + "/mHeroInfoBox/mTxtBarValue").GetComponent<Text>().text);
        }

        [Fact]
        public void J07_AHeroCardCostsItsPriceInGemsAndRaisesTheNext_TooFewGemsBuyNothing()
        {
            const string OFFER = "MenuUI/StorePanel/mDailyOffersGrid/mCharacterOfferPrefab", POPUP = "MenuUI/PurchaseCharacterPopupV2";
            PlayerTests.startToTap();
            PlayerTests.completeTutorials();
            PlayerTests.enterGame();
            Program.run("tap GameUI/btnStorePanel");
            Program.wait(3);
            int price = int.Parse(Program.find(OFFER + "/mTxtCost").GetComponent<Text>().text);
            // Gems for one card, and too few for a second one even at the same price.
            GameData.getInstance().getCurrencyGroup().addGem(new BigNumberAlpha(2 * price - 1));
            BigNumberAlpha before = gems();
            Program.run("tap " + OFFER + "/mBtnOffer");
            Program.wait(1);
            Assert.Equal("tapped " + POPUP + "/mBtnOption1", Program.run("tap " + POPUP + "/mBtnOption1"));
            Program.wait(2);
            Assert.Equal(0, (before - price).CompareTo(gems()));
            string next = Program.find(POPUP + "/mBtnOption1/mTxtOption1Price").GetComponent<Text>().text;
            Assert.True(int.Parse(next) > price);

            // The next card is refused: the popup gives way to the store, and nothing is paid or bought.
            BigNumberAlpha left = gems();
            Program.run("tap " + POPUP + "/mBtnOption1");
            Program.wait(1);
            Assert.False(Program.find(POPUP).activeSelf);
            Assert.Equal(0, left.CompareTo(gems()));
            Assert.Equal("19/20", Program.find(OFFER + "/mTxtLimitBuy").GetComponent<Text>().text);
            Assert.Equal(next, Program.find(OFFER + "/mTxtCost").GetComponent<Text>().text);

            // 12 cards given to a locked hero (as LogicGeneral gives a reward) rank it up twice at once, 0 to 2, then 3:
            // the popup's rank label counts 1, 2, 3 until the popup closes.
            CharacterData hero = GameData.getInstance().getAlliesGroup().getAllCharacters().Find(pHero => pHero.getCurrentRank() == 0);
            LogicGeneral.collectRewards(REWARD_TYPE.CHARACTER, 12, hero.getId());
            List<string> ranks = new List<string>();
            for (int i = 0; i < 100 && Program.find(POPUP).activeSelf; i++)
            {
                string rank = Program.find(POPUP + "/mTxtBarValue").GetComponent<Text>().text;
                if (ranks.Count == 0 || ranks[ranks.Count - 1] != rank) ranks.Add(rank);
                Program.wait(0.1f);
            }
            Assert.Equal(new[] { "1", "2", "3" }, ranks);
            Assert.Equal(3, hero.getCurrentRank());
        }

        [Fact]
        public void J12_TheSiloPurchaseEndsUnpaidAndTheSiloKeepsItsLevel()
        {
            const string POPUP = "MenuUI/mPiggyDealPopup(Clone)";
            PlayerTests.startToTap();
            PlayerTests.completeTutorials();
            PlayerTests.enterGame();
            Program.run("tap GameUI/btnStorePanel");
            Program.wait(3);
            // The store's piggy row opens the silo's offer, whose button asks the billing for the silo's package.
            Program.run("tap MenuUI/StorePanel/mPiggyBanksGrid/mShopItemPrefab(Clone)/mBtnBuy");
            Program.wait(1);

            string asked = null;
            GamePayment.testPaymentAnswer = pPackage => { asked = pPackage; return false; };
            try
            {
                Assert.Equal("tapped " + POPUP + "/mBtnBuy", Program.run("tap " + POPUP + "/mBtnBuy"));
                Program.wait(1);
            }
            finally
            {
                GamePayment.testPaymentAnswer = null;
            }
            Assert.Equal(GameData.getInstance().shopItemsGroup.getShopItemDataById(4).iapPackage, asked);
            Assert.Equal(0, GameData.getInstance().getGamePlayGroup().getSiloLevel());
            Assert.Equal("1", Program.find(POPUP + "/mTxtLevel").GetComponent<Text>().text);
        }

        [Fact]
        public void J15_ASkinBoughtWithGemsIsOwnedAndEquipped_TooFewGemsBuyNothing()
        {
            const string PANEL = "MenuUI/mSkinManagerPanel(Clone)", CLASSIC = PANEL + "/mItemsGrid/mSkinItems", ELITE = PANEL + "/mItemsGrid/mSkinItems(Clone)";
            PlayerTests.startToTap();
            PlayerTests.completeTutorials();
            PlayerTests.enterGame();
            GameData data = GameData.getInstance();
            CharacterData hero = data.getAlliesGroup().getUnitById(data.getGamePlayGroup().getEquippedAllies().getValueAt(0));
            SkinData elite = data.skinsGroup.GetSkins(hero.getId()).Find(pSkin => pSkin.baseData.skinName == "elite");
            data.getCurrencyGroup().addGem(new BigNumberAlpha(elite.baseData.gemPrice - 1));
            int classic = hero.getCurrentSkinId();
            // The team screen opens on the first hero; the skins' panel lists Classic (worn) and Elite.
            Program.run("tap GameUI/btnCharactersPanel");
            Program.wait(1);
            Program.run("tap MenuUI/mEquipCharacterScene(Clone)/framePrefabs(Clone)/contentHub/equipCharacterView(Clone)/btnSkin");
            Program.wait(1);
            // Elite costs a gem more than the player has: its buy button is greyed, and a tap on it buys nothing.
            Program.run("tap " + ELITE + "/mBtnSelect");
            Program.run("tap " + PANEL + "/mBtnBuy");
            Assert.Equal(0, gems().CompareTo(elite.baseData.gemPrice - 1));
            Assert.False(elite.unlocked);
            Assert.Equal(classic, hero.getCurrentSkinId());

            // With the price in gems, Elite chosen again is bought and worn.
            data.getCurrencyGroup().addGem(new BigNumberAlpha(1L));
            Program.run("tap " + CLASSIC + "/mBtnSelect");
            Program.run("tap " + ELITE + "/mBtnSelect");
            Assert.Equal("tapped " + PANEL + "/mBtnBuy", Program.run("tap " + PANEL + "/mBtnBuy"));
            Assert.Equal(0, gems().CompareTo(0));
            Assert.True(elite.unlocked);
            Assert.Equal(elite.getId(), hero.getCurrentSkinId());
            Assert.True(Program.find(ELITE + "/mImgSelectionMark").activeSelf);
            Assert.False(Program.find(CLASSIC + "/mImgSelectionMark").activeSelf);
        }

        [Fact]
        public void J21_TheFreeSpinPaysTheWheelsItemAndStartsItsWait_ASpinWithoutGemsOpensTheStore()
        {
            const string CASINO = "MenuUI/mCasinoPanel(Clone)";
            PlayerTests.startToTap();
            PlayerTests.completeTutorials();
            PlayerTests.enterGame();
            GameData data = GameData.getInstance();
            // A wheel whose only prize is its 20 gems (a new game has no gems and its free spin ready).
            data.rewardGroup.getCasinoData().RemoveAll(pReward => pReward.id != 0);
            Program.run("tap GameUI/btnCasino");
            Program.wait(1);
            Assert.Equal("tapped " + CASINO + "/mBtnSpin", Program.run("tap " + CASINO + "/mBtnSpin"));
            // The wheel turns for 6 s of game time (held while the game is paused) and then pays.
            for (int i = 0; i < 300 && gems().CompareTo(0) == 0; i++) Program.wait(0.1f);
            Assert.Equal(0, gems().CompareTo(20));
            Assert.InRange(data.getFreeSpinCooldown(), 23 * 3600, 24 * 3600);
            Assert.StartsWith("Free in: 23:59:", Program.find(CASINO + "/mTxtFreeSpinCountdown").GetComponent<Text>().text);

            // The next spin costs 60 gems: with 20 the button takes the player to the store instead.
            Assert.Equal("tapped " + CASINO + "/mBtnSpin", Program.run("tap " + CASINO + "/mBtnSpin"));
            Program.wait(1);
            Assert.False(Program.find(CASINO).activeSelf);
            Assert.True(Program.find("MenuUI/StorePanel").activeSelf);
            Assert.Equal(0, gems().CompareTo(20));
        }
    }
}
