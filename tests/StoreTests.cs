using IdleDefense;
using Player;
using ralderix;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The store's in-app packs (J11): the billing stand-in answers unpaid unless the test's own call answers; its chests (J13).</summary>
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
        }

        [Fact]
        public void J13_AChestPaidWithGemsShowsTheHeroInfoOnlyOnHeroCards()
        {
            const string POPUP = "MenuUI/mChestRewardPopup(Clone)";
            PlayerTests.startToTap();
            PlayerTests.completeTutorials();
            PlayerTests.enterGame();
            GameData.getInstance().getCurrencyGroup().addGem(new BigNumberAlpha(1000L));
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
                Program.wait(2);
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
        }
    }
}
