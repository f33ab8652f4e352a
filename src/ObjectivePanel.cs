/*
 * Builds a tabbed panel listing daily quests, milestones and achievements from the shared
 * objective group, rebuilding the row list whenever a tab is picked. Start and OnEnable fill the
 * three lists lazily, and OnEnable picks the tab to open while a coroutine refreshes the daily
 * countdown each second. The show call starts iEShow, which lays rows out over several frames and
 * then tweens the scroll view to a row of interest. The row list keeps the root prefab as entry 0,
 * so initialize must run before any tab is built or cloned. mLoading blocks a second build until
 * the current one ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ralderix;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
    public class ObjectivePanel : BasePanel
    {
        /// <summary>
        /// These three constants are the tab ids passed to show, the objective-group lookups,
        /// getObjectiveData and getSizeOfGrid.
        /// </summary>
        public const int TYPE_DAILY = ID.QUEST;
        public const int TYPE_MILESTONE = ID.MILESTONE;
        public const int TYPE_ACHIEVE = ID.ACHIEVEMENT;
        /// <summary>
        /// Template row: initialize deactivates it and stores it as progressObjs[0], which every
        /// later Obtain uses as its prefab.
        /// </summary>
        [SerializeField] protected ObjectiveProgress progressRootObj;
        [SerializeField] protected ScrollRect mScrollView;
        [SerializeField] protected RectTransform mContentRect;
        [SerializeField] protected Transform mGrid;
        [Header("* Header")]
        [SerializeField] protected Image mImgIcon;
        [SerializeField] protected Text mTxtTitle;
        [SerializeField] protected CurrencyHub mGoldHub;
        [SerializeField] protected CurrencyHub mGemHub;
        [SerializeField] protected Button mButtonClosePanel;
        [SerializeField] protected Text mTxtRemainingTime;
        [Header("* Tab")]
        [SerializeField] protected TabButton mBtnDailyQuest;
        [SerializeField] protected TabButton mBtnMilesStone;
        [SerializeField] protected TabButton mBtnAchievement;
        [SerializeField] protected Sprite mSpriteActiveTab;
        [SerializeField] protected Color mColorActiveText;
        /// <summary>
        /// Tab heights are applied to the background's sizeDelta.y by activeTab; the width is left
        /// as it is.
        /// </summary>
        [SerializeField] protected int mHeightActiveTab;
        [SerializeField] protected Sprite mSpriteInactiveTab;
        [SerializeField] protected Color mColorInactiveText;
        [SerializeField] protected int mHeightInactiveTab;
        /// <summary>
        /// Entry 0 is the template row; the rest are rows made for the current tab.
        /// </summary>
        protected List<ObjectiveProgress> progressObjs = new List<ObjectiveProgress>();
        /// <summary>
        /// Set while iEShow runs so show ignores taps until the build finishes.
        /// </summary>
        protected bool mLoading = false;
        /// <summary>
        /// Tab that has a claimable objective, or -1; it outranks mLastTabIndex when the panel is
        /// enabled again.
        /// </summary>
        public int notificationTab = -1;
        protected int mLastTabIndex = -1;
        protected List<ObjectiveData> dailyQuests;
        protected List<ObjectiveData> milestones;
        protected List<ObjectiveData> achievements;
        /// <summary>
        /// One cached delay is reused on every tick of the countdown loop.
        /// </summary>
        protected WaitForSeconds mUpdateDelay = new WaitForSeconds(1f);

        protected virtual void Start()
        {
            GameData gameData = GameData.getInstance();
            ObjectiveGroup objectiveGroup = gameData.objectiveGroup;
            // Each list is fetched only if still null, so Start and OnEnable can both run without
            // fetching twice.
            if (dailyQuests == null)
            {
                dailyQuests = objectiveGroup.getListData(TYPE_DAILY);
            }
            if (milestones == null)
            {
                milestones = objectiveGroup.getListData(TYPE_MILESTONE);
            }
            if (achievements == null)
            {
                achievements = objectiveGroup.getListData(TYPE_ACHIEVE);
            }
            mBtnDailyQuest.button.onClick.AddListener(() =>
            {
                show(TYPE_DAILY);
            });
            mBtnMilesStone.button.onClick.AddListener(() =>
            {
                show(TYPE_MILESTONE);

            });
            mBtnAchievement.button.onClick.AddListener(() =>
            {
                show(TYPE_ACHIEVE);

            });
            if (mButtonClosePanel != null)
            {
                mButtonClosePanel.onClick.AddListener(hidePanel);
            }
        }

        protected override void OnEnable()
        {
            // Before initialize has run, the template row is not in progressObjs, so building a
            // tab here would have no prefab.
            if (!mInitialized)
            {
                return;
            }
            onDidShow();
            // Lazy Load
            GameData gameData = GameData.getInstance();
            ObjectiveGroup objectiveGroup = gameData.objectiveGroup;
            if (dailyQuests == null)
            {
                dailyQuests = objectiveGroup.getListData(TYPE_DAILY);
            }
            if (milestones == null)
            {
                milestones = objectiveGroup.getListData(TYPE_MILESTONE);
            }
            if (achievements == null)
            {
                achievements = objectiveGroup.getListData(TYPE_ACHIEVE);
            }
            // Achievements are scanned after daily quests, so if both have a claimable item the
            // achievement tab wins. The field is only set here, never cleared, unless
            // disableNotificationTab is called.
            foreach (DailyQuestData item in dailyQuests)
            {
                if (!item.isFinished() && item.getCurrentProgress() >= 1)
                {
                    notificationTab = TYPE_DAILY;
                }
            }
            foreach (AchievementData local in achievements)
            {
                if (!local.isFinished() && local.getCurrentProgress() >= 1)
                {
                    notificationTab = TYPE_ACHIEVE;
                }
            }
            // Priority is notification tab, then the last tab shown, then daily quests on the
            // first open.
            if (notificationTab != -1)
            {
                show(notificationTab);
            }
            else if (mLastTabIndex != -1)
            {
                show(mLastTabIndex);
            }
            else
            {
                show(TYPE_DAILY);
            }
            // The loop runs until the object is disabled, when Unity stops its coroutines.
            StartCoroutine(iEUpdate());
        }
        private IEnumerator iEUpdate()
        {
            TimerTask dailyTimer = GameData.getInstance().playTrackingGroup.getDailyTimerTask();
            while (true)
            {
                // Rewritten once per second from the daily timer's remaining seconds.
                mTxtRemainingTime.text = Utils.FormatTimeHHMMss(dailyTimer.getRemainSeconds(), true);
                yield return mUpdateDelay;
            }
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            // Disabling stops a running iEShow before it clears the flag; resetting it here keeps
            // show usable after the panel reopens.
            mLoading = false;
        }
        public override void initialize()
        {
            base.initialize();
            mType = PanelType.Panel;
            mGoldHub.createGold();
            mGemHub.createGem();
            // Runs once: later calls find the template already stored and skip this.
            if (progressObjs.Count == 0)
            {
                progressRootObj.SetActive(false);
                progressObjs.Add(progressRootObj);
                progressObjs.Free();
            }
        }
        public virtual void show(int tabIndex)
        {
            if (!mLoading)
            {
                // Taps during a build are dropped, not queued.
                StartCoroutine(iEShow(tabIndex));
            }
        }
        protected virtual IEnumerator iEShow(int tabIndex)
        {
            mLoading = true;
            mLastTabIndex = tabIndex;
            mScrollView.StopMovement();
            GameData gameData = GameData.getInstance();
            ObjectiveGroup objectiveGroup = gameData.objectiveGroup;
            // Rows from the previous tab are released before the new list is obtained.
            progressObjs.Free();
            activeTab(mBtnDailyQuest, false);
            activeTab(mBtnMilesStone, false);
            activeTab(mBtnAchievement, false);
            var claimableObj = default(GameObject);
            var lastestMilestone = default(GameObject);
            var index = 0;
            switch (tabIndex)
            {
                case TYPE_DAILY:
                    mContentRect.SetY(0);
                    activeTab(mBtnDailyQuest, true);
                    foreach (DailyQuestData item in dailyQuests)
                    {
                        // Each row is obtained with the template as prefab and parented under
                        // mGrid, then bound to its data, position and tab.
                        ObjectiveProgress obj = progressObjs.Obtain(progressObjs[0].gameObject, mGrid);
                        obj.setUp(this);
                        obj.show(item, index, tabIndex);
                        obj.SetActive(true);
                        // Only the first claimable quest is kept as the scroll target.
                        if (claimableObj == null && !item.isFinished() && item.getCurrentProgress() >= 1)
                        {
                            claimableObj = obj.gameObject;
                        }
                        index++;
                        // A frame is yielded every fourth row to spread the work; with 9 quests
                        // the loop pauses after rows 4 and 8.
                        if (index % 4 == 0)
                        {
                            yield return null;
                        }
                    }
                    break;
                // The milestone tab keeps the current content Y instead of resetting it to the
                // top.
                case TYPE_MILESTONE:
                    activeTab(mBtnMilesStone, true);
                    foreach (MilestoneData item in milestones)
                    {
                        ObjectiveProgress obj = progressObjs.Obtain(progressObjs[0].gameObject, mGrid);
                        obj.setUp(this);
                        obj.show(item, index, tabIndex);
                        obj.SetActive(true);
                        // Overwritten on each finished milestone, so it ends on the last finished
                        // one in list order.
                        if (item.isFinished())
                        {
                            lastestMilestone = obj.gameObject;
                        }
                        index++;
                        if (index % 4 == 0)
                        {
                            yield return null;
                        }
                    }
                    break;
                case TYPE_ACHIEVE:
                    // Achievement state is refreshed before the rows read it.
                    objectiveGroup.checkAchievements();
                    mContentRect.SetY(0);
                    activeTab(mBtnAchievement, true);
                    foreach (AchievementData item in achievements)
                    {
                        ObjectiveProgress obj = progressObjs.Obtain(progressObjs[0].gameObject, mGrid);
                        obj.setUp(this);
                        obj.show(item, index, tabIndex);
                        obj.SetActive(true);
                        if (claimableObj == null && !item.isFinished() && item.getCurrentProgress() >= 1)
                        {
                            claimableObj = obj.gameObject;
                        }
                        index++;
                        // Achievements yield only every tenth row, so fewer frames are spent on
                        // this list.
                        if (index % 10 == 0)
                        {
                            yield return null;
                        }
                    }
                    break;
            }
            // One more frame lets the layout place the new rows before clamp reads their
            // positions.
            yield return null;
            // A claimable row wins; the last finished milestone is used only when none is
            // claimable, which is always so on the milestone tab.
            if (claimableObj != null)
            {
                clamp(claimableObj);
            }
            else if (lastestMilestone != null)
            {
                clamp(lastestMilestone);
            }
            mLoading = false;
        }
        protected virtual void activeTab(TabButton pTab, bool pValue)
        {
            // Swaps the sprite, the background height and the label colour; the width is kept from
            // sizeDelta.x.
            if (pValue)
            {
                pTab.background.sprite = mSpriteActiveTab;
                //* Hack ObjectivePanelV2
                var bgRect = pTab.background.GetComponent<RectTransform>();
                var sizeDelta = bgRect.sizeDelta;
                bgRect.sizeDelta = new Vector2(sizeDelta.x, mHeightActiveTab);
                //* End Hack
                pTab.background.GetComponentInChildren<Text>().color = mColorActiveText;
            }
            else
            {
                pTab.background.sprite = mSpriteInactiveTab;
                //* Hack ObjectivePanelV2
                var bgRect = pTab.background.GetComponent<RectTransform>();
                var sizeDelta = bgRect.sizeDelta;
                bgRect.sizeDelta = new Vector2(sizeDelta.x, mHeightInactiveTab);
                //* End Hack
                pTab.background.GetComponentInChildren<Text>().color = mColorInactiveText;
            }
        }
        public ObjectiveProgress CloneObj(ObjectiveProgress pOriginal)
        {
            // The clone is parented two levels above the original, outside its layout group, and
            // uses the template row as prefab.
            var clone = mClones.Obtain(progressObjs[0].gameObject, pOriginal.transform.parent.parent);

            // The LayoutElement is added only once, when the clone has none, so the layout ignores
            // it and its size is copied from the original at that time.
            if (clone.GetComponent<LayoutElement>() == null)
            {
                clone.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
                clone.GetComponent<RectTransform>().sizeDelta = pOriginal.GetComponent<RectTransform>().sizeDelta;
            }
            clone.name = pOriginal.name + "_CLONE";
            clone.transform.Reset();
            clone.SetActive(true);
            clone.setUp(this);
            // The clone shows the same data, index and tab as the original, then removeEvents runs
            // on it.
            clone.show(pOriginal.getData(), pOriginal.getIndex(), pOriginal.getType());
            clone.removeEvents();
            return clone;
        }
        /// <summary>
        /// Clones are kept apart from progressObjs, so a tab rebuild's Free on the row list does
        /// not include them.
        /// </summary>
        private List<ObjectiveProgress> mClones = new List<ObjectiveProgress>();
        internal CurrencyHub getGemHub()
        {
            return mGemHub;
        }
        internal CurrencyHub getGoldHub()
        {
            return mGoldHub;
        }
        internal void disableNotificationTab()
        {
            // Clears the flag so the next OnEnable falls back to the last tab unless a claimable
            // item sets it again.
            notificationTab = -1;
        }
        internal ObjectiveData getObjectiveData(int pIndex, int pType)
        {
            // The index is clamped into range: with 10 achievements, -3 becomes 0 and 12 becomes
            // 9.
            if (pIndex < 0)
            {
                pIndex = 0;
            }
            switch (pType)
            {
                case TYPE_ACHIEVE:
                    if (pIndex >= achievements.Count)
                    {
                        pIndex = achievements.Count - 1;
                    }
                    return achievements[pIndex];
                case TYPE_MILESTONE:
                    if (pIndex >= milestones.Count)
                    {
                        pIndex = milestones.Count - 1;
                    }
                    return milestones[pIndex];
                case TYPE_DAILY:
                    if (pIndex >= dailyQuests.Count)
                    {
                        pIndex = dailyQuests.Count - 1;
                    }
                    return dailyQuests[pIndex];
            }
            // A tab id that is not one of the three constants gives null.
            return null;
        }
        internal int getSizeOfGrid(int pDataType)
        {
            switch (pDataType)
            {
                case TYPE_ACHIEVE:
                    return achievements.Count;
                case TYPE_MILESTONE:
                    return milestones.Count;
                case TYPE_DAILY:
                    return dailyQuests.Count;
            }
            // Any unknown tab id counts as an empty grid.
            return 0;
        }
        internal ObjectiveProgress getRootPrefab()
        {
            return progressRootObj;
        }
        /// <summary>
        /// Pairs a tab's background image, recolored by activeTab, with the button whose click
        /// calls show.
        /// </summary>
        [Serializable]
        public class TabButton
        {
            public Image background;
            public Button button;
        }
        internal void doNothing()
        {
        }
        protected virtual void clamp(GameObject pTarget)
        {
            // Content scroll position is measured downward from the top: rows sit at negative
            // anchored y, so negating it gives the scroll needed to reach the row.
            float gridHeight = mContentRect.rect.height;
            float viewHeight = ((RectTransform)mContentRect.parent).GetComponent<RectTransform>().rect.height;
            var targetRect = pTarget.GetComponent<RectTransform>();
            // Highest scroll that still fills the viewport; with content 1200 high and viewport
            // 800, a row at y -600 wants 600 and is clamped to 400.
            float maxY = gridHeight - viewHeight;
            float targetPos = -targetRect.anchoredPosition.y;
            if (targetPos > maxY)
            {
                targetPos = maxY;
            }
            mScrollView.StopMovement();
            // The ScrollRect is off during the tween so drag or inertia cannot fight the animated
            // position.
            mScrollView.enabled = false;
            LeanTween.value(gameObject, mContentRect.anchoredPosition.y, targetPos, 0.25f)
                .setOnUpdate((val) =>
                {
                    mContentRect.SetY(val);
                })
                .setOnComplete(() =>
                {
                    mScrollView.enabled = true;
                    // The final position is set exactly once the 0.25-second tween ends and
                    // scrolling is turned back on.
                    mContentRect.SetY(targetPos);
                });
        }
    }
}
