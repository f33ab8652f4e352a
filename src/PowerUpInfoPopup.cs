/*
 * Popup that describes one power-up and lets the player either use a stocked unit or buy one with
 * gems. setInfo stores the power-up and an optional gold amount. updateInfo then fills the title,
 * description, optional gold value, icon and the look of the confirm button. The confirm handler
 * uses stock first and otherwise pays the gem price, then refreshes the view, plays a sound and
 * starts a gold or star effect, which is kept so that hiding the popup can clear it. While
 * enabled, gem change events recolour the button through the same three-way check as updateInfo.
 */
using Utilities.Common;
using ralderix;

using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class PowerUpInfoPopup : BasePanel
    {
        [SerializeField] private Text mTxtTitle;

        [SerializeField] private Image mImgItemIcon;

        [SerializeField] private Text mTxtDescription;

        [SerializeField] private Text mTxtQuantity;

        [SerializeField] private Image mImgCurrencyIcon;
        [SerializeField] private Text mTxtPrice;

        [SerializeField] private Button mBtnConfirm;
        [SerializeField] private Text mTxtUse;
        [SerializeField] private GameObject mValue;
        [SerializeField] private Text mTxtValue;
        [SerializeField] private Image mImgValue;
        
        private PowerUpData mPowerUpData;
        private CustomFX mCustomFX;
        /// <summary>
        /// Gold amount for the offline gold kind. It is passed in by setInfo or, when null,
        /// computed in updateInfo and then reused by the use and effect calls in
        /// BtnConfirm_Pressed.
        /// </summary>
        private BigNumberAlpha mGold;

        private void Start()
        {
            mBtnConfirm.onClick.AddListener(BtnConfirm_Pressed);
        }


        protected override void OnEnable()
        {
            base.OnEnable();
            // Added on enable and removed on disable, so gem updates only reach the popup while it
            // is enabled.
            RGame.addListener<GemChangeEvent>(onGemChanged);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RGame.removeListener<GemChangeEvent>(onGemChanged);
        }

        /// <summary>
        /// Clears and disables the last success effect stored by BtnConfirm_Pressed, if there is
        /// one.
        /// </summary>
        protected override void onDidHide()
        {
            base.onDidHide();
            if (mCustomFX != null)
            {
                mCustomFX.clear();
                mCustomFX.enabled = false;
            }
        }

        public override void initialize()
        {
            base.initialize();
            // Marks this panel as the popup kind once the base setup has run.
            mType = PanelType.Popup;
        }

        public void setInfo(PowerUpData pPowerUp, BigNumberAlpha pGold = null)
        {
            mPowerUpData = pPowerUp;
            mGold = pGold;
            updateInfo();
        }

        private void updateInfo()
        {
            mValue.SetActive(false);
            // The title falls back to the default name when the name id is zero or less or the
            // localized text is empty.
            string lang = mPowerUpData.getIdName() > 0 ? Lang.get(mPowerUpData.getIdName()) : string.Empty;
            if (string.IsNullOrEmpty(lang))
            {
                mTxtTitle.text = mPowerUpData.getDefaultName();
            }
            else
            {
                mTxtTitle.text = lang;
            }
            

            mTxtDescription.text = mPowerUpData.getDetailDescription();

            int type = mPowerUpData.getType();
            // Offline gold is the only kind that shows a gold value.
            if (type == PowerUpTypeConfig.PowerUpType.OfflineGold)
            {
                mValue.SetActive(true);
                // Computed only when setInfo got no gold, and the result stays in mGold until
                // setInfo is called again.
                if (mGold == null)
                {
                    mGold = mPowerUpData.calcOfflineGold();
                }
                mTxtValue.text = mGold.GetKKKString();
                mImgValue.sprite = SpritesCollection.instance.GetCommonIcon("iconGold");
                mTxtValue.color = Utils.hexToColor("FFB800FF");
            }

            // Any stock above zero gives the green USE button. Otherwise an affordable gem price
            // gives the purple button, and otherwise the dimmed colour. checkQuantity runs first
            // because it also switches which labels are visible.
            if (checkQuantity())
            {
                mBtnConfirm.SwitchButtonColor(true);
                mBtnConfirm.SwitchButton(CommonConfig.ButtonType.GreenButtonB);
            }
            else if (checkPrice())
            {
                mBtnConfirm.SwitchButtonColor(true);
                mBtnConfirm.SwitchButton(CommonConfig.ButtonType.PurpleButtonB);
            }
            else
            {
                mBtnConfirm.SwitchButtonColor(false);
            }

            mImgItemIcon.sprite = mPowerUpData.getIcon();
        }

        public Button getConfimButton()
        {
            return mBtnConfirm;
        }

        /// <summary>
        /// Switches between the stock view (an x count and USE) and the price view (currency icon
        /// and gem price), and reports whether any stock remains. For example, 3 in stock shows x3.
        /// </summary>
        private bool checkQuantity()
        {
            int qty = mPowerUpData.getQuantityInStock();

            if (qty > 0)
            {
                mTxtQuantity.SetActive(true);
                mTxtQuantity.text = "x" + qty;

                mTxtPrice.SetActive(false);

                mImgCurrencyIcon.SetActive(false);

                mTxtUse.SetActive(true);
                mTxtUse.text = "USE";
            }
            else
            {
                mTxtQuantity.SetActive(false);

                mImgCurrencyIcon.SetActive(true);
                mTxtPrice.SetActive(true);
                mTxtPrice.text = mPowerUpData.getGemPrice().ToString();

                mTxtUse.SetActive(false);
            }

            return qty > 0;
        }

        private bool checkPrice()
        {
            CurrencyGroup currency = GameData.getInstance().getCurrencyGroup();
            if (currency.canPayGem(BigNumberAlpha.Create(mPowerUpData.getGemPrice())))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stocked units are used with an argument of 1, while a gem purchase passes 0 after payGem
        /// succeeds. If payGem fails, nothing changes and no feedback plays.
        /// </summary>
        private void BtnConfirm_Pressed()
        {
            bool success = false;
            int qty = mPowerUpData.getQuantityInStock();

            if (qty > 0)
            {
                if (mPowerUpData.getType() == PowerUpTypeConfig.PowerUpType.OfflineGold)
                {
                    mPowerUpData.useOfflineGold(1, mGold);
                }
                else
                {
                    mPowerUpData.use(1);
                }
                success = true;
            }
            else
            {
                CurrencyGroup currency = GameData.getInstance().getCurrencyGroup();
                if (currency.payGem(BigNumberAlpha.Create(mPowerUpData.getGemPrice())))
                {
                    success = true;

                    RFirebaseManager.LogEvent("buy_power_up", "power_up_name", mPowerUpData.getDefaultName(), true);

                    // Each power-up kind logs its own gem spend event with the gem price.
                    switch (mPowerUpData.getType())
                    {
                        case PowerUpTypeConfig.PowerUpType.AutoUpgrade:
                            mPowerUpData.use(0);
                            RFirebaseManager.LogEvent("total_gem_spent_to_auto_skill", "total_gem", (long)mPowerUpData.getGemPrice(), true);
                            break;
                        case PowerUpTypeConfig.PowerUpType.DamageBoost:
                            mPowerUpData.use(0);
                            RFirebaseManager.LogEvent("total_gem_spent_to_boost_dmg", "total_gem", (long)mPowerUpData.getGemPrice(), true);
                            break;
                        case PowerUpTypeConfig.PowerUpType.OfflineGold:
                            mPowerUpData.useOfflineGold(0, mGold);
                            RFirebaseManager.LogEvent("total_gem_spent_to_gold", "total_gem", (long)mPowerUpData.getGemPrice(), true);
                            break;
                        case PowerUpTypeConfig.PowerUpType.SpeedUp:
                            mPowerUpData.use(0);
                            RFirebaseManager.LogEvent("total_gem_spent_to_speed_up", "total_gem", (long)mPowerUpData.getGemPrice(), true);
                            break;
                        case PowerUpTypeConfig.PowerUpType.x2Gold:
                            mPowerUpData.use(0);
                            RFirebaseManager.LogEvent("total_gem_spent_to_x2_gold", "total_gem", (long)mPowerUpData.getGemPrice(), true);
                            break;
                    }
                }
            }

            if (success)
            {
                // Refreshing first makes the button and labels show the new stock or gem balance
                // before the effect starts.
                updateInfo();

                SoundManager.PlayUISFX(SoundsCollection.KEY.power_up);

                // FX of success
                if (mPowerUpData.getType() == PowerUpTypeConfig.PowerUpType.OfflineGold)
                {
                    // The returned effect is kept in mCustomFX so that onDidHide can clear it.
                    mCustomFX = CanvasFX.playGoldFX(mImgItemIcon.transform.position, mGold.ToString());
                }
                else
                {
                    mCustomFX = CanvasFX.playStarFX(mImgItemIcon.transform.position);
                }
            }
        }

        /// <summary>
        /// Repeats the three-way button decision of updateInfo on each gem change, so the
        /// affordability shown stays current while the popup is enabled.
        /// </summary>
        private void onGemChanged(GemChangeEvent e)
        {
            if (checkQuantity())
            {
                mBtnConfirm.SwitchButtonColor(true);
                mBtnConfirm.SwitchButton(CommonConfig.ButtonType.GreenButtonB);
            }
            else if (checkPrice())
            {
                mBtnConfirm.SwitchButtonColor(true);
                mBtnConfirm.SwitchButton(CommonConfig.ButtonType.PurpleButtonB);
            }
            else
            {
                mBtnConfirm.SwitchButtonColor(false);
            }
        }
    }
}
