/*
 * Chooses which promotion pack the shop shows and swaps between a limited-pack view and a
 * basic-pack view. A starter pack valid at the server time wins, then an event pack, then whatever
 * the shop group reports as the current show pack. While enabled it also follows
 * ChangedIAPPackShowEvent. For its whole lifetime it listens for chest purchases, and it offers
 * the current pack in a popup when the player is left below that chest type's gem threshold.
 */
using ralderix;
using UnityEngine;
using Utilities.Common;

namespace IdleDefense
{
    public class PromotionPackShow : MonoBehaviour
    {
        [SerializeField] private LimitedPackShow mLimitedPackShow;
        [SerializeField] private BasicPackShow mBasicPackShow;

        /// <summary>
        /// Subscribed in Start and removed in OnDestroy, unlike the pack-change event, so chest
        /// purchases are handled even while this object is disabled.
        /// </summary>
        private void Start()
        {
            RGame.addListener<PurchasedChestEvent>(onPurchasedChest);
        }

        private void OnDestroy()
        {
            RGame.removeListener<PurchasedChestEvent>(onPurchasedChest);
        }

        private void OnEnable()
        {
            showInfo();

            RGame.addListener<ChangedIAPPackShowEvent>(onChangedIAPPackShow);
        }
        private void OnDisable()
        {
            RGame.removeListener<ChangedIAPPackShowEvent>(onChangedIAPPackShow);
        }

        private void showInfo()
        {
            ShopPackageData starterPack = GameData.getInstance().shopItemsGroup.getStarterPack(RServer.getCurrentTime());
            ShopPackageData eventPack = GameData.getInstance().shopItemsGroup.getEventPack(RServer.getCurrentTime());
            if (starterPack != null)
            {
                // Removing before adding keeps exactly one subscription however often showInfo
                // runs; a purchase then re-runs showInfo to pick the next pack.
                starterPack.onPurchasedEvent -= onPurchasedStarterPack;
                starterPack.onPurchasedEvent += onPurchasedStarterPack;
                showLimitedPack(starterPack);
            }
            else if (eventPack != null)
            {
                eventPack.onPurchasedEvent -= onPurchasedStarterPack;
                eventPack.onPurchasedEvent += onPurchasedStarterPack;
                showLimitedPack(eventPack);
            }
            else
            {
                // If the current pack is neither kind, or is null, both views stay as they were.
                IAPItem currentPack = GameData.getInstance().shopItemsGroup.getCurrentShowPack();
                if (currentPack is ShopItemData)
                {
                    showBasicPack(currentPack as ShopItemData);
                }
                else if (currentPack is ShopPackageData)
                {
                    showLimitedPack(currentPack as ShopPackageData);
                }
            }
        }

        private void onPurchasedStarterPack()
        {
            showInfo();
        }

        /// <summary>
        /// Showing and toggling together keeps exactly one of the two views active.
        /// </summary>
        private void showLimitedPack(ShopPackageData pData)
        {
            mLimitedPackShow.show(pData);
            mLimitedPackShow.SetActive(true);
            mBasicPackShow.SetActive(false);
        }

        private void showBasicPack(ShopItemData pData)
        {
            mBasicPackShow.show(pData);
            mLimitedPackShow.SetActive(false);
            mBasicPackShow.SetActive(true);
        }

        /// <summary>
        /// Unlike showInfo, this skips the starter and event pack checks and shows the current pack
        /// directly.
        /// </summary>
        private void onChangedIAPPackShow(ChangedIAPPackShowEvent e)
        {
            ShopItemsGroup shopItems = GameData.getInstance().shopItemsGroup;
            IAPItem currentPack = shopItems.getCurrentShowPack();

            if (currentPack is ShopItemData)
            {
                showBasicPack(currentPack as ShopItemData);
            }
            else if (currentPack is ShopPackageData)
            {
                showLimitedPack(currentPack as ShopPackageData);
            }
        }


        private void onPurchasedChest(PurchasedChestEvent e)
        {
            // Thresholds by chest type: 0 uses 100 gems, 1 uses 300, 2 uses 1000. ok is true when
            // canPayGem reports the player cannot pay that amount, for example type 1 with 250
            // gems; any other type leaves ok false.
            bool ok = false;
            CurrencyGroup cg = GameData.getInstance().getCurrencyGroup();
            if (e.chestType == 0)
            {
                ok = !cg.canPayGem(BigNumberAlpha.Create(100));
            }
            else if (e.chestType == 1)
            {
                ok = !cg.canPayGem(BigNumberAlpha.Create(300));
            }
            else if (e.chestType == 2)
            {
                ok = !cg.canPayGem(BigNumberAlpha.Create(1000));
            }

            if (ok)
            {
                ShopItemsGroup shopItems = GameData.getInstance().shopItemsGroup;
                IAPItem currentPack = shopItems.getCurrentShowPack();
                System.DateTime? now = RServer.getCurrentTime();
                // The pack must exist and pass isGoodTime for the server time. Each pack kind uses
                // its own key in WaitUntilSecond, and the callback sets MenuUI's wait flags for
                // tutorial, popups and panels before opening the matching popup.
                if (currentPack != null && currentPack.isGoodTime(now))
                {
                    if (currentPack is ShopItemData)
                    {
                        Utilities.Common.CoroutineUtil.WaitUntilSecond(1001, () =>
                        {
                            MenuUI.instance.mustWaitForTutorial = true;
                            MenuUI.instance.mustWaitForNoPopup = true;
                            MenuUI.instance.mustWaitForNoPanel = true;
                            MenuUI.instance.showBasicPackPopup(currentPack as ShopItemData);
                        }, 3f);
                    }
                    else if (currentPack is ShopPackageData)
                    {
                        Utilities.Common.CoroutineUtil.WaitUntilSecond(1002, () =>
                        {
                            MenuUI.instance.mustWaitForTutorial = true;
                            MenuUI.instance.mustWaitForNoPopup = true;
                            MenuUI.instance.mustWaitForNoPanel = true;
                            MenuUI.instance.showSpecialPackPopup(currentPack as ShopPackageData);
                        }, 3f);
                    }
                }
            }
        }

    }
}
