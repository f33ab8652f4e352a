/*
 * A Unity UI card shows one shop item: its name, icon, price, an optional reward amount and level,
 * and a buy button. setData stores the item and panel, wires the button and renders the card.
 * OnEnable re-renders and, while the item is in its time window, starts a once-per-second check
 * that re-renders when the deal expires or runs out. Buying goes through GamePayment with a
 * listener whose callbacks reach onPurchaseResult. While enabled, the card also refreshes whenever
 * a PurchasedShopItemEvent is raised.
 */
using ralderix;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
    public class ShopItemCard : MonoBehaviour
    {
        [SerializeField]
        private Image mImgIcon;
        [SerializeField]
        private Text mTxtName;
        [SerializeField]
        private Text mTxtRewadAmount;
        [SerializeField]
        private GameObject mItemLevel;
        [SerializeField]
        private Text mTxtItemLevel;
        [SerializeField]
        private Button mBtnBuy;
        [SerializeField]
        private Text mTxtPrice;

        private StorePanel mStorePanel;
        private ShopItemData mShopItem;
        /// <summary>
        /// Blocks repeat taps while a purchase is pending; it is cleared by onPurchaseResult or by
        /// the catch in btnBuy_Pressed.
        /// </summary>
        private bool mProcessing;

        private GameData mGameData
        {
            get { return GameData.getInstance(); }
        }

        private void Start()
        {
        }

        private void OnDestroy()
        {
        }

        private void OnEnable()
        {
            // mShopItem stays null until setData runs, so an enable before that renders nothing
            // and starts no timer.
            if (mShopItem != null)
            {
                updateInfo();
                if (mShopItem.isGoodTime(RServer.getCurrentTime()))
                {
                    StartCoroutine(iEUpdate());
                }
            }


            RGame.addListener<PurchasedShopItemEvent>(onPurchasedAnyShopItem);
        }

        private void OnDisable()
        {
            RGame.removeListener<PurchasedShopItemEvent>(onPurchasedAnyShopItem);
        }

        /// <summary>
        /// Polls once per second and refreshes a single time when no time is left or the deal is
        /// exhausted, then ends. Deactivating the GameObject stops it, and the next OnEnable starts
        /// a new one.
        /// </summary>
        private IEnumerator iEUpdate()
        {
            // A single WaitForSeconds is reused so the loop does not allocate on each pass.
            WaitForSeconds oneSecond = new WaitForSeconds(1);

            while (true)
            {
                var remainTime = mShopItem.getLeftTimeExpiration(RServer.getCurrentTime().Value);
                if (remainTime <= 0 || mShopItem.outOfDeal())
                {
                    updateInfo();
                    break;
                }
                yield return oneSecond;
            }
        }

        public void setData(ShopItemData pShopItem, StorePanel pStorePanel)
        {
            // Each call adds one more listener, so after two calls a single click runs
            // btnBuy_Pressed twice.
            mBtnBuy.onClick.AddListener(btnBuy_Pressed);

            mStorePanel = pStorePanel;

            mShopItem = pShopItem;

            updateInfo();
        }

        private void updateInfo()
        {
            // An idName of 0 or less means there is no name, and the label is hidden.
            var name = mShopItem.idName > 0 ? Lang.get(mShopItem.idName) : string.Empty;
            mTxtName.SetActive(!string.IsNullOrEmpty(name));
            mTxtName.text = name;

            mImgIcon.sprite = mShopItem.getIcon();
            mImgIcon.SetNativeSize();

            mTxtPrice.text = mShopItem.displayPrice;

            // Both optional parts are hidden first so a re-render drops what an earlier state
            // showed.
            mItemLevel.SetActive(false);

            mTxtRewadAmount.SetActive(false);

            // A reward amount of 1 shows no number; a reward amount of 5 shows whatever getAmount
            // returns for the current time.
            if (mShopItem.rewardAmount > 1)
            {
                mTxtRewadAmount.SetActive(true);
                mTxtRewadAmount.text = mShopItem.getAmount(RServer.getCurrentTime()).ToString();
            }

            if (mShopItem.isSiloUpgrade())
            {
                mItemLevel.SetActive(true);
                int siloLevel = mGameData.getGamePlayGroup().getSiloLevel();
                // The label shows the next level, so a stored level of 0 displays "1"; from level
                // 2 upward the price reads "MAX".
                mTxtItemLevel.text = (siloLevel + 1).ToString();
                if (siloLevel >= 2)
                {
                    mTxtPrice.text = "MAX";
                }
            }
        }

        private void btnBuy_Pressed()
        {
            // Silo upgrades open the piggy deal popup instead of starting a payment.
            if (mShopItem.isSiloUpgrade())
            {
                MenuUI.instance.showPiggyDealPopup();
            }
            else
            {
                try
                {
                    GamePayment iap = GamePayment.getInstance();

                    if (iap != null)
                    {
                        if (mProcessing)
                        {
                            return;
                        }

                        // The flag is set only off Android, so on Android repeated taps are not
                        // blocked here.
                        if (Application.platform != RuntimePlatform.Android)
                        {
                            mProcessing = true;
                        }

                        GamePaymentListener listener = new GamePaymentListener();
                        listener.onBuySuccessed = (string packageName) => { this.onPurchaseResult(true); };
                        listener.onBuyFailed = (string message) => { this.onPurchaseResult(false); };

                        iap.purchase(mShopItem.iapPackage, listener);
                    }
                    else
                    {
                        FabricManager.LogEvent("payement_is_null", "package", mShopItem.iapPackage, false);
                    }
                }
                catch
                {
                    // Resetting the flag keeps the button usable after a failed purchase attempt.
                    FabricManager.LogUnExpectedException("ShopItemCard:btnBuy_Pressed");
                    mProcessing = false;
                }
            }
        }

        private void onPurchaseResult(bool pSuccessed)
        {
            mProcessing = false;

            if (!pSuccessed)
            {
                return;
            }

            // For reward type 1, the shown amount includes any bonus: a rewardAmount of 100 plus a
            // bonus of 20 plays the effect with "120".
            if (mShopItem.rewardType == 1)
            {
                float rewardAmount = mShopItem.rewardAmount;
                if (mShopItem.hasBonus)
                {
                    rewardAmount = mShopItem.rewardAmount + mShopItem.getBonusAmount();
                }

                RFirebaseManager.LogEvent(string.Format("total_buy_gem_pack_{0}", mShopItem.getId()), false, true);

                CanvasFX.playGemMinimalFX(mImgIcon.transform.position, rewardAmount.ToString());
            }

            updateInfo();
        }

        private void endProcessing()
        {
            mProcessing = false;
        }

        /// <summary>
        /// Dims the button to 0.65 alpha and turns off interaction through a CanvasGroup, adding
        /// one if the button has none.
        /// </summary>
        private void enableButton(Button pButton, bool pValue)
        {
            CanvasGroup canvasGroup = pButton.GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = pButton.gameObject.AddComponent<CanvasGroup>();
            }

            if (!pValue)
            {
                canvasGroup.alpha = 0.65f;
                canvasGroup.interactable = false;
            }
            else
            {
                canvasGroup.alpha = 1.0f;
                canvasGroup.interactable = true;
            }
        }

        private void onPurchasedAnyShopItem(PurchasedShopItemEvent e)
        {
            // Item id 4 refreshes at once; every other id refreshes after 0.1 seconds.
            if (e.itemData.getId() == 4)
            {
                updateInfo();

                return;
            }

            // Invoke finds the method by its string name, so renaming iKLateUpdateInfo would stop
            // this refresh without an error.
            Invoke("iKLateUpdateInfo", 0.1f);
        }

        private void iKLateUpdateInfo()
        {
            updateInfo();
        }
    }
}
