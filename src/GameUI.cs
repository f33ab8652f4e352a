/*
 * Runs the in-game HUD: it wires the menu buttons to MenuUI, keeps notification badges and
 * shortcut buttons (casino, recommended video ad, starter pack, Christmas, Easter) in step with
 * GameData, and draws the tower HP bars, floating combat texts and upgrade particles. initialize
 * must run once, after MenuUI and GameData exist. It subscribes to RGame events, panel show and
 * hide events and the free-spin counter, which OnDestroy removes again, and then calls refresh.
 * refresh resets every badge and shortcut and starts three WaitUtil polling loops for the casino,
 * video ad and chest states. Whenever a shortcut is switched on, ChooseButtonToShow follows and
 * trims the visible set once more than MAX_BUTTON_SHOW are active.
 */
using System;
using System.Collections.Generic;
using Utilities.Common;
using Utilities.FirbaseMng;
using ralderix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace IdleDefense
{
    public class GameUI : MonoBehaviour
    {
        /// <summary>
        /// Minimum gap in seconds (30 minutes) between the last press of the recommended-ad
        /// shortcut and showing that shortcut again; compared in SteadlyCheckVideoAdNotification
        /// against playTrackingGroup.lastTimeShowAdNotification.
        /// </summary>
        private const float AD_NOTIFICATION_COOLDOWN = 1800f;
        /// <summary>
        /// Minimum gap between two automatic starter-pack popups, 86400 seconds;
        /// checkToShowStarterPackButton compares it with the stamp saved in
        /// playTrackingGroup.lastTimeShowStaterPack.
        /// </summary>
        private const float SPECIAL_PACK_COOLDOWN = 24f * 3600f;
        /// <summary>
        /// Upper count of shortcut buttons ChooseButtonToShow tolerates before it hides the
        /// special-pack and recommended-ad shortcuts.
        /// </summary>
        private const int MAX_BUTTON_SHOW = 2;

        [Header("* Buttons")]
        public Button btnArtifactsPanel;
        public Button btnSettingPanel;
        public Button btnObjectivePanel;
        public Button btnChallengePanel;
        public Button btnStorePanel;
        public Button btnCharactersPanel;
        public Button btnCasino;
        public Button btnSpecialPack;
        public Button btnRecommendAd;
        public Button btnChristmas;
        public Button btnEaster;
        public Text txtFreeGem;

        [Header("* Notifications")]
        [SerializeField]
        private GameObject mCharacterNotification;

        [SerializeField]
        private GameObject mObjectiveNotification;
        [SerializeField]
        private GameObject mStoreNotification;
        [SerializeField]
        private GameObject mArtifactNotification;

        [Header("* HP Bars")]
        [SerializeField]
        private Image mAlliesTowerHpProgress;
        [SerializeField]
        private Image mEnemyTowerHpProgress;

        [Header("* Other")]
        [SerializeField]
        private CurrencyView mCurrencyHub;
        [SerializeField]
        private PowerUpTimersHUD mPowerUpTimersShow;
        [SerializeField]
        private Transform mFXLayer;

        /// <summary>
        /// Pool of seven upgrade particle effects built in Start; playUpgradeFX reorders it so that
        /// index 0 is the one picked least recently.
        /// </summary>
        private List<CustomParticleFX> mUpgradeFX = new List<CustomParticleFX>();
        /// <summary>
        /// Floating-text pools keyed by effect index (0 damage, 1 crit, 2 gold, 3heal, 4 miss);
        /// each list is created lazily on the first request for that index.
        /// </summary>
        private Dictionary<int, List<Text>> mTextEffectsPool = new Dictionary<int, List<Text>>();
        /// <summary>
        /// Makes initialize idempotent so button listeners and event subscriptions are added only
        /// once.
        /// </summary>
        private bool mInitialized;

        /// <summary>
        /// Set the first time the artifact badge is raised by reaching the stage threshold; kept
        /// only in memory, so it resets when this component is recreated.
        /// </summary>
        private bool mShowedArtifactNotinOnce;
        /// <summary>
        /// Set only when a Christmas or Easter shortcut was actually shown; while no event matches,
        /// later calls keep checking.
        /// </summary>
        private bool mShowedSpecialEventNotification;

        private GameData GameData
        {
            get
            {
                return GameData.getInstance();
            }
        }

        private GameManager GameManager
        {
            get
            {
                return GameManager.instance;
            }
        }

        private MenuUI MenuUI
        {
            get
            {
                return MenuUI.instance;
            }
        }

        private bool IsBlockedUIView
        {
            get { return MenuUI.isThereAnyPanelActive(); }
        }

        /// <summary>
        /// Calls RServer.getCurrentTime on every read rather than caching, so callers check
        /// HasValue before using it and two reads in one method are separate calls.
        /// </summary>
        private DateTime? ServerTime
        {
            get { return RServer.getCurrentTime(); }
        }

        #region MonoBehavior

        private void Start()
        {
            // Pre-instantiates seven upgrade effects under mFXLayer and deactivates them;
            // playUpgradeFX only cycles through this fixed pool and never creates more.
            var effect = PrefabCollection.instance.upgradeAlliesEffect;
            for (int i = 0; i < 7; i++)
            {
                var particle = Instantiate(effect, mFXLayer);
                mUpgradeFX.Add(new CustomParticleFX(particle.gameObject));
                particle.SetActive(false);
            }
            // The free-gem label is fixed to "+10" here and is not updated elsewhere in this
            // class.
            txtFreeGem.text = "+" + 10;
        }

        private void OnDestroy()
        {
            RGame.removeListener<ItemNotificationEvent>(onShowItemNotification);
            RGame.removeListener<FinishedObjectiveEvent>(onFinishedObjecitve);
            RGame.removeListener<UnlockNewCharactersEvent>(onUnlockedNewCharacter);
            RGame.removeListener<StartTutorialEvent>(onStartTutorial);
            RGame.removeListener<ResetToBeginEvent>(onResetToBegin);
            RGame.removeListener<StageChangeEvent>(onStageChanged);
            RGame.removeListener<CharacterRankedUpEvent>(onCharacterRankedUp);
            RGame.removeListener<EndOfDayEvent>(onEndOfDay);

            // Unity's bool conversion is false for a destroyed MenuUI, so the panel handlers are
            // only detached while the menu object still exists.
            if (MenuUI)
            {
                MenuUI.objectivePanel.onDidHideEvent -= onObjectivePanelHide;
                MenuUI.objectivePanel.onDidShowEvent -= onObjectivePanelShow;

                MenuUI.storePanel.onDidShowEvent -= onStorePanelShow;
                MenuUI.artifactScene.onDidShowEvent -= onArtifactPanelShow;
            }
            GameData.rewardGroup.onFreeSpinQuantityChanged -= onSpinQuantityChanged;
        }

        #endregion MonoBehavior

        #region Public Functions

        internal void initialize()
        {
            // Repeated calls return here, so listeners on the buttons and event hubs never stack
            // up.
            if (mInitialized)
            {
                return;
            }
            mInitialized = true;

            // Button clicks call MenuUI's show methods directly; the casino, special-pack,
            // Christmas and Easter buttons start hidden and are revealed later by the polling
            // loops or by events.
            btnCharactersPanel.onClick.AddListener(MenuUI.showEquipCharacterScene);
            btnArtifactsPanel.onClick.AddListener(MenuUI.showArtifactScene);
            btnStorePanel.onClick.AddListener(MenuUI.showStorePanel);
            btnObjectivePanel.onClick.AddListener(MenuUI.showObjectivePanel);
            btnSettingPanel.onClick.AddListener(MenuUI.showSettingPanel);
            btnCasino.onClick.AddListener(MenuUI.showCasinoPanel);
            btnCasino.SetActive(false);

            btnChallengePanel.onClick.AddListener(btnChallengePanel_Pressed);

            btnSpecialPack.onClick.AddListener(btnSpecialPack_Pressed);
            btnSpecialPack.SetActive(false);
            btnRecommendAd.onClick.AddListener(BtnRecommentAd_Pressed);
            btnChristmas.SetActive(false);
            btnChristmas.onClick.AddListener(BtnChristmas_Pressed);
            btnEaster.SetActive(false);
            btnEaster.onClick.AddListener(BtnEaster_Pressed);

            RGame.addListener<ItemNotificationEvent>(onShowItemNotification);
            RGame.addListener<FinishedObjectiveEvent>(onFinishedObjecitve);
            RGame.addListener<UnlockNewCharactersEvent>(onUnlockedNewCharacter);
            RGame.addListener<StartTutorialEvent>(onStartTutorial);
            RGame.addListener<ResetToBeginEvent>(onResetToBegin);
            RGame.addListener<StageChangeEvent>(onStageChanged);
            RGame.addListener<CharacterRankedUpEvent>(onCharacterRankedUp);
            RGame.addListener<EndOfDayEvent>(onEndOfDay);

            MenuUI.objectivePanel.onDidShowEvent += onObjectivePanelShow;
            MenuUI.objectivePanel.onDidHideEvent += onObjectivePanelHide;

            MenuUI.storePanel.onDidShowEvent += onStorePanelShow;
            MenuUI.artifactScene.onDidShowEvent += onArtifactPanelShow;

            GameData.rewardGroup.onFreeSpinQuantityChanged += onSpinQuantityChanged;

            // refresh runs last, once all subscriptions exist, so the first badge and shortcut
            // state is built with listeners already in place.
            refresh();
        }

        /// <summary>
        /// Rebuilds the HUD from scratch: every badge and shortcut is hidden first, button locks
        /// are recomputed from tutorial and progress data, the currency display and power-up timers
        /// are reset, and then the three polling loops are started, which may re-show shortcuts.
        /// </summary>
        internal void refresh()
        {
            mCharacterNotification.SetActive(false);
            mArtifactNotification.SetActive(false);
            mObjectiveNotification.SetActive(false);
            mStoreNotification.SetActive(false);

            showHeroNotification(false);
            showObjectiveNotification(false);
            btnCasino.SetActive(false);
            btnRecommendAd.transform.parent.SetActive(false);
            btnSpecialPack.SetActive(false);
            btnChristmas.SetActive(false);
            btnEaster.SetActive(false);

            enableButton(btnCharactersPanel, true);
            // The characters button is usable once tutorial step 2 or 3 is ready or complete, or
            // once character id 2 is unlocked; otherwise enableButton dims it.
            var heroLock = GameData.tutGroup.isReadyOrComplete(2, 3) || GameData.getAlliesGroup().getCharacterById(2).isUnlocked();
            enableButton(btnCharactersPanel, heroLock);

            // The artifacts button unlocks on any of: tutorial 5 or 6 ready or complete, at least
            // one reset, any artifact unlocked, or the current stage at or beyond
            // LogicGeneral.calcStage(399). onStageChanged applies the same stage rule while
            // playing.
            var artifacLock = GameData.tutGroup.isReadyOrComplete(5, 6) || GameData.getGamePlayGroup().resetTime > 0 || GameData.getArtifactGroup().getTotalArtifactUnlocked() > 0 || GameManager.instance.currentStage >= LogicGeneral.calcStage(399);
            enableButton(btnArtifactsPanel, artifacLock);

            mCurrencyHub.initialize();
            var currencyGroup = GameData.getCurrencyGroup();
            mCurrencyHub.setAmount(currencyGroup.getGoldDistplay(), currencyGroup.getGemDisplay());

            mPowerUpTimersShow.setUp();

            SteadlyCheckCasinoNotification();
            SteadlyCheckVideoAdNotification();
            SteadlyCheckChestNotification();
        }

        /// <summary>
        /// pPercentage goes straight into Image.fillAmount, so it is a 0–1 fraction and Unity
        /// clamps values outside that range.
        /// </summary>
        internal void setTowerHP(float pPercentage, bool isAlly)
        {
            var progress = getTowerProgress(GameCharacterType.ALLIES);
            if (!isAlly)
            {
                progress = getTowerProgress(GameCharacterType.ENEMY);
            }

            progress.fillAmount = pPercentage;
        }

        /// <summary>
        /// Shows a pooled floating text near a world position unless a menu panel is open, in which
        /// case the text is dropped rather than queued. pIndex selects the prefab and pool, pAdd is
        /// the rise height before scaling.
        /// </summary>
        internal void spawnTextEffect(int pIndex, string pStr, Vector3 pPosition,
            float pAdd = 0.5f, float pScale = 1)
        {
            if (IsBlockedUIView)
                return;

            // Adds a random horizontal offset of up to ±0.5 world units before converting to the
            // UI camera, so repeated hits on one spot do not overlap exactly.
            var pos = CameraRenderer.instance.GetCorrespondedPositionInUICamera(
                      pPosition + new Vector3(MathUtils.random(-0.5f, 0.5f), 0));

            var txt = obtainTextEffect(pIndex, pStr);
            txt.transform.position = pos;
            // Base scale is half size; pScale multiplies both this scale and the rise distance
            // below.
            txt.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f) * pScale;
            var color = txt.color;
            // Alpha is forced back to 1 while the prefab's RGB is kept, so a reused text always
            // starts fully opaque.
            txt.color = new Color(color.r, color.g, color.b, 1f);
            // Moves up by (pAdd ± 0.2) × pScale over a random 0.3–0.7 s. Example: pAdd 0.5 and
            // pScale 2 give a rise between 0.6 and 1.4 units. The text is deactivated when the
            // tween completes.
            LeanTween.moveY(txt.gameObject,
                pos.y + (pAdd + MathUtils.random(-0.2f, 0.2f)) * pScale,
                MathUtils.random(0.3f, 0.7f))
                    .setEase(LeanTweenType.easeOutSine)
                        .setOnComplete(() =>
                        {
                            txt.SetActive(false);
                        });
        }

        /// <summary>
        /// The obtain*Text helpers each pick a fixed pool index and rise height; gold uses 1.2
        /// instead of 0.5, so it floats higher. Each also checks IsBlockedUIView before formatting
        /// the number with GetKKKString.
        /// </summary>
        internal void obtainDmgText(BigNumberAlpha pValue, Vector3 pPosition, float pScale = 1)
        {
            if (IsBlockedUIView)
                return;

            spawnTextEffect(0, pValue.GetKKKString(), pPosition, 0.5f, pScale);
        }

        internal void obtainCritText(BigNumberAlpha pValue, Vector3 pPosition, float pScale = 1)
        {
            if (IsBlockedUIView)
                return;

            spawnTextEffect(1, pValue.GetKKKString(), pPosition, 0.5f, pScale);
        }

        internal void obtainCritText(string pContent, Vector3 pPosition, float pScale = 1)
        {
            if (IsBlockedUIView)
                return;

            spawnTextEffect(1, pContent, pPosition, 0.5f, pScale);
        }

        internal void obtainGoldText(BigNumberAlpha pValue, Vector3 pPosition, float pScale = 1)
        {
            if (IsBlockedUIView)
                return;

            spawnTextEffect(2, pValue.GetKKKString(), pPosition, 1.2f, pScale);
        }

        internal void obtainHealText(BigNumberAlpha pValue, Vector3 pPosition, float pScale = 1)
        {
            if (IsBlockedUIView)
                return;

            spawnTextEffect(3, pValue.GetKKKString(), pPosition, 0.5f, pScale);
        }

        internal void obtainMissText(Vector3 pPosition, float pScale = 1)
        {
            if (IsBlockedUIView)
                return;

            spawnTextEffect(4, "miss", pPosition, 0.5f, pScale);
        }

        /// <summary>
        /// Reuses the first idle particle and moves it to the end of the list, so the list stays in
        /// order of last use. If all seven are busy, index 0, the least recently picked, is
        /// restarted. Example: with all playing, element 0 jumps to the new position and plays
        /// again.
        /// </summary>
        internal void playUpgradeFX(Vector3 pPosition)
        {
            CustomParticleFX instance = null;
            for (int i = 0; i < mUpgradeFX.Count; i++)
            {
                if (!mUpgradeFX[i].enabled)
                {
                    instance = mUpgradeFX[i];
                    mUpgradeFX.Remove(instance);
                    mUpgradeFX.Add(instance);
                    break;
                }
            }
            if (instance == null)
            {
                instance = mUpgradeFX[0];
            }

            // Parent and local transform are reset before the world position is set, so a scale or
            // rotation left from an earlier use does not carry over.
            instance.transform.parent = mFXLayer;
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localScale = Vector3.one;
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.position = pPosition;

            instance.play();
            instance.autoDeactive(0, null);
        }

        /// <summary>
        /// Hides every pooled text of every index at once; pools themselves are kept for reuse.
        /// </summary>
        internal void freeTextEffects()
        {
            foreach (var itemList in mTextEffectsPool)
            {
                foreach (var item in itemList.Value)
                {
                    item.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Random.Range(0, 100) on ints yields 0–99 and the test is &lt;=, so
        /// pShowStaterPackPercent 30 passes on 31 of the 100 values. The popup then needs a server
        /// time and an available starter pack.
        /// </summary>
        public void checkToShowStarterPackButton(float pShowStaterPackPercent)
        {
            int randomInt = UnityEngine.Random.Range(0, 100);
            if (randomInt <= pShowStaterPackPercent)
            {
                if (!ServerTime.HasValue)
                    return;
                ShopPackageData data = GameData.shopItemsGroup.getStarterPack(ServerTime);
                if (data != null)
                {
                    DateTime lastTimeShowStaterPack = System.DateTime.MinValue;

                    // When the stored stamp cannot be parsed, for example before the first
                    // showing, the else branch shows the pack immediately; otherwise more than 24
                    // hours must have passed since the stamp.
                    if (System.DateTime.TryParse(GameData.playTrackingGroup.lastTimeShowStaterPack, out lastTimeShowStaterPack))
                    {
                        double cooldown = ((TimeSpan)(ServerTime - lastTimeShowStaterPack)).TotalSeconds;

                        if (cooldown > SPECIAL_PACK_COOLDOWN)
                        {
                            // The stamp is saved before the popup opens, so the 24-hour cooldown
                            // counts from this showing even if the player closes the popup at
                            // once.
                            GameData.playTrackingGroup.lastTimeShowStaterPack = ServerTime.ToString();
                            btnSpecialPack.SetActive(true);
                            ChooseButtonToShow();

                            // Removing before adding keeps at most one onSpecialPackPopupHide
                            // subscription however often this runs; the handler removes itself
                            // again when the popup hides.
                            MenuUI.specialPackPopup.onDidHideEvent -= onSpecialPackPopupHide;
                            MenuUI.specialPackPopup.onDidHideEvent += onSpecialPackPopupHide;
                            // The three mustWaitFor flags on MenuUI are set before
                            // showSpecialPackPopup is called, so they are already in place when
                            // that call runs.
                            MenuUI.mustWaitForTutorial = true;
                            MenuUI.mustWaitForNoPopup = true;
                            MenuUI.mustWaitForNoPanel = true;
                            MenuUI.showSpecialPackPopup(data);
                        }
                    }
                    else
                    {
                        GameData.playTrackingGroup.lastTimeShowStaterPack = ServerTime.ToString();
                        btnSpecialPack.SetActive(true);
                        ChooseButtonToShow();
                        MenuUI.specialPackPopup.onDidHideEvent -= onSpecialPackPopupHide;
                        MenuUI.specialPackPopup.onDidHideEvent += onSpecialPackPopupHide;
                        MenuUI.mustWaitForTutorial = true;
                        MenuUI.mustWaitForNoPopup = true;
                        MenuUI.mustWaitForNoPanel = true;
                        MenuUI.showSpecialPackPopup(data);
                    }
                }
            }
        }

        public void showHeroNotification(bool show)
        {
            mCharacterNotification.SetActive(show);
        }

        /// <summary>
        /// Hiding the badge also disables the objective panel's notification tab; showing it leaves
        /// the tab untouched.
        /// </summary>
        public void showObjectiveNotification(bool show)
        {
            MenuUI.objectivePanel.doNothing();
            mObjectiveNotification.SetActive(show);
            if (!show)
            {
                MenuUI.objectivePanel.disableNotificationTab();
            }
        }

        public void showStoreNotification(bool show)
        {
            mStoreNotification.SetActive(show);
        }

        public void showArtifactNotification(bool show)
        {
            mArtifactNotification.SetActive(show);
        }

        #endregion Public Functions

        #region Private Functions

        /// <summary>
        /// Locks or unlocks a button by toggling the Button component and a CanvasGroup, adding the
        /// CanvasGroup on first use. Locked buttons are drawn at alpha 0.65 and take no input;
        /// onStageChanged reads Button.enabled to tell whether a lock is still on.
        /// </summary>
        private void enableButton(Button pButton, bool pValue)
        {
            var canvasGr = pButton.GetComponent<CanvasGroup>();
            if (canvasGr == null)
            {
                canvasGr = pButton.gameObject.AddComponent<CanvasGroup>();
            }
            pButton.enabled = pValue;
            if (!pValue)
            {
                canvasGr.alpha = 0.65f;
                canvasGr.interactable = false;
            }
            else
            {
                canvasGr.alpha = 1;
                canvasGr.interactable = true;
            }
        }

        /// <summary>
        /// Self-rescheduling poll for the casino shortcut. The button is hidden first, then shown
        /// again if the free spin is off cooldown or spins remain, with a recheck in 5 s. With no
        /// spins and a running cooldown it stays hidden until that cooldown has elapsed; before the
        /// casino tutorial it rechecks every 30 s.
        /// </summary>
        private void SteadlyCheckCasinoNotification()
        {
            float waitTime = 30;

            btnCasino.SetActive(false);
            if (GameData.tutGroup.isTutCompleted((int)TutorialsPhase.SHOW_CASINO_BUTTON))
            {
                var freeSpinCoolDown = IdleDefense.GameData.getInstance().getFreeSpinCooldown();
                var freeSpinQuantity = GameData.rewardGroup.getSpinQuantity();
                if (freeSpinCoolDown <= 0f)
                {
                    btnCasino.SetActive(true);
                    waitTime = 5f;
                    ChooseButtonToShow();
                }
                else if (freeSpinQuantity <= 0)
                {
                    waitTime = freeSpinCoolDown;
                }
                else
                {
                    btnCasino.SetActive(true);
                    waitTime = 5f;
                    ChooseButtonToShow();
                }

            }

            // Each polling loop uses its own WaitUtil id built from an instance id plus 136, 137
            // or 138, and unscaled time, so game speed or pause does not stretch the interval.
            WaitUtil.Start(new WaitUtil.CountdownEvent
            {
                id = this.GetInstanceID() + 137,
                waitTime = waitTime,
                doSomething = (s) =>
                {
                    SteadlyCheckCasinoNotification();
                },
                unscaledTime = true
            });
        }

        /// <summary>
        /// Reacts at once to spin gains instead of waiting for the next poll. A quantity of zero
        /// does not hide the button here; the poll handles that.
        /// </summary>
        private void onSpinQuantityChanged(int pQuantity)
        {
            if (!GameData.tutGroup.isTutCompleted((int)TutorialsPhase.SHOW_CASINO_BUTTON))
            {
                return;
            }
            if (pQuantity > 0)
            {
                btnCasino.SetActive(true);
                ChooseButtonToShow();
            }
        }

        private void btnChallengePanel_Pressed()
        {
            // In the normal mode the challenge button opens the boss panel; in every other mode it
            // offers to quit the current session.
            var gameMode = GameManager.getCurrentGameMode();
            if (gameMode == (int)GameModeType.NORMAL)
            {
                MenuUI.showBossPanel();
            }
            else
            {
                MenuUI.showQuitSessionPanel();
            }
        }

        private Image getTowerProgress(GameCharacterType pCharacterType)
        {
            return (pCharacterType == GameCharacterType.ALLIES) ?
                   mAlliesTowerHpProgress : mEnemyTowerHpProgress;
        }

        /// <summary>
        /// On the first request for an index, builds a list of three texts from the prefab at that
        /// position in getEffectTexts(), parented under this transform; each Obtain is then made
        /// under mFXLayer, and the text is set and activated before it is returned.
        /// </summary>
        private Text obtainTextEffect(int pIndex, string pStr)
        {
            Text txt = null;

            if (!mTextEffectsPool.ContainsKey(pIndex))
            {
                var prefab = PrefabCollection.instance.getEffectTexts()[pIndex];
                var list = new List<Text>();
                list.Prepare(prefab, transform, 3);
                mTextEffectsPool.Add(pIndex, list);
            }

            txt = mTextEffectsPool[pIndex].Obtain(mFXLayer);
            txt.text = pStr;
            txt.SetActive(true);
            return txt;
        }

        /// <summary>
        /// Reopens the popup only if a starter pack is still available, but hides the shortcut
        /// whenever a server time exists; without a server time the press does nothing.
        /// </summary>
        private void btnSpecialPack_Pressed()
        {
            var serverTime = RServer.getCurrentTime();
            if (serverTime.HasValue)
            {
                var pack = IdleDefense.GameData.getInstance().shopItemsGroup.getStarterPack(serverTime);
                if (pack != null)
                    MenuUI.showSpecialPackPopup(pack);
                btnSpecialPack.SetActive(false);
            }
        }

        /// <summary>
        /// One-shot handler: it detaches itself first, then keeps the shortcut only if the server
        /// time is known and a starter pack is still offered.
        /// </summary>
        private void onSpecialPackPopupHide()
        {
            MenuUI.specialPackPopup.onDidHideEvent -= onSpecialPackPopupHide;
            var serverTime = RServer.getCurrentTime();
            if (serverTime.HasValue)
            {
                var pack = IdleDefense.GameData.getInstance().shopItemsGroup.getStarterPack(serverTime);
                if (pack == null)
                {
                    btnSpecialPack.SetActive(false);
                }
            }
            else
            {
                btnSpecialPack.SetActive(false);
            }
        }

        /// <summary>
        /// After the objective panel closes, the badge is cleared and claimable objectives are
        /// checked again; onFinishedObjecitve is where the badge is raised.
        /// </summary>
        private void onObjectivePanelHide()
        {
            showObjectiveNotification(false);
            GameData.objectiveGroup.checkClaimableObjective();
        }

        private void onObjectivePanelShow()
        {
            showObjectiveNotification(false);
        }

        /// <summary>
        /// Opens the store on the video-ad tab and starts an ad from its item. The press time
        /// becomes lastTimeShowAdNotification, which starts the 30-minute hide period; without a
        /// server time the stamp is not updated.
        /// </summary>
        private void BtnRecommentAd_Pressed()
        {
            MenuUI.storePanel.setTargetStore((int)StoreType.VIDEO_AD, false);
            MenuUI.showStorePanel();
            btnRecommendAd.transform.parent.SetActive(false);
            var serverTime = ServerTime;
            if (serverTime.HasValue)
            {
                GameData.playTrackingGroup.lastTimeShowAdNotification = serverTime.Value;
            }
            MenuUI.storePanel.GetVideoAdItem().ShowAds();
        }

        /// <summary>
        /// The seasonal shortcuts open the shop tab with the second argument true, hide themselves,
        /// and log an analytics event through the Firebase wrapper.
        /// </summary>
        private void BtnChristmas_Pressed()
        {
            MenuUI.storePanel.setTargetStore((int)StoreType.SHOP, true);
            MenuUI.showStorePanel();
            btnChristmas.SetActive(false);
            RFirebaseManager.LogEvent("use_christmas_shortcut_icon", false, true);
        }

        private void BtnEaster_Pressed()
        {
            MenuUI.storePanel.setTargetStore((int)StoreType.SHOP, true);
            MenuUI.showStorePanel();
            btnEaster.SetActive(false);
            RFirebaseManager.LogEvent("use_easter_shortcut_icon", false, true);
        }

        /// <summary>
        /// Credits the video ad views due at pServerTime (the store's video row credits them here too) and
        /// returns the seconds until the next check.
        /// </summary>
        internal static int creditVideoAdViews(DateTime pServerTime)
        {
            // Views are credited hourly at 3 per full hour and capped at 5. Example: 1 view left
            // and 7300 s elapsed gives 2 hours, 1 + 6 = 7, capped to 5; the stamp moves to now
            // minus 100 s and 3500 s is returned.
            int tinySec = 3600;
            int maxViewAd = 5;
            DateTime lastTimeAdViewTime = System.DateTime.MinValue;
            int totalSecond = 3600;
            // With no readable stamp the count is filled to the cap, the stamp is set to
            // pServerTime, and the default 3600 s is returned.
            if (System.DateTime.TryParse(FreeData.lastTimeAddViewAd, out lastTimeAdViewTime))
            {
                totalSecond = 3600;
                double remainWaitTime = (pServerTime - lastTimeAdViewTime).TotalSeconds;
                int newMaxViewAd = (int)remainWaitTime / totalSecond;
                if (newMaxViewAd > 0)
                {
                    var quantity = FreeData.remainingViewAd;
                    quantity += newMaxViewAd * 3;
                    quantity = quantity > maxViewAd ? maxViewAd : quantity;
                    FreeData.remainingViewAd = quantity;
                    FreeData.lastTimeAddViewAd = pServerTime.AddSeconds(-((int)remainWaitTime % totalSecond)).ToString();
                    // The stamp keeps the leftover part of the hour, which also sets the
                    // next wait. Example: 9000 s elapsed gives 9000 %
                    // 3600 = 1800, so the next check runs in 1800 s.
                    tinySec = totalSecond - (int)remainWaitTime % totalSecond;
                }
                else
                {
                    // Under a full hour, the wait is what remains of it. Example: 1200 s elapsed
                    // gives 2400 s.
                    tinySec = totalSecond - (int)remainWaitTime;
                }
            }
            else
            {
                FreeData.remainingViewAd = maxViewAd;
                FreeData.lastTimeAddViewAd = pServerTime.ToString();
            }
            return tinySec;
        }

        /// <summary>
        /// Poll for the recommended-ad shortcut. Once both tutorials are done and server time is
        /// known, it credits hourly views, shows the shortcut when views remain, an ad is loaded
        /// and 30 minutes have passed since the last press, and hides it when no view or ad is
        /// available. The next check then waits creditVideoAdViews' seconds; otherwise it waits 30
        /// s.
        /// </summary>
        private void SteadlyCheckVideoAdNotification()
        {
            float waitTime = 30;

            if (GameData.tutGroup.isTutCompleted((int)TutorialsPhase.VIDEO_AD_STORE) &&
                GameData.tutGroup.isTutCompleted((int)TutorialsPhase.SHOW_TOW_UPGRADE_BUTTON))
            {
                if (ServerTime.HasValue)
                {
                    int tinySec = creditVideoAdViews(ServerTime.Value);

                    if (FreeData.remainingViewAd > 0 && AdManager.getInstance().isAdReady())
                    {
                        DateTime lastTime = GameData.playTrackingGroup.lastTimeShowAdNotification;

                        double totalTime = (ServerTime.Value - lastTime).TotalSeconds;
                        if (totalTime > AD_NOTIFICATION_COOLDOWN)
                        {
                            // Showing the ad shortcut hides the casino button, which the casino
                            // poll can bring back on its next run.
                            btnCasino.SetActive(false);
                            btnRecommendAd.transform.parent.SetActive(true);
                            ChooseButtonToShow();
                        }
                    }
                    else
                    {
                        btnRecommendAd.transform.parent.SetActive(false);
                    }

                    waitTime = tinySec;
                }
            }

            WaitUtil.Start(new WaitUtil.CountdownEvent
            {
                id = gameObject.GetInstanceID() + 136,
                doSomething = (s) =>
                {
                    SteadlyCheckVideoAdNotification();
                },
                unscaledTime = true,
                waitTime = waitTime
            });
        }

        /// <summary>
        /// Runs at most once successfully per instance: it shows the shortcut matching
        /// ServerConfig's current event id, and if neither Christmas nor Easter matches, the flag
        /// stays false so later calls try again.
        /// </summary>
        public void ShowSpecialEventNotification()
        {
            if (mShowedSpecialEventNotification)
                return;
            EventTime currentEvent = ServerConfig.GetCurrentEvent();
            if (currentEvent.id == (int)SpecialEvent.Christmas)
            {
                btnChristmas.SetActive(true);
                mShowedSpecialEventNotification = true;
            }
            else if (currentEvent.id == (int)SpecialEvent.Easter)
            {
                btnEaster.SetActive(true);
                mShowedSpecialEventNotification = true;
            }
            ChooseButtonToShow();
        }

        /// <summary>
        /// Counts the five shortcuts, using the ad button's parent as the visible node. Above two,
        /// only the special-pack and ad shortcuts are hidden. Example: Christmas, casino and
        /// special pack active gives 3, and special pack is hidden. Christmas, casino and Easter
        /// are never hidden here.
        /// </summary>
        private void ChooseButtonToShow()
        {
            int btnShow = 0;
            if (btnChristmas.gameObject.activeSelf)
            {
                btnShow++;
            }
            if (btnCasino.gameObject.activeSelf)
            {
                btnShow++;
            }
            if (btnRecommendAd.transform.parent.gameObject.activeSelf)
            {
                btnShow++;
            }
            if (btnSpecialPack.gameObject.activeSelf)
            {
                btnShow++;
            }
            if (btnEaster.gameObject.activeSelf)
            {
                btnShow++;
            }
            if (btnShow > MAX_BUTTON_SHOW)
            {
                btnSpecialPack.SetActive(false);
                btnRecommendAd.transform.parent.SetActive(false);
            }
        }

        /// <summary>
        /// Chest badge poll. It only checks while the store has no target tab (-1) and the
        /// free-chest tutorial is ready or done. A free chest counts as available when its
        /// countdown is at most 2 s. On finding any chest it raises the badge, targets the chest
        /// tab and stops rescheduling, so the loop only restarts through refresh.
        /// </summary>
        private void SteadlyCheckChestNotification()
        {
            bool hasGotReward = false;
            if (MenuUI.storePanel.GetTargetedStore() == -1 &&
                GameData.tutGroup.isReadyOrComplete((int)TutorialsPhase.GET_FREE_CHEST))
            {
                int free = GameData.rewardGroup.getChestQuantity(BoxType.BOX_FREE);
                int c100 = GameData.rewardGroup.getChestQuantity(BoxType.BOX_100);
                int c500 = GameData.rewardGroup.getChestQuantity(BoxType.BOX_500);
                int c1500 = GameData.rewardGroup.getChestQuantity(BoxType.BOX_1500);

                if (free == 0)
                {
                    free = GameData.rewardGroup.getFreeChestCoutdownSeconds() <= 2f ? 1 : 0;
                }

                if (free > 0 || c100 > 0 || c500 > 0 || c1500 > 0)
                {
                    hasGotReward = true;
                    showStoreNotification(true);
                    MenuUI.storePanel.setTargetStore((int)StoreType.CHEST, false);
                }
            }
            if (!hasGotReward)
            {
                WaitUtil.Start(new WaitUtil.CountdownEvent
                {
                    id = gameObject.GetInstanceID() + 138,
                    doSomething = (s) =>
                    {
                        SteadlyCheckChestNotification();
                    },
                    unscaledTime = true,
                    waitTime = 30,
                });
            }
        }

        #endregion Private Functions

        #region Events Listener

        private void onStorePanelShow()
        {
            showStoreNotification(false);
        }

        private void onArtifactPanelShow()
        {
            showArtifactNotification(false);
        }

        /// <summary>
        /// Tutorial start unlocks the button it teaches: 2 or 3 for characters, 5 or 6 for
        /// artifacts; other ids change nothing.
        /// </summary>
        private void onStartTutorial(StartTutorialEvent e)
        {
            var tutId = e.tutorialId;
            if (tutId == 2 || tutId == 3)
            {
                enableButton(btnCharactersPanel, tutId == 2 || tutId == 3);
            }
            else if (tutId == 5 || tutId == 6)
            {
                enableButton(btnArtifactsPanel, tutId == 5 || tutId == 6);
            }
        }

        /// <summary>
        /// Reaching the calcStage(399) stage unlocks the artifacts button if it is still locked and
        /// raises its badge only the first time per component lifetime.
        /// </summary>
        private void onStageChanged(StageChangeEvent e)
        {
            if (e.currentStage >= LogicGeneral.calcStage(399))
            {
                if (!btnArtifactsPanel.enabled)
                {
                    enableButton(btnArtifactsPanel, true);
                }
                if (!mShowedArtifactNotinOnce)
                {
                    showArtifactNotification(true);
                    mShowedArtifactNotinOnce = true;
                }
            }
        }

        private void onResetToBegin(ResetToBeginEvent e)
        {
            showHeroNotification(false);
        }

        /// <summary>
        /// A new character raises the hero badge and asks the objective group to re-evaluate the
        /// COLLECT_CHARACTERS achievement.
        /// </summary>
        private void onUnlockedNewCharacter(UnlockNewCharactersEvent e)
        {
            showHeroNotification(true);
            var data = GameData;

            ObjectiveGroup objectiveGroup = data.objectiveGroup;
            objectiveGroup.checkAchievements((int)Achievements.COLLECT_CHARACTERS);
        }

        private void onFinishedObjecitve(FinishedObjectiveEvent e)
        {
            showObjectiveNotification(true);
        }

        private void onCharacterRankedUp(CharacterRankedUpEvent e)
        {
            showHeroNotification(true);
        }

        private void onShowItemNotification(ItemNotificationEvent e)
        {
            showHeroNotification(true);
        }

        /// <summary>
        /// Day 1 is skipped; on later days the store badge is raised and the store will open on the
        /// daily tab.
        /// </summary>
        private void onEndOfDay(EndOfDayEvent e)
        {
            if (e.totalDay == 1)
            {
                return;
            }
            showStoreNotification(true);
            MenuUI.storePanel.setTargetStore((int)StoreType.DAILY, false);
        }

        #endregion Events Listener
    }
}
