/*
 * Holds the shop catalogue and decides which purchasable pack is promoted at any moment. The
 * constructor loads shop items, their bonus rewards, limited packs and their rewards from JSON
 * text resources into two child groups. Four persisted values record the last promotion.
 * checkPromotion is the entry point. It tries a starter pack, then an event pack, then keeps the
 * last promoted pack if it is still valid, then randomly rolls a limited or gem pack, and finally
 * falls back to shop item 2. The chosen pack is held in mCurrentShowPack, and
 * ChangedIAPPackShowEvent is raised whenever a starter, event or rolled pack is picked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense {
	public class ShopItemsGroup : DataGroup {

		/// <summary>
		/// Shop item id used as the fallback pack when the server time is unknown or when nothing
		/// can be rolled.
		/// </summary>
		const int BASIC_IAP_ITEM_ID = 2; 
        const string SHOP_ITEMS_FILE_PATH = "Data/ShopItemsData";
        const string BONUS_REWARDS_FILE_PATH = "Data/BonusRewardsData";
        const string LIMITED_PACKS_FILE_PATH = "Data/LimitedPacksData";
        const string LIMITED_PACK_REWARDS_FILE_PATH = "Data/LimitedPackRewardsData";

        /// <summary>
        /// Child group of ShopItemData entries, looked up by id and scanned by index; gem packs for
        /// rolls are drawn from it.
        /// </summary>
        private DataGroup mShopItemsGroup;
        /// <summary>
        /// Child group of ShopPackageData limited packs; type 1 is handled as the starter pack and
        /// type 0 forms the pool for random rolls.
        /// </summary>
        private DataGroup mLimitedPackGroup;

        /// <summary>
        /// Extra IAP entry with id -1 that is never added to a child group, so it is reachable only
        /// through getAllIAPItems and getReferencePack.
        /// </summary>
        private IAPItem mReferencePack;

        /// <summary>
        /// Id of the last promoted pack; mPromotedBasicPack decides which child group the id
        /// belongs to. Defaults to -1.
        /// </summary>
        private IntegerData mLastPromotedPackId;
        /// <summary>
        /// True when lastPromotedPackId refers to mShopItemsGroup, false when it refers to
        /// mLimitedPackGroup.
        /// </summary>
        private BoolData mPromotedBasicPack;
        /// <summary>
        /// Server time of the last roll, stored as text and written on every roll.
        /// </summary>
        private StringData mLastTimePromotion;
		private IntegerData mLastSelectedCharacter;

        /// <summary>
        /// Pack currently shown; it is not a persisted child, so checkPromotion rebuilds it.
        /// </summary>
        private IAPItem mCurrentShowPack;

        public ShopItemsGroup(int pId) : base(pId) {
            // Child ids 1 to 6 identify each persisted child within this group, so each id must
            // stay unique.
            mShopItemsGroup = addData<DataGroup>(DataGroup.create(1));
            mLimitedPackGroup = addData<DataGroup>(DataGroup.create(2));

            mLastPromotedPackId = addData<IntegerData>(IntegerData.create(3, -1));
            // Starts true, so the first checkPromotion looks the default id -1 up in the shop item
            // group.
            mPromotedBasicPack = addData<BoolData>(BoolData.create(4, true));
            mLastTimePromotion = addData<StringData>(StringData.create(5, string.Empty));
            mLastSelectedCharacter = addData<IntegerData>(IntegerData.create(6, -1));

            mReferencePack = new IAPItem(-1);
            mReferencePack.iapPackage = "com.ralderix.game.semiheroes.basicpack";
            mReferencePack.price = 1.0f;
            mReferencePack.currencyType = (int)CurrencyType.MONEY;

            // Shop items are loaded before bonus rewards because each bonus is attached by looking
            // up its packId among them.
            string shopItemTextData = ParserUtils.getTextContent(SHOP_ITEMS_FILE_PATH, true);
            ShopItemDataParse[] shopItemParsers = JsonHelper.getJsonArray<ShopItemDataParse>(shopItemTextData);

            for(int i = 0; i < shopItemParsers.Length; i++) {
                ShopItemData shopItemData = ShopItemData.create(shopItemParsers[i]);
                mShopItemsGroup.addData<ShopItemData>(shopItemData);
            }

            string bonusTextData = ParserUtils.getTextContent(BONUS_REWARDS_FILE_PATH, true);

            BonusReward[] bonusRewards = JsonHelper.getJsonArray<BonusReward>(bonusTextData);
            foreach (BonusReward bonus in bonusRewards) {
                // Every bonus packId must match a loaded shop item id, because the lookup result
                // is used without a check.
                getShopItemDataById(bonus.packId).bonusRewards.Add(bonus);
            }

            // Limited packs are loaded before their reward entries for the same reason, and each
            // reward packId must match a limited pack.
            string limitedPackTextData = ParserUtils.getTextContent(LIMITED_PACKS_FILE_PATH, true);
            ShopPackageDataParse[] limitedPackParsers = JsonHelper.getJsonArray<ShopPackageDataParse>(limitedPackTextData);

            for (int i = 0; i < limitedPackParsers.Length; i++) {
                ShopPackageData shopPackageData = ShopPackageData.create(limitedPackParsers[i]);
                mLimitedPackGroup.addData<ShopPackageData>(shopPackageData);
            }

            string limitedPackRewardsData = ParserUtils.getTextContent(LIMITED_PACK_REWARDS_FILE_PATH, true);           
            foreach (PackageBenefit pack in JsonHelper.getJsonArray<PackageBenefit>(limitedPackRewardsData)) {
                getLimitedPackById (pack.packId).rewards.Add (pack);
            }

        }

        public int lastPromotedPackId
        {
            get { return mLastPromotedPackId.getValue(); }
            set { mLastPromotedPackId.setValue(value); }
        }

        public bool promotedBasicPack
        {
            get { return mPromotedBasicPack.getValue(); }
            set { mPromotedBasicPack.setValue(value); }
        }

        public string lastTimePromotion {
            get { return mLastTimePromotion.getValue ();}
            set { mLastTimePromotion.setValue (value); }
        }

		public int lastSelectedCharacter{
			get{return mLastSelectedCharacter.getValue();}
			set{mLastSelectedCharacter.setValue(value);}
		}

        #region GET GROUP

        /// <summary>
        /// Visible shop items whose reward type is GEM, in group order; this is the pool used for
        /// gem pack rolls.
        /// </summary>
        public List<ShopItemData> getGemPacks() {
            List<ShopItemData> list = new List<ShopItemData>();
            for (int i = 0; i < mShopItemsGroup.size(); i++) {
                ShopItemData shopItemData = mShopItemsGroup.getDataByIndex<ShopItemData>(i);
                if (shopItemData.visible && shopItemData.rewardType == (int)ShopRewardType.GEM) {
                    list.Add(shopItemData);
                }
            }
            return list;
        }

        /// <summary>
        /// Visible shop items for which isSiloUpgrade holds, in group order.
        /// </summary>
        public List<ShopItemData> getSiloUpgradePacks() {
            List<ShopItemData> list = new List<ShopItemData>();
            for (int i = 0; i < mShopItemsGroup.size(); i++) {
                ShopItemData shopItemData = mShopItemsGroup.getDataByIndex<ShopItemData>(i);
                if (shopItemData.visible && shopItemData.isSiloUpgrade()) {
                    list.Add(shopItemData);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns all visible objects which have currency type MONEY, plus the reference pack
        /// </summary>
        public List<IAPItem> getAllIAPItems() {
            // Result order: visible MONEY shop items, then visible MONEY limited packs, then the
            // reference pack last.
            List<IAPItem> packs = new List<IAPItem>();

            for (int i = 0; i < mShopItemsGroup.size(); i++) {
                ShopItemData shopItemData = mShopItemsGroup.getDataByIndex<ShopItemData>(i);
                if (shopItemData.visible && shopItemData.currencyType == (int)CurrencyType.MONEY) {
                    packs.Add(shopItemData);
                }
            }

            //limited pack
            for (int i = 0; i < mLimitedPackGroup.size(); i++) {
                ShopPackageData pp = mLimitedPackGroup.getDataByIndex<ShopPackageData>(i);
                if (pp.visible && pp.currencyType == (int)CurrencyType.MONEY) {
                    packs.Add(pp);
                }
            }

            packs.Add(mReferencePack);

            return packs;
        }

        public ShopPackageData getLimitedPackById(int pId) {
            return mLimitedPackGroup.getDataById<ShopPackageData>(pId);
        }

        /// <summary>
        /// Returns the first visible type-1 pack, in group order, that is not out of deal and is
        /// either unexpired or refreshable, and makes it the shown pack. A null time returns null
        /// and changes no state.
        /// </summary>
        public ShopPackageData getStarterPack(DateTime? pServerTime) {
            if (pServerTime == null) {
                return null;
            }

            foreach (ShopPackageData pack in mLimitedPackGroup.getChildDatas()) {
                if (pack.visible && pack.type == 1 && !pack.outOfDeal()) {
                    bool promote = false;
                    if (!pack.isExpired(pServerTime)) {
                        promote = true;
                    } else if(pack.canRefresh(pServerTime)) {
                        promote = true;
                    }

                    if (promote) { 
                        if (pack.canRefresh(pServerTime)) { //this case: can refresh before but now not refresh because applied on picking pack!
                            pack.refresh(pServerTime);
                        }
                        // Picking a limited pack marks the promotion as non-basic, so
                        // checkPromotion later looks lastPromotedPackId up in the limited group.
                        promotedBasicPack = false;
                        lastPromotedPackId = pack.getId();
                        mCurrentShowPack = pack;
                        RGame.raiseEvent(new ChangedIAPPackShowEvent());
                        return pack;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same selection as getStarterPack, but over limited packs tied to event 1 or 2. Before
        /// the check, each such pack's duration and refreshCooldown are overwritten from the
        /// matching server event window.
        /// </summary>
        public ShopPackageData getEventPack(DateTime? pServerTime) {
            if (pServerTime == null) {
                return null;
            }

            List<ShopPackageData> eventPack = getLimitedPacks(2);
            foreach (ShopPackageData pack in mLimitedPackGroup.getChildDatas()) {
                // duration.
                if (pack.eventId == 1) {
                    EventTime eventTime = ServerConfig.GetEventTime(EventTime.CHRISTMAS);
                    if (pServerTime.Value > eventTime.start && pServerTime.Value < eventTime.end) {
                        // Remaining event time in hours: 7200 seconds left gives 2.0, so the pack
                        // lasts until the event ends. The comparisons are strict, so a time
                        // exactly at the start or the end counts as outside the window.
                        pack.duration = eventTime.GetRemainSeconds() / 3600f;
                        pack.refreshCooldown = eventTime.GetRemainSeconds() / 3600f;
                    }
                    else {
                        // Outside the window both values become 0, and the duration > 0 test below
                        // then skips the pack.
                        pack.duration = 0f;
                        pack.refreshCooldown = 0f;
                    }
                }
                else if (pack.eventId == 2) {
                    EventTime eventTime = ServerConfig.GetEventTime(EventTime.EASTER);
                    if (pServerTime.Value > eventTime.start && pServerTime.Value < eventTime.end) {
                        pack.duration = eventTime.GetRemainSeconds() / 3600f;
                        pack.refreshCooldown = eventTime.GetRemainSeconds() / 3600f;
                    }
                    else {
                        pack.duration = 0f;
                        pack.refreshCooldown = 0f;
                    }
                }

                // Unlike getStarterPack, this loop does not check visible or type, so any
                // event-linked limited pack with a positive duration can qualify.
                if ((pack.eventId == 1 || pack.eventId == 2) && !pack.outOfDeal() && pack.duration > 0f) {
                    bool promote = false;
                    if (!pack.isExpired(pServerTime)) {
                        promote = true;
                    }
                    else if (pack.canRefresh(pServerTime)) {
                        promote = true;
                    }

                    if (promote) {
                        if (pack.canRefresh(pServerTime)) { //this case: can refresh before but now not refresh because applied on picking pack!
                            pack.refresh(pServerTime);
                        }
                        promotedBasicPack = false;
                        lastPromotedPackId = pack.getId();
                        mCurrentShowPack = pack;
                        RGame.raiseEvent(new ChangedIAPPackShowEvent());
                        return pack;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Limited packs that are visible, priced in MONEY and of the given type; type 0 is the
        /// pool used for random rolls.
        /// </summary>
        public List<ShopPackageData> getLimitedPacks(int pType) {
            List<ShopPackageData> pp = new List<ShopPackageData>();
            for (int i = 0; i < mLimitedPackGroup.size(); i++) {
                ShopPackageData spd = mLimitedPackGroup.getDataByIndex<ShopPackageData>(i);
                if (spd.visible && spd.currencyType == (int)CurrencyType.MONEY && spd.type == pType) {
                    pp.Add(spd);
                }
            }
            return pp;
        }

		public ShopItemData getShopItemDataById(int pId) {
			return mShopItemsGroup.getDataById<ShopItemData>(pId);
		}

        /// <summary>
        /// Calls resetData on every limited pack regardless of visibility or type, and logs each
        /// id.
        /// </summary>
        public void resetLimitedPack() {
            foreach (ShopPackageData pack in mLimitedPackGroup.getChildDatas()) {
                pack.resetData();
                Debug.Log ("Reset " + pack.getId ());
            }
        }

        /// <summary>
        /// Only visible type-1 packs have their activeTime cleared; other packs keep theirs.
        /// </summary>
        public void refreshActiveTime() {
            foreach (ShopPackageData pack in mLimitedPackGroup.getChildDatas()) {
                if (pack.visible && pack.type == 1) {//type starter pack
                    pack.activeTime = string.Empty;
                }
            }
        }

        #endregion

        public IAPItem getReferencePack() {
            return mReferencePack;
        }

        /// <summary>
        /// The purchased item is not inspected; any purchase simply runs promotion selection again.
        /// </summary>
        public void purchasedIAP(IAPItem pPurchasedItem) {            
            checkPromotion();
        }

        public IAPItem getCurrentShowPack() {
            return mCurrentShowPack;
        }      

        /// <summary>
        /// Picks uniformly at random among type-0 limited packs that can refresh now and meet their
        /// trigger condition, optionally only the one whose id is pId. Random.Range with int bounds
        /// excludes the upper bound, so 3 candidates give index 0, 1 or 2. now must have a value
        /// whenever a candidate exists, because now.Value is read.
        /// </summary>
        bool rollLimitedPack(DateTime? now, int pId = -1) {
            List<ShopPackageData> limitedPacks = getLimitedPacks(0);
            List<ShopPackageData> specificLimitedPacks = new List<ShopPackageData>();
            foreach (ShopPackageData pack in limitedPacks) {
                if (pack.canRefresh(now) && pack.checkTriggerCondition()) {
                    if (pId == -1 || pack.getId() == pId) {
                        specificLimitedPacks.Add(pack);
                    }
                }
            }

            if (specificLimitedPacks.Count > 0) {
                int randomIndex = UnityEngine.Random.Range(0, specificLimitedPacks.Count);
                mCurrentShowPack = specificLimitedPacks[randomIndex];
                // Refreshing restarts the chosen pack's timing from now, and the persisted fields
                // record it as the last non-basic promotion.
                mCurrentShowPack.refresh(now);
                promotedBasicPack = false;
                // DateTime.ToString formats with the current culture, so the stored text depends
                // on device settings.
                lastTimePromotion = now.Value.ToString();
                lastPromotedPackId = mCurrentShowPack.getId();
                RGame.raiseEvent(new ChangedIAPPackShowEvent());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same roll as rollLimitedPack but over visible GEM shop items, with no id filter, and it
        /// records the promotion as basic.
        /// </summary>
        bool rollGemPacks(DateTime? now) {
            List<ShopItemData> gemPacks = getGemPacks();
            List<ShopItemData> filterGemPacks = new List<ShopItemData>();
            foreach (ShopItemData pack in gemPacks) {
                if (pack.canRefresh(now) && pack.checkTriggerCondition()) {
                    filterGemPacks.Add(pack);
                }
            }
            if (filterGemPacks.Count > 0) {
                int randomIndex = UnityEngine.Random.Range(0, filterGemPacks.Count);
                mCurrentShowPack = filterGemPacks[randomIndex];
                mCurrentShowPack.refresh(now);
                lastPromotedPackId = mCurrentShowPack.getId();
                promotedBasicPack = true;
                lastTimePromotion = now.Value.ToString();
                RGame.raiseEvent(new ChangedIAPPackShowEvent());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each early return keeps whatever pack the preceding step set in mCurrentShowPack.
        /// </summary>
        public void checkPromotion() {
            DateTime? now = RServer.getCurrentTime();
            if (!now.HasValue) {                
                // Without a server time no expiry can be judged, so the basic item is shown
                // without touching persisted fields or raising an event.
                mCurrentShowPack = mShopItemsGroup.getDataById<ShopItemData>(BASIC_IAP_ITEM_ID);
                return;                
            }

            // [1] Has any un-expired starter pack? 
            if (getStarterPack(now) != null) {
                return;
            }

            // [2] has any Un-expired event pack?
            if (getEventPack(now) != null) {
                return;
            }

            // [3] Process last showed pack
            if (promotedBasicPack) {
                // Restores the last shown pack from the group that promotedBasicPack points to;
                // the checks below allow for a null result.
                mCurrentShowPack = mShopItemsGroup.getDataById<ShopItemData>(lastPromotedPackId);
            } else {
                mCurrentShowPack = mLimitedPackGroup.getDataById<ShopPackageData>(lastPromotedPackId);
            }

            // [3.1] Check last showed pack if not expired => show again, else roll
            if (mCurrentShowPack != null && !mCurrentShowPack.isExpired(now) && !mCurrentShowPack.outOfDeal()) {
                return;
            }

            if (promotedBasicPack) {
                // if last shown pack is basic/gempacks and now this can refresh => need to roll limited packs
                if (mCurrentShowPack != null && !mCurrentShowPack.canRefresh(now)) {
                    return;
                }
            } else {
                // if last showed pack is starter pack => show starter pack as highest priority
                ShopPackageData limitPack = mCurrentShowPack as ShopPackageData;                
                if (limitPack != null && limitPack.type == 1) {
                    // First tries the type-0 limited pack whose id is 1, then any type-0 limited
                    // pack.
                    if (rollLimitedPack(now, 1)) {
                        return;
                    }
                    if (rollLimitedPack(now)) {
                        return;
                    }                                        
                }

                // if last shown pack is expired
                if (limitPack == null || limitPack.isExpired(now) || limitPack.outOfDeal()) {
                    if (rollGemPacks(now)) {
                        return;
                    }
                }
            }
          
            // Generic order: limited pack roll, then gem pack roll, then the fixed basic item,
            // which is set without raising ChangedIAPPackShowEvent.
            if (rollLimitedPack(now)) {
                return;
            }

            if (rollGemPacks(now)) {// in case gem packs cannot be rolled => all are visible = false
                return;
            }
            // if null is rolled (can not roll), we fallback on the base gold pack.
            mCurrentShowPack = mShopItemsGroup.getDataById<ShopItemData>(BASIC_IAP_ITEM_ID);
        }

        /// <summary>
        /// Forces a fresh random pick of the requested kind without the canRefresh and trigger
        /// checks the rolls use. If the pool is empty, only a log line is written and the shown
        /// pack stays as it was. pNow must have a value when a pack is found.
        /// </summary>
        public void rerollCurrentShowPack(DateTime? pNow, bool isBasicPack) {
            if (!isBasicPack) {
                List<ShopPackageData> limitedPacks = getLimitedPacks(0);
                List<ShopPackageData> filterLimitedPacks = new List<ShopPackageData>();
                foreach (ShopPackageData pack in limitedPacks) {
                    filterLimitedPacks.Add(pack);
                }
                if (filterLimitedPacks.Count > 0) {
                    int randomIndex = UnityEngine.Random.Range(0, filterLimitedPacks.Count);
                    mCurrentShowPack = filterLimitedPacks[randomIndex];
                    mCurrentShowPack.refresh(pNow);
                    promotedBasicPack = false;
                    lastTimePromotion = pNow.Value.ToString();
                    lastPromotedPackId = mCurrentShowPack.getId();
                    RGame.raiseEvent(new ChangedIAPPackShowEvent());
                } else {
                    Debug.Log("Can not get any pack!");
                }
            } else {
                List<ShopItemData> gemPacks = getGemPacks();

                List<ShopItemData> filterGemPacks = new List<ShopItemData>();
                foreach (ShopItemData pack in gemPacks) {
                    filterGemPacks.Add(pack);
                }
                if (filterGemPacks.Count > 0) {
                    int randomIndex = UnityEngine.Random.Range(0, filterGemPacks.Count);
                    mCurrentShowPack = filterGemPacks[randomIndex];
                    mCurrentShowPack.refresh(pNow);
                    lastPromotedPackId = mCurrentShowPack.getId();
                    promotedBasicPack = true;
                    lastTimePromotion = pNow.Value.ToString();
                    RGame.raiseEvent(new ChangedIAPPackShowEvent());
                } else {
                    Debug.Log("Can not get any pack!");
                }
            }
        }        
    }
}
