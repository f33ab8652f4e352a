/*
 * A shop tile for buying a character from the daily offer list, built on DailyShopItem. setData
 * stores the character and the offer index. updateInfo then writes the remaining-buys label and a
 * cost that grows with each purchase, and checkPrice sets the button look. While enabled, the tile
 * listens to the purchase popup's hide event and refreshes both after a purchase attempt.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using Utilities.Common;

namespace IdleDefense
{
    public class CharacterShopItem : DailyShopItem
    {
        private CharacterData mData;

        /// <summary>
        /// Skipped until setData has run, so a tile with no data adds no handler. Removing a
        /// handler that was never added, as OnDisable may do, has no effect.
        /// </summary>
        protected override void OnEnable()
        {
            if (!mInitialized)
                return;
            base.OnEnable();
            PurchaseCharacterPopupV2 purchaseCharacterPopup = MenuUI.instance.purchaseCharacterPopup;
            purchaseCharacterPopup.onDidHideEvent += onPurchaseCharacterPopupHide;
            updateInfo();
            checkPrice();
        }

        private void OnDisable()
        {
            PurchaseCharacterPopupV2 purchaseCharacterPopup = MenuUI.instance.purchaseCharacterPopup;
            purchaseCharacterPopup.onDidHideEvent -= onPurchaseCharacterPopupHide;
        }

        private void onPurchaseCharacterPopupHide()
        {
            updateInfo();
            checkPrice();
        }

        public void setData(CharacterData pData, int pIndex)
        {
            mData = pData;
            mOfferIndex = pIndex;
            mImgIcon.sprite = pData.getUnlockedIcon();
            GameData gd = GameData.getInstance();
            DailyOfferGroup offerGroup = gd.dailyOfferGroup;
            updateInfo();
            checkPrice();
            mInitialized = true;
        }

        /// <summary>
        /// Opens the purchase popup instead of buying directly; that popup's hide event drives the
        /// refresh in onPurchaseCharacterPopupHide.
        /// </summary>
        protected override void btnOffer_Pressed()
        {
            MenuUI.instance.showPurchaseCharacterPanel(mData, mOfferIndex);
        }

        private void updateInfo()
        {
            if (mData == null || mOfferIndex < 0)
            {
                return;
            }

            GameData gd = GameData.getInstance();
            DailyOfferGroup offerGroup = gd.dailyOfferGroup;
            int bought = offerGroup.getCharacterBuyCount(mOfferIndex);
            // The label uses the real buy count out of 20, before the count is capped below.
            mTxtLimitBuy.text = string.Format("{0}/{1}", 20 - bought, 20);

            // Once the offer is maxed, the price is computed as if 20 were bought. Example: rarity
            // 1 with 3 bought costs 100 + 10*3 = 130, and a maxed rarity 2 offer costs 200 + 25*20
            // = 700. A rarity other than 0, 1 or 2 leaves the cost at 0.
            if (offerGroup.maxBuyCharacter(mOfferIndex))
            {
                bought = 20;
            }

            int cost = 0;
            int costByTime = 0;
            switch (mData.getRarity())
            {
                case 0:
                    cost = 25;
                    costByTime = 5 * bought;
                    break;
                case 1:
                    cost = 100;
                    costByTime = 10 * bought;
                    break;
                case 2:
                    cost = 200;
                    costByTime = 25 * bought;
                    break;
            }
            mCost = cost + costByTime;
            mTxtCost.text = mCost.ToString();
        }

        protected override void checkPrice()
        {
            try
            {
                if (!mInitialized || mOfferIndex < 0)
                {
                    base.checkPrice();
                    return;
                }
                // A maxed offer greys the button instead of running the base price check. The
                // button component is set enabled either way.
                if (GameData.getInstance().dailyOfferGroup.maxBuyCharacter(mOfferIndex))
                {
                    mBtnOffer.SwitchButtonColor(false);
                }
                else
                    base.checkPrice();
                mBtnOffer.enabled = true;
            }
            catch { }
        }
    }
}
