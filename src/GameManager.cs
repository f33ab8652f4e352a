/*
 * Runs the battle scene as a single MonoBehaviour instance. init places the two towers, builds the
 * pools and lane counters, and ends with refresh, which picks the starting wave through
 * checkStagesCanSkip and resetGame. Each frame, Update steps a state machine held in mGameState:
 * while GAME_STARTED it advances characters, the camera and the enemy spawn handler, which calls
 * startWave to spawn the next WaveData. Tower HP listeners feed setTowerHp, and a destroyed tower
 * moves the state to GAME_WIN or GAME_LOST; after a countdown switchStage shifts the field or
 * resetGame rebuilds it. Prestige, rollback and mode switches pass through timed PRESTIGING,
 * ROLLBACKING and CHALLENING states whose callbacks reload data and restart play, while persistent
 * progress lives in GameData.
 */
using System;
using System.Collections.Generic;
using IdleDefense.UpgradeUI;
using ralderix;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;
using Beebyte.Obfuscator;

namespace IdleDefense
{
    [Skip] public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// The single live instance, set by the first Awake; any later GameManager destroys its own
        /// GameObject.
        /// </summary>
        private static GameManager mInstance;
        /// <summary>
        /// Set by prestige. In prestigeComplete, y goes to GameData.prestige and x times ten is the
        /// start wave, so (3, 2) restarts at wave 30.
        /// </summary>
        private Vector2 mResetPoint = Vector2.one;

        /// <summary>
        /// Every reset of mDelayToNextWaveSeconds uses this value. With 0, the next wave can start
        /// in the same frame its condition is met.
        /// </summary>
        private const float DELAY_NEXT_ENEMY_WAVE = 0.0f;
        /// <summary>
        /// Seconds between a tower falling and switchStage running; Update counts it down.
        /// </summary>
        private const float SECONDS_TO_SWITCH_STAGE = 3;

        /// <summary>
        /// GAME_MODE_NORMAL plays the wave progression and saves the wave to GamePlayGroup.
        /// GAME_MODE_BOSS runs a BigBossManager fight instead.
        /// </summary>
        public const int GAME_MODE_NORMAL = 0;
        public const int GAME_MODE_BOSS = 1;

        /// <summary>
        /// When not null, refreshEquip reads this array as (allies id, quantity) pairs instead of
        /// the saved equipment.
        /// </summary>
        private int[] CHEAT_ALLIES_WAVE;
        /// <summary>
        /// When not null, spawnEnemy(WaveData) spawns this wave in place of the one passed in.
        /// </summary>
        private WaveData CHEAT_ENEMY_WAVE;

        public CameraFollower cameraFollower;
        public PoolsManager poolsManager;
        public GameBackgroundManager gameBgManager;

        //wave and logic
        private ProtectedInteger mCurrentWave;
        /// <summary>
        /// Holds one of the Constants game states. Update branches on it, and setGameState or
        /// pauseGame change it.
        /// </summary>
        private int mGameState;

        //Enemy spawn handler
        private float mDelayToNextWaveSeconds;

        //Allies Spawn handler
        private AlliesEquipManager mAlliesEquipManager;

        //Lanes
        private int[] mAlliesEachLane;
        /// <summary>
        /// Living characters per lane, four lanes in two pairs. Counts go up on spawn and down in
        /// the on...RemovedFromList callbacks, and getLaneToSpawn reads them to pick the least
        /// crowded lane.
        /// </summary>
        private int[] mEnemiesEachLane;

        private GameScene mGameScene;

        /// <summary>
        /// Set in startWave for the stage's boss wave. It blocks the early wave advance and stops
        /// gold from counting toward the wave total.
        /// </summary>
        private bool mIsBossWave;
        /// <summary>
        /// The first waves of the previous, current and next stage, set in startWave.
        /// mStartWaveOfNextStage - 1 is the current stage's last wave, which is the target when the
        /// enemy tower is hit.
        /// </summary>
        private int mStartWaveOfNextStage;
        private int mStartWaveOfCurrentStage;
        private int mStartWaveOfPreStage;
        private bool mWaitForNewStage;

        //Tower Stuff
        private TowerController alliesTower;
        /// <summary>
        /// switchStage swaps this reference with alliesTower, so each tower object serves both
        /// roles over time.
        /// </summary>
        private TowerController enemyTower;
        /// <summary>
        /// Horizontal distance between the towers, measured once in init. switchStage shifts a
        /// tower by this amount, and the spawn handler uses half of it as the midpoint.
        /// </summary>
        private float mTowerDistanceX;
        private Vector3 mAlliesTowerStartPosition;
        private Vector3 mEnemyTowerStartPosition;
        /// <summary>
        /// World index from GamePlayGroup.onReachWave; spawnNormalEnemy uses it to offset normal
        /// enemy ids.
        /// </summary>
        private int mCurrentWorld;

        //Switch Stage
        private float mSecondsToChangeStage;
        /// <summary>
        /// mSecondsToChangeStage counts down on every frame that is not paused or initializing, and
        /// stops at 0. A value of -1 marks that a reset effect has already fired. float.MaxValue
        /// holds the GAME_WIN/LOST branch short of switchStage. mSecondsToStart and
        /// mSecondsToRetreat time the move to the next stage after a win.
        /// </summary>
        private float mSecondsToStart;
        private float mSecondsToRetreat;

        //In Game Shaking Effect
        private ShakingEffect mShakingEffect;

        private int mCurrentGameMode = GAME_MODE_NORMAL;

        /// <summary>
        /// Defers the jump to the stage's last wave when the enemy tower is hit while a wave delay
        /// is still counting. updateEnemySpawnHandler consumes it.
        /// </summary>
        private bool mSpawnBossWaveNext;
        /// <summary>
        /// Enemies held back for a boss wave. They are left out of the "no enemies left" checks,
        /// and startWave marks them ready instead of spawning a new wave.
        /// </summary>
        private List<GameCharacterController> mPreSpawnBossWaveEnemies;
        /// <summary>
        /// Enemies from the latest WaveData spawn. Their HP feeds the 40% advance test, and
        /// removing one of them lowers the remaining wave HP.
        /// </summary>
        private List<GameCharacterController> mJustSpawnEnemies;

        /// <summary>
        /// Set at the end of refresh; the focus and pause handlers do nothing until it is true.
        /// </summary>
        private bool mInit;

        /// <summary>
        /// Total starting HP of the latest spawn and the amount left after removals. Their ratio
        /// decides the early wave advance.
        /// </summary>
        private BigNumberAlpha mMaxEnemyHpCurrentWave;
        private BigNumberAlpha mCurrentEnemyHpCurrentWave;

        /// <summary>
        /// Raised while refresh runs its own offline gold check, so OnApplicationFocus does not run
        /// a second one at the same time.
        /// </summary>
        private bool mDisableOfflineGoldCheck;
        /// <summary>
        /// Set when a boss spawns; updateCharacterBaseInfo polls for the boss to leave, and
        /// startWave clears the flag.
        /// </summary>
        private bool mCheckingBossDisapper;
        private BigBossManager mBigBossManager;

        /// <summary>
        /// Gold collected from enemies during non-boss waves. A loss may pay out a share of it, and
        /// it is zeroed after every fallen tower and on reset.
        /// </summary>
        private BigNumberAlpha mTotalGoldFromEnemyThisWave;
        /// <summary>
        /// Gold computed by checkStagesCanSkip for skipped stages. checkOfflineGold shows it once
        /// in place of offline gold, then sets it to null.
        /// </summary>
        private BigNumberAlpha mGoldForSkip;

        public static GameManager instance
        {
            get { return mInstance; }
        }

        private int mCurrentStage;

        public int currentStage
        {
            get { return mCurrentStage; }
            set
            {
                // stageChanged runs only on a real change, so repeated startWave calls within one
                // stage do not re-log achievements or events.
                if (mCurrentStage != value)
                {
                    mCurrentStage = value;
                    stageChanged(value);
                }
            }
        }

        /// <summary>
        /// Losses in this session. From stage 10 on, each loss raises the starter pack chance by
        /// 20, up to 100.
        /// </summary>
        private int mLocalLostCount;
        /// <summary>
        /// Stages gained by the last skip check. It is shown on the offline gold panel and zeroed
        /// at the end of checkOfflineGold.
        /// </summary>
        private int mTotalSkipStages;

        #region getter setter

        /// <summary>
        /// Each of these getters goes through the GameData singleton on every access; this class
        /// caches no group.
        /// </summary>
        private GameData mGameData
        {
            get { return GameData.getInstance(); }
        }

        private PlayTrackingGroup mPlayTrackingGroup
        {
            get { return mGameData.playTrackingGroup; }
        }

        private RewardGroup mRewardGroup
        {
            get { return mGameData.rewardGroup; }
        }

        private ObjectiveGroup mObjectiveGroup
        {
            get { return mGameData.objectiveGroup; }
        }

        private GamePlayGroup mGamePlayGroup
        {
            get { return mGameData.getGamePlayGroup(); }
        }

        private TutorialManager mTutorialManager
        {
            get { return TutorialManager.getInstance(); }
        }

        private DateTime? mNow
        {
            get { return RServer.getCurrentTime(); }
        }

        #endregion

        #region public functions

        //------------------------User Code

        private int getCurrentWave()
        {
            return mCurrentWave.getValue();
        }

        /// <summary>
        /// Pushes tower HP to the UI and drives the wave flow. Zero HP ends the round through
        /// onTowerDestroy, and a hit on the enemy tower during a normal wave jumps to the stage's
        /// last wave. The calls from setUpTower pass pGetHit false, so they only refresh the bar.
        /// </summary>
        private void setTowerHp(float pPercentage, GameCharacterType pCharacterType, bool pGetHit)
        {
            getGameScene().gameUI.setTowerHP(pPercentage, pCharacterType == GameCharacterType.ALLIES);
            if (pPercentage <= 0.0f)
            {
                onTowerDestroy(pCharacterType);
            }
            else if (pGetHit && pCharacterType == GameCharacterType.ENEMY && !mIsBossWave)
            {
                // If a wave delay is still counting, the jump is recorded for
                // updateEnemySpawnHandler instead of being started now.
                mSpawnBossWaveNext = mDelayToNextWaveSeconds > 0;
                if (!mSpawnBossWaveNext)
                {
                    // If the next stage starts at wave 21, this starts wave 20.
                    startWave(mStartWaveOfNextStage - 1);
                }
            }
        }

