/*
 * Base for a daily shop offer button that holds the gem cost and offer index and tints the button
 * by whether the player can pay mCost gems. Subclasses override btnOffer_Pressed and checkPrice,
 * and gem change events rerun checkPrice while the item is enabled.
 */
using ralderix;

using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class DailyShopItem : MonoBehaviour
    {
        [SerializeField] protected Image mImgIcon;
        [SerializeField] protected Button mBtnOffer;

        [SerializeField] protected Text mTxtCost;
        [SerializeField] protected Text mTxtLimitBuy;

        protected int mCost;

        protected int mOfferIndex = -1;

        protected bool mInitialized;

        private void Start()
        {
            mBtnOffer.onClick.AddListener(btnOffer_Pressed);
        }

        /// <summary>
        /// The gem listener is registered only after a subclass has set mInitialized, while
        /// OnDisable removes it in every case.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (!mInitialized) return;

            RGame.addListener<GemChangeEvent>(onGemChanged);
        }

        private void OnDisable()
        {
            RGame.removeListener<GemChangeEvent>(onGemChanged);
        }

        protected virtual void btnOffer_Pressed()
        {

        }

        protected virtual void onGemChanged(GemChangeEvent e)
        {
            checkPrice();
        }

        protected virtual void checkPrice()
        {
            // Any exception in the currency lookup is swallowed, and the button colour stays as it
            // was.
            try
            {
                CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();

                if (currencyGroup.canPayGem(BigNumberAlpha.Create(mCost)))
                {
                    mBtnOffer.SwitchButtonColor(true);
                }
                else
                {
                    mBtnOffer.SwitchButtonColor(false);
                }
            }
            catch
            {
                
            }
        }
    }
}
