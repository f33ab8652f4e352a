/*
 * Shows the player's current silo level next to the next one and sells the upgrade as an in-app
 * purchase of shop item 4. updateInfo reads the level fresh each time and rebuilds both PiggyInfo
 * panels, the buy button and the main hub size. Level 2 is handled as the last level. Pressing buy
 * sends the purchase to GamePayment with a listener, and both outcomes go to onPurchaseResult. A
 * successful result refreshes the labels, tells the offline gold popup, plays a light flash and
 * calls updateInfo again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
    public class PiggyDealPopup : BasePanel
    {
        /// <summary>
        /// Both constants feed mMainHub's sizeDelta: the width is 1000 in both cases, and the
        /// height is 1000 below level 2 and 900 at level 2.
        /// </summary>
        const float DEFAULT_HEIGHT = 1000;
        const float HEIGHT_IF_MAX = 900;

        [SerializeField] private Button mBtnClose2;
        [SerializeField] PiggyInfo mLevel1Info;
        [SerializeField] PiggyInfo mLevel2Info;
        [SerializeField] Button mBtnBuy;
        [SerializeField] Color mNextLevelTextColor;
        [SerializeField] Color mDefaultLevelTextColor;
        [SerializeField] Text mTxtPrice;
        [SerializeField] Text mTxtLevel;

        [SerializeField] CanvasGroup mLightFX;
        /// <summary>
        /// Blocks further buy taps while a purchase is pending; on Android it is never set to true,
        /// so there the guard does not apply.
        /// </summary>
        private bool mProcessing = false;

        private ShopItemData mData;

        /// <summary>
        /// Read from GameData on every access rather than cached, so each call shows the level
        /// stored at that moment.
        /// </summary>
        private int siloLevel
        {
            get { return GameData.getInstance().getGamePlayGroup().getSiloLevel(); }
        }

        private void Start()
        {
            mBtnClose2.onClick.AddListener(hidePanel);
            mBtnBuy.onClick.AddListener(BtnBuy_Pressed);
            // mData supplies both the price label and the iapPackage passed to purchase;
            // updateInfo does not read it, so it can run from OnEnable before Start.
            mData = GameData.getInstance().shopItemsGroup.getShopItemDataById(4);
            mTxtPrice.text = mData.displayPrice;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            updateInfo();
        }

        private void updateInfo()
        {
            mLevel1Info.active(true);
            mLevel2Info.active(true);

            // Levels are zero-based in data and one-based on screen; for example, siloLevel 1
            // shows "2".
            mTxtLevel.text = (siloLevel + 1).ToString();
            // At level 2 only the first panel stays visible, with all three description lines
            // centred and the buy button hidden.
            if (siloLevel == 2)
            {
                mLevel1Info.setDescription(new string[]
                { Lang.get(354), Lang.get(355), Lang.get(356) },
                new Color[]
                { mDefaultLevelTextColor, mDefaultLevelTextColor, mDefaultLevelTextColor });

                mLevel2Info.active(false);
                mLevel1Info.active(true);
                mLevel1Info.centerText();

                mLevel1Info.txtLevel.color = mDefaultLevelTextColor;

                mBtnBuy.SetActive(false);
                mBtnBuy.SwitchButtonColor(false);
            }
            else
            {

                // For levels 0 and 1, the next-level panel repeats the current lines and adds one
                // more line in mNextLevelTextColor. Any other level value leaves the descriptions
                // set by the previous call.
                if (siloLevel == 0)
                {
                    mLevel1Info.setDescription(new string[]
                    { Lang.get(354) },
                    new Color[]
                    { mDefaultLevelTextColor });

                    mLevel2Info.setDescription(new string[]
                    { Lang.get(354),Lang.get(355) },
                    new Color[]
                    { mDefaultLevelTextColor, mNextLevelTextColor });
                }
                else if (siloLevel == 1)
                {
                    mLevel1Info.setDescription(new string[]
                    { Lang.get(354), Lang.get(355) },
                    new Color[]
                    { mDefaultLevelTextColor, mDefaultLevelTextColor });

                    mLevel2Info.setDescription(new string[]
                    { Lang.get(354), Lang.get(355), Lang.get(356) },
                    new Color[]
                    { mDefaultLevelTextColor, mDefaultLevelTextColor, mNextLevelTextColor });
                }

                mLevel1Info.txtLevel.color = mDefaultLevelTextColor;
                mLevel2Info.txtLevel.color = mNextLevelTextColor;

                mBtnBuy.SetActive(true);
                mBtnBuy.SwitchButtonColor(true);
            }

            // For example, siloLevel 1 gives "Lv.2" and "Lv.3". At level 2 the second label
            // becomes "Lv.3 MAX", although that panel was hidden above.
            mLevel1Info.txtLevel.text = "Lv." + (siloLevel + 1);
            if (siloLevel == 2)
            {
                mLevel2Info.txtLevel.text = "Lv." + (siloLevel + 1) + " MAX";
                mMainHub.GetComponent<RectTransform>().sizeDelta = new Vector2(DEFAULT_HEIGHT, HEIGHT_IF_MAX);
            }
            else
            {
                mLevel2Info.txtLevel.text = "Lv." + (siloLevel + 2);
                mMainHub.GetComponent<RectTransform>().sizeDelta = new Vector2(DEFAULT_HEIGHT, DEFAULT_HEIGHT);
            }
        }

        /// <summary>
        /// Calls onDidShow directly rather than going through the base showPanel.
        /// </summary>
        protected override void showPanel()
        {
            onDidShow();
        }

        /// <summary>
        /// Calls onDidHide directly rather than going through the base hidePanel; the close button
        /// is wired here in Start.
        /// </summary>
        public override void hidePanel()
        {
            onDidHide();
        }

        private void BtnBuy_Pressed()
        {
            if (mProcessing)
            {
                return;
            }

            try
            {
                var gamePayment = GamePayment.getInstance();
                if (gamePayment != null)
                {
                    if (Application.platform != RuntimePlatform.Android)
                    {
                        mProcessing = true;
                    }

                    // Both listener callbacks ignore their argument (package name or failure
                    // message) and report only success or failure.
                    var listener = new GamePaymentListener();
                    listener.onBuySuccessed = (packageName) =>
                    {
                        onPurchaseResult(true);
                    };
                    listener.onBuyFailed = (message) =>
                    {
                        onPurchaseResult(false);
                    };
                    gamePayment.purchase(mData.iapPackage, listener);
                }
                else
                {
                    // With no payment instance, the event is logged, no purchase starts, and
                    // mProcessing keeps its value.
                    FabricManager.LogEvent("payement_is_null", "package", mData.iapPackage, false);
                }
            }
            catch
            {
                // Any exception thrown while starting the purchase is logged and clears
                // mProcessing, so the button can be used again.
                FabricManager.LogUnExpectedException("PiggyDealPopup:BtnBuy_Pressed");
                mProcessing = false;
            }
        }

        /// <summary>
        /// On failure this only clears the processing flag; the panel content is not changed.
        /// </summary>
        private void onPurchaseResult(bool pResult)
        {
            mProcessing = false;
            if (pResult)
            {
                mTxtLevel.text = (siloLevel + 1).ToString();
                MenuUI.instance.offlineGoldPopup.onSiloUpgraded();
                mLightFX.SetActive(true);
                // The light effect fades in over 0.5 seconds, then fades out over 3 seconds from
                // the completion callback.
                LeanTween.value(0f, 1f, 0.5f).setOnUpdate((val) =>
                {
                    mLightFX.alpha = val;
                }).setOnComplete(() =>
                {
                    LeanTween.value(1, 0, 3).setOnUpdate((val) =>
                    {
                        mLightFX.alpha = val;
                    });
                });
                updateInfo();
            }
        }

        [System.Serializable]
        public class PiggyInfo
        {
            public Text txtLevel;
            public List<Text> txtDescriptions;

            /// <summary>
            /// Calls Free on the current entries, then calls Obtain for one Text per description,
            /// parented under the first entry's parent. The list must not be empty, and pColor
            /// needs at least as many entries as pDescriptions.
            /// </summary>
            public void setDescription(string[] pDescriptions, Color[] pColor)
            {
                this.txtDescriptions.Free();
                for (int i = 0; i < pDescriptions.Length; i++)
                {
                    var txtDescription = txtDescriptions.Obtain(txtDescriptions[0].transform.parent);
                    txtDescription.text = pDescriptions[i];
                    txtDescription.color = pColor[i];
                    txtDescription.SetActive(true);
                }
            }

            public void centerText()
            {
                // Applies to every Text in txtDescriptions; nothing in this class sets the
                // alignment back.
                foreach (var txt in txtDescriptions)
                {
                    txt.alignment = TextAnchor.MiddleCenter;
                }
            }

            public void active(bool pValue)
            {
                // Toggles txtLevel's parent, which is the panel's whole visual group.
                txtLevel.transform.parent.SetActive(pValue);
            }
        }
    }

}
