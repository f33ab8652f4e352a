/*
 * Popup that shows a power-up's title, description, icon and stock, and lets the player spend one
 * unit. show stores the power-up and an optional callback, then showInfo fills the texts and
 * rewires the confirm button. Pressing the button runs usePowerUp, which plays an effect, consumes
 * one unit, fires the callback and calls showInfo again so the stock count updates. The effect
 * object is kept in mCustomFX and cleared once the panel finishes hiding.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class UseItemPopup : BasePanel
    {
        [SerializeField] private Text mTxtTitle;
        [SerializeField] private Image mImgItemIcon;
        [SerializeField] private Text mTxtDescription;
        [SerializeField] private Text mTxtQuantity;
        [SerializeField] private Image mImgCurrencyIcon;
        [SerializeField] private Text mTxtPrice;
        [SerializeField] private Button mBtnConfirm;

        /// <summary>
        /// Extra value row, a text plus an icon, shown only for gold packs.
        /// </summary>
        [SerializeField] private GameObject mValue;
        [SerializeField] private Text mTxtValue;
        [SerializeField] private Image mImgValue;

        private StorePanel mStorePanel;

        /// <summary>
        /// Caller's callback, invoked after each successful use.
        /// </summary>
        private System.Action mOnUsed;

        PowerUpData mPowerupData;
        CustomFX mCustomFX;

        /// <summary>
        /// Clears and disables the last played effect so it does not keep running after the popup
        /// is hidden.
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
            mType = PanelType.Popup;
        }

        public void setStorePanel(StorePanel pStorePanel)
        {
            mStorePanel = pStorePanel;
        }

        /// <summary>
        /// When pGold is given, it replaces the power-up's own offline-gold amount in the gold-pack
        /// value row. It applies only to this first display, because the refresh after a use calls
        /// showInfo without it.
        /// </summary>
        public void show(PowerUpData pPowerUp, BigNumberAlpha pGold = null, System.Action pOnUsed = null)
        {
            mPowerupData = pPowerUp;
            mOnUsed = pOnUsed;
            showInfo(pGold);
        }

        void showInfo(BigNumberAlpha pGold = null)
        {
            int type = (int)mPowerupData.getType();
            int quantityInStock = mPowerupData.getQuantityInStock();
            string strFormat = string.Empty;
            // Hidden by default so that non-gold types do not show a stale value row left over
            // from an earlier gold pack.
            mValue.SetActive(false);
            switch (type)
            {
                case (int)IDKey.POWER_GOLD_PACK:
                    {
                        mTxtTitle.text = "USE GOLD PACK";
                        mValue.SetActive(true);
                        strFormat = "Use {0} worth of gold";
                        if (pGold != null)
                        {
                            mTxtValue.text = pGold.GetKKKString();    
                        }
                        else
                        {
                            mTxtValue.text = mPowerupData.getOfflineGold().GetKKKString();
                        }
                        mImgValue.sprite = SpritesCollection.instance.GetOtherIcon("iconGold");
                        mTxtValue.color = Utils.hexToColor("FFB800FF");
                    }
                    break;
                case (int)IDKey.POWER_AUTO_SKILL:
                    mTxtTitle.text = "USE POWER UP";
                    strFormat = "Use {0} of auto play";
                    break;
                case (int)IDKey.POWER_DAMAGE:
                    mTxtTitle.text = "USE POWER UP";
                    strFormat = "Use {0} of bonus damage";
                    break;
                case (int)IDKey.POWER_SPEED_UP:
                    mTxtTitle.text = "USE POWER UP";
                    strFormat = "Use {0} of speed up";
                    break;
            }

            // Types outside the switch leave strFormat empty, so the description becomes an empty
            // string and the title keeps its previous text.
            mTxtDescription.text = string.Format(strFormat, mPowerupData.getDescription());
            mImgItemIcon.sprite = mPowerupData.getIcon();
            // With no stock, the count is hidden and the confirm button's style is switched off.
            // The click handler stays attached, and usePowerUp itself rejects the use.
            if (quantityInStock <= 0)
            {
                mTxtQuantity.SetActive(false);
                mBtnConfirm.SwitchGreenButtonColor_M(false);
            }
            else
            {
                mTxtQuantity.SetActive(true);
                mTxtQuantity.text = "x" + quantityInStock;
                mBtnConfirm.SwitchGreenButtonColor_M(true);
            }


            // Clearing first keeps repeated showInfo calls from stacking listeners and consuming
            // several units per click.
            mBtnConfirm.onClick.RemoveAllListeners();
            mBtnConfirm.onClick.AddListener(() =>
            {
                usePowerUp(mPowerupData);
            });
        }

        public void show(int pGemValue)
        {
        }

        public Button getConfimButton()
        {
            return mBtnConfirm;
        }

        /// <summary>
        /// True disables the inherited close button component and false enables it again.
        /// </summary>
        public void lockCloseButton(bool pValue)
        {
            mBtnClose.enabled = !pValue;
        }

        private void usePowerUp(PowerUpData pPowerUp)
        {
            // Stock of zero or less stops here, before any sound, effect or consumption.
            if (pPowerUp.getQuantityInStock() <= 0)
            {
                return;
            }
            SoundManager.PlayUISFX(SoundsCollection.KEY.power_up);
            if (pPowerUp.getType() == (int)IDKey.POWER_GOLD_PACK)
            {
                // The gold text is read before use(1) runs, so the effect shows the amount granted
                // by this use.
                string text = pPowerUp.getOfflineGold().GetKKKString();
                mCustomFX = CanvasFX.playGoldFX(mImgItemIcon.transform.position, text + "");
            }
            else
            {
                mCustomFX = CanvasFX.playStarFX(mImgItemIcon.transform.position);
            }

            pPowerUp.use(1);

            if (mOnUsed != null)
            {
                mOnUsed.Invoke();
            }

            // repopulate
            showInfo();
        }
    }
}