        public List<GameCharacterController> getAliveEnemies()
        {
            return getPoolsManager().getAliveEnemies();
        }

        public List<GameCharacterController> getAliveTroops()
        {
            return getPoolsManager().getAliveTroops();
        }

        private int getTotalEnemiesAlives()
        {
            return getAliveEnemies().Count;
        }

        private int getTotalTroopsAlives()
        {
            return getAliveTroops().Count;
        }

        /// <summary>
        /// Picks the pair of lanes (0,1 or 2,3) holding fewer characters, then the emptier lane in
        /// that pair, with ties broken at random. Counts [2,1,1,1] give pair sums 3 and 2, so pair
        /// 2/3 wins, and its tie of 1 and 1 returns lane 2 or 3 at random.
        /// </summary>
        private int getLaneToSpawn(int[] pQuantityEachLane)
        {
            //ir no pair com menos
            //ir no lane com menos
            int row1 = pQuantityEachLane[2] + pQuantityEachLane[3];
            int row0 = pQuantityEachLane[0] + pQuantityEachLane[1];
            if (row0 < row1)
            {
                return getLaneToSpawnHelper(0, 1, pQuantityEachLane);
            }
            else if (row0 > row1)
            {
                return getLaneToSpawnHelper(2, 3, pQuantityEachLane);
            }
            return MathUtils.randomBoolean() ? getLaneToSpawnHelper(0, 1, pQuantityEachLane) : getLaneToSpawnHelper(2, 3, pQuantityEachLane);
        }

        private int getLaneToSpawnHelper(int pLane1Index, int pLane2Index, int[] pQuantityEachLane)
        {
            if (pQuantityEachLane[pLane1Index] < pQuantityEachLane[pLane2Index])
            {
                return pLane1Index;
            }
            if (pQuantityEachLane[pLane1Index] > pQuantityEachLane[pLane2Index])
            {
                return pLane2Index;
            }
            return MathUtils.randomBoolean() ? pLane1Index : pLane2Index;
        }

        /// <summary>
        /// Returns the centre of the lane's band minus 0.65, which is x + height/2 - 0.65. With 4
        /// lanes of height 1, lane 0 gives -2 + 0.5 - 0.65 = -2.15 and lane 3 gives 0.85.
        /// </summary>
        private float getLanePositionY(int pLane, int pTotalLane, float pBaseLaneHeight)
        {
            var x = (pLane - pTotalLane / 2.0f) * pBaseLaneHeight;
            var top = x + pBaseLaneHeight;
            return (top + x) * 0.5f - 0.65f;
        }

        /// <summary>
        /// For ENEMY this returns enemyTower and otherwise alliesTower; getMyTower uses the reverse
        /// mapping.
        /// </summary>
        public TowerController getOpponentTower(GameCharacterType pCharacterType)
        {
            return pCharacterType == GameCharacterType.ENEMY ? enemyTower : alliesTower;
        }

        public TowerController getMyTower(GameCharacterType pCharacterType)
        {
            return pCharacterType == GameCharacterType.ENEMY ? alliesTower : enemyTower;
        }

        public PoolsManager getPoolsManager()
        {
            return poolsManager;
        }

        /// <summary>
        /// Finds the scene's GameScene on first use when init has not already supplied one.
        /// </summary>
        public GameScene getGameScene()
        {
            if (mGameScene == null)
            {
                mGameScene = FindObjectOfType<GameScene>();
            }
            return mGameScene;
        }

        public List<GameCharacterController> getMySideArmy(GameCharacterType pCharType)
        {
            return pCharType == GameCharacterType.ALLIES ? getAliveTroops() : getAliveEnemies();
        }

        public List<GameCharacterController> getOpponentArmy(GameCharacterType pCharType)
        {
            return pCharType == GameCharacterType.ALLIES ? getAliveEnemies() : getAliveTroops();
        }

        public int getCurrentGameMode()
        {
            return mCurrentGameMode;
        }

        #endregion


