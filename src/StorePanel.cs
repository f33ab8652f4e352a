/*
 * Builds and runs a scrolling shop panel split into regions: daily offers, chests, power-ups, gem
 * packs, gold, misc, piggy bank and skins. Each region's cards come from list-based pools.
 * initialize starts iEInitialize, which fills the regions one at a time over several frames and
 * sets createDone at the end; the cross-promote item and silo card it finds are reused by
 * refreshCrossPromoteUI. A region requested through setTargetStore before the panel opens is
 * snapped to by iEClampScrollView once creation is done, while moveToStore tweens to a region on a
 * panel already open. While the panel is enabled, a coroutine rewrites the daily offer and event
 * countdown texts once per second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using ralderix;
using Utilities.Common;
using System;
using Stores;

namespace IdleDefense
{
    public class StorePanel : BasePanel
    {
        /// <summary>
        /// Region ids for moveToStore and setTargetStore. iEClampScrollView switches on the same
        /// numbers written as literals, so renumbering these means updating that switch too.
        /// </summary>
        public const int REGION_DAILY_OFFER = 0;
        public const int REGION_CHEST       = 1;
        public const int REGION_POWERUP     = 2;
        public const int REGION_GEM         = 3;
        public const int REGION_GOLD        = 4;
        public const int REGION_MISC        = 5;
        public const int REGION_PIGGY       = 6;
        public const int REGION_SKIN        = 7;

        [SerializeField] private ScrollRect mScrollView;
        [SerializeField] private RectTransform mContentRect;

        [Header("* Header")]
        [SerializeField] private CurrencyHub mGemHub;
        [SerializeField] private Button mBtnCloseStore;

        [Header("* Daily offers")]
        [SerializeField] private RectTransform mDailyOfferBox;
        [SerializeField] private Transform mDailyOffersGrid;
        [SerializeField] private CharacterShopItem mCharacterOfferPrefab;
        [SerializeField] private EquipmentShopItem mItemOfferPrefab;
        [SerializeField] private Text mTxtDailyOfferCooldown;

        [Header("* Chests")]
        [SerializeField] private RectTransform mChestsBox;
        [SerializeField] private Transform mChestsGrid;
        [SerializeField] private ChestShopItem mBuyChestPrefab;

        [Header("* Powerup")]
        [SerializeField] private RectTransform mPowersUpBox;
        [SerializeField] private Transform mPowersupGrid;
        [SerializeField] private PowerUpShopItem mBuyPowerupPrefab;

        [Header("* Gem cards")]
        [SerializeField] private RectTransform mGemBox;
        [SerializeField] private Transform mGemsGrid;
        [SerializeField] private ShopItemCard mShopItemPrefab;

        [Header("* Gold cards")]
        [SerializeField] private RectTransform mGoldBox;
        [SerializeField] private Transform mGoldCardsGrid;

        [Header("* Miscs cards")]
        [SerializeField] private RectTransform mMicsBox;
        [SerializeField] private Transform mMicsGrid;
        [SerializeField] private VideoAdItem mVideoAdItem;

        [Header("* Skins")]
        [SerializeField] private RectTransform mSkinsBox;
        [SerializeField] private Transform mSkinsGrid;
        [SerializeField] private SkinShopItem mSkinItemPrefab;
        [SerializeField] private Text mTxtEventCountdown;

        [Header("* Piggy Bank")]
        [SerializeField] private RectTransform mPiggyBankBox;
        [SerializeField] private Transform mPiggyBanksGrid;

        [Header("* Starter pack")]
        [SerializeField] private PromotionPackShow mStarterPackShow;

        /// <summary>
        /// Pending region to snap to the next time the panel is enabled; -1 means none. It is set
        /// by setTargetStore and reset to -1 once the snap is done.
        /// </summary>
        private int mTargetedStore = -1;
        /// <summary>
        /// Last silo upgrade card created in iEInitialize. refreshCrossPromoteUI moves it between
        /// the piggy bank grid and the misc grid, so it must be set before that method runs.
        /// </summary>
        private ShopItemCard mSiloCard;
        private CrossAppItem mCrossAppItem;

        internal ralderix.CustomFX customFX;

        internal ralderix.BigNumberAlpha offlineGold15m;

        /// <summary>
        /// Card pools. During setup each pool gets its prefab added as element 0, and later Obtain
        /// calls pass element 0 or the prefab as the template, with a grid as parent.
        /// </summary>
        private List<CharacterShopItem> mCharacterOffers = new List<CharacterShopItem>();
        private List<EquipmentShopItem> mItemOffers = new List<EquipmentShopItem>();
        private List<ChestShopItem> mChests = new List<ChestShopItem>();
        private List<PowerUpShopItem> mPowersUp = new List<PowerUpShopItem>();
        private List<ShopItemCard> mShopItems = new List<ShopItemCard>();
        private List<SkinShopItem> mSkinItems = new List<SkinShopItem>();
        /// <summary>
        /// Set only on the last step of iEInitialize; iEClampScrollView waits on it before reading
        /// region positions.
        /// </summary>
        internal bool createDone = false;
        /// <summary>
        /// False while a snap to mTargetedStore is still pending after OnEnable, true once the
        /// content is in place.
        /// </summary>
        internal bool reachedStore = false;

        protected void Start() {
            if (mBtnCloseStore != null) {
                mBtnCloseStore.onClick.AddListener(() => hidePanel());

            }
        }

        /// <summary>
        /// Does nothing until initialize has run, so the first enable before setup neither scrolls
        /// nor starts the countdown coroutine.
        /// </summary>
        protected override void OnEnable() {
            base.OnEnable();

            if (!mInitialized) {
                return;
            }

            // Only targets above 0 start a snap. A target of 0 (daily offers) or -1 takes the else
            // branch.
            if (mTargetedStore > 0) {
                reachedStore = false;
                StartCoroutine(iEClampScrollView());
                
            } else {
                // With no snap to wait for, the content goes back to the top and the target is
                // cleared at once.
                mContentRect.SetY(0);
                mTargetedStore = -1;
                reachedStore = true;
            }

            mDailyOfferBox.SetActive(true);

            var currentWave = GameData.getInstance().getGamePlayGroup().getCurrentWave();
            // Recomputed on every enable so the value follows the current wave rather than the
            // wave at creation time.
            offlineGold15m = LogicGeneral.calcOfflineGold(900, currentWave);
            // Unity stops a component's coroutines when its GameObject is deactivated, so each
            // enable starts one fresh loop instead of piling them up.
            StartCoroutine(iECustomUpdate());
        }
        void OnDestroy()
        {
            // Pairs with the addListener in iEInitialize.
            RGame.removeListener<UpdateDailyOffersEvent>(onDailyOffersChanged);
        }
        /// <summary>
        /// Runs until the panel is disabled. The event countdown is left untouched when there is no
        /// current event.
        /// </summary>
        IEnumerator iECustomUpdate()
        {
            var wait = new WaitForSeconds(1f);
            while (true)
            {
                var timerTask = GameData.getInstance().playTrackingGroup.getDailyTimerTask();
                mTxtDailyOfferCooldown.text = Utils.FormatTimeHHMMss(timerTask.getRemainSeconds());

                var currentEvent = ServerConfig.GetCurrentEvent();
                if (currentEvent != null)
                {
                    mTxtEventCountdown.text = Utils.FormatTimeDayHHMMss(currentEvent.GetRemainSeconds());
                }
                yield return wait;
            }
        }

        protected override void onDidHide()
        {
            base.onDidHide();
            // Calls RefreshSkinShop with pFirstRefresh false, which rebuilds the skin cards only
            // when it counts at least four locked skins.
            if (mInitialized)
                RefreshSkinShop(false);
        }

        public override void initialize() {
            base.initialize();
            mType = PanelType.Panel;
            CoroutineUtil.StartCoroutine(iEInitialize());
        }

        /// <summary>
        /// Returns the first card whose data is SPEED_UP, or null. As a side effect, a stock of
        /// exactly 0 is raised to 1, so the caller gets a card with at least one in stock.
        /// </summary>
        public PowerUpShopItem getPowerSpeedUp() {
            for (int i = 0; i < mPowersUp.Count; i++) {
                var data = mPowersUp[i].getData();
                if (data.getPowerUpType() == POWER_UP_TYPE.SPEED_UP) {
                    // player now have this kind of powerups
                    if (data.getQuantityInStock() == 0) {
                        data.addToStock(1);
                    }
                    return mPowersUp[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Passing true disables the ScrollRect component, which stops it from reacting to drag and
        /// scroll input until it is passed false again.
        /// </summary>
        public void lockScrollView(bool pValue) {
            mScrollView.enabled = !pValue;
        }

        /// <summary>
        /// Returns the first chest card whose getType() is 0, or null if there is none.
        /// </summary>
        public ChestShopItem getWoodenChest() {
            foreach (var chest in mChests) {
                if (chest.getType() == 0)
                    return chest;
            }

            return null;
        }

        /// <summary>
        /// Needs mSiloCard and mCrossAppItem, which are both assigned near the end of iEInitialize.
        /// With a cross-promote app, the piggy bank box holds the silo card next to the app card.
        /// Without one, that box is hidden and the silo card moves to the end of the misc grid.
        /// </summary>
        public void refreshCrossPromoteUI()
        {
            var crossPromote = GameData.getInstance().getCrossPromoteGroup().getCrossPromoteApp();
            if (crossPromote != null)
            {
                mPiggyBankBox.setVisible(true);
                mSiloCard.transform.SetParent(mPiggyBanksGrid);
                mCrossAppItem.setVisible(true);
                mCrossAppItem.setData(crossPromote);
            }
            else
            {
                mPiggyBankBox.setVisible(false);
                mSiloCard.transform.SetParent(mMicsGrid);
                mSiloCard.transform.SetSiblingIndex(mMicsGrid.childCount);
                mCrossAppItem.setVisible(false);
            }
        }

        /// <summary>
        /// Tweens the content to a region and clamps the result as iEClampScrollView does. It
        /// returns at once if the panel's GameObject is inactive, so targets for a closed panel
        /// should go through setTargetStore.
        /// </summary>
        public void moveToStore(int pTargetStore) {

            if (!gameObject.activeSelf) return;
            RectTransform target = null;
            switch (pTargetStore) {
                case REGION_DAILY_OFFER: target = mDailyOfferBox; break;
                case REGION_CHEST: target = mChestsBox; break;
                case REGION_POWERUP: target = mPowersUpBox; break;
                case REGION_GEM: target = mGemBox; break;
                case REGION_GOLD: target = mGoldBox; break;
                case REGION_MISC: target = mMicsBox; break;
                case REGION_PIGGY: target = mPiggyBankBox; break;
                case REGION_SKIN: target = mSkinsBox; break;
            }

            // The scroll position is the negated y of the region box, capped at content height
            // minus viewport height so the view never runs past the bottom. Example: content 3000,
            // viewport 1000, box at y -2500 gives 2500, which is capped to 2000.
            var maxContentY = mContentRect.rect.height;
            var viewportH = mContentRect.parent.GetComponent<RectTransform>().rect.height;
            var minContenRectPosY = maxContentY - viewportH;
            var targetPos = -target.anchoredPosition.y;

            if (targetPos > minContenRectPosY) {
                targetPos = minContenRectPosY;
            }

            // Speed is fixed at 4000 units per second. A move from 0 to 2000 takes 0.5 s.
            var duration = Mathf.Abs(targetPos - mContentRect.anchoredPosition.y)/4000;
            LeanTween.value(mContentRect.anchoredPosition.y, targetPos, duration).setOnUpdate((val) =>
            {
                mContentRect.SetY(val);
                // Clears ScrollRect velocity on every tween step so leftover inertia does not pull
                // the content away from the tweened position.
                mScrollView.StopMovement();
            });
        }

        /// <summary>
        /// An existing target is kept unless pPriority is set. Example: (3,false) then (1,false)
        /// leaves 3, while (1,true) replaces it with 1.
        /// </summary>
        public void setTargetStore(int pTargetStore, bool pPriority) {
            if (mTargetedStore != -1 && !pPriority) return;
            mTargetedStore = pTargetStore;
        }

        public int GetTargetedStore()
        {
            return mTargetedStore;
        }

        public VideoAdItem GetVideoAdItem()
        {
            return mVideoAdItem;
        }

        /// <summary>
        /// Each region is filled and then activated, with yield return null between regions, so the
        /// build is spread over several frames. createDone is set only after the last region.
        /// </summary>
        IEnumerator iEInitialize() {
            mGemHub.createGem();

            // Every region except daily offers starts hidden and is activated as its turn comes.
            mChestsBox.SetActive(false);
            mPowersUpBox.SetActive(false);
            mGemBox.SetActive(false);
            mGoldBox.SetActive(false);
            mMicsBox.SetActive(false);
            mPiggyBankBox.SetActive(false);
            mSkinsBox.SetActive(false);

            mDailyOfferBox.SetActive(true);
            // Registers the daily offer listener, seeds both offer pools with their prefabs, then
            // fills the offers once by calling the handler directly.
            RGame.addListener<UpdateDailyOffersEvent>(onDailyOffersChanged);
            mCharacterOffers.Add(mCharacterOfferPrefab);
            mCharacterOffers.Free();
            mItemOffers.Add(mItemOfferPrefab);
            mItemOffers.Free();
            onDailyOffersChanged(new UpdateDailyOffersEvent());
            yield return null;
            yield return null;

            //CHEST REGION - DO NOT FILTER LEVEL
            mChestsBox.SetActive(true);
            mChests.Add(mBuyChestPrefab);
            mChests.Free();
            // Element 0 of mChests is the prefab added just above, so it serves as the template
            // for all four chest cards, set to 0, 1, 2 and 3.
            var chest = mChests.Obtain(mChests[0].gameObject, mChestsGrid);
            chest.setData(0);
            chest.SetActive(true);
            chest.transform.Reset();

            chest = mChests.Obtain(mChests[0].gameObject, mChestsGrid);
            chest.setData(1);
            chest.SetActive(true);
            chest.transform.Reset();

            chest = mChests.Obtain(mChests[0].gameObject, mChestsGrid);
            chest.setData(2);
            chest.SetActive(true);
            chest.transform.Reset();

            chest = mChests.Obtain(mChests[0].gameObject, mChestsGrid);
            chest.setData(3);
            chest.SetActive(true);
            chest.transform.Reset();

            yield return null;

            /// POWERRUP REGION - DO NOT FILTER LEVEL            
            mPowersUp.Add(mBuyPowerupPrefab);
            // Gold and power-up cards share this pool, so assignPowersUp and assignPowerUp both
            // clone its element 0.
            mPowersUp.Free();
            //GOLD 15m
            mGoldBox.SetActive(true);

            var gameData = GameData.getInstance();
            var powerUpGroup = gameData.getPowerUpGroup();
            int currentWave = GameData.getInstance().getGamePlayGroup().getCurrentWave();

            // Computed here as well as in OnEnable, because OnEnable returns early until
            // initialization has happened.
            offlineGold15m = LogicGeneral.calcOfflineGold(900, currentWave);

            var powersUpGold = powerUpGroup.getPowerupByType(POWER_UP_TYPE.OFFLINE_GOLD, true);
            // Offline gold cards go into the gold region's grid, not the power-up grid.
            assignPowersUp(powersUpGold, mGoldCardsGrid);

            yield return null;
            mPowersUpBox.SetActive(true);

            var powersUpSpeed = powerUpGroup.getPowerupByType(POWER_UP_TYPE.SPEED_UP, true);
            var powersUpDmg = powerUpGroup.getPowerupByType(POWER_UP_TYPE.INSTANT_DMG, true);
            var powersUpSkill = powerUpGroup.getPowerupByType(POWER_UP_TYPE.INSTANT_SPAWN, true);
            var powersUpX2Gold = powerUpGroup.getPowerupByType(POWER_UP_TYPE.DOUBLE_GEM, true);

            // One pass places at most one card of each of the four types, so the types alternate
            // in the grid. The pass count is the length of the longest list, so every card of
            // each list is placed.
            int passes = Mathf.Max(powersUpSpeed.Count, powersUpDmg.Count, powersUpSkill.Count, powersUpX2Gold.Count);
            for (int i = 0; i < passes; i++) {

                if (i < powersUpSpeed.Count) {
                    assignPowerUp(powersUpSpeed[i], mPowersupGrid, i);
                }

                if (i < powersUpDmg.Count) {
                    assignPowerUp(powersUpDmg[i], mPowersupGrid, i);
                }

                if (i < powersUpSkill.Count) {
                    assignPowerUp(powersUpSkill[i], mPowersupGrid, i);
                }

                if (i < powersUpX2Gold.Count) {
                    assignPowerUp(powersUpX2Gold[i], mPowersupGrid, i);
                }
            }

            yield return null;

            /// Gem packs - DO NOT FILTER LEVEL
            mGemBox.SetActive(true);

            mShopItems.Add(mShopItemPrefab);
            mShopItems.Free();
            // Gem pack cards and, further down, silo upgrade cards all come from the mShopItems
            // pool.
            ShopItemsGroup shopItemsGroup = gameData.shopItemsGroup;
            var gemPacks = shopItemsGroup.getGemPacks();
            for (int i = 0; i < gemPacks.Count; i++) {
                var shopItem = mShopItems.Obtain(mShopItems[0].gameObject, mGemsGrid);
                shopItem.setData(gemPacks[i], this);
                shopItem.transform.Reset();
                shopItem.SetActive(true);
            }

            yield return null;

            /// Misc  - DO NOT FILTER LEVEL
            mMicsBox.SetActive(true);

            yield return null;

            /// Skins  - DO NOT FILTER LEVEL
            EventTime eventTime = ServerConfig.GetCurrentEvent();
            // The skin region is built only while ServerConfig reports a current event; otherwise
            // mSkinsBox stays hidden.
            if (eventTime != null)
            {
                RefreshSkinShop(true);
                yield return null;
            }

            mPiggyBankBox.SetActive(true);
            // Takes the misc grid's last child as the cross-promote item. This runs before any
            // silo card can be moved into the misc grid, so that last child must carry a
            // CrossAppItem.
            mCrossAppItem = mMicsGrid.GetChild(mMicsGrid.childCount - 1).GetComponent<CrossAppItem>();
            mCrossAppItem.setPanel(this);
            var siloPacks = shopItemsGroup.getSiloUpgradePacks();
            for (int i = 0; i < siloPacks.Count; i++)
            {
                var shopItem = mShopItems.Obtain(mShopItems[0].gameObject, mPiggyBanksGrid);
                shopItem.setData(siloPacks[i], this);
                shopItem.transform.Reset();
                shopItem.SetActive(true);
                shopItem.transform.SetSiblingIndex(mPiggyBanksGrid.childCount);
                // When there are several silo packs, this ends up holding the last one. When there
                // are none it stays null, which refreshCrossPromoteUI does not check for.
                mSiloCard = shopItem;
            }

            // Places the silo card and the cross-promote item according to whether a cross-promote
            // app exists.
            refreshCrossPromoteUI();
            yield return null;
            createDone = true;
        }

        /// <summary>
        /// Places a whole list, passing each card its position within that list.
        /// </summary>
        void assignPowersUp(List<PowerUpData> pPowers, Transform pParent) {
            for (int i = 0; i < pPowers.Count; i++) {
                var shopItem = mPowersUp.Obtain(mPowersUp[0].gameObject, pParent);
                shopItem.setData(pPowers[i], this, i); 
                shopItem.transform.Reset();
                shopItem.SetActive(true);
            }
        }

        /// <summary>
        /// Places a single card; the interleaving loop passes i, so every card keeps its position
        /// within its own type's list.
        /// </summary>
        void assignPowerUp(PowerUpData pPower, Transform pParent, int index)
        {
            var shopItem = mPowersUp.Obtain(mPowersUp[0].gameObject, pParent);
            shopItem.setData(pPower, this, index);
            shopItem.transform.Reset();
            shopItem.SetActive(true);
        }

        /// <summary>
        /// Refills the daily offers from dailyOfferGroup. Unity's overloaded == makes a destroyed
        /// panel compare equal to null, which is how the check below catches events that arrive
        /// after destruction.
        /// </summary>
        void onDailyOffersChanged(UpdateDailyOffersEvent e)
        {
            //Note: return on destroyed
            if (this == null)
            {
                return;
            }
            // Both pools are freed before rebuilding, so a repeated event reuses cards rather than
            // adding to the old ones.
            mCharacterOffers.Free();
            mItemOffers.Free();
            var gameData = GameData.getInstance();
            var dailyOfferGroup = gameData.dailyOfferGroup;
            var alliesGroup = gameData.getAlliesGroup();
            int numCharacters = dailyOfferGroup.countCharacterOffers();
            for (int i = 0; i < numCharacters; i++)
            {
                int id = dailyOfferGroup.getCharacterId(i);
                // Ids with no matching character are skipped, so the grid can hold fewer cards
                // than countCharacterOffers reports.
                var dataCharacter = alliesGroup.getCharacterById(id);
                if(dataCharacter == null)
                {
                    continue;
                }
                var item = mCharacterOffers.Obtain(mCharacterOfferPrefab.gameObject, mDailyOffersGrid);
                // i is the offer slot index, not the card's count, so it stays matched to
                // dailyOfferGroup even when earlier slots were skipped.
                item.setData(dataCharacter, i);
                item.SetActive(true);
                item.transform.Reset();
                // Each card is moved to the end, so character offers keep their slot order and the
                // item offer follows them.
                item.transform.SetAsLastSibling();
            }
            //Note: Daily Offer only has 1 item offer
            int numItems = dailyOfferGroup.countItemOffers();
            for (int i = 0; i < numItems; i++)
            {
                int id = dailyOfferGroup.getItemId(i);
                var itemData = gameData.getItemAtt(id);
                if(itemData == null)
                {
                    continue;
                }
                var item = mItemOffers.Obtain(mDailyOffersGrid.transform);
                item.setData(itemData, i);
                item.SetActive(true);
                item.transform.Reset();
                item.transform.SetAsLastSibling();
                // Stops after the first item that resolves; a skipped id lets the loop try the
                // next one.
                break;
            }
        }


        void btnCasino_Pressed() {
            MenuUI.instance.showCasinoPanel();
        }

        /// <summary>
        /// Waits until createDone if creation is still running, or one frame if it is already done.
        /// After that it moves the content to mTargetedStore instantly and clears the pending
        /// target.
        /// </summary>
        IEnumerator iEClampScrollView()
        {
            if (!createDone)
            {
                while(!createDone)
                {
                    yield return null;
                }
            }
            else
            {
                yield return null;
            }
            
            RectTransform target = null;
            switch (mTargetedStore)
            {
                case 0: target = mDailyOfferBox; break;
                case 1: target = mChestsBox; break;
                case 2: target = mPowersUpBox; break;
                case 3: target = mGemBox; break;
                case 4: target = mGoldBox; break;
                case 5: target = mMicsBox; break;
                case 6: target = mPiggyBankBox; break;
                case 7: target = mSkinsBox; break;
            }
            var maxContentY = mContentRect.rect.height;
            var viewportH = mContentRect.parent.GetComponent<RectTransform>().rect.height;
            var minContenRectPosY = maxContentY - viewportH;
            // Same positioning and clamp as in moveToStore, but without the null-target guard of
            // OnEnable's callers; OnEnable starts this only for targets above 0.
            var targetPos = -target.anchoredPosition.y;

            if (targetPos > minContenRectPosY)
            {
                targetPos = minContenRectPosY;
            }

            mContentRect.SetY(targetPos);
            mScrollView.StopMovement();
            mTargetedStore = -1;
            reachedStore = true;
        }


        /// <summary>
        /// Shows at most four pay skins for the current event. Example with 6 skins, where 1 and 4
        /// are unlocked: walking backward removes 4, then 1, counting locked skins 5, 3, 2 and 0,
        /// so unclaimedCount is 4 and the four locked skins are rebuilt.
        /// </summary>
        private void RefreshSkinShop(bool pFirstRefresh)
        {
            ///Check Event Skin
            EventTime eventTime = ServerConfig.GetCurrentEvent();
            if (eventTime == null)
                return;
            var paySkins = GameData.getInstance().skinsGroup.GetSpecialPaySkins(eventTime.id);
            if (paySkins.Count == 0)
                return;
            int unclaimedCount = 0;
            // Only when there are more than four skins are unlocked ones dropped, from the end
            // backward until four remain, while locked ones are counted. With four or fewer skins
            // unclaimedCount stays 0.
            if (paySkins.Count > 4)
            {
                for (int i = paySkins.Count - 1; i >= 0; i--)
                {
                    var skin = paySkins[i];
                    if (skin.unlocked && paySkins.Count > 4)
                        paySkins.Remove(skin);
                    else if (!skin.unlocked)
                        unclaimedCount++;
                }
            }
            // If too many locked skins remain, the extras at the end are cut off.
            while (paySkins.Count > 4)
            {
                paySkins.RemoveAt(paySkins.Count - 1);
            }
            // On refreshes after the first, the grid is rebuilt only if at least four locked skins
            // were counted; otherwise the current cards stay.
            if (unclaimedCount < 4 && !pFirstRefresh)
            {
                return;
            }
            mSkinsBox.SetActive(true);
            // The prefab is added again on every rebuild before the pool is freed, and cards are
            // obtained through the overload that takes only the parent.
            mSkinItems.Add(mSkinItemPrefab);
            mSkinItems.Free();
            foreach (var skinData in paySkins)
            {
                var skinShopItem = mSkinItems.Obtain(mSkinsGrid);
                skinShopItem.Init(skinData);
                skinShopItem.SetActive(true);
            }
        }
    }
}
