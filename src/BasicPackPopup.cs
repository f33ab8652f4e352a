/*
 * Presents one shop pack: its name, price, the non-discounted price when on sale, the reward with
 * any time-limited bonus, and a countdown to expiry. show must be called with the pack data before
 * the object is enabled, since only OnEnable starts the iEUpdateTimer coroutine. That coroutine
 * ticks once a second from the server clock and calls show again once the time runs out, so the
 * reward is rebuilt. The buy button hands the pack's store package to GamePayment, and
 * onPurchaseResult clears the processing state.
 */
namespace IdleDefense
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using Utilities.Common;
    using ralderix;
    public class BasicPackPopup : BasePanel
    {
        [SerializeField]
        private Text        mTxtPackName        = null;
        [SerializeField]
        private Image       mPackIcon           = null;
        [SerializeField]
        private Text        mTxtPackPrice       = null;
        [SerializeField]
        private PackRewardShow  mPackRewardShow = null;
        [SerializeField]
        private Button      mBtnBuyPack         = null;
        [SerializeField]
        private Text        mTxtFakePrice       = null;
        [SerializeField]
        private Text        mTxtExpiration      = null;
        [SerializeField]
        private Image       mImgBonusMark       = null;

        private ShopItemData    mPackData       = null;
        private bool            mProcessing     = false;
        /// <summary>
        /// Cached so each one-second tick reuses the same wait object.
        /// </summary>
        private WaitForSeconds  mWaitForUpdate  = new WaitForSeconds(1f);
        /// <summary>
        /// A property, so each read asks RServer for the time again; a null result is treated as no
        /// server time.
        /// </summary>
        private System.DateTime?    mCurrentSeverTime => RServer.getCurrentTime();

        /// <summary>
        /// Unity stops coroutines when the object is deactivated, so the timer is restarted on each
        /// enable; nothing starts if show has not supplied data yet.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            if(mPackData != null){
                StartCoroutine(iEUpdateTimer());

                if(mPackData.isOnSale){
                    mTxtFakePrice.transform.parent.SetActive(true);
                }else{
                    mTxtFakePrice.transform.parent.SetActive(false);
                }
            }
        }

        void Start()
        {
            mBtnBuyPack.onClick.AddListener(btnBuyPack_Pressed);
        }

        internal void show(ShopItemData pData)
        {
            mPackData               = pData;
            mTxtPackPrice.text      = mPackData.displayPrice;
            mTxtFakePrice.text      = mPackData.storeNonDiscountPrice;

            // An idName of 0 or less leaves the name blank instead of looking up a localised
            // string.
            mTxtPackName.text       = mPackData.idName > 0 ? Lang.get(mPackData.idName).ToUpper() : string.Empty;
            mImgBonusMark.SetActive(false);
            RewardWillShow lShowReward = new RewardWillShow(0, 0, 0, 0, 0);
            // Bonus amounts and bonus marks apply only while isGoodTime holds for the server time;
            // otherwise the reward is built with a bonus of 0.
            if(mPackData.isGoodTime(RServer.getCurrentTime())){
                lShowReward = new RewardWillShow((int)mPackData.rewardType, mPackData.rewardAmount, mPackData.rewardId,
                    mPackData.getBonusAmount(mPackData.rewardType),0);
                // Only SpecialPack bonuses with rewardId 4 pick a mark: amount 60 selects the
                // iconX2Gold1Hour sprite and 480 the iconX2Gold8Hours one. Any other amount leaves
                // the mark hidden, and a later match overwrites an earlier one.
                foreach(BonusReward bBonus in mPackData.bonusRewards){
                    if(bBonus.rewardType == ItemDefinition.ItemType.SpecialPack && bBonus.rewardId == 4){
                        if(bBonus.rewardAmount == 60f){
                            mImgBonusMark.SetActive(true);
                            mImgBonusMark.sprite = SpritesCollection.instance.GetCommonIcon("iconX2Gold1Hour");
                        }else if(bBonus.rewardAmount == 480f){
                            mImgBonusMark.SetActive(true);
                            mImgBonusMark.sprite = SpritesCollection.instance.GetCommonIcon("iconX2Gold8Hours");
                        }
                    }
                }
            }else{
                lShowReward = new RewardWillShow((int)mPackData.rewardType, mPackData.rewardAmount, mPackData.rewardId, 0,0);
            }
            mPackRewardShow.Initialize(new List<RewardWillShow>(){ lShowReward});
            mPackRewardShow.SetActive(true);

            if(mPackData.isOnSale){
                mTxtFakePrice.transform.parent.SetActive(true);
            }else{
                mTxtFakePrice.transform.parent.SetActive(false);
            }
        }
        
        private IEnumerator iEUpdateTimer(){
            // The loop ends when the data is cleared, when no server time is available (blanking
            // the label), or once the remaining time reaches 0, at which point show rebuilds the
            // popup against the new time.
            while(true){
                if(mPackData == null){
                    break;
                }
                if(mCurrentSeverTime != null){
                    double lLeftTime = mPackData.getLeftTimeExpiration(mCurrentSeverTime.Value);
                    if(lLeftTime <= 0){
                        mTxtExpiration.text = string.Empty;
                        show(mPackData);
                        break;
                    }else{
                        mTxtExpiration.text = Utils.FormatTimeHHMMss((float)lLeftTime, true);
                    }
                }else{
                    mTxtExpiration.text = string.Empty;
                    break;
                }
                yield return mWaitForUpdate;
            }
        }

        private void btnBuyPack_Pressed(){
            // mProcessing is only set on non-Android platforms, so this guard blocks repeat
            // presses only there while a purchase is pending.
            if(mProcessing){
                return;
            }
            
            try{
                GamePayment lGamePayment = GamePayment.getInstance();
                if(lGamePayment != null)
                {
                    if (Application.platform != RuntimePlatform.Android)
                    {
                        SuperUI.instance.showProcessingLayer(true);
                        mProcessing = true;
                    }
                    // Both outcomes route into onPurchaseResult, which releases the processing
                    // layer and the flag.
                    GamePaymentListener lListener = new GamePaymentListener();
                    lListener.onBuySuccessed = delegate(string packageName){
                        onPurchaseResult(true);
                    };
                    lListener.onBuyFailed = delegate(string message){
                        onPurchaseResult(false);
                    };
                    lGamePayment.purchase(mPackData.iapPackage, lListener);
                }
                else
                {
                    FabricManager.LogEvent("payement_is_null", "package", mPackData.iapPackage, false);
                }
            }catch{
                FabricManager.LogUnExpectedException("BasicPackPopup:btnBuyPack_Pressed");
                if(mProcessing){
                    SuperUI.instance.showProcessingLayer(false);
                }
                mProcessing = false;
            }
        }

        private void onPurchaseResult(bool pSuccessed){
            if (Application.platform != RuntimePlatform.Android)
            {
                SuperUI.instance.showProcessingLayer(false);
            }
            mProcessing = false;
            // Only successful Gem packs log the analytics event and play the gem effect at the
            // pack icon, with the amount for the current server time.
            if(pSuccessed && mPackData.rewardType == ItemDefinition.ItemType.Gem){
                //RFIREBASE log total_buy_gem_pack
                RFirebaseManager.LogEvent(string.Format("total_buy_gem_pack_{0}", mPackData.getId()), false, true);


                CanvasFX.playGemFX(mPackIcon.transform.position, mPackData.getAmount(mCurrentSeverTime).ToString());
            }
        }
    }
}
