using IdleDefense;
using Player;
using ralderix;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The store's in-app packs (J11): the billing stand-in answers unpaid unless the test's own call answers.</summary>
    public class StoreTests
    {
        private const string PACK = "MenuUI/StorePanel/mGemsGrid/mShopItemPrefab";

        private static BigNumberAlpha gems()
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
        }
    }
}
