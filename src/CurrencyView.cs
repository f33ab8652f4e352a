/*
 * Keeps the gold and gem counters in step with the game. While the component is enabled it listens
 * for gold and gem change events. On each event it rewrites the matching amount text from GameData
 * and plays a sound. When no menu panel is open, it also bubbles the icon and floats a "+amount"
 * label taken from a pooled list. setAmount writes both labels directly, and the icon-position
 * getters give other code a target point in canvas space or converted for a non-UI camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using Utilities.Common;

namespace IdleDefense
{
    public class CurrencyView : MonoBehaviour
    {
        #region Consts

        // --- Const
        private const float CURRENCY_FX_TIME = 0.25f;

        #endregion


        #region Editor Inspectors

        // --- Editor
        [Header("* Gold")]
        [SerializeField]
        private Image mImgGoldIcon;
        [SerializeField]
        private Text mTxGoldtAmount;
        [SerializeField]
        private Transform mFXsGoldContainer;
        [SerializeField]
        private List<Text> mTxtGoldFXs;


        [Header("* Gem")]
        [SerializeField]
        private Image mImgGemIcon;
        [SerializeField]
        private Text mTxtGemAmount;
        [SerializeField]
        private Transform mFxsGemContainer;
        [SerializeField]
        private List<Text> mTxtGemFXs;
        #endregion


        #region Properties

        // --- Properties
        private bool isBlockedUIView { get { return MenuUI.instance.isThereAnyPanelActive(); } }
        #endregion


        #region Unity Events

        // --- Unity events
        private void Awake()
        {

        }

        private void Start()
        {
            mTxtGemFXs.Free();
            mTxtGoldFXs.Free();
        }

        private void OnEnable()
        {
            // Paired with OnDisable, so a disabled view gets no events and re-enabling does not
            // register the handlers twice.
            RGame.addListener<GoldChangeEvent>(onGoldChanged);
            RGame.addListener<GemChangeEvent>(onGemChanged);
        }

        private void OnDisable()
        {
            RGame.removeListener<GoldChangeEvent>(onGoldChanged);
            RGame.removeListener<GemChangeEvent>(onGemChanged);
        }

        public void OnDestroy()
        {

        }

        #endregion

        #region Initialize

        public void initialize()
        {

        }

        #endregion


        #region Public functions
        public void setAmount(string pGold, string pGem)
        {
            this.mTxGoldtAmount.text = pGold;
            this.mTxtGemAmount.text = pGem;
        }        

        public Vector3 getGemIconPosition(bool inCanvas) {
            // Passing true returns the icon's own world position, and false converts it through
            // CameraRenderer for use with a non-UI camera.
            return inCanvas ? mImgGemIcon.transform.position : CameraRenderer.instance.GetCorrespondedPositionInNonUICamera(mImgGemIcon.transform);
        }

        public Vector3 getGoldIconPosition(bool inCanvas)
        {
            return inCanvas ? mImgGoldIcon.transform.position : CameraRenderer.instance.GetCorrespondedPositionInNonUICamera(mImgGoldIcon.transform);
        }
        #endregion


        #region Private functions

        void playCurrencyFX(bool isGoldOrGem){
            if(isGoldOrGem){
                // Cancel any running tween and reset the scale first, so a bubble started while
                // another is mid-way begins from the resting size instead of compounding.
                LeanTween.cancel(mImgGoldIcon.gameObject);
                mImgGoldIcon.transform.localScale = Vector3.one;
                FXController.Bubble(mImgGoldIcon.transform, CURRENCY_FX_TIME);
            }else{
                LeanTween.cancel(mImgGemIcon.gameObject);
                mImgGemIcon.transform.localScale = Vector3.one;
                FXController.Bubble(mImgGemIcon.transform, CURRENCY_FX_TIME);
            }
		}

        // focus on current gold changed from game
        private void onGoldChanged(GoldChangeEvent e)
        {
            try
            {
                // The sound and the label update happen even while a panel is open; only the
                // bubble and floating text are suppressed, and the floating text needs a gain
                // above zero, so a zero or negative additionalGold shows none.
                SoundManager.PlayUISFX(SoundsCollection.KEY.gold_gain);

                string gold = GameData.getInstance().getCurrencyGroup().getGoldDistplay();
                this.mTxGoldtAmount.text = gold;

                if (!isBlockedUIView)
                {
                    playCurrencyFX(true);
                    if (e.additionalGold.CompareTo(0f) > 0) showCurrencyTextFX(true, e.additionalGold.GetKKKString());
                }
            }
            catch (Exception ex) { }
        }

        // focus on current Gem changed from game
        private void onGemChanged(GemChangeEvent e)
        {
            try
            {
                // Same flow as gold, reading the gem amount from the currency group.
                SoundManager.PlayUISFX(SoundsCollection.KEY.gem_gain);

                string gem = GameData.getInstance().getCurrencyGroup().getCurrentGem();
                this.mTxtGemAmount.text = gem;

                if (!isBlockedUIView)
                {
                    playCurrencyFX(false);
                    if (e.additionalGem.CompareTo(0f) > 0) showCurrencyTextFX(false, e.additionalGem.GetKKKString());
                }
            }
            catch (Exception ex) { }
        }

        private void showCurrencyTextFX(bool pIsGold, string pValue) {
            Text txt = null;

            // Take a label from the pool that matches the currency, under its container.
            if(pIsGold)txt = mTxtGoldFXs.Obtain(mFXsGoldContainer, 5);
            else txt = mTxtGemFXs.Obtain(mFxsGemContainer, 5);

            txt.SetActive(true);
            txt.text = string.Format("+{0}", pValue);

            // Moving it last among its siblings draws it above earlier labels that are still
            // animating.
            txt.transform.SetAsLastSibling();

            // Cancelling first keeps a reused label's old tween from completing and hiding it
            // mid-animation. The new tween slides it from local x 0 to 30 over 0.75 seconds and
            // then hides it for reuse.
            LeanTween.cancel(txt.gameObject);
            LeanTween.value(txt.gameObject, 0, 30, 0.75f).setOnUpdate(val => 
            {
                txt.transform.SetLocalX(val);
            })
            .setOnComplete(() => {
                txt.SetActive(false);
            });
        }

        #endregion

    }
}
