/*
 * Lets the player browse a character's skins, preview each on a Spine model, and equip, buy or
 * unlock them. Init stores the character, and RefreshSkins loads its skeleton, builds one SkinItem
 * per skin that exists in that skeleton and preselects the equipped one. Select then reconfigures
 * the model, label and buy button according to the skin's unlock condition, starting an event
 * countdown for Christmas or Easter skins. OnBtnBuyOrEquip_Pressed equips, buys with gems, or
 * opens a special pack popup whose purchase event calls OnPurchasedSkin, a subscription OnDisable
 * drops again.
 */
namespace IdleDefense
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using Spine.Unity;
    using Utilities.Common;
    using System;
    using ralderix;

    public class SkinManagerPanel : BasePanel
    {
        [SerializeField]
        private Button      mBtnBlackLayer          = null;
        [SerializeField]
        private Text        mTxtSelectedSkinName    = null;
        [SerializeField]
        private Text        mTxtBuyButton           = null;
        [SerializeField]
        private Text        mTxtSkinCost            = null;
        [SerializeField]
        private Text        mTxtCountdownTimer      = null;
        [SerializeField]
        private Button      mBtnBuy                 = null;
        [SerializeField]
        private SkeletonGraphic mAnimModel          = null;
        /// <summary>
        /// Items shown in mItemsGrid; RefreshSkins takes entries with Obtain after releasing them
        /// with Free, and only active ones are refreshed after a purchase.
        /// </summary>
        [SerializeField]
        private List<SkinItem>  mSkinItems         = null;
        [SerializeField]
        private GridLayoutGroup mItemsGrid          = null;

        private GameData     mGameData          => GameData.getInstance();
        private CharacterData   mSelectedCharacter      = null;
        private SkinData        mSelectedSkin           = null;
        /// <summary>
        /// Running event countdown, if any; Select stops it before configuring the next skin so
        /// that an old countdown stops writing the label.
        /// </summary>
        private Coroutine       mCountdownCoroutine     = null;
        /// <summary>
        /// Pack whose onPurchasedEvent this panel subscribed to, kept so the handler can be removed
        /// again.
        /// </summary>
        private ShopPackageData mCurrentPackage         = null;

        void Start(){
            mBtnBlackLayer.onClick.AddListener(hidePanel);
            mBtnBuy.onClick.AddListener(OnBtnBuyOrEquip_Pressed);
        }

        /// <summary>
        /// Unsubscribing here means a purchase finished after the panel closed no longer reaches
        /// OnPurchasedSkin.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            if(mCurrentPackage != null){
                mCurrentPackage.onPurchasedEvent -= OnPurchasedSkin;
            }
        }

        public void Init(CharacterData pData){
            mSelectedCharacter = pData;
            RefreshSkins();
        }

        /// <summary>
        /// Reselecting the current skin does nothing. Otherwise the model and button are first
        /// reset to the unlocked EQUIP look, then adjusted below for locked skins.
        /// </summary>
        public void Select(SkinItem pSkinItem){
            if(mSelectedSkin == pSkinItem.skinData){
                return;
            }
            for(int i = 0; i < mSkinItems.Count; i ++){
                mSkinItems[i].transform.localScale = Vector3.one;
            }
            pSkinItem.transform.localScale = Vector3.one*1.1f;
            this.mSelectedSkin = pSkinItem.skinData;
            // The skin is applied only if the loaded skeleton contains it; otherwise the model
            // keeps its previous skin.
            if(mAnimModel.Skeleton.ContainSkin(mSelectedSkin.baseData.skinName)){
                mAnimModel.initialSkinName = mSelectedSkin.baseData.skinName;
                mAnimModel.Initialize(true);
                mAnimModel.Skeleton.SetSkin(mSelectedSkin.baseData.skinName);
            }
            mAnimModel.material = AssetsCollection.instance.skeletonDefaultMat;
            mBtnBuy.SwitchButtonColor(true);
            mBtnBuy.SwitchButton(CommonConfig.ButtonType.GreenButtonB);
            mTxtBuyButton.text = "EQUIP";
            mTxtSkinCost.transform.parent.SetActive(false);
            mTxtCountdownTimer.SetActive(false);
            mTxtSelectedSkinName.text = mSelectedSkin.baseData.displayName+" "+mSelectedCharacter.getName();
            if(mCountdownCoroutine != null){
                StopCoroutine(mCountdownCoroutine);
            }
            // Locked skins are previewed with the grey material. unlockCondition 2 is a gem price
            // of unlockValue, 3 shows BUY with no cost label, and 1 shows a rank requirement of
            // unlockValue that can be bought past for gemPrice when it is above 0.
            if(mSelectedSkin.unlocked == false){
                SkinDefinition lSkinDefinition = mSelectedSkin.baseData;
                mAnimModel.material = AssetsCollection.instance.greyCoatMat;
                if(lSkinDefinition.unlockCondition == 2){
                    //Buy by gems
                    int cost = lSkinDefinition.unlockValue;
                    mTxtSkinCost.transform.parent.SetActive(true);
                    mTxtSkinCost.text = cost.ToString();
                    mTxtBuyButton.text = "BUY";
                    mBtnBuy.SwitchButton(CommonConfig.ButtonType.PurpleButtonB);
                    // With a cost of 300 and fewer gems than that, the button keeps the purple
                    // type but gets SwitchButtonColor(false).
                    if(!mGameData.getCurrencyGroup().canPayGem(new BigNumberAlpha(cost))){
                        mBtnBuy.SwitchButtonColor(false);
                    }

                    //Skin check for events
                    if(lSkinDefinition.IsChristmasSkin()){
                        ShowChristmasCountdown(); 
                    }else if(lSkinDefinition.IsEasterSkin()){
                        ShowEasterCountdown();
                    }
                }else if(lSkinDefinition.unlockCondition == 3){
                    mTxtBuyButton.text = "BUY";
                    mBtnBuy.SwitchButton(CommonConfig.ButtonType.GreenButtonB);

                    //Skin check for events
                    if(lSkinDefinition.IsChristmasSkin()){
                        ShowChristmasCountdown(); 
                    }else if(lSkinDefinition.IsEasterSkin()){
                        ShowEasterCountdown();
                    }
                }else if(lSkinDefinition.unlockCondition == 1){
                    // With no gem price only the colour changes, and the label stays EQUIP from
                    // the reset above.
                    if(lSkinDefinition.gemPrice <= 0){
                        mBtnBuy.SwitchButtonColor(false);
                    }else{
                        mTxtBuyButton.text = "BUY";
                        mTxtSkinCost.transform.parent.SetActive(true);
                        mTxtSkinCost.text = lSkinDefinition.gemPrice.ToString();
                        mBtnBuy.SwitchButton(CommonConfig.ButtonType.PurpleButtonB);
                        if(!mGameData.getCurrencyGroup().canPayGem(new BigNumberAlpha(lSkinDefinition.gemPrice))){
                            mBtnBuy.SwitchButtonColor(false);
                        }
                    }
                    mTxtCountdownTimer.SetActive(true);
                    mTxtCountdownTimer.text = "Require rank "+lSkinDefinition.unlockValue;
                }
            }else{
                // An unlocked skin that is already equipped gets SwitchButtonColor(false); any
                // other unlocked skin gets true.
                mBtnBuy.SwitchButtonColor(!mSelectedSkin.equipped);
            }
        }

        //PRIVATE
        private void RefreshSkins(){
            // Items from a previous character are released first; the model is then rebuilt from
            // this character's animation asset so that CheckExisted searches the right skeleton.
            mSkinItems.Free<SkinItem>();
            var lDataAsset = AssetsCollection.instance.GetHeroAnimaAsset(mSelectedCharacter.getId());
            mAnimModel.skeletonDataAsset = lDataAsset;
            mAnimModel.Initialize(true);
            List<SkinData> lSkins = mGameData.skinsGroup.GetSkins(mSelectedCharacter.getId());
            foreach(SkinData bSkinData in lSkins){
                // Skins missing from the skeleton get no item, so the grid can hold fewer entries
                // than the skin list.
                if(CheckExisted(bSkinData.baseData.skinName) == true){
                    var lSkinItem = mSkinItems.Obtain<SkinItem>(mItemsGrid.transform);
                    lSkinItem.SetActive(true);
                    lSkinItem.transform.localScale = Vector3.one;
                    lSkinItem.Init(bSkinData);
                    // The equipped skin is preselected with the button colour set to false,
                    // matching what Select does for an equipped skin.
                    if(bSkinData.equipped){
                        mSelectedSkin = bSkinData;
                        if(mAnimModel.Skeleton.ContainSkin(mSelectedSkin.baseData.skinName)){
                            mAnimModel.initialSkinName = mSelectedSkin.baseData.skinName;
                            mAnimModel.Initialize(true);
                            mAnimModel.Skeleton.SetSkin(mSelectedSkin.baseData.skinName);
                        }
                        mAnimModel.material = AssetsCollection.instance.skeletonDefaultMat;
                        mBtnBuy.SwitchButtonColor(false);
                        mBtnBuy.SwitchButton(CommonConfig.ButtonType.GreenButtonB);
                        mTxtBuyButton.text = "EQUIP";
                        mTxtSkinCost.transform.parent.SetActive(false);
                        mTxtCountdownTimer.SetActive(false);
                        mTxtSelectedSkinName.text = mSelectedSkin.baseData.displayName+" "+mSelectedCharacter.getName();
                    }
                }
            }
        }

        /// <summary>
        /// Linear search by exact name over the skins of the current skeleton data asset.
        /// </summary>
        private bool CheckExisted(string pName){
            Spine.ExposedList<Spine.Skin> lSkins = mAnimModel.skeletonDataAsset.GetSkeletonData(true).Skins;
            foreach(Spine.Skin bSkin in lSkins){
                if(bSkin.name == pName){
                    return true;
                }
            }
            return false;
        }

        private void ShowChristmasCountdown(){
            ShowEventCountdown(ServerConfig.GetEventTime(EventTime.CHRISTMAS));
        }

        private void ShowEasterCountdown(){
            ShowEventCountdown(ServerConfig.GetEventTime(EventTime.EASTER));
        }

        /// <summary>
        /// The countdown runs only while the server time lies strictly between start and end.
        /// Before start the label reads Comming soon and after end Expired, both with the button
        /// colour set to false; without server time it reads No Connection.
        /// </summary>
        private void ShowEventCountdown(EventTime pEventTime){
            mTxtCountdownTimer.SetActive(true);
            DateTime? lCurrentTime = RServer.getCurrentTime();
            if(lCurrentTime != null){
                if(lCurrentTime > pEventTime.start && lCurrentTime < pEventTime.end){
                    mCountdownCoroutine = StartCoroutine(IEStartEventCountdown(pEventTime));
                }else if(lCurrentTime < pEventTime.start){
                    mTxtCountdownTimer.text = "Comming soon";
                    mBtnBuy.SwitchButtonColor(false);
                }else if(lCurrentTime > pEventTime.end){
                    mTxtCountdownTimer.text = "Expired";
                    mBtnBuy.SwitchButtonColor(false);
                }
            }else{
                mTxtCountdownTimer.text = "No Connection";
                mBtnBuy.SwitchButtonColor(false);
            }
        }

        /// <summary>
        /// The remaining time is read before the one-second wait, so the label shows the final
        /// value for a second before Expired replaces it and the button colour is set to false.
        /// </summary>
        private IEnumerator IEStartEventCountdown(EventTime pEventTime){
            var lOneSecond = new WaitForSeconds(1.0f);
            while(true){
                float lTimeRemain = pEventTime.GetRemainSeconds();
                mTxtCountdownTimer.text = string.Format("End in: {0}", Utils.FormatTimeDayHHMMss(lTimeRemain, true));
                yield return lOneSecond;
                if(lTimeRemain <= 0){
                    mTxtCountdownTimer.text = "Expired";
                    mBtnBuy.SwitchButtonColor(false);
                    break;
                }
            }
        }

        private void OnBtnBuyOrEquip_Pressed(){
            bool lIsSuccess = false;
            // Unlocked skins are simply equipped; locked ones are bought only for condition 2, or
            // for condition 1 with a gemPrice above 0, and Buy decides whether that succeeds.
            if(mSelectedSkin.unlocked == true){
                //Equip
                mSelectedSkin.Equip();
                lIsSuccess = true;
            }else{
                SkinDefinition lSkinDefinition = mSelectedSkin.baseData;
                if(lSkinDefinition.unlockCondition == 2 || 
                    (lSkinDefinition.unlockCondition == 1 && lSkinDefinition.gemPrice > 0)){
                    // A successful buy logs analytics events named from the hero and skin names,
                    // plus an early-unlock event when gemPrice is above 0, and then equips the
                    // skin.
                    if(mSelectedSkin.Buy()){
                        //RFIREBASE log buy_character_skin
                        var lHero = GameData.getInstance().getAlliesGroup().getCharacterById(lSkinDefinition.characterId);
                        string lHeroName = lHero.getName();
                        string lSkinName = lSkinDefinition.skinName;
                        RFirebaseManager.LogEvent("buy_character_skin", "skin", string.Format("{0}_{1}", lHeroName, lSkinName), true);
                        RFirebaseManager.LogEvent(string.Format("buy_skin_character_{0}_{1}", lHeroName, lSkinName), false, true);
                        if(lSkinDefinition.gemPrice > 0){
                            //RFIREBASE log rank unlock early
                            RFirebaseManager.LogEvent(string.Format("rank_skin_early_unlock_{0}_{1}", lHeroName, lSkinName), false, true);
                        }

                        mSelectedSkin.Equip();
                        lIsSuccess = true;
                    }
                }else if(lSkinDefinition.unlockCondition == 3 && mSelectedSkin.getId() == 108){
                    //Save object for callback
                    mCurrentPackage = mGameData.shopItemsGroup.getLimitedPackById(4);
                    if(mCurrentPackage != null){
                        MenuUI.instance.showSpecialPackPopup(mCurrentPackage);
                        mCurrentPackage.onPurchasedEvent += OnPurchasedSkin;
                    }
                }
            }
            // After an equip or buy, the model loses the grey material, the button colour is set
            // to false, and each active item refreshes its own display.
            if(lIsSuccess == true){
                //SWitch color of equip/locked
                mAnimModel.material = AssetsCollection.instance.skeletonDefaultMat;
                mBtnBuy.SwitchButtonColor(false);
                mTxtSkinCost.transform.parent.SetActive(false);
                mTxtCountdownTimer.SetActive(false);
                foreach(SkinItem bSkinItem in mSkinItems){
                    if(bSkinItem.gameObject.activeSelf){
                        bSkinItem.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes itself first, then applies the same UI update as a successful buy, without
        /// calling Equip.
        /// </summary>
        void OnPurchasedSkin(){
            mCurrentPackage.onPurchasedEvent -= OnPurchasedSkin;
            //SWitch color of equip/locked
            mAnimModel.material = AssetsCollection.instance.skeletonDefaultMat;
            mBtnBuy.SwitchButtonColor(false);
            mTxtSkinCost.transform.parent.SetActive(false);
            mTxtCountdownTimer.SetActive(false);
            foreach(SkinItem bSkinItem in mSkinItems){
                if(bSkinItem.gameObject.activeSelf){
                    bSkinItem.Refresh();
                }
            }
        }
    }
}