        //user code
        private void Awake()
        {
            // Keeps the first instance; a duplicate destroys its own GameObject, so the static
            // instance keeps pointing at the first.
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
        /// On regaining focus, this rechecks offline gold and skippable stages unless refresh is
        /// already doing so. On losing focus after init, it saves the offline-gold timestamp and
        /// the game, then schedules an end-of-day notification while the daily timer runs.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                if (mInit && !mDisableOfflineGoldCheck)
                {
                    checkOfflineGold(true);
                }
                LocalNotification.ClearNotifications();
            }
            else
            {
                if (!mInit) return;
                mPlayTrackingGroup.saveLastTimeCheckingOfflineGold();
                mGameData.saveGame();
                if (mPlayTrackingGroup.getDailyTimerTask().isRunning() && FreeData.enableNotification)
                {
                    // The delay is the day's remaining seconds in milliseconds, so 3600 s becomes
                    // 3,600,000.
                    LocalNotification.SendNotification(1, mPlayTrackingGroup.getRemainSecondsOfDay() * 1000L, "Semi Heroes", Lang.get(328), Color.red, true, true, true, string.Empty, null, "default", new LocalNotification.Action[0]);
                }
            }
        }

        /// <summary>
        /// After init, each pause triggers a garbage collection.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (!mInit) return;
            if (pause)
            {
                Utils.collectGC();
            }
        }

        /// <summary>
        /// Per-frame driver. It reports sign-outs first, then returns early while paused or
        /// initializing, so every timer below freezes in those states.
        /// </summary>
        private void Update()
        {
            var gPlayManager = GPlayManager.getInstance();
            // Every frame without authentication is reported to GamePlayGroup.
            if (gPlayManager != null && !gPlayManager.isAuthenticated())
            {
                mGameData.getGamePlayGroup().onSignedOut();
            }

            if (mGameState == Constants.PAUSED || mGameState == Constants.GAME_INITIALIZING)
            {
                return;
            }

            mGameData.getPowerUpGroup().updatePowerUp();

            // In a big boss fight at speed 1 or below, speed is raised to 3 when hasNoRabit is
            // true, which the code reaches only when the troop list is empty.
            if (mBigBossManager.isEnable())
            {
                if (GameProperties.getInstance().getGameSpeed() <= 1.0f)
                {
                    var troops = getAliveTroops();
                    var troopsCount = troops.Count;
                    var hasNoRabit = troopsCount <= 0;
                    if (!hasNoRabit)
                    {
                        for (var i = 0; i < troopsCount; i++)
                        {
                            if (!(troops[i] is A1Rabbit))
                            {
                                hasNoRabit = false;
                                break;
                            }
                        }
                    }
                    if (hasNoRabit)
                    {
                        GameProperties.getInstance().setGameSpeed(3.0f);
                    }
                }
            }

            // The waiting clock shows only while a big boss fight runs at raised speed.
            UIHelper.setVisible(mGameScene.clockWaiting, mBigBossManager.isEnable() && GameProperties.getInstance().getGameSpeed() > 1.0f);
            poolsManager.updateOnScreenFx(GameProperties.getInstance().getGameSpeed() > 1.0f, cameraFollower.viewCamera.transform.position);
            // This delta comes from GameProperties, so speed changes scale every timer that
            // follows.
            var deltaTime = GameProperties.getInstance().getGameTimeDelta();
            mGameScene.updateInput(deltaTime);

            // Once the countdown is at or below 0, the states below treat the time as up.
            if (mSecondsToChangeStage > 0)
            {
                mSecondsToChangeStage -= deltaTime;
                if (mSecondsToChangeStage <= 0)
                {
                    mSecondsToChangeStage = 0; //to prevent negative number
                }
            }

            mShakingEffect.onManagedUpdate(deltaTime);
            switch (mGameState)
            {
                //game loop
                case Constants.GAME_STARTED:
                    {
                        //framework - update every thing
                        updateCharacterBaseInfo(deltaTime);

                        // Spawning and equip updates stop once either tower is dead, but
                        // characters and the big boss keep updating.
                        bool playing = !alliesTower.getCharacterState().isDead() && !enemyTower.getCharacterState().isDead();
                        if (playing)
                        {
                            // In big boss mode no waves spawn here; BigBossManager runs the fight.
                            if (!mBigBossManager.isEnable())
                                updateEnemySpawnHandler(deltaTime);
                            mAlliesEquipManager.update(deltaTime);
                        }
                        mBigBossManager.onManagedUpdate(deltaTime);
                        break;
                    }
                //switch stage - retreat handler
                case Constants.GAME_LOST:
                // After a tower falls, this branch first waits for mSecondsToChangeStage and calls
                // switchStage. After a win, switchStage sets mSecondsToStart, and this branch then
                // lets enemies retreat for mSecondsToRetreat, moves the camera for
                // mSecondsToStart, and starts the next stage's first wave.
                case Constants.GAME_WIN:
                    {
                        if (mSecondsToStart > 0)
                        {
                            mSecondsToRetreat -= deltaTime;
                            if (mSecondsToRetreat <= 0)
                            {
                                var gameWon = mGameState == Constants.GAME_WIN;
                                if (gameWon)
                                {
                                    // Once the retreat time is over, leftover enemies are freed
                                    // every frame until the next stage starts.
                                    getPoolsManager().freeAllEnemies();
                                }
                                mSecondsToStart -= deltaTime;
                                cameraFollower.updateCameraMovingAnimation(deltaTime);
                                if (mSecondsToStart <= 0 && gameWon)
                                {
                                    // Frees every pooled character and refills the allies before
                                    // the new stage's first wave, so both sides start fresh.
                                    getPoolsManager().freeAll();
                                    mAlliesEquipManager.fullSpawn(); //pre spawn
                                    mGameScene.gameUI.freeTextEffects();
                                    startWave(mStartWaveOfNextStage);
                                    setGameState(Constants.GAME_STARTED);
                                }
                            }
                        }
                        else if (mSecondsToChangeStage <= 0)
                        {
                            switchStage(mGameState == Constants.GAME_WIN);
                        }
                        break;
                    }

                // Each of the three reset states waits for the timer to reach 0, then sets it to
                // -1 so the effect and sound fire once. The callback runs when the reset effect
                // finishes.
                case Constants.PRESTIGING:
                    {
                        if (mSecondsToChangeStage <= 0 && mSecondsToChangeStage > -1)
                        {
                            mSecondsToChangeStage = -1;
                            SuperUI.instance.playResetFX(prestigeComplete);
                            SoundManager.PlayUISFX(SoundsCollection.KEY.go_home);
                        }
                        break;
                    }
                case Constants.ROLLBACKING:
                    {
                        if (mSecondsToChangeStage <= 0 && mSecondsToChangeStage > -1)
                        {
                            mSecondsToChangeStage = -1;
                            SuperUI.instance.playResetFX(rollbackComplete);
                            SoundManager.PlayUISFX(SoundsCollection.KEY.go_home);
                        }
                        break;
                    }
                case Constants.CHALLENING:
                    {
                        if (mSecondsToChangeStage <= 0 && mSecondsToChangeStage > -1)
                        {
                            mSecondsToChangeStage = -1;
                            SuperUI.instance.playResetFX(continueLastWave);
                            SoundManager.PlayUISFX(SoundsCollection.KEY.go_home);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Removes the three event listeners added in init.
        /// </summary>
        void OnDestroy()
        {
            RGame.removeListener<EndOfDayEvent>(onEndOfDay);
            RGame.removeListener<PurchasedChestEvent>(onPurchasedChest);
            RGame.removeListener<PurchasedShopItemEvent>(onPurchasedShopItem);
        }

        /// <summary>
        /// Logs the check-in day count and the stage when the app quits.
        /// </summary>
        void OnApplicationQuit()
        {
            var day = mGameData.playTrackingGroup.dailyCheckinCount;
            var data = string.Format("day: {0}, stage: {1}", day, currentStage);
            RFirebaseManager.LogEvent("quit_game", "quit_game_data", data);
        }

        /// <summary>
        /// The setup order matters. The wave counter comes before the stage, pools before the
        /// towers that use the pools' parent, and towers before their measured distance and the
        /// camera. Lanes and the equip manager must exist before refresh, which calls resetGame.
        /// </summary>
        public void init(GameScene pGameScene)
        {
            mGameScene = pGameScene;

            mCurrentGameMode = GAME_MODE_NORMAL;
            mBigBossManager = new BigBossManager(mGameScene);

            RGame.addListener<EndOfDayEvent>(onEndOfDay);
            RGame.addListener<PurchasedChestEvent>(onPurchasedChest);
            RGame.addListener<PurchasedShopItemEvent>(onPurchasedShopItem);

            // currentStage is set through the property, so stageChanged runs when the computed
            // stage differs from 0.
            mCurrentWave = ProtectedInteger.create();
            currentStage = LogicGeneral.calcStage(mCurrentWave.getValue());

            mPreSpawnBossWaveEnemies = new List<GameCharacterController>();
            mJustSpawnEnemies = new List<GameCharacterController>();
            getPoolsManager().createPools(this);

            // A preloaded tower is reused when one exists, otherwise one is instantiated from the
            // prefab. Either way the towers end up at local (-8.5, -1) and (20.3, -1) under the
            // battle view's parent.
            if (PreloadManager.instance.getTower(true) == null)
            {
                alliesTower = UIHelper.instantiate(getPoolsManager().prefabCollection.towerPrefab, getPoolsManager().battleView.parent);
                alliesTower.transform.localPosition = new Vector3(-8.5f, -1.0f);
                alliesTower.name = "alliesTower";
            }
            else
            {
                alliesTower = PreloadManager.instance.getTower(true);
                alliesTower.transform.SetParent(getPoolsManager().battleView.parent);
                alliesTower.transform.localPosition = new Vector3(-8.5f, -1.0f);
            }

            if (PreloadManager.instance.getTower(false) == null)
            {
                enemyTower = UIHelper.instantiate(getPoolsManager().prefabCollection.towerPrefab, getPoolsManager().battleView.parent);
                enemyTower.transform.localPosition = new Vector3(20.30f, -1.0f);
                enemyTower.name = "enemyTower";
            }
            else
            {
                enemyTower = PreloadManager.instance.getTower(false);
                enemyTower.transform.SetParent(getPoolsManager().battleView.parent);
                enemyTower.transform.localPosition = new Vector3(20.30f, -1.0f);
            }

            alliesTower.onCreate(this, alliesTower.GetComponent<GameCharacterInfo>()).setCharacterType(GameCharacterType.ALLIES);
            enemyTower.onCreate(this, enemyTower.GetComponent<GameCharacterInfo>()).setCharacterType(GameCharacterType.ENEMY);

            // These are world positions; resetGame restores them after switchStage has moved the
            // towers.
            mAlliesTowerStartPosition = alliesTower.transform.position;
            mEnemyTowerStartPosition = enemyTower.transform.position;
            // With the local positions above and an unscaled parent, the distance is 20.3 - (-8.5)
            // = 28.8.
            mTowerDistanceX = mEnemyTowerStartPosition.x - mAlliesTowerStartPosition.x;

            mAlliesEquipManager = new AlliesEquipManager(this, 5);
            // Four lanes; getLaneToSpawn indexes 0 to 3 directly, so these arrays must keep length
            // 4.
            mAlliesEachLane = new int[4];
            mEnemiesEachLane = new int[4];

            cameraFollower.setUp(alliesTower.transform, enemyTower.transform);
            mShakingEffect = ShakingEffect.create(cameraFollower.viewCamera.transform);
            refresh();
        }

        /// <summary>
        /// Called at the end of init. It places the game at the right wave and runs new-day checks.
        /// It then settles either an unclaimed boss fight reward or offline gold, posts the high
        /// score and sends retention events, and finally marks init as done.
        /// </summary>
        public void refresh()
        {
            checkStagesCanSkip();
            mPlayTrackingGroup.checkNewDay();
            // Blocks the focus handler's offline gold check while this one runs.
            mDisableOfflineGoldCheck = true;
            BossFightInfo bossFight = mGameData.getBossFightManager().getUnclaimReward();
            // An unclaimed boss fight reward takes priority, and the offline gold check is skipped
            // this time.
            if (bossFight != null)
            {
                mGameData.getBossFightManager().setCurrentBossFight(bossFight);
                MenuUI.instance.showTimeOutScene(false, false, true);
            }
            else
            {
                checkOfflineGold();
            }
            mDisableOfflineGoldCheck = false;
            mGameData.shopItemsGroup.checkPromotion();

            checkAndPostScore(mGameData.getGamePlayGroup().highestStage);

            var playtrackingGroup = mGameData.playTrackingGroup;
            // The flags store LogEvent's result, so an event that returns false is tried again at
            // a later refresh. The 7-day check runs only once the 3-day flag is set, because a
            // count of 7 or more also meets the first condition.
            if (playtrackingGroup.dailyCheckinCount >= 3 && !playtrackingGroup.sent3DayRetention)
            {
                playtrackingGroup.sent3DayRetention = RFirebaseManager.LogEvent("day_3_retention", false, true);
            }
            else if (playtrackingGroup.dailyCheckinCount >= 7 && !playtrackingGroup.sent7DayRetention)
            {
                playtrackingGroup.sent7DayRetention = RFirebaseManager.LogEvent("day_7_retention", false, true);
            }

            mInit = true;
        }

        #region update

        /// <summary>
        /// Updates pooled characters and points the camera at the farthest ally. It ends the
        /// camera's free transition once the allies tower is in range, and watches whether a
        /// tracked boss has left the field.
        /// </summary>
        private void updateCharacterBaseInfo(float pSecondsElapsed)
        {
            getPoolsManager().onManagedUpdate(pSecondsElapsed);

            GameCharacterController playAllies = getPoolsManager().getFarestAllies();
            cameraFollower.setFollowTarget(playAllies != null ? playAllies.transform : null);
            cameraFollower.onManagedUpdate(pSecondsElapsed);
            if (cameraFollower.isFreeTransition() && cameraFollower.isInLegalRange(alliesTower.transform))
            {
                cameraFollower.setFreeTransition(false);
            }
            if (mCheckingBossDisapper)
            {
                var hasBoss = false;
                var enemies = getPoolsManager().getAliveEnemies();
                // Walks the alive enemies backwards and stops at the first boss.
                for (var i = enemies.Count; i-- > 0;)
                {
                    var enemy = enemies[i];
                    if (enemy.getData().isBoss())
                    {
                        hasBoss = true;
                        break;
                    }
                }
                // With no boss left, SoundManager is told and polling stops until the next boss
                // spawns.
                if (hasBoss == false)
                {
                    SoundManager.getInstance().onBossDisappear(true);
                    mCheckingBossDisapper = false;
                }
            }
        }

        /// <summary>
        /// Decides when the next wave starts. A wave ends when no enemies remain apart from
        /// pre-spawned boss enemies, or, in a normal wave with the view near the enemy tower, when
        /// it is down to 40% HP. A boss wave then adds one enemy, a near-tower trigger jumps to the
        /// stage's last wave, and otherwise the next wave starts, possibly skipping ahead.
        /// </summary>
        private void updateEnemySpawnHandler(float pSecondsElapsed)
        {
            if (mDelayToNextWaveSeconds > 0)
            {
                mDelayToNextWaveSeconds -= pSecondsElapsed;
                if (mDelayToNextWaveSeconds <= 0)
                {
                    mDelayToNextWaveSeconds = 0;
                }
            }

            var enemiesAlive = getTotalEnemiesAlives();
            var delayToSpawnNextWave = false;

            var opponent = getPoolsManager().getFarestAllies();
            if (opponent != null && opponent.isInsideGameView())
            {
                // Right edge of the camera view in world x.
                var gameViewRight = cameraFollower.viewCamera.transform.position.x + UIHelper.getCameraSize(cameraFollower.viewCamera).x * 0.5f;

                // The early advance is considered only when the view's right edge is within 6
                // units of the enemy tower.
                delayToSpawnNextWave = !mIsBossWave && (gameViewRight >= enemyTower.transform.position.x - 6.0f);
                if (delayToSpawnNextWave)
                {
                    // Matches when no enemies remain other than pre-spawned boss enemies.
                    var matched = enemiesAlive <= 0 || !(enemiesAlive - mPreSpawnBossWaveEnemies.Count > 0);
                    if (!matched)
                    {
                        if (mJustSpawnEnemies.Count == 1)
                        {
                            // A lone spawned enemy counts as beaten at 40% HP or less.
                            matched = mJustSpawnEnemies[0].getHealthController().getHpPercentage() <= 0.4f;
                        }
                        else
                        {
                            // Matches when current*10/max is at most 4, meaning 40% or less
                            // remains. With max 1000, current 400 gives 4 and advances, while 500
                            // gives 5 and waits.
                            matched = (mCurrentEnemyHpCurrentWave * 10 / mMaxEnemyHpCurrentWave).CompareTo(4) <= 0;
                        }
                    }
                    delayToSpawnNextWave = matched;
                }
            }

            if (enemiesAlive <= 0 || enemiesAlive - mPreSpawnBossWaveEnemies.Count <= 0 || delayToSpawnNextWave)
            {
                if (mDelayToNextWaveSeconds <= 0)
                {
                    if (mIsBossWave)
                    {

                        if (opponent != null)
                        {
                            // In a boss wave, enemy id 1 keeps spawning while the farthest ally is
                            // short of the midpoint between the towers. Once the ally passes it,
                            // spawning stops.
                            var farestAllyAlreadyPassTower = opponent.transform.position.x >= alliesTower.transform.position.x + mTowerDistanceX * 0.5f;
                            if (farestAllyAlreadyPassTower == false)
                            {
                                spawnEnemy(1);
                            }
                        }
                    }
                    else
                    {
                        if (delayToSpawnNextWave)
                        {
                            // The near-tower trigger jumps straight to the stage's last wave.
                            startWave(mStartWaveOfNextStage - 1);
                            mDelayToNextWaveSeconds = DELAY_NEXT_ENEMY_WAVE;
                        }
                        else
                        {
                            if (mSpawnBossWaveNext)
                            {
                                mSpawnBossWaveNext = false;
                                startWave(mStartWaveOfNextStage - 1);
                            }
                            else
                            {
                                // A positive ALLIES_IGNORE_BOSS attribute gives a percentage
                                // chance per step to push nextWave further ahead.
                                var nextWave = this.getCurrentWave() + 1;
                                var isBossWave = LogicGeneral.isMiniBossOrBossWave(nextWave);
                                if (!isBossWave)
                                {
                                    var gameData = mGameData;
                                    var addition = gameData.getArtifactGroup().getAlliesArtifactBonus().getAttribute((int)Constants.Artifact.Attribute.ALLIES_IGNORE_BOSS);
                                    if (addition > 0.0f)
                                    {
                                        var one = BigNumberAlpha.Create(0);
                                        var alliesPower = BigNumberAlpha.Create(0);
                                        var alliesGroup = gameData.getAlliesGroup();
                                        var teamMembers = alliesGroup.getTeamMembers();
                                        LogicGeneral.calcAlliesPower(teamMembers, out alliesPower, out one);

                                        var count = 0;
                                        // Each successful roll advances one wave while
                                        // calcAlliesPower's second output is above
                                        // BigNumberAlpha.One. The loop ends on a failed roll, when
                                        // that output is not above One, on reaching a mini-boss or
                                        // boss wave (which is then started), or after 101
                                        // advances.
                                        while (!isBossWave)
                                        {
                                            if (MathUtils.randomChance(addition, 100.0f))
                                            {
                                                var two = BigNumberAlpha.One;
                                                BigNumberAlpha hp;
                                                BigNumberAlpha attack;
                                                BigNumberAlpha range;
                                                BigNumberAlpha power;
                                                LogicGeneral.calcEnemiesPower(gameData, nextWave, out hp, out attack, out range, out power, true);
                                                if (one.CompareTo(two) > 0)
                                                {
                                                    nextWave++;
                                                    isBossWave = LogicGeneral.isMiniBossOrBossWave(nextWave);
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                break;
                                            }
                                            count += 1;
                                            if (count > 100)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                                startWave(nextWave);
                            }
                            mDelayToNextWaveSeconds = DELAY_NEXT_ENEMY_WAVE;
                        }
                    }
                }
            }
        }

        #endregion

        #region game state

        public bool isGameRunning()
        {
            return isGameState(Constants.GAME_STARTED);
        }

        public bool isGameState(int pGameState)
        {
            return mGameState == pGameState;
        }

        /// <summary>
        /// Leaving PAUSED here first calls pauseGame(false), which restores the pre-pause time
        /// scale; the new state then replaces the restored one.
        /// </summary>
        public void setGameState(int pState)
        {
            if (pState != mGameState)
            {
                if (mGameState == Constants.PAUSED)
                {
                    pauseGame(false);
                }
                mGameState = pState;
            }
        }

        #endregion

        #region game functions

        /// <summary>
        /// Rebuilds the battlefield at wave pToWave. It switches the UI for big boss mode, frees
        /// all characters, sets melee range for the boss and returns the towers to their start
        /// points. It then resets towers, camera, lanes, equipment and wave gold before starting
        /// the wave in GAME_STARTED.
        /// </summary>
        public void resetGame(int pToWave)
        {
            mSpawnBossWaveNext = false;
            var isBigBoss = mBigBossManager.isEnable();
            UIHelper.setVisible(mGameScene.alliesTowerHpHub, !isBigBoss);
            UIHelper.setVisible(mGameScene.enemiesTowerHpHub, !isBigBoss);
            UIHelper.setVisible(mGameScene.waveStateProgess, !isBigBoss);
            UIHelper.setVisible(mGameScene.bigBossHpHub, isBigBoss);

            getPoolsManager().freeAll();
            mJustSpawnEnemies.Clear();
            mPreSpawnBossWaveEnemies.Clear();

            mGameScene.gameUI.freeTextEffects();

            var group = mGameData.getAlliesGroup();
            var total = group.getTotalUnit();
            for (var i = 0; i < total; i++)
            {
                var characterData = group.getUnitByIndex(i);
                var attackDatas = characterData.getAttackAbility();
                for (int j = attackDatas.Count, k = 0; k < j; k++)
                {
                    var attackData = attackDatas[k];
                    if (attackData.isMelee())
                    {
                        // Melee attacks get the boss's range reduction in big boss mode and 0
                        // otherwise, so a normal game undoes an earlier boss setting.
                        attackData.setRangeAddition(isBigBoss ? mBigBossManager.getBossInfo().getCharacterData().getRangeRedution() : 0);
                    }
                }
            }

            // Positions are restored by role. After an odd number of switchStage swaps, the two
            // objects have traded roles.
            alliesTower.transform.position = mAlliesTowerStartPosition;
            enemyTower.transform.position = mEnemyTowerStartPosition;
            // Runs before setUpTower reads the tower data from GameData.
            updateEnemyAndTowerLevel(pToWave);
            setUpTower();

            cameraFollower.setFreeTransition(!isBigBoss);
            cameraFollower.setUp(alliesTower.transform, enemyTower.transform);
            if (isBigBoss)
            {
                // Big boss mode pins the camera range to zero.
                cameraFollower.setCameraRange(Vector2.zero);
            }
            cameraFollower.moveToStartPosition();

            // Lane counters start from zero for the new round.
            for (var i = 0; i < mAlliesEachLane.Length; i++)
            {
                mAlliesEachLane[i] = 0;
                mEnemiesEachLane[i] = 0;
            }

            mDelayToNextWaveSeconds = DELAY_NEXT_ENEMY_WAVE;

            // Re-equips allies from saved or cheat data, then runs one zero-time update of the
            // equip manager.
            refreshEquip(true);
            mAlliesEquipManager.update(0.0f);

            mTotalGoldFromEnemyThisWave = BigNumberAlpha.Create(0);
            // Waves start at 1, so a target of 0 or below becomes wave 1.
            startWave(MathUtils.max(1, pToWave));
            setGameState(Constants.GAME_STARTED);
        }

        /// <summary>
        /// Resets both towers' data, state and idle pose, and hooks their HP listeners to
        /// setTowerHp. It fills both HP bars and hides and disables the towers in big boss mode. It
        /// also zeroes the wave delay and the deferred jump.
        /// </summary>
        private void setUpTower()
        {
            mDelayToNextWaveSeconds = 0;
            mSpawnBossWaveNext = false;
            alliesTower.onItemObtain();
            alliesTower.setCharacterType(GameCharacterType.ALLIES)
                .setStandingPosition(alliesTower.transform.position)
                .setData(mGameData.getAlliesTower(), true, true).setInsideGameView(true)
                .startGame()
                .setToIdle();
            enemyTower.onItemObtain();
            enemyTower.setCharacterType(GameCharacterType.ENEMY)
                .setStandingPosition(enemyTower.transform.position)
                .setData(mGameData.getEnemyTower(), true, true)
                .setInsideGameView(true)
                .startGame()
                .setToIdle();

            alliesTower.setHpUpdateListener(updateAlliesTowerHp);
            enemyTower.setHpUpdateListener(updateEnemyTowerHp);
            setTowerHp(1.0f, GameCharacterType.ALLIES, false);
            setTowerHp(1.0f, GameCharacterType.ENEMY, false);

            var towerVisible = !mBigBossManager.isEnable();
            UIHelper.setVisible(alliesTower, towerVisible);
            UIHelper.setVisible(enemyTower, towerVisible);
            if (!towerVisible)
            {
                alliesTower.setCharacterReady(false);
                enemyTower.setCharacterReady(false);
            }
        }

        /// <summary>
        /// Spawns a WaveData into mJustSpawnEnemies, then sums their HP as the wave's maximum and
        /// starts boss tracking at the first boss found.
        /// </summary>
        private void spawnEnemy(WaveData pWaveData)
        {
            var waveData = pWaveData;
            if (CHEAT_ENEMY_WAVE != null)
            {
                waveData = CHEAT_ENEMY_WAVE;
            }
            waveData.spawn(this, mJustSpawnEnemies);

            // The maximum is rebuilt from zero for each spawn, and the current wave HP is set to
            // it.
            mMaxEnemyHpCurrentWave = new BigNumberAlpha();
            var hasBoss = false;
            for (var i = 0; i < mJustSpawnEnemies.Count; i++)
            {
                var gameCharacterController = mJustSpawnEnemies[i];
                mMaxEnemyHpCurrentWave.Add(gameCharacterController.getData().getHp());
                mCurrentEnemyHpCurrentWave = mMaxEnemyHpCurrentWave;
                // The warning, the sound and the tracking of the boss leaving start only for the
                // first boss.
                if (gameCharacterController.getData().isBoss() && !hasBoss)
                {
                    getPoolsManager().showBossWarning();
                    hasBoss = true;
                    SoundManager.getInstance().onBossApprear();
                    mCheckingBossDisapper = true;
                }
            }
        }

        /// <summary>
        /// Shifts the id by five per world and wraps at 25, so id 2 in world 3 uses (2 + 15) % 25 =
        /// 17. If the group has no data for the shifted id, the original id's data goes onto the
        /// object pooled for the shifted id.
        /// </summary>
        private GameCharacterController spawnNormalEnemy(int pEnemyId)
        {
            int clusterOffset = 5;
            int totalCluster = 25;//5 world (world *5)
            int usingEnemyId = (pEnemyId + mCurrentWorld * clusterOffset) % (totalCluster);
            var gameCharacterController = getPoolsManager().obtainEnemy(usingEnemyId);
            var enemiesGroup = mGameData.getEnemyGroup();
            var data = enemiesGroup.getUnitById(usingEnemyId);
            if (data == null)
            {
                data = enemiesGroup.getUnitById(pEnemyId);
            }
            gameCharacterController.setData(data, true, true);
            return gameCharacterController;
        }

        /// <summary>
        /// Ignores pEnemyId and spawns the current boss fight's character. It restores the saved
        /// remaining HP when that text is not empty, then registers the boss with BigBossManager.
        /// </summary>
        private GameCharacterController spawnBossEnemy(int pEnemyId)//pEnemyId is nor using, no need
        {
            var bossInFight = mGameData.getBossFightManager().getCurrentBossFight();
            var gameCharacterController = getPoolsManager().obtainBossEnemy(bossInFight.getCharacterData().getId());
            bossInFight.refreshBossData();
            var remainBossHpText = bossInFight.getRemainBossHp();
            var remainBossHp = remainBossHpText.Length > 0 ? new BigNumberAlpha(remainBossHpText) : null;
            gameCharacterController.setData(bossInFight.getCharacterData(), true, true);
            if (remainBossHp != null)
            {
                gameCharacterController.getHealthController().setHp(remainBossHp);
            }
            mBigBossManager.setBoss(gameCharacterController);
            return gameCharacterController;
        }

        /// <summary>
        /// A negative id spawns nothing and returns null. Otherwise the enemy goes into the
        /// emptiest lane just right of the view or the enemy tower, and walks toward a point 4
        /// units left of the allies tower.
        /// </summary>
        public GameCharacterController spawnEnemy(int pEnemyId)
        {
            if (pEnemyId < 0)
            {
                return null;
            }
            var gameCharacterController = mBigBossManager.isEnable() ? spawnBossEnemy(pEnemyId) : spawnNormalEnemy(pEnemyId);
            var laneToSpawn = getLaneToSpawn(mEnemiesEachLane);
            var gameViewSize = UIHelper.getCameraSize(cameraFollower.viewCamera);
            var gameViewRight = cameraFollower.viewCamera.transform.position.x + gameViewSize.x * 0.5f;
            var hasAllyInsideGameView = false;
            var enemyTowerMinX = enemyTower.transform.position.x;
            // Ally visibility matters only while the enemy tower is off-screen to the right.
            if (gameViewRight < enemyTowerMinX)
            {
                var alliesAlive = getAliveTroops();
                for (int i = alliesAlive.Count, j = 0; j < i; j++)
                {
                    var gameCharacterController1 = alliesAlive[j];
                    if (gameCharacterController1.isInsideGameView())
                    {
                        hasAllyInsideGameView = true;
                        break;
                    }
                }
            }
            // The base x is the enemy tower when its x is left of the view's right edge. Otherwise
            // it is the right edge if an ally is in view, or else allies tower x - 3 plus the view
            // width. A random 2.5 to 7 is then added, so a view width of 18 with the tower at 0
            // gives 17.5 to 22.
            if (gameViewRight > enemyTowerMinX)
            {
                gameViewRight = enemyTowerMinX;
            }
            else if (!hasAllyInsideGameView)
            {
                gameViewRight = alliesTower.transform.position.x - 3.0f + gameViewSize.x;
            }
            var standPoint = new Vector3(gameViewRight + MathUtils.random(2.5f, 7.0f), getLanePositionY(laneToSpawn, mEnemiesEachLane.Length, 1.0f));
            if (mBigBossManager.isEnable())
            {
                // The big boss spawns at a fixed point regardless of lane.
                standPoint = new Vector3(0, 1, 0);
            }
            gameCharacterController.transform.position = standPoint;
            gameCharacterController.setLane(laneToSpawn);
            // Counted here; onEnemyRemovedFromList decrements it.
            mEnemiesEachLane[laneToSpawn]++;
            gameCharacterController.setStandingPosition(new Vector3(alliesTower.transform.position.x - 4.0f, standPoint.y, standPoint.z)).startGame();
            if (mBigBossManager.isEnable())
            {
                var bigBossController = gameCharacterController as BigBossController;
                if (bigBossController != null)
                {
                    bigBossController.animationAtStart();
                }
                else
                {
                    gameCharacterController.setToIdle();
                }
            }
            RGame.raiseEvent(new GameCharacterSpawn(gameCharacterController));
            return gameCharacterController;
        }

        /// <summary>
        /// Takes an ally from the pool and sets it up from the slot, then tells the equip manager.
        /// It goes into the emptiest lane, starts 2.5 to 7 units behind the allies tower and walks
        /// to a standing point past the enemy tower.
        /// </summary>
        public GameCharacterController spawnAllies(AlliesEquipSlot pSlot)
        {
            var pAllies = pSlot.getData();
            GameCharacterController gameCharacterController = getPoolsManager().obtainAllies(pAllies.getId());
            gameCharacterController.setData(pAllies, true, true);
            gameCharacterController.setSkin(pAllies.getCurrentSkinName());

            onAlliesQuantityChanged(gameCharacterController, true);

            int laneToSpawn = getLaneToSpawn(mAlliesEachLane);
            gameCharacterController.setLane(laneToSpawn);
            mAlliesEachLane[laneToSpawn]++;

            var standPoint = createStandingPosition(pAllies, gameCharacterController.getLane());
            gameCharacterController.transform.position = new Vector3(alliesTower.transform.position.x - MathUtils.random(2.5f, 7.0f), standPoint.y, standPoint.z);
            gameCharacterController.setStandingPosition(standPoint).startGame();

            mGameScene.onAlliesSpawn(pSlot, gameCharacterController);
            RGame.raiseEvent(new GameCharacterSpawn(gameCharacterController));
            return gameCharacterController;
        }


        /// <summary>
        /// When an ally is removed, an ALLIES_REFRESH_STILL_SPAWN percentage chance resets that
        /// slot's spawn cooldown; a value of 25 gives one chance in four.
        /// </summary>
        private void onAlliesQuantityChanged(GameCharacterController pTroop, bool pAdd)
        {
            mAlliesEquipManager.onAlliesQuantityChanged(pTroop, pAdd);
            if (!pAdd)
            {
                var buffData = mGameData.getArtifactGroup().getAlliesArtifactBonus();
                float addition = buffData.getAttribute((int)Constants.Artifact.Attribute.ALLIES_REFRESH_STILL_SPAWN);
                if (MathUtils.randomChance(addition, 100.0f))
                {
                    mAlliesEquipManager.resetSpawnCooldown(pTroop);
                }
            }
        }

        /// <summary>
        /// Draws a 0.05-wide debug line from pFrom to pTo + pDeviation, which destroys itself after
        /// 0.5 s.
        /// </summary>
        public static void testFireBullet(string pName, Vector3 pFrom, Vector3 pTo, Color pColor, Vector3 pDeviation)
        {
            GameObject o = new GameObject(pName + "_bullet");
            LineRenderer fireBullet = o.AddComponent<LineRenderer>();
            fireBullet.startWidth = 0.05f;
            fireBullet.endWidth = 0.05f;
            fireBullet.positionCount = 2;
            fireBullet.material = new Material(Shader.Find("Particles/Additive"));
            fireBullet.startColor = pColor;
            fireBullet.endColor = pColor;
            fireBullet.SetPositions(new[] { pFrom, pTo + pDeviation });
            Destroy(fireBullet.gameObject, 0.5f);
        }

        #endregion

        #region callbacks

        /// <summary>
        /// Frees the ally's lane slot and passes the removal to the equip logic.
        /// </summary>
        public void onAlliesRemovedFromList(GameCharacterController pAllies)
        {
            mAlliesEachLane[pAllies.getLane()]--;
            onAlliesQuantityChanged(pAllies, false);
        }

        /// <summary>
        /// Only enemies from the latest spawn lower the wave's remaining HP. The amount removed is
        /// each unit's data HP, not its current HP.
        /// </summary>
        public void onEnemyRemovedFromList(GameCharacterController pEnemy)
        {
            mEnemiesEachLane[pEnemy.getLane()]--;
            if (mJustSpawnEnemies.Contains(pEnemy))
            {
                mCurrentEnemyHpCurrentWave = mCurrentEnemyHpCurrentWave - pEnemy.getData().getHp();
            }
        }

        #endregion

        #region ally & enemy 

        /// <summary>
        /// With pNewGame, every slot is equipped from saved data. Otherwise the upgrade buttons are
        /// reordered to the saved order, and only ids that have no slot yet are equipped.
        /// </summary>
        public void refreshEquip(bool pNewGame)
        {
            if (CHEAT_ALLIES_WAVE != null)
            {
                int index = 0;
                // Each pair is read as allies id at the even index and quantity at the odd index.
                // Pairs with zero quantity are skipped, and slots fill in order up to
                // getMaxAlliesType.
                for (int i = 0; i < CHEAT_ALLIES_WAVE.Length; i += 2)
                {
                    int quantity = CHEAT_ALLIES_WAVE[i + 1];
                    if (quantity > 0 && index < mAlliesEquipManager.getMaxAlliesType())
                    {
                        equipAllies(CHEAT_ALLIES_WAVE[i], index, pNewGame, quantity);
                        index++;
                    }
                }
            }
            else
            {
                var gamplayGroup = mGamePlayGroup;
                IntArrayString equippedAllies = gamplayGroup.getEquippedAllies();
                if (pNewGame)
                {
                    for (int i = 0; i < mAlliesEquipManager.getMaxAlliesType(); i++)
                    {
                        equipAllies(equippedAllies.getValueAt(i), i, pNewGame, -1);
                    }
                }
                else
                {
                    //Update Allies Order
                    for (int i = 0; i < mAlliesEquipManager.getMaxAlliesType(); i++)
                    {
                        int alliesId = equippedAllies.getValueAt(i);
                        if (alliesId >= 0)
                        {
                            var equipSlot = mAlliesEquipManager.getSlotForId(alliesId);
                            if (equipSlot != null && equipSlot.getSlotIndex() != i)
                            {
                                // Moves the button of the slot holding this id to sibling position
                                // i.
                                mGameScene.mUpgradeAlliesButtons[equipSlot.getSlotIndex()].transform.SetSiblingIndex(i);
                            }
                        }
                    }
                    for (int i = 0; i < mAlliesEquipManager.getMaxAlliesType(); i++)
                    {
                        int alliesId = equippedAllies.getValueAt(i);
                        if (alliesId >= 0)
                        {
                            var equipSlot = mAlliesEquipManager.getSlotForId(alliesId);
                            if (equipSlot == null)
                            {
                                // The new ally takes the sibling index of button i, which after
                                // the reorder may differ from i.
                                var index = mGameScene.mUpgradeAlliesButtons[i].transform.GetSiblingIndex();
                                equipAllies(alliesId, index, pNewGame, -1);
                            }
                        }
                    }
                }
            }
        }

        private void equipAllies(int pAlliesId, int pSlotIndex, bool pNewGame, int pQuantity)
        {
            CharacterData alliesData = mGameData.getAlliesGroup().getUnitById(pAlliesId);
            mGameScene.onAlliesEquipped(pSlotIndex, alliesData);
            mAlliesEquipManager.equipAllies(pSlotIndex, alliesData, pNewGame, pQuantity);
        }

        public void refreshCharacterInfo(CharacterData pData)
        {
            mGameScene.refreshCharacterInfo(pData);
        }

        /// <summary>
        /// Allies head for a point 5 units past the enemy tower at their lane's y; null data gives
        /// Vector3.zero.
        /// </summary>
        public Vector3 createStandingPosition(CharacterData pAllies, int pLaneToSpawn)
        {
            if (pAllies != null)
            {
                float y = getLanePositionY(pLaneToSpawn, mAlliesEachLane.Length, 1.0f);
                Vector3 standingPosition = new Vector2(enemyTower.transform.position.x + 5.0f, y);
                standingPosition.Set(standingPosition.x, standingPosition.y, 0);
                return standingPosition;
            }
            return Vector3.zero;
        }
        #endregion

        #region tower managing

        private void updateAlliesTowerHp(float pPercentage, bool pGetHit)
        {
            setTowerHp(pPercentage, GameCharacterType.ALLIES, pGetHit);
        }

        private void updateEnemyTowerHp(float pPercentage, bool pGetHit)
        {
            setTowerHp(pPercentage, GameCharacterType.ENEMY, pGetHit);
        }

        /// <summary>
        /// Sets the wave and stage, and saves the wave in normal mode. It stores the stage
        /// boundaries and boss flag and updates the UI, levels and background. It then either
        /// releases the pre-spawned boss enemies or spawns the wave's enemies.
        /// </summary>
        private void startWave(int pWave)
        {
            SoundManager.getInstance().onStartNewWave();
            mCheckingBossDisapper = false;
            mCurrentWave.setValue(pWave);
            currentStage = LogicGeneral.calcStage(mCurrentWave.getValue());
            if (mCurrentGameMode == GAME_MODE_NORMAL)
            {
                mGamePlayGroup.setCurrentWave(mCurrentWave.getValue());
            }
            var currentWave = mCurrentWave.getValue();
            // The result holds the first waves of the previous, current and next stages in x, y
            // and z.
            var outData = LogicGeneral.calcStartWaveStage(currentWave);
            mStartWaveOfPreStage = (int)outData.x;
            mStartWaveOfCurrentStage = (int)outData.y;
            mStartWaveOfNextStage = (int)outData.z;
            mIsBossWave = LogicGeneral.isBossWave(currentWave, mStartWaveOfNextStage);
            if (DebugManager.instance != null)
            {
                DebugManager.instance.updateWaveInfo(ralderix.Utils.formatString("wave boss {0}", mIsBossWave));
            }
            mGameScene.updateCurrentWaveWave(currentStage, LogicGeneral.calcStageProgress(currentWave, mStartWaveOfCurrentStage, mStartWaveOfNextStage));
            updateEnemyAndTowerLevel(currentWave);
            var gameBgResult = mGamePlayGroup.onReachWave(currentWave);
            mCurrentWorld = (int)gameBgResult.x; //loop
            // In big boss mode, the boss background overrides the world's background.
            var gameBgId = mBigBossManager.isEnable() ? mBigBossManager.getBackgroundId() : (int)gameBgResult.y;
            gameBgManager.setCurrentBackground(gameBgId, mCurrentGameMode);
            SuperUI.instance.introManager.setWorldInfo(gameBgResult, mCurrentGameMode);
            // On a boss wave, pre-spawned enemies are activated in place of a new spawn.
            if (mIsBossWave && mPreSpawnBossWaveEnemies.Count > 0)
            {
                for (int i = mPreSpawnBossWaveEnemies.Count, j = 0; j < i; j++)
                {
                    var gameCharacterController = mPreSpawnBossWaveEnemies[j];
                    gameCharacterController.setCharacterReady(true);
                }
                mPreSpawnBossWaveEnemies.Clear();
            }
            else
            {
                // Boss mode uses BigBossManager's wave; normal mode asks GameData for the current
                // wave's enemies.
                spawnEnemy(mCurrentGameMode == GAME_MODE_BOSS ? mBigBossManager.getBossWave() : mGameData.getEnemyWave(getCurrentWave(), true));
            }
        }


        private void updateEnemyAndTowerLevel(int pCurrentWave)
        {
            mGameData.updateEnemyAndTowerLevel(pCurrentWave);
        }


        /// <summary>
        /// Ends a round: GAME_WIN when the enemy tower fell, GAME_LOST otherwise. Rabbits on both
        /// sides are freed, the destroyed tower's side retreats 10 units beyond it, and the other
        /// side idles. The screen shakes and the 3 s stage countdown starts, with losses adding
        /// gold payouts, tracking and prompts.
        /// </summary>
        private void onTowerDestroy(GameCharacterType pDestroySide)
        {
            var pWin = pDestroySide == GameCharacterType.ENEMY;
            setGameState(pWin ? Constants.GAME_WIN : Constants.GAME_LOST);

            // Zeroing mSecondsToStart makes Update's GAME_WIN/LOST branch wait out the countdown
            // and then call switchStage.
            mSecondsToStart = mSecondsToRetreat = 0;

            var direction = mGameState == Constants.GAME_WIN ? 10 : -10;
            // winTower is the destroyed tower. On a win it is enemyTower, and the retreat targets
            // its x + 10.
            TowerController winTower = mGameState == Constants.GAME_WIN ? enemyTower : alliesTower;

            // The destroyed side's army, which is the enemies on a win and the allies on a loss.
            var troops = getMySideArmy(pDestroySide);
            for (var i = troops.Count - 1; i >= 0; i--)
            {
                var troop = troops[i];
                if (troop is A1Rabbit)
                {
                    troop.freeCharacter();
                }
                else
                {
                    troop.retreat(winTower.transform.position + new Vector3(direction, 0, 0));
                }
            }

            var enemies = getOpponentArmy(pDestroySide);
            for (var i = enemies.Count - 1; i >= 0; i--)
            {
                var enemy = enemies[i];
                if (enemy is A1Rabbit)
                {
                    enemy.freeCharacter();
                }
                else
                {
                    enemy.setToIdle();
                    var animationController = enemies[i].getAnimationController();
                    if (animationController.getAnimationSecondDuration("idle2") > 0)
                    {
                        animationController.playAnimation("idle2", false, 1, "idle", 0, null);
                    }
                }
            }

            shakeScreen(1.25f, 1.5f);
            mSecondsToChangeStage = SECONDS_TO_SWITCH_STAGE;

            if (mGameState == Constants.GAME_LOST)
            {
                // On a loss, the GOLD_WHEN_LOST roll pays the wave's collected gold multiplied by
                // LOST_RECEIVE_X_PERCENT_GOLD.
                var artifactData = mGameData.getArtifactGroup().getAlliesArtifactBonus();
                var addition = artifactData.getAttribute((int)Constants.Artifact.Attribute.GOLD_WHEN_LOST);
                if (MathUtils.randomChance(addition, 100.0f))
                {
                    var addition1 = artifactData.getAttribute((int)Constants.Artifact.Attribute.LOST_RECEIVE_X_PERCENT_GOLD);
                    // With 1000 gold collected this wave and an attribute of 0.5, 500 gold is
                    // gifted.
                    var gold = mTotalGoldFromEnemyThisWave.Multiply(BigNumberAlpha.Create(addition1));
                    if (gold.CompareTo(BigNumberAlpha.Create(0)) > 0)
                    {
                        GiftsManager.instance.giftGold(gold);
                    }
                }
            }

            if (winTower == alliesTower)//this means enemies win
            {
                mGameData.playTrackingGroup.lostCount += 1;
                if (mGameData.playTrackingGroup.lostCount == 1)
                {
                    RFirebaseManager.LogEvent("lost_first_time", "stage", currentStage.ToString());
                }
                mLocalLostCount += 1;
                // One loss gives a chance of 20, and five or more give 100.
                if (currentStage >= 10)
                {
                    var chance = mLocalLostCount * 20;
                    if (chance > 100)
                    {
                        chance = 100;
                    }
                    mGameScene.gameUI.checkToShowStarterPackButton(chance);
                }
                // Tutorial 5 launches on a loss once wave 399 has been reached and resetTime is
                // still 0.
                if (LogicGeneral.checkReachWave(399) && mGamePlayGroup.resetTime == 0)
                {
                    mTutorialManager.launch(5, 1.0f);
                }
            }
            // Wave gold restarts from zero after any tower falls.
            mTotalGoldFromEnemyThisWave = BigNumberAlpha.Create(0);
        }

        /// <summary>
        /// The big boss died: every ally idles and the game is won. float.MaxValue keeps Update's
        /// GAME_WIN branch from reaching switchStage.
        /// </summary>
        public void onBigBossDie()
        {
            var troops = getAliveTroops();
            for (var i = 0; i < troops.Count; i++)
            {
                var troop = troops[i];
                troop.setToIdle();
                var animationController = troop.getAnimationController();
                if (animationController.getAnimationSecondDuration("idle2") > 0)
                {
                    animationController.playAnimation("idle2", false, 1, "idle", 0, null);
                }
            }
            setGameState(Constants.GAME_WIN);

            mSecondsToChangeStage = float.MaxValue;
        }

        /// <summary>
        /// Applies the same hold as onBigBossDie, for a lost fight.
        /// </summary>
        public void onBigBossTimeOut()
        {
            setGameState(Constants.GAME_LOST);
            mSecondsToChangeStage = float.MaxValue;
        }

        /// <summary>
        /// Moves to the next stage after a win, or back to the current stage's start after a loss.
        /// A win that changes world step plays the new-world effect and resets through
        /// startGameNextWorld. Otherwise the towers swap roles and the destroyed one moves one
        /// tower distance on, so the field shifts without a full reset.
        /// </summary>
        private void switchStage(bool pWin)
        {
            var supposedToGo = pWin ? mStartWaveOfNextStage : mStartWaveOfCurrentStage;
            var supposedWorld = LogicGeneral.calcWorldStep(getCurrentWave());
            var targetWorld = LogicGeneral.calcWorldStep(supposedToGo);

            mGameData.saveGame();

            // A new world is entered only on a win.
            var willNewWorld = supposedWorld != targetWorld && pWin;

            if (willNewWorld)
            {
                SuperUI.instance.playNewWorldFX(startGameNextWorld);
                RGame.raiseEvent(new WorldChangedEvent());
            }
            else
            {
                var translation = new Vector3(pWin ? mTowerDistanceX : -mTowerDistanceX, 0, 0);

                // With towers at x -8.5 and 20.3 (distance 28.8), a win makes the old enemy tower
                // at 20.3 the allies tower and moves the old allies tower to 49.1. A loss makes
                // the old enemy tower the allies tower at -8.5 - 28.8 = -37.3.
                var swapTmp = alliesTower;
                alliesTower = enemyTower;
                enemyTower = swapTmp;

                if (pWin)
                {
                    enemyTower.transform.position = alliesTower.transform.position + translation;
                }
                else
                {
                    alliesTower.transform.position = enemyTower.transform.position + translation;
                }

                //clear enemies data
                mJustSpawnEnemies.Clear();
                mPreSpawnBossWaveEnemies.Clear();

                cameraFollower.setFreeTransition(true);
                cameraFollower.setUp(alliesTower.transform, enemyTower.transform);
                setUpTower(); //done move this line above cameraFollower.setUp
                if (pWin)
                {
                    // A win does not restart here. Update waits mSecondsToRetreat (1 s if enemies
                    // remain, else 0) and mSecondsToStart (1 s) while the camera moves 1.5 past
                    // its minimum x, then starts the next stage.
                    mSecondsToStart = 1.0f;
                    mSecondsToRetreat = getAliveEnemies().Count > 0 ? 1.0f : 0.0f;
                    var cameraX = cameraFollower.getMinCameraX() + 1.5f;
                    cameraFollower.applyMinCameraXForNow(cameraX);
                    cameraFollower.startMoveTo(cameraX, 0.65f);
                }
                else
                {
                    // A loss restarts straight away at the current stage's first wave.
                    getPoolsManager().freeAll();
                    mGameScene.gameUI.freeTextEffects();
                    mAlliesEquipManager.fullSpawn();
                    startWave(supposedToGo);
                    setGameState(Constants.GAME_STARTED);
                }

                if (pWin)
                {
                    mObjectiveGroup.addDailyQuestCount((int)Constants.QuestData.WIN_LEVELS, 1);
                }
            }
        }

        /// <summary>
        /// Save text held between rollbackWithData and rollbackComplete.
        /// </summary>
        private string mRollBackData;
        /// <summary>
        /// The state and Time.timeScale from before pauseGame(true), restored on unpause.
        /// </summary>
        private int mPrePauseState;
        private float mPreTimeScale;

        /// <summary>
        /// Stores the save text, enters normal mode, then overrides the state to ROLLBACKING with a
        /// 1 s timer. Update then plays the reset effect, whose callback is rollbackComplete.
        /// </summary>
        public void rollbackWithData(string pData)
        {
            mRollBackData = pData;
            SoundManager.PlayUISFX(SoundsCollection.KEY.go_home);
            startGame(0);
            setGameState(Constants.ROLLBACKING);
            mSecondsToChangeStage = 1;
            RGame.raiseEvent(new RestoreDataEvent());
            mGameScene.stopToRollback();
        }

        /// <summary>
        /// Replaces all save data with mRollBackData. It clears artifacts and game data, writes and
        /// reloads the text through the one-key saver, then reloads every group and the scene.
        /// </summary>
        private void rollbackComplete()
        {
            var gameData = mGameData;
            var oneKeyDataSaver = gameData.getDataSaver() as OneKeyDataSaver;
            var fullDataContent = oneKeyDataSaver.getFullDataContent();

            gameData = mGameData;
            gameData.getArtifactGroup().clearAllArtifacts();
            gameData.resetData();
            // The text is written before loadTextContent, so the load reads the rollback text.
            oneKeyDataSaver.saveTextContent(mRollBackData);
            oneKeyDataSaver.loadTextContent();
            gameData.refresh();

            gameData.load();
            gameData.postLoad();
            gameData.getArtifactGroup().load();
            gameData.getArtifactGroup().postLoad();

            mRollBackData = string.Empty;

            mGameScene.refresh();

            FreeData.lastUserId = GPlayManager.userId;
        }

        /// <summary>
        /// Starts a prestige: enters normal mode, switches to PRESTIGING with a 2 s timer, stores
        /// the reset point and grants runes based on the current wave. Update later runs
        /// prestigeComplete.
        /// </summary>
        public void prestige(bool pFastReset, Vector2 pResetPoint = default(Vector2))
        {
            SoundManager.PlayUISFX(SoundsCollection.KEY.go_home);
            startGame(0);
            setGameState(Constants.PRESTIGING);

            mSecondsToChangeStage = 2.0f;
            // With no reset point given, y becomes 1 and x stays 0, so prestigeComplete restarts
            // at wave 1 because 0 is raised to 1.
            if (pResetPoint == default(Vector2))
            {
                pResetPoint.y = 1;
            }
            mResetPoint = pResetPoint;
            var wave = mGamePlayGroup.getCurrentWave();
            var addition = mRewardGroup.getSavedRune();
            var addition1 = mGameData.getArtifactGroup().getAlliesArtifactBonus().getAttribute((int)Constants.Artifact.Attribute.RUNE_PLUS_X);
            // Runes are calcRunePoint(wave, RUNE_PLUS_X), doubled for a fast reset, plus saved
            // runes. For example, 40 computed runes with a fast reset and 5 saved give 85.
            var result = LogicGeneral.calcRunePoint(wave, addition1);
            if (pFastReset)
            {
                result *= 2;
            }
            LogicGeneral.collectRewards(9, result + addition, -1, false, null, false, false);
            RGame.raiseEvent(new PrestigeEvent() { });
        }


        /// <summary>
        /// Finishes a prestige after the reset effect: it adds a prestige power-up, marks the runes
        /// received and counts the achievement and quest. It resets the boss kill count, applies
        /// GameData.prestige and restarts at mResetPoint.x * 10. Finally it saves locally and
        /// remotely.
        /// </summary>
        private void prestigeComplete()
        {
            var powerUp = mGameData.getPowerUpGroup().getPowerUpById((int)Constants.PowerUp.PRESTIGE);
            powerUp.addToStock(1);
            mRewardGroup.receivedRune();
            mObjectiveGroup.addAchievementCount((int)Constants.Achievement.RESET, 1);
            mObjectiveGroup.addDailyQuestCount((int)Constants.QuestData.RESET, 1);
            mPlayTrackingGroup.bossKillCount = 0;
            mGameData.prestige((int)mResetPoint.y);
            startGameFromBegin((int)mResetPoint.x * 10);
            mGameData.saveGame();
            if (RFirebaseManager.analytics != null)
            {
                var gamePlayGroup = mGamePlayGroup;
                var strings = gamePlayGroup.getIdsEquippedAllies();
                RFirebaseManager.analytics.SetUserProperty("reset_times", gamePlayGroup.resetTime.ToString());
            }
            RFirebaseManager.instance.saveGameData(null, "Prestige", 45, 0, 2);
        }

        /// <summary>
        /// Runs after a mode switch; boss mode starts at wave 1 and normal mode at the saved wave.
        /// </summary>
        private void continueLastWave()
        {
            resetGame(mCurrentGameMode == GAME_MODE_BOSS ? 1 : mGameData.getGamePlayGroup().getCurrentWave());
        }

        /// <summary>
        /// After the reset, ResetToBeginEvent is raised for any player who has reset before, and
        /// tutorials 6 and 7 launch after the first reset.
        /// </summary>
        public void startGameFromBegin(int pWave)
        {
            if (pWave < 1)
            {
                pWave = 1;
            }
            resetGame(pWave);
            var reset = mGamePlayGroup.resetTime;
            if (reset > 0)
            {
                RGame.raiseEvent(new ResetToBeginEvent());
            }
            if (reset == 1)
            {
                mTutorialManager.launch(6, 1.0f);
                mTutorialManager.launch(7, 3.0f);
            }
        }

        /// <summary>
        /// Callback of the new-world effect; resets to the next stage's first wave.
        /// </summary>
        public void startGameNextWorld()
        {
            resetGame(mStartWaveOfNextStage);
        }

        /// <summary>
        /// Pausing stops game time by setting Time.timeScale to 0 and remembers the state and
        /// scale. Pausing while paused, or unpausing while not paused, does nothing.
        /// </summary>
        public void pauseGame(bool pause)
        {
            if (pause && mGameState != Constants.PAUSED)
            {
                mPrePauseState = mGameState;
                mPreTimeScale = Time.timeScale;
                Time.timeScale = 0.0f;
                mGameState = Constants.PAUSED;
                RFirebaseManager.instance.saveGameData(null, "Paused Game", 600, 0, 2);
                Utils.collectGC();
            }
            else if (!pause && mGameState == Constants.PAUSED)
            {
                Time.timeScale = mPreTimeScale;
                mGameState = mPrePauseState;
            }
        }

        /// <summary>
        /// Resets the game at the saved wave, or at a later wave when GamePlayGroup allows a skip
        /// that gains at least one stage. A skip also leaves gold in mGoldForSkip and sets
        /// mTotalSkipStages.
        /// </summary>
        public void checkStagesCanSkip()
        {
            var rawStage = mGamePlayGroup.getCurrentWave();
            if (mGameData.getGamePlayGroup().canSkipStages())
            {
                var localStage = LogicGeneral.calcStage(rawStage);
                int targetWave = -1;
                LogicGeneral.calcStartGameInfo(out targetWave, out mGoldForSkip);
                var targetStage = LogicGeneral.calcStage(targetWave);
                // If the saved wave is in stage 12 and the target in stage 15, 3 stages are
                // skipped; a result of 0 or less plays the saved wave.
                mTotalSkipStages = targetStage - localStage;
                if (mTotalSkipStages > 0)
                {
                    resetGame(targetWave);
                }
                else
                {
                    resetGame(rawStage);
                }
            }
            else
            {
                resetGame(rawStage);
            }
        }

        /// <summary>
        /// Skipped during prestige and mode switches, and until both intro tutorials are done. It
        /// uses pending skip gold, else offline gold. When checkLastTimeCheckingOfflineGold is true
        /// it shows the panel, with a 50 bonus if an offline gem bonus exists; otherwise the gold
        /// is added straight away.
        /// </summary>
        public void checkOfflineGold(bool needCheckSkipStages = false)
        {
            if (mGameState == Constants.PRESTIGING || mGameState == Constants.CHALLENING) return;

            var completedTutorial0 = mGameData.tutGroup.isTutCompleted(Constants.Tutorial.SHOW_TUT_0);
            var completedTutorial1 = mGameData.tutGroup.isTutCompleted(Constants.Tutorial.SHOW_TUT_1);
            var pass = completedTutorial0 && completedTutorial1;
            if (pass)
            {
                BigNumberAlpha result = null;

                if (mGoldForSkip != null)
                {
                    result = mGoldForSkip;
                    mGoldForSkip = null;
                }
                else
                {
                    result = LogicGeneral.calcOfflineGold();
                }

                if (result != null)
                {
                    if (mPlayTrackingGroup.checkLastTimeCheckingOfflineGold())
                    {
                        if (needCheckSkipStages)
                        {
                            checkStagesCanSkip();
                        }
                        var noBonus = !mGameData.getGamePlayGroup().hasBonusOfflineGem();
                        if (noBonus)
                        {
                            MenuUI.instance.showOfflineGoldPanel(result, 0.0f, false, mTotalSkipStages);
                        }
                        else
                        {
                            MenuUI.instance.showOfflineGoldPanel(result, 50.0f, true, mTotalSkipStages);
                        }
                    }
                    else
                    {
                        mGameData.getCurrencyGroup().addGold(result);
                    }
                    mGameData.getGamePlayGroup().onGoldReceivedInBattle();
                }
            }
            // Cleared so a skip count is shown only once.
            mTotalSkipStages = 0;
        }

        /// <summary>
        /// Switches the game mode: the button icon shows the other mode, BigBossManager is toggled
        /// and every character idles. The game enters CHALLENING for 0.5 s, after which Update
        /// calls continueLastWave to rebuild the field. Gifts are turned off in boss mode.
        /// </summary>
        public void startGame(int pGameMode)
        {
            mCurrentGameMode = pGameMode;
            getGameScene().gameUI.btnChallengePanel.transform.GetChild(0).GetComponent<Image>().sprite = SpritesCollection.instance.GetCommonIcon(mCurrentGameMode == GAME_MODE_BOSS ? "iconModeNormal" : "iconModeBoss");
            UIHelper.setVisible(mGameScene.clockWaiting, false);
            mBigBossManager.setEnable(mCurrentGameMode == GAME_MODE_BOSS);
            if (mBigBossManager.isEnable())
            {
                mBigBossManager.startGame(mGameData.getBossFightManager().getCurrentBossFight());
            }
            setGameState(Constants.CHALLENING);

            var troops = getAliveTroops();
            var totalTroopsAlives = troops.Count;
            for (var i = 0; i < totalTroopsAlives; i++)
            {
                var troop = troops[i];
                troop.setToIdle();
            }
            var enemies = getAliveEnemies();
            totalTroopsAlives = enemies.Count;
            for (var i = 0; i < totalTroopsAlives; i++)
            {
                var troop = enemies[i];
                troop.setToIdle();
            }
            mSecondsToChangeStage = 0.5f;
            if (mCurrentGameMode == GAME_MODE_BOSS)
            {
                GiftsManager.instance.deactive();
            }
            else
            {
                GiftsManager.instance.active();
            }
        }

        public void updateBigBossHp(bool pNow, bool pHideBg)
        {
            if (mBigBossManager.isEnable())
            {
                var boss = mBigBossManager.getCharacter();
                // A dead boss forces an immediate update of the HP bar.
                pNow = boss.getCharacterState().isDead() || pNow;
                mGameScene.bigBossHpHub.updateHp(boss.getHealthController().getHpPercentage(), pNow, pHideBg);
            }
        }

        public void shakeScreen(float pDuration, float pIntensity)
        {
            mShakingEffect.shake(pDuration, pIntensity);
        }

        public void stopBossFight()
        {
            mBigBossManager.stopGame();
        }

        /// <summary>
        /// Posts to the leaderboard only when pStage is above the last posted stage. The stored
        /// value changes only on a successful callback, so a failed post is tried again on later
        /// calls.
        /// </summary>
        private void checkAndPostScore(int pStage)
        {
            var highestStagePosted = mGameData.getGamePlayGroup().getHighestStagePosted();
            if (highestStagePosted < pStage)
            {
                var gPlayManager = GPlayManager.getInstance();
                if (gPlayManager != null)
                {
                    string leaderBoardId = "LEADERBOARD_ID";
                    gPlayManager.postScore(pStage, leaderBoardId, delegate (bool success)
                    {
                        if (success)
                        {
                            mGameData.getGamePlayGroup().setHighestStagePosted(pStage);
                        }
                    });
                }
            }
        }

        #endregion
        #region events

        /// <summary>
        /// Runs on every stage change. It sets the reach-stage achievement, launches tutorial 8
        /// once the highest stage is 30 or more, and records and posts a new highest stage. It also
        /// raises StageChangeEvent and logs day-one progress while the highest stage is 10 or less.
        /// </summary>
        private void stageChanged(int pStage)
        {
            mObjectiveGroup.setAchievementCount((int)Constants.Achievement.REACH_STAGE, pStage);
            var gamePlayGroup = mGameData.getGamePlayGroup();
            if (gamePlayGroup.highestStage >= 30)
            {
                mTutorialManager.launch(8, 4.0f);
            }
            if (pStage > mGamePlayGroup.highestStage)
            {
                mGamePlayGroup.highestStage = pStage;
                checkAndPostScore(pStage);
            }
            RGame.raiseEvent(new StageChangeEvent(){ currentStage = pStage });
            var dayOne = mGameData.playTrackingGroup.dailyCheckinCount == 1;
            if (dayOne && mGamePlayGroup.highestStage <= 10)
            {
                var s = string.Format("day_1_pass_stage_{0}", pStage);
                RFirebaseManager.LogEvent(s, false, true);
            }
        }

        /// <summary>
        /// At end of day, any running big boss fight times out.
        /// </summary>
        private void onEndOfDay(EndOfDayEvent pEvent)
        {
            mBigBossManager.setTimeOut(true);
        }

        /// <summary>
        /// Half a second after a purchase with currency type 3, the game saves remotely and logs
        /// total_iap. A status of 102 schedules one more save 10 s later.
        /// </summary>
        private void onPurchasedShopItem(PurchasedShopItemEvent e)
        {
            Utilities.Common.WaitUtil.Start(0.5f,
                             (float a) =>
                             {
                                 if (e.itemData.currencyType == 3)
                                 {
                                     var status = RFirebaseManager.instance.saveGameData(null, "Purchased IAP", 0, 0, -1);
                                     if (status == 102)
                                     {
                                         reSyncPurchase();
                                     }
                                     RFirebaseManager.LogEvent("total_iap", false, true);
                                 }
                             });
        }

        private void reSyncPurchase()
        {
            Utilities.Common.WaitUtil.Start(10,
                 (float a) =>
                 {
                     RFirebaseManager.instance.saveGameData(null, "Purchased IAP", 0, 0, -1);
                 });
        }


        /// <summary>
        /// Chest type 0 triggers no remote save.
        /// </summary>
        private void onPurchasedChest(PurchasedChestEvent e)
        {
            if (e.chestType != 0)
            {
                RFirebaseManager.instance.saveGameData(null, "Purchased Chest", 0, 0, 0);
            }
        }

        /// <summary>
        /// Boss waves add no gold to the wave total.
        /// </summary>
        public void collectGoldFromEnemy(BigNumberAlpha pBounty)
        {
            if (!mIsBossWave)
            {
                mTotalGoldFromEnemyThisWave.Add(pBounty);
            }
        }

        #endregion
    }
}
