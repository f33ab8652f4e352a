/*
 * Acts as the canvas-level controller that creates, opens, queues and closes the game's menu
 * panels and popups. Most panels are serialized as prefab references: each is instantiated under
 * this canvas the first time its property is read, then kept for reuse. Show methods prepare their
 * panel and pass it to showPanel. showPanel either activates the panel at once or defers it until
 * the tutorial, popups or panels named by the mustWaitFor flags have cleared. justShowPanel
 * records the panel in mCurrentPanels, which Update uses to close the top panel on Escape;
 * finished milestones arrive through an RGame event and a coroutine shows them one at a time, and
 * initialize must run before Update reacts to input.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ralderix;
using Utilities.Common;
using UnityEngine.Events;

namespace IdleDefense
{
    /// <summary>
    /// Singleton component that must sit on a Canvas; the canvas's worldCamera is handed to the
    /// equip character scene when that scene is created.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class MenuUI : MonoBehaviour
    {
        /// <summary>
        /// Delay in seconds passed to Invoke before the like request popup appears; refresh and the
        /// challenge-mode deferral in iKShowLikeRequestPopup both schedule with it.
        /// </summary>
        private const int LIKE_POPUP_COUNTDOWN = 180;
        /// <summary>
        /// Set by the first Awake to run; any later MenuUI destroys its own GameObject, so instance
        /// keeps pointing to the first one that woke.
        /// </summary>
        private static MenuUI mInstance;
        public static MenuUI instance { get { return mInstance; } }
        /// <summary>
        /// Both accessors read the global singletons on every use instead of caching them, so they
        /// reflect whichever instance is current at the time of the call.
        /// </summary>
        private GameManager mGameManager { get { return GameManager.instance; } }
        private GameData mGameData { get { return GameData.getInstance(); } }

        /// <summary>
        /// Panels already present in the canvas hierarchy, used directly without instantiation;
        /// purchaseCharacterPopup is initialized in refresh and storePanel lazily in
        /// showStorePanel.
        /// </summary>
        [Utilities.Inspector.Separator("Build-in Panels")]
        public PurchaseCharacterPopupV2 purchaseCharacterPopup;
        public StorePanel storePanel;

        /// <summary>
        /// Each field below starts as a reference assigned in the inspector. When it is a prefab
        /// asset, the matching property instantiates it under this canvas on first read and
        /// overwrites the field with the created copy, so later reads test and return that copy
        /// instead of creating another.
        /// </summary>
        [Utilities.Inspector.Separator("Prefab Panels")]
        [SerializeField]
        private EquipCharacterScene mEquipCharacterScene;
        public EquipCharacterScene equipCharacterScene
        {
            get
            {
                // Only the equip scene receives the canvas camera and the game manager; the camera
                // is assigned before initialize runs and the game manager after it.
                if (mEquipCharacterScene.gameObject.IsPrefab())
                {
                    mEquipCharacterScene = UIHelper.instantiate(mEquipCharacterScene, transform);
                    mEquipCharacterScene.renderCamera = GetComponent<Canvas>().worldCamera;
                    mEquipCharacterScene.initialize();
                    mEquipCharacterScene.setGameManager(mGameManager);
                }
                return mEquipCharacterScene;
            }
        }

        [SerializeField]
        private ArtifactScene mArtifactScene;
        public ArtifactScene artifactScene
        {
            get
            {
                // Built through UIHelper.instantiate like the equip scene, with no explicit
                // deactivation; refresh reads this property, so the first refresh is what creates
                // the artifact scene.
                if (mArtifactScene.gameObject.IsPrefab())
                {
                    mArtifactScene = UIHelper.instantiate(mArtifactScene, transform);
                    mArtifactScene.initialize();
                }
                return mArtifactScene;
            }
        }

        [SerializeField]
        private PayGemPopup mPayGemPopup;
        public PayGemPopup payGemPopup
        {
            get
            {
                if (mPayGemPopup.gameObject.IsPrefab())
                {
                    mPayGemPopup = UIHelper.instantiate(mPayGemPopup, transform);
                    mPayGemPopup.initialize();
                }
                return mPayGemPopup;
            }
        }

        [SerializeField]
        private ChestDetailPopup mChestDetailPopup;
        public ChestDetailPopup chestDetailPopup
        {
            get
            {
                if (mChestDetailPopup.gameObject.IsPrefab())
                {
                    mChestDetailPopup = Instantiate(mChestDetailPopup, transform);
                    // Deactivated before initialize so the panel stays hidden until showPanel
                    // activates it; the lazily created panels below follow this same order.
                    mChestDetailPopup.SetActive(false);
                    mChestDetailPopup.initialize();
                }
                return mChestDetailPopup;
            }
        }

        [SerializeField]
        private ChestRewardPopup mChestRewardPopup;
        public ChestRewardPopup chestRewardPopup
        {
            get
            {
                if (mChestRewardPopup.gameObject.IsPrefab())
                {
                    mChestRewardPopup = Instantiate(mChestRewardPopup, transform);
                    mChestRewardPopup.SetActive(false);
                    mChestRewardPopup.initialize();
                }
                return mChestRewardPopup;
            }
        }

        [SerializeField]
        private SelectItemPopup mSelectItemPopup;
        public SelectItemPopup selectItemPopup
        {
            get
            {
                if (mSelectItemPopup.gameObject.IsPrefab())
                {
                    mSelectItemPopup = Instantiate(mSelectItemPopup, transform);
                    mSelectItemPopup.SetActive(false);
                    mSelectItemPopup.initialize();
                }
                return mSelectItemPopup;
            }
        }

        [SerializeField]
        private PurchaseArtifactPopup mPurchaseArtifactPopup;
        public PurchaseArtifactPopup purchaseArtifactPopup
        {
            get
            {
                if (mPurchaseArtifactPopup.gameObject.IsPrefab())
                {
                    mPurchaseArtifactPopup = Instantiate(mPurchaseArtifactPopup, transform);
                    mPurchaseArtifactPopup.SetActive(false);
                    mPurchaseArtifactPopup.initialize();
                }
                return mPurchaseArtifactPopup;
            }
        }

        [SerializeField]
        private RerollArtifactPopup mRerollArtifactPopup;
        public RerollArtifactPopup rerollArtifactPopup
        {
            get
            {
                if (mRerollArtifactPopup.gameObject.IsPrefab())
                {
                    mRerollArtifactPopup = Instantiate(mRerollArtifactPopup, transform);
                    mRerollArtifactPopup.SetActive(false);
                    mRerollArtifactPopup.initialize();
                }
                return mRerollArtifactPopup;
            }
        }

        [SerializeField]
        private CasinoPanel mCasinoPanel;
        public CasinoPanel casinoPanel
        {
            get
            {
                if (mCasinoPanel.gameObject.IsPrefab())
                {
                    mCasinoPanel = Instantiate(mCasinoPanel, transform);
                    mCasinoPanel.SetActive(false);
                    mCasinoPanel.initialize();
                }
                return mCasinoPanel;
            }
        }

        [SerializeField]
        private NewItemNotificationPanel mNewItemNotiPanel;
        public NewItemNotificationPanel newItemNotiPanel
        {
            get
            {
                if (mNewItemNotiPanel.gameObject.IsPrefab())
                {
                    mNewItemNotiPanel = Instantiate(mNewItemNotiPanel, transform);
                    mNewItemNotiPanel.SetActive(false);
                    mNewItemNotiPanel.initialize();
                }
                return mNewItemNotiPanel;
            }
        }

        [SerializeField]
        private ObjectivePanel mObjectivePanel;
        public ObjectivePanel objectivePanel
        {
            get
            {
                if (mObjectivePanel.gameObject.IsPrefab())
                {
                    mObjectivePanel = Instantiate(mObjectivePanel, transform);
                    mObjectivePanel.SetActive(false);
                    mObjectivePanel.initialize();
                }
                return mObjectivePanel;
            }
        }

        [SerializeField]
        private OfflineGoldPopup mOfflineGoldPopup;
        public OfflineGoldPopup offlineGoldPopup
        {
            get
            {
                if (mOfflineGoldPopup.gameObject.IsPrefab())
                {
                    mOfflineGoldPopup = Instantiate(mOfflineGoldPopup, transform);
                    mOfflineGoldPopup.SetActive(false);
                    mOfflineGoldPopup.initialize();
                }
                return mOfflineGoldPopup;
            }
        }

        [SerializeField]
        private SettingPanel mSettingPanel;
        public SettingPanel settingPanel
        {
            get
            {
                if (mSettingPanel.gameObject.IsPrefab())
                {
                    mSettingPanel = Instantiate(mSettingPanel, transform);
                    mSettingPanel.SetActive(false);
                    mSettingPanel.initialize();
                }

                return mSettingPanel;
            }
        }

        [SerializeField]
        private MilestonePopup mMilestonePopup;
        public MilestonePopup milestonePopup
        {
            get
            {
                if (mMilestonePopup.gameObject.IsPrefab())
                {
                    mMilestonePopup = Instantiate(mMilestonePopup, transform);
                    mMilestonePopup.SetActive(false);
                    mMilestonePopup.initialize();
                }
                return mMilestonePopup;
            }
        }

        [SerializeField]
        private ServerNotificationPopup mServerNotiPopup;
        public ServerNotificationPopup serverNotiPopup
        {
            get
            {
                if (mServerNotiPopup.gameObject.IsPrefab())
                {
                    mServerNotiPopup = Instantiate(mServerNotiPopup, transform);
                    mServerNotiPopup.SetActive(false);
                    mServerNotiPopup.initialize();
                }
                return mServerNotiPopup;
            }
        }
     
        [SerializeField]
        private RewardPopup mRewardPopup;
        public RewardPopup rewardPopup
        {
            get
            {
                if (mRewardPopup.gameObject.IsPrefab())
                {
                    mRewardPopup = Instantiate(mRewardPopup, transform);
                    mRewardPopup.SetActive(false);
                    mRewardPopup.initialize();
                }
                return mRewardPopup;
            }
        }

        [SerializeField]
        private CourierPopup mCourierPopup;
        public CourierPopup courierPopup
        {
            get
            {
                if (mCourierPopup.gameObject.IsPrefab())
                {
                    mCourierPopup = Instantiate(mCourierPopup, transform);
                    mCourierPopup.SetActive(false);
                    mCourierPopup.initialize();
                }
                return mCourierPopup;
            }
        }

        [SerializeField]
        private DailyRewardPanel mDailyRewardPanel;
        public DailyRewardPanel dailyRewardPanel
        {
            get
            {
                if (mDailyRewardPanel.gameObject.IsPrefab())
                {
                    mDailyRewardPanel = Instantiate(mDailyRewardPanel, transform);
                    mDailyRewardPanel.SetActive(false);
                    mDailyRewardPanel.initialize();
                }
                return mDailyRewardPanel;
            }
        }

        [SerializeField]
        private LikeRequestPopup mLikeRequestPopup;
        public LikeRequestPopup likeRequestPopup
        {
            get
            {
                if (mLikeRequestPopup.gameObject.IsPrefab())
                {
                    mLikeRequestPopup = Instantiate(mLikeRequestPopup, transform);
                    mLikeRequestPopup.SetActive(false);
                    mLikeRequestPopup.initialize();
                }
                return mLikeRequestPopup;
            }
        }

        [SerializeField]
        private BossIntroductionPanel mBossPanel;
        public BossIntroductionPanel bossPanel
        {
            get
            {
                if (mBossPanel.gameObject.IsPrefab())
                {
                    mBossPanel = Instantiate(mBossPanel, transform);
                    mBossPanel.SetActive(false);
                    mBossPanel.initialize();
                }
                return mBossPanel;
            }
        }

        [SerializeField]
        private QuitChallengePopup mQuitSessionPanel;
        public QuitChallengePopup quitChallengePopup
        {
            get
            {
                if (mQuitSessionPanel.gameObject.IsPrefab())
                {
                    mQuitSessionPanel = Instantiate(mQuitSessionPanel, transform);
                    mQuitSessionPanel.SetActive(false);
                    mQuitSessionPanel.initialize();
                }
                return mQuitSessionPanel;
            }
        }

        [SerializeField]
        private ChallengeTimeOutPopup mTimeOutScene;
        public ChallengeTimeOutPopup timeOutScene
        {
            get
            {
                if (mTimeOutScene.gameObject.IsPrefab())
                {
                    mTimeOutScene = Instantiate(mTimeOutScene, transform);
                    mTimeOutScene.SetActive(false);
                    mTimeOutScene.initialize();
                }
                return mTimeOutScene;
            }
        }

        [SerializeField]
        private SpecialPackPopup mSpecialPackPopup;
        public SpecialPackPopup specialPackPopup
        {
            get
            {
                if (mSpecialPackPopup.gameObject.IsPrefab())
                {
                    mSpecialPackPopup = Instantiate(mSpecialPackPopup, transform);
                    mSpecialPackPopup.SetActive(false);
                    mSpecialPackPopup.initialize();
                }
                return mSpecialPackPopup;
            }
        }

        [SerializeField]
        private BasicPackPopup mBasicPackPopup;
        public BasicPackPopup basicPackPopup
        {
            get
            {
                if (mBasicPackPopup.gameObject.IsPrefab())
                {
                    mBasicPackPopup = Instantiate(mBasicPackPopup, transform);
                    mBasicPackPopup.SetActive(false);
                    mBasicPackPopup.initialize();
                }
                return mBasicPackPopup;
            }
        }

        [SerializeField]
        private ReviewRequestPopup mReviewPopup;
        public ReviewRequestPopup reviewPopup
        {
            get
            {
                if (mReviewPopup.gameObject.IsPrefab())
                {
                    mReviewPopup = Instantiate(mReviewPopup, transform);
                    mReviewPopup.SetActive(false);
                    mReviewPopup.initialize();
                }
                return mReviewPopup;
            }
        }

        [SerializeField]
        private PiggyDealPopup mPiggyDealPopup;
        public PiggyDealPopup piggyDealPopup
        {
            get
            {
                if (mPiggyDealPopup.gameObject.IsPrefab())
                {
                    mPiggyDealPopup = Instantiate(mPiggyDealPopup, transform);
                    mPiggyDealPopup.SetActive(false);
                    mPiggyDealPopup.initialize();
                }
                return mPiggyDealPopup;
            }
        }

        [SerializeField]
        private PowerUpInfoPopup mPowerUpInfoPopup;
        public PowerUpInfoPopup powerUpInfoPopup
        {
            get
            {
                if (mPowerUpInfoPopup.gameObject.IsPrefab())
                {
                    mPowerUpInfoPopup = Instantiate(mPowerUpInfoPopup, transform);
                    mPowerUpInfoPopup.SetActive(false);
                    mPowerUpInfoPopup.initialize();
                }
                return mPowerUpInfoPopup;
            }
        }

        [SerializeField]
        private WorldBossFightEndPopup mWorldBossFightEndPopup;
        public WorldBossFightEndPopup worldBossFightEndPopup
        {
            get
            {
                if (mWorldBossFightEndPopup.gameObject.IsPrefab())
                {
                    mWorldBossFightEndPopup = Instantiate(mWorldBossFightEndPopup, transform);
                    mWorldBossFightEndPopup.SetActive(false);
                    mWorldBossFightEndPopup.initialize();
                }
                return mWorldBossFightEndPopup;
            }
        }
        
        [SerializeField]
        private SkinManagerPanel mSkinManagerPanel;
        public SkinManagerPanel skinManagerPanel
        {
            get
            {
                if (mSkinManagerPanel.gameObject.IsPrefab())
                {
                    mSkinManagerPanel = Instantiate(mSkinManagerPanel, transform);
                    mSkinManagerPanel.SetActive(false);
                    mSkinManagerPanel.initialize();
                }
                return mSkinManagerPanel;
            }
        }
        
        [SerializeField]
        private SpecialEventPopup mChristmasPopup;
        public SpecialEventPopup christmasPopup
        {
            get
            {
                if (mChristmasPopup.gameObject.IsPrefab())
                {
                    mChristmasPopup = Instantiate(mChristmasPopup, transform);
                    mChristmasPopup.SetActive(false);
                    mChristmasPopup.initialize();
                }
                return mChristmasPopup;
            }
        }
        
        /// <summary>
        /// Christmas and Easter share the SpecialEventPopup type but are separate serialized
        /// references, so each gets its own instance and its own show method.
        /// </summary>
        [SerializeField]
        private SpecialEventPopup mEasterPopup;
        public SpecialEventPopup easterPopup
        {
            get
            {
                if (mEasterPopup.gameObject.IsPrefab())
                {
                    mEasterPopup = Instantiate(mEasterPopup, transform);
                    mEasterPopup.SetActive(false);
                    mEasterPopup.initialize();
                }
                return mEasterPopup;
            }
        }

        /// <summary>
        /// Panels opened through justShowPanel, in the order they were shown; the last entry is the
        /// one Escape closes. Inactive entries are pruned after every show and whenever a tracked
        /// panel raises onDidHideEvent.
        /// </summary>
        List<IPanel> mCurrentPanels = new List<IPanel>();
        /// <summary>
        /// Panel being closed by iECloseTopPanel; cleared once it has become inactive.
        /// </summary>
        IPanel mTopPanel;
        /// <summary>
        /// Set at the end of initialize; until then Update neither switches sound focus nor handles
        /// Escape.
        /// </summary>
        bool mInitialized;

        /// <summary>
        /// Milestones waiting to be shown. The one on screen stays at the head until it finishes,
        /// so the duplicate check in onFinishedMilestone also covers it.
        /// </summary>
        Queue<MilestoneData> mMilestonesData = new Queue<MilestoneData>();
        /// <summary>
        /// True while iEShowMilestonePopup runs, so a new milestone event only enqueues instead of
        /// starting a second coroutine.
        /// </summary>
        bool mProcessingMilestone = false;

        /// <summary>
        /// One-shot flags read by the next showPanel call and then reset to false, so set them
        /// immediately before the show call they should affect. Tutorial waits until no tutorial is
        /// processing, panel waits until no active panel of a non-None type remains, and popup
        /// waits until no active Popup-type panel remains.
        /// </summary>
        internal bool mustWaitForTutorial = false;
        internal bool mustWaitForNoPanel = false;
        internal bool mustWaitForNoPopup = false;

        static System.Action vr;
        private void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
            }
            else if (mInstance != this)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Reading offlineGoldPopup and dailyRewardPanel here creates both panels if they are still
        /// prefabs, so their hide handlers are attached before either can be shown.
        /// </summary>
        void Start()
        {
            RGame.addListener<FinishedMilestonesEvent>(onFinishedMilestone);

            offlineGoldPopup.onDidHideEvent += onOfflineGoldPopupHide;
            dailyRewardPanel.onDidHideEvent += onCheckinPanelHide;
        }

        /// <summary>
        /// Removes the reward handler added in initialize and the milestone listener added in
        /// Start, so GameData and RGame stop calling into this destroyed menu.
        /// </summary>
        private void OnDestroy()
        {
            mGameData.rewardGroup.onHasNewCheckinReward -= onHasNewReward;
            RGame.removeListener<FinishedMilestonesEvent>(onFinishedMilestone);
        }

        /// <summary>
        /// Limits checkChristmas to one pass per MenuUI lifetime; the persisted
        /// dontShowSpecialEventPopupEvent flag suppresses it entirely.
        /// </summary>
        private bool mShowedSpecialEventPopup = false;
        /// <summary>
        /// Runs after the offline gold popup hides, or after the daily reward panel hides on the
        /// first check-in. It shows the popup matching the current server event's id. The event
        /// notification appears for any non-null event, even one whose id matches neither popup.
        /// </summary>
        private void checkChristmas()
        {
            if (mGameData.playTrackingGroup.dontShowSpecialEventPopupEvent || mShowedSpecialEventPopup)
            {
                return;
            }

            var e = ServerConfig.GetCurrentEvent();
            if (e != null)
            {
                if (e.id == EventTime.CHRISTMAS)
                {
                    ShowChristmasPopup();
                }
                else if (e.id == EventTime.EASTER)
                {
                    ShowEasterPopup();
                }

                mGameManager.getGameScene().gameUI.ShowSpecialEventNotification();
            }

            // Set even when no event is running, so a later hide does not check again.
            mShowedSpecialEventPopup = true;
        }

        private void onHasNewReward()
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so a
            // late call from the reward event returns here instead of touching destroyed objects.
            if (this == null)
            {
                return;
            }

            // The milestone sound plays before the check-in panel is attempted, so it still plays
            // when checkDailyGiftCondition fails and no panel opens.
            SoundManager.PlayUISFX(SoundsCollection.KEY.milestone_reach);
            showCheckinRewardPanel();
        }

        /// <summary>
        /// Attached to every shown panel's onDidHideEvent; it drops all inactive panels from
        /// mCurrentPanels, not only the one that hid. The backward walk keeps removals from
        /// shifting entries still to be visited.
        /// </summary>
        void onPanelDidHide()
        {
            for (int i = mCurrentPanels.Count - 1; i >= 0; i--)
            {
                IPanel panel = mCurrentPanels[i];
                if (!panel.gameObject.activeSelf)
                {
                    mCurrentPanels.Remove(panel);
                }
            }
        }

        void onCheckinPanelHide()
        {
            // Only the first check-in (count 1) leads to the special event check; later check-ins
            // skip it.
            if (mGameData.playTrackingGroup.dailyCheckinCount == 1)
            {
                checkChristmas();
            }
        }

        void onOfflineGoldPopupHide()
        {
            checkChristmas();
        }

        void Update()
        {
            if (!mInitialized)
            {
                return;
            }

            // While SuperUI locks input, neither sound focus nor Escape is processed this frame.
            if (SuperUI.instance.isLockInput())
            {
                return;
            }

            // Sound focus follows whether any non-None panel is active and is re-evaluated every
            // frame.
            if (isThereAnyPanelActive())
            {
                SoundManager.FocusToUISFX();
            }
            else
            {
                SoundManager.FocusToBattleSFX();
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape does nothing at all while a tutorial is processing.
                if (TutorialManager.getInstance().isProcessing())
                {
                    return;
                }

                if (mCurrentPanels.Count > 0)
                {
                    // Prunes first so the top panel chosen below is live and active. Null entries
                    // or entries without a game object are removed by index, inactive ones by
                    // reference. Example: [A active, B inactive] becomes [A], and A becomes the
                    // top panel.
                    for (int i = mCurrentPanels.Count - 1; i >= 0; i--)
                    {
                        IPanel panel = mCurrentPanels[i];
                        if (panel == null || panel.gameObject == null)
                        {
                            mCurrentPanels.RemoveAt(i);
                        }
                        else if (!panel.gameObject.activeSelf)
                        {
                            mCurrentPanels.Remove(panel);
                        }
                    }
                    if (mCurrentPanels.Count > 0)
                    {
                        // The last entry is the most recently shown panel that is still active.
                        mTopPanel = mCurrentPanels[mCurrentPanels.Count - 1];
                        // A locked top panel swallows Escape: nothing closes, and the fallback
                        // branches below do not run either.
                        if (!mTopPanel.isLocked)
                        {
                            StartCoroutine(iECloseTopPanel());
                        }
                    }
                }
                else if (mGameManager.getCurrentGameMode() == GameMode.CHALLENGE)
                {
                    // With no tracked panels, Escape in challenge mode asks to quit the challenge.
                    // Otherwise it closes SuperUI's question popup if that is showing, or else
                    // opens that popup with an application quit prompt.
                    showQuitSessionPanel();
                }
                else if (SuperUI.instance.isQuestionOneAnswerPopupActive())
                {
                    SuperUI.instance.hideQuestionOneAnswerPopup();
                }
                else
                {
                    // Title and question text come from Lang by id; only onYes has an action,
                    // which quits the application, while onNo is left null.
                    QuestionPopup.SetUp lSetup = new QuestionPopup.SetUp()
                    {
                        title = Lang.get(333),
                        question = Lang.get(334),
                        onYes = () =>
                        {
                            Application.Quit();
                        },
                        onNo = null,
                        yesAnswer = "QUIT",
                        noAnswer = "QUIT",
                        showCloseButton = true
                    };
                    SuperUI.instance.showQuestionOneAnswerPopup(lSetup, false);
                }
            }
        }

        /// <summary>
        /// Must be called before Update responds to input. It subscribes to the check-in reward
        /// event, whose handler opens the daily reward panel, then runs refresh before marking the
        /// menu initialized.
        /// </summary>
        public void initialize()
        {
            mGameData.rewardGroup.onHasNewCheckinReward += onHasNewReward;

            refresh();
            mInitialized = true;
        }

        /// <summary>
        /// Resets the menu. It closes every tracked panel, asks the reward group to recheck
        /// claimable daily rewards, restarts the like request timer and refreshes the character
        /// purchase popup and artifact scene.
        /// </summary>
        public void refresh()
        {
            hideAllPanels();
            mGameData.rewardGroup.checkClaimableDailyReward();
            
            int lRemainTime = mGameData.getGamePlayGroup().resetTime;
            // Cancelling first keeps a single pending timer when refresh runs repeatedly. Invoke
            // and CancelInvoke refer to the method by its name string, so renaming
            // iKShowLikeRequestPopup silently stops the timer.
            CancelInvoke("iKShowLikeRequestPopup");
            // Example: resetTime 0, or pressedLike already true, leaves no timer; resetTime 5 with
            // pressedLike false schedules the popup 180 seconds from now.
            if (lRemainTime > 0
                && !mGameData.playTrackingGroup.pressedLike)
            {
                Invoke("iKShowLikeRequestPopup", LIKE_POPUP_COUNTDOWN);
            }

            purchaseCharacterPopup.initialize();
            artifactScene.refresh();
        }

        /// <summary>
        /// Started from Update on Escape. It waits frame by frame until the top panel is inactive,
        /// then clears mTopPanel. If another Escape reassigns mTopPanel first, both running
        /// coroutines watch the newly assigned panel.
        /// </summary>
        IEnumerator iECloseTopPanel()
        {
            hidePanel(mTopPanel);
            while (mTopPanel != null && mTopPanel.gameObject.activeSelf)
            {
                yield return null;
            }
            mTopPanel = null;
        }

        /// <summary>
        /// Timer target scheduled by refresh. During a challenge it reschedules itself under the
        /// same resetTime and pressedLike conditions and shows nothing. Elsewhere it shows the like
        /// request once no popup is active and no tutorial is processing.
        /// </summary>
        void iKShowLikeRequestPopup()
        {
            if (GameManager.instance.getCurrentGameMode() == GameMode.CHALLENGE)
            {
                CancelInvoke("iKShowLikeRequestPopup");
                int lRemainTime = mGameData.getGamePlayGroup().resetTime;
                if (lRemainTime > 0
                    && !mGameData.playTrackingGroup.pressedLike)
                {
                    Invoke("iKShowLikeRequestPopup", LIKE_POPUP_COUNTDOWN);
                }
                return;
            }

            mustWaitForNoPopup = true;
            mustWaitForTutorial = true;
            showPanel(likeRequestPopup);
        }

        /// <summary>
        /// Refreshes the equip scene before showing it; the first call also creates the scene
        /// through its property.
        /// </summary>
        public void showEquipCharacterScene()
        {
            equipCharacterScene.refresh();
            equipCharacterScene.showScene();
            showPanel(equipCharacterScene);
        }

        public void showReviewRequestPopup()
        {
            mustWaitForTutorial = true;
            mustWaitForNoPopup = true;
            showPanel(reviewPopup);
        }

        /// <summary>
        /// Unlike the equip scene, showScene runs before refresh here.
        /// </summary>
        public void showArtifactScene()
        {
            artifactScene.showScene();
            artifactScene.refresh();
            showPanel(artifactScene);
        }

        public void showRefillTicketPopup(TicketGroup pTicketGroup, System.Action pAction)
        {
            payGemPopup.setData(pTicketGroup, pAction);
            showPanel(payGemPopup);
        }

        /// <summary>
        /// The built-in store panel is initialized on its first show, guarded by its own
        /// isInitialized check.
        /// </summary>
        public void showStorePanel()
        {
            if (!storePanel.isInitialized())
            {
                storePanel.initialize();
            }
            showPanel(storePanel);
        }

        public void showChestDetailPanel(int pChestType, int pChestCost)
        {
            chestDetailPopup.setInfo(pChestType, pChestCost);
            showPanel(chestDetailPopup);
        }

        /// <summary>
        /// Rolls the chest's rewards here. Each entry from createRewardSet becomes a RewardWillShow
        /// through collectRewards with its type, amount and id. The opening is then tracked, the
        /// chest is counted as bought (free or not) and the popup is shown with the list.
        /// </summary>
        public void showChestRewardPanel(int pChestType, bool pIsFree, Transform pOriginalChestPos)
        {
            List<LogicGeneral.RewardOfChest> lRewardSet = LogicGeneral.createRewardSet(pChestType);
            List<RewardWillShow> lRewardsWillShow = new List<RewardWillShow>();
            for (int i = 0; i < lRewardSet.Count; i++)
            {
                LogicGeneral.RewardOfChest lReward = lRewardSet[i];
                RewardWillShow lRewardWillShow = LogicGeneral.collectRewards(
                    lReward.rewardType,
                    lReward.rewardAmount,
                    lReward.rewardId,
                    true);
                lRewardsWillShow.Add(lRewardWillShow);
            }

            // tracking
            mGameData.playTrackingGroup.trackOpenChest((int)LogicGeneral.ChestBuyType.CHALLENGE);

            // Counts this purchase per chest type; the overload below, which takes ready-made
            // rewards, does not.
            mGameData.rewardGroup.addChestBuyCount(pChestType, pIsFree);

            chestRewardPopup.setInfo(lRewardsWillShow, pChestType, pIsFree, pOriginalChestPos);
            showPanel(chestRewardPopup);
        }

        /// <summary>
        /// For rewards produced elsewhere. It records the opening with the same CHALLENGE buy type
        /// but never counts a purchase, and it always passes false for the free flag.
        /// </summary>
        public void showChestRewardPanel(List<RewardWillShow> pRewardsWillShow, int pChestType, Transform pOriginalChestPos)
        {
            // tracking
            mGameData.playTrackingGroup.trackOpenChest((int)LogicGeneral.ChestBuyType.CHALLENGE);

            chestRewardPopup.setInfo(pRewardsWillShow, pChestType, false, pOriginalChestPos);
            showPanel(chestRewardPopup);
        }

        public void showCasinoPanel()
        {
            showPanel(casinoPanel);
        }

        /// <summary>
        /// Waits for all three conditions: no tutorial processing, no active popup and no active
        /// panel. Once the popup hides, the handler attached in Start runs the special event check.
        /// </summary>
        public void showOfflineGoldPanel(BigNumberAlpha pValue, float pBonusGem, bool pIsSiloBonus, int pPassStaged)
        {
            mustWaitForNoPanel = true;
            mustWaitForNoPopup = true;
            mustWaitForTutorial = true;
            offlineGoldPopup.setInfo(pValue, pBonusGem, pIsSiloBonus, pPassStaged);
            showPanel(offlineGoldPopup);
        }

        /// <summary>
        /// pDailyOfferIndex defaults to -1 and is passed to the popup unchanged.
        /// </summary>
        public void showPurchaseCharacterPanel(CharacterData pCharacterData, int pDailyOfferIndex = -1)
        {
            purchaseCharacterPopup.setInfo(pCharacterData, pDailyOfferIndex);
            showPanel(purchaseCharacterPopup);
        }

        public void showPurchaseArtifactPanel(ArtifactData pArtifactData, Vector3 pCardPosition)
        {
            purchaseArtifactPopup.setInfo(pArtifactData, pCardPosition);
            showPanel(purchaseArtifactPopup);
        }

        public void showRerollArtifactPanel(ArtifactData pCurrentArtifact, ArtifactData pNewArtifact, ArtifactCard pArtifactCard)
        {
            rerollArtifactPopup.setInfo(pCurrentArtifact, pNewArtifact, pArtifactCard);
            showPanel(rerollArtifactPopup);
        }

        public void showSettingPanel()
        {
            showPanel(settingPanel);
        }

        public void showBossPanel()
        {
            showPanel(bossPanel);
        }

        /// <summary>
        /// The popup is filled with the pack through show before showPanel makes it visible.
        /// </summary>
        public void showSpecialPackPopup(ShopPackageData pPackData)
        {
            specialPackPopup.show(pPackData);
            showPanel(specialPackPopup);
        }

        public void showBasicPackPopup(ShopItemData pPackData)
        {
            basicPackPopup.show(pPackData);
            showPanel(basicPackPopup);
        }

        public void showQuitSessionPanel()
        {
            showPanel(quitChallengePopup);
        }

        public void showSkinManagerPanel(CharacterData pData)
        {
            skinManagerPanel.Init(pData);
            showPanel(skinManagerPanel);
        }

        public void showPiggyDealPopup()
        {
            showPanel(piggyDealPopup);
        }

        /// <summary>
        /// Plays the victory or lose sound chosen by pVictory, then passes the current boss fight
        /// from GameData to the scene along with the three outcome flags.
        /// </summary>
        public void showTimeOutScene(bool pVictory, bool pTimeOut, bool pSessionTimeOut)
        {
            SoundManager.PlayUISFX(pVictory ? SoundsCollection.KEY.victory : SoundsCollection.KEY.lose);
            timeOutScene.setInfo(pVictory, pTimeOut, pSessionTimeOut, GameData.getInstance().getBossFightManager().getCurrentBossFight());
            showPanel(timeOutScene);
        }

        /// <summary>
        /// The same world boss end popup serves this damage result and the rewards list below; each
        /// method sets it up through a different call.
        /// </summary>
        public void showWorldBossFightResultPopup(string pDamage)
        {
            SoundManager.PlayUISFX(SoundsCollection.KEY.victory);
            worldBossFightEndPopup.setTimeOutInfo(pDamage);
            showPanel(worldBossFightEndPopup);
        }

        public void showWorldBossFightRewardsPopup(Server.WBReward[] pRewards)
        {
            worldBossFightEndPopup.setRewardsInfo(pRewards);
            showPanel(worldBossFightEndPopup);
        }

        public void showObjectivePanel()
        {
            showPanel(objectivePanel);
        }

        public void showServerNotiPopup(string pMessage)
        {
            serverNotiPopup.setMessage(pMessage);
            showPanel(serverNotiPopup);
        }

        public void showRewardPopup(int pRewardType, int pRewardId, float pRewardAmount)
        {
            rewardPopup.setData(pRewardType, pRewardId, pRewardAmount);
            showPanel(rewardPopup);
        }

        public void showPowerUpInfoPopup(PowerUpData pPowerUp, BigNumberAlpha pGold = null)
        {
            powerUpInfoPopup.setInfo(pPowerUp, pGold);
            showPanel(powerUpInfoPopup);
        }

        /// <summary>
        /// Unlike the other show methods, the panel is passed to showPanel before its content is
        /// set with show.
        /// </summary>
        public void showNewItemsNotification(Dictionary<int, List<Vector2>> pNewItems, Transform pFromEgg = null)
        {
            showPanel(newItemNotiPanel);
            newItemNotiPanel.show(pNewItems, pFromEgg);
        }

        /// <summary>
        /// The three callbacks are assigned to the popup after setShow, replacing any from a
        /// previous call, before the popup is displayed.
        /// </summary>
        public void showCourierPopup(
            UnityAction pOnConfirmed, UnityAction pOnWatchingAds, UnityAction pOnIgnoredAds,
            RewardWillShow rewardInfo, bool pHasAds)
        {
            courierPopup.setShow(rewardInfo, pHasAds);
            courierPopup.onWatchingAds = pOnWatchingAds;
            courierPopup.onIgnoredAds = pOnIgnoredAds;
            courierPopup.onConfirmed = pOnConfirmed;
            showPanel(courierPopup);
        }

        /// <summary>
        /// Shows nothing when checkDailyGiftCondition fails. If the panel is already open, it is
        /// refreshed in place and shown again once no tutorial is processing; the Contains check in
        /// justShowPanel keeps it listed once.
        /// </summary>
        public void showCheckinRewardPanel()
        {
            if (LogicGeneral.checkDailyGiftCondition())
            {
                if (dailyRewardPanel.gameObject.activeSelf)
                {
                    dailyRewardPanel.manuallyRefesh();
                }

                mustWaitForTutorial = true;
                showPanel(dailyRewardPanel);
            }
        }

        /// <summary>
        /// Panels of type None are tracked but never count as active here, so they do not switch
        /// sound focus or hold back a panel-waiting show.
        /// </summary>
        public bool isThereAnyPanelActive()
        {
            for (int i = 0; i < mCurrentPanels.Count; i++)
            {
                if (mCurrentPanels[i].gameObject.activeSelf &&
                    mCurrentPanels[i].panelType != PanelType.None)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only Popup-type panels count; showPanel's wait condition uses this.
        /// </summary>
        public bool isThereAnyPopupActive()
        {
            for (int i = 0; i < mCurrentPanels.Count; i++)
            {
                if (mCurrentPanels[i].panelType == PanelType.Popup && mCurrentPanels[i].gameObject.activeSelf)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only Main-type panels count.
        /// </summary>
        public bool isThereAnyMainPanelActive()
        {
            for (int i = 0; i < mCurrentPanels.Count; i++)
            {
                if (mCurrentPanels[i].panelType == PanelType.Main &&
                    mCurrentPanels[i].gameObject.activeSelf)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Entry point for the show methods. With no flag set the panel is shown now. Otherwise the
        /// flags are copied into locals, because the fields are reset at the end of this call while
        /// the condition is evaluated later.
        /// </summary>
        private void showPanel(IPanel pPanel)
        {
            if (mustWaitForTutorial || mustWaitForNoPanel || mustWaitForNoPopup)
            {
                var noTutorial = mustWaitForTutorial;
                var noPanel = mustWaitForNoPanel;
                var noPopup = mustWaitForNoPopup;

                // WaitUntilCondition is keyed on the panel object's instance id and runs the show
                // action once the condition holds. Each set flag adds one requirement. With
                // tutorial and popup set, the panel appears on the first check where no tutorial
                // is processing and no Popup-type panel is active; an unset flag adds nothing.
                pPanel.gameObject.GetInstanceID().WaitUntilCondition(
                    () =>
                        {
                            justShowPanel( pPanel );

                        }, () =>
                {
                    return (!noTutorial || (noTutorial && !TutorialManager.getInstance().isProcessing())) 
                           && (!noPopup || (noPopup && !isThereAnyPopupActive()))
                           && (!noPanel || (noPanel && !isThereAnyPanelActive()));
                });
            }
            else
            {
                justShowPanel(pPanel);
            }

            // Reset in both branches, so each flag affects exactly one showPanel call.
            mustWaitForTutorial = false;
            mustWaitForNoPanel = false;
            mustWaitForNoPopup = false;
        }

        /// <summary>
        /// Adds the panel once, activates it and moves it to the end of the canvas's child order so
        /// it renders above the other children.
        /// </summary>
        private void justShowPanel(IPanel pPanel)
        {
            if (!mCurrentPanels.Contains(pPanel))
            {
                mCurrentPanels.Add(pPanel);
            }
            pPanel.gameObject.SetActive(true);
            pPanel.gameObject.transform.SetSiblingIndex(transform.childCount);
            // Removing before adding keeps exactly one onPanelDidHide subscription however many
            // times the panel is shown.
            pPanel.onDidHideEvent -= onPanelDidHide;
            pPanel.onDidHideEvent += onPanelDidHide;

            // Drops every tracked panel that is no longer active, walking backward so removals do
            // not skip entries.
            for (int i = mCurrentPanels.Count - 1; i >= 0; i--)
            {
                IPanel panel = mCurrentPanels[i];
                if (!panel.gameObject.activeSelf)
                {
                    mCurrentPanels.Remove(panel);
                }
            }
        }

        /// <summary>
        /// Used for Escape: panels with a BasePanel component hide through hidePanelByEscape,
        /// others are deactivated directly.
        /// </summary>
        private void hidePanel(IPanel pPanel)
        {
            if (pPanel.gameObject.GetComponent<BasePanel>() != null)
            {
                pPanel.gameObject.GetComponent<BasePanel>().hidePanelByEscape();
            }
            else
            {
                pPanel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Calls forceToHide on the last entry until the list is empty, so the loop ends only if
        /// each call removes that panel from mCurrentPanels, for example through its onDidHideEvent
        /// reaching onPanelDidHide.
        /// </summary>
        public void hideAllPanels()
        {
            while (mCurrentPanels.Count > 0)
            {
                mCurrentPanels[mCurrentPanels.Count - 1].forceToHide();
            }
        }

        /// <summary>
        /// Queues milestones from the event, skipping ones already waiting; example: queue [A] and
        /// event [A, B] leaves [A, B]. The display coroutine starts only if it is not already
        /// running, so an event during display just extends the queue.
        /// </summary>
        private void onFinishedMilestone(FinishedMilestonesEvent e)
        {
            if (this == null)
            {
                return;
            }

            for (int i = 0; i < e.milestonesData.Count; i++)
            {
                if (!mMilestonesData.Contains(e.milestonesData[i]))
                {
                    mMilestonesData.Enqueue(e.milestonesData[i]);
                }
            }

            if (!mProcessingMilestone)
            {
                StartCoroutine(iEShowMilestonePopup());
            }
        }

        /// <summary>
        /// Shows queued milestones one at a time. A milestone already finished is dequeued without
        /// display. Otherwise it waits for any open milestone popup to close, shows this one once
        /// no tutorial is processing, waits until isFinished turns true, hides the popup, then
        /// dequeues.
        /// </summary>
        private IEnumerator iEShowMilestonePopup()
        {
            mProcessingMilestone = true;

            while (mMilestonesData.Count > 0)
            {
                // Peek rather than Dequeue, so the milestone on screen still blocks duplicates in
                // onFinishedMilestone.
                MilestoneData lMilestone = mMilestonesData.Peek();
                if (!lMilestone.isFinished())
                {
                    while (milestonePopup.gameObject.activeSelf)
                    {
                        yield return null;
                    }

                    SoundManager.PlayUISFX(SoundsCollection.KEY.milestone_reach);
                    milestonePopup.setInfo(lMilestone);
                    mustWaitForTutorial = true;
                    showPanel(milestonePopup);

                    while (!lMilestone.isFinished())
                    {
                        yield return null;
                    }

                    // Hidden here once the milestone reports finished; the next pass then waits
                    // for the popup to become inactive before showing the following milestone.
                    milestonePopup.hidePanel();
                }

                mMilestonesData.Dequeue();
            }

            mProcessingMilestone = false;
        }

        /// <summary>
        /// True from the coroutine's start until its queue is empty.
        /// </summary>
        public bool isProcessingMilestone()
        {
            return mProcessingMilestone;
        }

        /// <summary>
        /// Exposed as an inspector button as well as called from checkChristmas; it shows
        /// immediately unless a caller set waiting flags just before.
        /// </summary>
        [Utilities.Inspector.Button]
        public void ShowChristmasPopup()
        {
            showPanel(christmasPopup);
        }
        
        [Utilities.Inspector.Button]
        public void ShowEasterPopup()
        {
            showPanel(easterPopup);
        }
    }
}
