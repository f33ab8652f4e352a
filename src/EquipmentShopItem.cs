/*
 * Daily equipment offer whose gem cost rises with each purchase of its offer slot, capped at 50
 * purchases. setData fills the icon, cost and remaining count and marks the item initialized. A
 * press pays the gems, records the purchase in the daily offer group, recomputes the cost and
 * button state, and logs analytics.
 */
using Utilities.Common;
using ralderix;

using UnityEngine;

namespace IdleDefense
{
    public class EquipmentShopItem : DailyShopItem
    {
        private ItemAtt mData;

        protected override void OnEnable()
        {
            if (!mInitialized) return;

            base.OnEnable();

            updateInfo();

            checkPrice();
        }

        public void setData(ItemAtt pItemData, int pIndex)
        {
            mData = pItemData;
            mOfferIndex = pIndex;

            mImgIcon.sprite = mData.getIcon();

            updateInfo();

            checkPrice();

            // The gem listener itself is only registered at the next OnEnable, since base.OnEnable
            // checks this flag.
            mInitialized = true;
        }

        private void updateInfo()
        {
            if (mData == null || mOfferIndex < 0) return;

            GameData gameData = GameData.getInstance();
            DailyOfferGroup dailyOffer = gameData.dailyOfferGroup;

            int buyCount = dailyOffer.getItemBuyCount(mOfferIndex);
            mTxtLimitBuy.text = string.Format("{0}/{1}", 50 - buyCount, 50);
            if (dailyOffer.maxBuyItem(mOfferIndex)) buyCount = 50;

            int baseCost = 0;
            int increase = 0;
            baseCost = 20;
            increase = 2;

            // Cost is 20 plus 2 per purchase. After 3 buys the label reads 47/50 and the cost is
            // 26. Once maxBuyItem holds, buyCount is forced to 50, so the cost shows 120.
            mCost = baseCost + increase * buyCount;

            mTxtCost.text = mCost.ToString();
        }

        protected override void btnOffer_Pressed()
        {
            GameData gameData = GameData.getInstance();

            if (gameData.getCurrencyGroup().canPayGem(BigNumberAlpha.Create(mCost)))
            {
                gameData.getCurrencyGroup().payGem(BigNumberAlpha.Create(mCost));

                gameData.dailyOfferGroup.buyItem(mOfferIndex);

                updateInfo();

                checkPrice();

                RFirebaseManager.LogEvent("buy_item_offer", true, true);

                RFirebaseManager.LogEvent("total_gem_spent_to_item_offer", "total_gem", (long)mCost, true);
            }
        }

        protected override void checkPrice()
        {
            if (!mInitialized || mOfferIndex < 0) { base.checkPrice(); return; }
            // A sold-out slot shows the disabled colour whatever the gem balance.
            if (GameData.getInstance().dailyOfferGroup.maxBuyItem(mOfferIndex))
            {
                mBtnOffer.SwitchButtonColor(false);
            }
            else
            {
                base.checkPrice();
            }
        }
    }
}
