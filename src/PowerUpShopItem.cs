/*
 * Drives one shop row for a power-up: it fills icon, name and description from a PowerUpData,
 * shows either the stock count with a USE button or the gem price, and handles presses. setData
 * must run first, because the lifecycle hooks skip their work while mPowerUpData is null.
 * Refreshes come from three sources: the data's onInfoChanged event, the global GemChangeEvent,
 * and the info popup closing. The store panel is shared by all rows and holds the single active
 * purchase effect. Offline-gold rows compute their reward from the panel's 15-minute gold value.
 */
using Newtonsoft.Json;
using ralderix;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
    public class PowerUpShopItem : MonoBehaviour
    {
        [Space(5)]
        [SerializeField] private Image mImgItemIcon;
        [SerializeField] private Text mTxtDescription;

        // price
        [SerializeField] private Text mTxtPrice;
        [SerializeField] private Text mTxtQuantity;

        // general
        [SerializeField] private Text mTxtName;
        [SerializeField] private Button mBtnBuy;
        [SerializeField] private Image mImgCurrencyIcon;

        // for data
        private PowerUpData mPowerUpData;

        // object
        private StorePanel mStorePanel;
        // offline gold
        private BigNumberAlpha mGold;
        private int mIndex;

        /// <summary>
        /// Wraps mBtnBuy and is created anew on each setData call.
        /// </summary>
        private PriceButton mPBtnBuy;

        /// <summary>
        /// Guards against subscribing onInfoChanged twice, since both setData and OnEnable call
        /// addListener; OnDisable clears it so the next enable subscribes again.
        /// </summary>
        private bool mAddedListener = false;
        // set data
        public void setData(PowerUpData pPowerUpData, StorePanel pStorePanel, int pIndex)
        {
            this.mPowerUpData = pPowerUpData;

            mStorePanel = pStorePanel;
            mIndex = pIndex;

            // PriceButton gets the press handler plus a second callback that calls moveToStore(3)
            // on the store panel.
            mPBtnBuy = new PriceButton(mBtnBuy, btnBuy_Pressed, () =>
            {
                MenuUI.instance.storePanel.moveToStore(3);
            });

            mImgItemIcon.sprite = mPowerUpData.getIcon();
            // Reset so a reused row never keeps another item's gold amount; updateGoldValue
            // refills it only for offline-gold items.
            mGold = null;

            mTxtDescription.text = mPowerUpData.getDisplayDuration();
            // An id of zero or less, or a lookup that returns an empty string, falls back to the
            // default name.
            string name = mPowerUpData.getIdName() > 0 ? Lang.get(mPowerUpData.getIdName()) : string.Empty;
            if (string.IsNullOrEmpty(name))
            {
                mTxtName.text = mPowerUpData.getDefaultName();
            }
            else
            {
                mTxtName.text = name;
            }

            updateInfo();
            updateGoldValue();


            addListener();
        }

        #region life cycle
        /// <summary>
        /// On re-enable, the duration text, price state and gold value are refreshed, since stock
        /// or gem balance may have changed while hidden; before setData these calls return early.
        /// </summary>
        private void OnEnable()
        {
            if (mPowerUpData != null)
                mTxtDescription.text = mPowerUpData.getDisplayDuration();
            

            RGame.addListener<GemChangeEvent>(onGemChanged);

            updateInfo();
            updateGoldValue();

            addListener();
        }

        /// <summary>
        /// Dropping onInfoChanged and resetting the flag lets the next OnEnable subscribe again
        /// through addListener.
        /// </summary>
        private void OnDisable()
        {
            if (mPowerUpData != null)
                mPowerUpData.onInfoChanged -= onInfoChanged;


            mAddedListener = false;
            RGame.removeListener<GemChangeEvent>(onGemChanged);
        }

        private void OnDestroy()
        {
            RGame.removeListener<GemChangeEvent>(onGemChanged);
        }
        #endregion

        #region general
        private void addListener()
        {
            if (mAddedListener)
                return;

            if (mPowerUpData != null)
            {
                mAddedListener = true;
                mPowerUpData.onInfoChanged += onInfoChanged;
            }
        }
        
        /// <summary>
        /// Stock takes priority: only when none is held does the gem balance decide whether the buy
        /// button is payable.
        /// </summary>
        private void updateInfo()
        {
            if (mPowerUpData == null)
                return;

            if (!checkQuantity())
            {
                checkPrice();
            }
        }

        private void updateGoldValue()
        {
            if (mPowerUpData == null)
                return;

            if (mPowerUpData.getType() == PowerUpTypeConfig.PowerUpType.OfflineGold)
            {
                // The reward scales with the number of 15-minute blocks in the duration: for 3600
                // seconds, times is 4, so mGold is four times offlineGold15m. The description then
                // shows that amount instead of the duration.
                long times = Mathf.CeilToInt(mPowerUpData.getSecondsDuration() / 900);
                mGold = MenuUI.instance.storePanel.offlineGold15m * times;
                mTxtDescription.text = mGold.GetKKKString();
            }
        }

        /// <summary>
        /// Returns true when stock exists; in that case the button reads USE, hides the currency
        /// icon and is made payable. Otherwise the gem price is shown and payability is left to
        /// checkPrice.
        /// </summary>
        private bool checkQuantity()
        {
            int quantity = mPowerUpData.getQuantityInStock();
            if (quantity > 0)
            {
                mTxtQuantity.text = string.Format("x{0}", quantity);

                mTxtPrice.text = "USE";
                mImgCurrencyIcon.gameObject.SetActive(false);
                mPBtnBuy.SetPayable(true);
                mPBtnBuy.SwithButton(CommonConfig.ButtonType.GreenButtonM);
            }
            else
            {
                mTxtQuantity.text = string.Empty;

                UIHelper.setText(mTxtPrice, mPowerUpData.getGemPrice().ToString());
                mImgCurrencyIcon.gameObject.SetActive(true);
                mPBtnBuy.SwithButton(CommonConfig.ButtonType.PurpleButtonM);
            }
            return quantity > 0;
        }

        private void checkPrice()
        {
            CurrencyGroup group = GameData.getInstance().getCurrencyGroup();

            if (group.canPayGem(BigNumberAlpha.Create(mPowerUpData.getGemPrice())))
            {
                mPBtnBuy.SetPayable(true);
            }
            else
            {
                mPBtnBuy.SetPayable(false);
            }
        }
        #endregion

        #region event
        /// <summary>
        /// Items whose getPowerUpType is not OfflineGold go through the info popup, and the row
        /// refreshes when the popup hides; the rest are bought or used directly here.
        /// </summary>
        private void btnBuy_Pressed()
        {
            if (mPowerUpData.getPowerUpType() != PowerUpTypeConfig.PowerUpType.OfflineGold)
            {
                MenuUI.instance.showPowerUpInfoPopup(mPowerUpData, mGold);
                MenuUI.instance.powerUpInfoPopup.onDidHideEvent += onPowerUpInfoPopupDidHide;
                
                return;
            }

            int quantity = mPowerUpData.getQuantityInStock();
            // With empty stock, the gem price is paid, and only on success is the power-up applied
            // with use(0) or useOfflineGold(0, mGold) and the spend logged; a failed payGem does
            // nothing.
            if (quantity == 0)
            {
                CurrencyGroup group = GameData.getInstance().getCurrencyGroup();

                bool ok = group.payGem(BigNumberAlpha.Create(mPowerUpData.getGemPrice()));
                if (ok)
                {
                    RFirebaseManager.LogEvent("buy_power_up", "power_up_name", mPowerUpData.getDefaultName());
                    PowerUpData data = mPowerUpData;
                    switch (data.getType())
                    {
                        case PowerUpTypeConfig.PowerUpType.AutoUpgrade:
                            data.use(0);
                            RFirebaseManager.LogEvent("total_gem_spent_to_auto_skill", "total_gem", (long)mPowerUpData.getGemPrice());
                            break;
                        case PowerUpTypeConfig.PowerUpType.DamageBoost:
                            data.use(0);
                            RFirebaseManager.LogEvent("total_gem_spent_to_boost_dmg", "total_gem", (long)mPowerUpData.getGemPrice());
                            break;
                        case PowerUpTypeConfig.PowerUpType.OfflineGold:
                            data.useOfflineGold(0, mGold);
                            RFirebaseManager.LogEvent("total_gem_spent_to_gold", "total_gem", (long)mPowerUpData.getGemPrice());
                            break;
                        case PowerUpTypeConfig.PowerUpType.SpeedUp:
                            data.use(0);
                            RFirebaseManager.LogEvent("total_gem_spent_to_speed_up", "total_gem", (long)mPowerUpData.getGemPrice());
                            break;
                        case PowerUpTypeConfig.PowerUpType.x2Gold:
                            data.use(0);
                            RFirebaseManager.LogEvent("total_gem_spent_to_x2_gold", "total_gem", (long)mPowerUpData.getGemPrice());
                            break;
                    }


                    playFX(mPowerUpData.getType() == PowerUpTypeConfig.PowerUpType.OfflineGold);
                }
            }
            else if (quantity > 0)
            {
                // With stock held, one unit is consumed; offline gold recomputes mGold after use
                // and shows that amount in the effect.
                if (mPowerUpData.getType() != PowerUpTypeConfig.PowerUpType.OfflineGold)
                {
                    mPowerUpData.use(1);
                    playFX(false);
                }
                else
                {
                    mPowerUpData.useOfflineGold(1, mGold);
                    updateGoldValue();
                    playFX(true);
                }
                updateInfo();
            }
        }

        /// <summary>
        /// Unsubscribes itself so each press's subscription fires only once, then refreshes the
        /// price state.
        /// </summary>
        private void onPowerUpInfoPopupDidHide()
        {
            MenuUI.instance.powerUpInfoPopup.onDidHideEvent -= onPowerUpInfoPopupDidHide;
            updateInfo();
        }

        /// <summary>
        /// Any previous effect stored on the shared store panel is cleared and disabled first, so
        /// only the latest purchase effect remains. The gold variant reads mGold, which is set only
        /// for offline-gold items.
        /// </summary>
        private void playFX(bool isGold)
        {
            SoundManager.PlayUISFX(SoundsCollection.KEY.power_up);
            if (mStorePanel.customFX != null)
            {
                mStorePanel.customFX.clear();
                mStorePanel.customFX.enabled = false;
            }

            if (isGold)
            {
                mStorePanel.customFX = CanvasFX.playGoldMinimalFX(mImgItemIcon.transform.position, mGold.GetKKKString());
            }
            else
            {
                mStorePanel.customFX = CanvasFX.playStarMinimalFX(mImgItemIcon.transform.position);
            }
        }

        private void onInfoChanged()
        {
            updateInfo();
        }

        /// <summary>
        /// Same work as updateInfo without its null check, so it relies on setData having run
        /// before a gem change arrives while the row is enabled.
        /// </summary>
        private void onGemChanged(GemChangeEvent e)
        {
            if(!checkQuantity())
                checkPrice();
        }


        #endregion

        internal PowerUpData getData()
        {
            return mPowerUpData;
        }

        internal Button getBuyButton()
        {
            return mBtnBuy;
        }
    }
}
