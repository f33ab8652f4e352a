/*
 * Shows one purchasable pack from a ShopItemData: its name, price, a struck-through price when on
 * sale, a reward preview, an optional bonus badge and an expiration countdown. show fills the
 * view. While isGoodTime holds, it also adds the bonus amount and starts the once-per-second
 * iEUpdate loop, which calls show again when the deal ends or server time is missing. The buy
 * button passes the pack's iapPackage to GamePayment, and the listener callbacks lead to
 * onPurchaseResult. mProcessing and mCounting are shared flags: one guards against a second
 * purchase off Android, the other against a second countdown loop.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;
using ralderix;
using Utilities.Common;

namespace IdleDefense
{
    public class BasicPackShow : MonoBehaviour
    {
        [SerializeField]
        private Text mTxtBasicPackName;
        [SerializeField]
        private Image mBasicPackIcon;
        [SerializeField]
        private Text mTxtBasicPackPrice;
        [SerializeField]
        private PackRewardShow mBasicPackRewardShow;
        [SerializeField]
        private Button mBtnBuyBasicPack;
        [SerializeField]
        private Text mTxtFakePrice;
        [SerializeField]
        private Text mTxtExpiration;
        [SerializeField]
        private Image mImgBonusMark;

        /// <summary>
        /// Null until show runs. OnEnable changes nothing visible without it, and every path that
        /// starts iEUpdate has it set.
        /// </summary>
        private ShopItemData mBasicPackData = null;
        /// <summary>
        /// True while a purchase is pending. It is only set off Android, and onPurchaseResult or
        /// the catch block in btnBuyBasicPack_Pressed clears it.
        /// </summary>
        private bool mProcessing = false;
        /// <summary>
        /// Set by the running iEUpdate loop and cleared by OnDisable. It stays true after the loop
        /// exits on its own, so countdown starts nothing new until the component is disabled.
        /// </summary>
        private bool mCounting = false;

        private void Start()
        {
            mBtnBuyBasicPack.onClick.AddListener(btnBuyBasicPack_Pressed);
        }

        private void OnDestroy()
        {
          
        }

        private void OnEnable()
        {
            // Hidden first so a view enabled without data shows no countdown. With data, the label
            // is shown and the loop restarted, because OnDisable cleared mCounting.
            mTxtExpiration.SetActive(false);
            if (mBasicPackData != null)
            {
                mTxtExpiration.SetActive(true);
                countdown();
                if (mBasicPackData.isOnSale)
                {
                    mTxtFakePrice.transform.parent.SetActive(true);
                }
                else
                {
                    mTxtFakePrice.transform.parent.SetActive(false);
                }
            }
        }

        private void OnDisable()
        {
            // Unity stops a MonoBehaviour's coroutines when its GameObject is deactivated, so the
            // flag is cleared here to let OnEnable start a fresh loop.
            mCounting = false;
        }

        private void countdown()
        {
            // Only one iEUpdate loop runs at a time; the loop sets this flag itself on its first
            // step.
            if (mCounting)
                return;
            StartCoroutine(iEUpdate());
        }

        IEnumerator iEUpdate()
        {
            // One wait object is reused for every tick.
            WaitForSeconds oneSecond = new WaitForSeconds(1.0f);
            while (true)
            {
                mCounting = true;
                // Server time is read again on each tick, and a null result ends the countdown the
                // same way an expired deal does.
                DateTime? currentTime = RServer.getCurrentTime();
                if (currentTime != null)
                {
                    double leftTime = mBasicPackData.getLeftTimeExpiration((DateTime)currentTime);
                    // Example: with 90 seconds left and outOfDeal false, the label keeps updating.
                    // At 0 or below, or once outOfDeal is true, the label hides, show redraws the
                    // pack from its current state, and the loop exits.
                    if (leftTime > 0 && !mBasicPackData.outOfDeal())
                    {
                        mTxtExpiration.SetActive(true);
                        mTxtExpiration.text = Utils.FormatTimeHHMMss((float)leftTime, true);
                    }
                    else
                    {
                        mTxtExpiration.SetActive(false);
                        show(mBasicPackData);
                        break;
                    }
                }
                else
                {
                    mTxtExpiration.SetActive(false);
                    show(mBasicPackData);
                    break;
                }
                yield return oneSecond;
            }
        }

        internal void show(ShopItemData pData)
        {
            mBasicPackData = pData;
            mTxtBasicPackPrice.text = mBasicPackData.displayPrice;
            mTxtFakePrice.text = mBasicPackData.storeNonDiscountPrice;
            // An idName of 0 or less gives an empty name label.
            mTxtBasicPackName.text = (mBasicPackData.idName > 0) ? Lang.get(mBasicPackData.idName).ToUpper() : string.Empty;
            mImgBonusMark.SetActive(false);
            // Both branches below replace this all-zero value. The first three fields always carry
            // the pack's own reward; only the fourth, the bonus amount, differs.
            RewardWillShow rewardShow = new RewardWillShow(0, 0, 0, 0, 0);
            // Outside the good-time window the preview shows the base reward with a bonus of 0, no
            // badge and no countdown.
            if (!mBasicPackData.isGoodTime(RServer.getCurrentTime()))
            {
                rewardShow = new RewardWillShow(
                    mBasicPackData.rewardType
                    , mBasicPackData.rewardAmount
                    , mBasicPackData.rewardId
                    , 0
                    , 0);
            }
            else
            {
                rewardShow = new RewardWillShow(
                    mBasicPackData.rewardType
                    , mBasicPackData.rewardAmount
                    , mBasicPackData.rewardId
                    , mBasicPackData.getBonusAmount(mBasicPackData.rewardType)
                    , 0);
                // Only a bonus with rewardType 14 and rewardId 4 can raise the badge. An amount of
                // 60 picks "iconX2Gold1Hour" and 480 picks "iconX2Gold8Hours". Any other amount
                // leaves the badge hidden, as it was set above.
                foreach (BonusReward bonus in mBasicPackData.bonusRewards)
                {
                    if (bonus.rewardType == 14
                        && bonus.rewardId == 4)
                    {
                        if (bonus.rewardAmount == 1 * 60)
                        {
                            mImgBonusMark.SetActive(true);
                            mImgBonusMark.sprite = SpritesCollection.instance.GetCommonIcon("iconX2Gold1Hour");
                        }
                        else if (bonus.rewardAmount == 8 * 60)
                        {
                            mImgBonusMark.SetActive(true);
                            mImgBonusMark.sprite = SpritesCollection.instance.GetCommonIcon("iconX2Gold8Hours");
                        }
                    }
                }
                // Returns at once if a loop is already running, so the show call made from
                // iEUpdate does not stack loops.
                countdown();
            }
            if (mBasicPackData.isOnSale)
            {
                mTxtFakePrice.transform.parent.SetActive(true);
            }
            else
            {
                mTxtFakePrice.transform.parent.SetActive(false);
            }
            // The reward widget takes a list, and this pack passes a single entry.
            mBasicPackRewardShow.Initialize(new List<RewardWillShow> { rewardShow });
            mBasicPackRewardShow.SetActive(true);
        }

        private void btnBuyBasicPack_Pressed()
        {
            // Drops presses while a purchase is pending. Because mProcessing is only set off
            // Android, this guard never blocks on Android.
            if (mProcessing)
                return;
            try
            {
                GamePayment payment = GamePayment.getInstance();
                if (payment != null)
                {
                    // Off Android a processing layer covers the UI until onPurchaseResult or the
                    // catch block hides it.
                    if (Application.platform != RuntimePlatform.Android)
                    {
                        SuperUI.instance.showProcessingLayer(true);
                        mProcessing = true;
                    }
                    // Both outcomes go to onPurchaseResult; the package name and the failure
                    // message are not used.
                    GamePaymentListener listener = new GamePaymentListener();
                    listener.onBuySuccessed = delegate (string packageName)
                    {
                        onPurchaseResult(true);
                    };
                    listener.onBuyFailed = delegate (string message)
                    {
                        onPurchaseResult(false);
                    };
                    payment.purchase(mBasicPackData.iapPackage, listener);
                }
                else
                {
                    // No UI state was changed before this point, so logging the event is the only
                    // step.
                    FabricManager.LogEvent("payement_is_null", "package", mBasicPackData.iapPackage);
                }
            }
            catch
            {
                // An exception clears the flag and hides the processing layer so the button is
                // usable again.
                FabricManager.LogUnExpectedException("BasickPackShow:btnBuyBasicPack_Pressed");
                if (Application.platform != RuntimePlatform.Android)
                {
                    SuperUI.instance.showProcessingLayer(false);
                }
                mProcessing = false;
            }
        }

        private void onPurchaseResult(bool pSuccessed)
        {
            // Cleanup runs for success and failure alike, so the button can be used again.
            if (Application.platform != RuntimePlatform.Android)
            {
                SuperUI.instance.showProcessingLayer(false);
            }
            mProcessing = false;
            if (pSuccessed)
            {
                // Only packs with rewardType 1 get the gem effect and the event. Example:
                // rewardAmount 100 with hasBonus and a bonus of 20 shows "120"; without hasBonus
                // it shows "100".
                if (mBasicPackData.rewardType == 1)
                {
                    float amount = mBasicPackData.rewardAmount;
                    if (mBasicPackData.hasBonus)
                    {
                        amount = mBasicPackData.rewardAmount + mBasicPackData.getBonusAmount();
                    }
                    RFirebaseManager.LogEvent("total_buy_gem_pack_" + mBasicPackData.getId(), false, true);
                    CanvasFX.playGemFX(mBasicPackIcon.transform.position, amount.ToString());
                }
            }
        }

        
    }
}
