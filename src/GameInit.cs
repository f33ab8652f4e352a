/*
 * Starts the app once as a persistent singleton: it builds core services and loads the save, signs
 * in to the game service, and then checks cloud storage, where a newer copy or another user's copy
 * may replace the local save. init runs the core setup synchronously, then a coroutine that waits
 * for sign-in before asking the loading scene to load. After sign-in, Firebase initialization
 * leads to CheckCloudData, which moves database data to storage and then calls SyncData.
 * importData is the single path for applying a downloaded save, and it waits until no intro or
 * tutorial is running. Save data is written on destroy and on pause.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using Utilities.Common;
using ralderix;


namespace IdleDefense
{
    public class GameInit : MonoBehaviour
    {
        public static GameInit instance { get { return mInstance; } }
        private static GameInit mInstance;
        /// <summary>
        /// Makes initGameCore run once, so a repeated init only reruns the sign-in coroutine.
        /// </summary>
        private bool mInitGameCore;

        private GameData gameData { get { return GameData.getInstance(); } }

        private void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
                // Survives scene loads; later copies destroy themselves and skip the rest of
                // Awake.
                DontDestroyOnLoad(gameObject);
            }
            else if (mInstance != this)
            {
                Destroy(this.gameObject);
                return;
            }
        }
        private void Start()
        {
            // Without a loading scene, initialization starts here; otherwise Start does nothing.
            if (LoadingScene.instance == null)
            {
                init();
            }
        }
        private void OnDestroy()
        {
            // Only the live singleton saves, so destroyed duplicates write nothing.
            if (mInstance == this)
            {
                if (gameData != null)
                    gameData.save();
                ralderix.FreeSaver.instance.save();
            }
        }
        private void OnApplicationPause(bool pause)
        {
            ralderix.FreeSaver.instance.save();
        }

        /// <summary>
        /// khởi tạo chương trình
        /// </summary>
        public void init()
        {
            // Restores normal game speed before anything else starts.
            Time.timeScale = 1;

            initGameCore();
            StartCoroutine(iEWaitForSyncServices(() =>
            {
                // The loading scene loads only after sign-in and the Firebase start have finished.
                if (LoadingScene.instance != null)
                    LoadingScene.instance.load();
            }));
        }
        private void initGameCore()
        {
            if (mInitGameCore) return;

            mInitGameCore = true;
            Application.targetFrameRate = 60;//target game to 60fps
            RGame.newInstance();
            RLog.setEnable(GameConfig.isLogEnable());
            Lang.load(ParserUtils.getTextContent("Data/lang"));

            // The version manager is loaded before the game data, so an outdated save is wiped and
            // the version recorded before gameData.load reads it.
            OneKeyDataSaver saver = OneKeyDataSaver.create("gD", PrefFileData.create());
            GameData gameData = GameData.newInstance("g0", saver);

            var versionMgr = gameData.getVersionManager();
            versionMgr.load();
            if (versionMgr.isSaveDataNeedToBeCleared())
            {
                saver.clearData();
                versionMgr.recordVersion();
            }
            gameData.load();
            gameData.postLoad();

            AdManager.newInstance();
            SoundManager.newInstance(gameObject).setSoundEnable(FreeData.enableSFX).setMusicEnable(FreeData.enableMusic); ;

            Utilities.Common.CoroutineUtil.Init();
            UnityThreadDispatcher.Instance.Init();
            FreeSaver.NewInstance();

            if (RFirebaseManager.instance == null) // only should init this manager once
            {
                gameObject.AddComponent<RFirebaseManager>();
            }

            if (GamePayment.getInstance() == null)
            {
                GamePayment.newInstance();
            }

        }

        /// <summary>
        /// ngăn việc khởi tạo cho đến khi login thành công
        /// </summary>
        private System.Collections.IEnumerator iEWaitForSyncServices(UnityAction pOnFinished)
        {
            // The loading scene is optional here; the connection wait is shown only when it
            // exists.
            if (LoadingScene.instance != null)
                LoadingScene.instance.waitForConnection(true);
            // Blocks this coroutine until sign-in and the server calls have finished.
            yield return StartCoroutine(iELoginGameSevice());
            if (LoadingScene.instance != null)
                LoadingScene.instance.waitForConnection(false);
            // Runs after sign-in, so the user id and name are known when they are handed on here.
            loginFirebase();
            FabricManager.SetUser(GPlayManager.userName, GPlayManager.userId, GPlayManager.email);

            if (pOnFinished != null)
                pOnFinished();
        }
        private System.Collections.IEnumerator iELoginGameSevice()
        {
            //init Google play service
            if (GPlayManager.getInstance() == null)
            {
                GPlayManager.newInstance();
            }
            GPlayManager gpgsManager = GPlayManager.getInstance();
            // Cleared by the sign-in callbacks, and the coroutine waits on it below. On Android it
            // is cleared at once when no auto sign-in is pending or the player is already
            // authenticated; the Windows editor uses a fake user, and other platforms never wait.
            bool waitSync = false;

            if (Application.platform == RuntimePlatform.Android)
            {
                waitSync = true;
                if (gameData.getGamePlayGroup().isAutoSignedInWhenStartingGame())
                {
                    // The auto sign-in flag is turned off before signing in, so this path runs at
                    // most once per setting.
                    gameData.getGamePlayGroup().disableAutoSignIn();
                    GPlayManager.getInstance().signIn(false, (bool success) =>
                    {
                        waitSync = false;
                    });
                }
                else
                {
                    waitSync = false;
                }
                if (GPlayManager.getInstance().isAuthenticated())
                {
                    waitSync = false;
                }

            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                waitSync = true;
                // A new GPlayManager instance is created on this path before signing in, replacing
                // the one from above.
                GPlayManager.newInstance();
                GPlayManager.getInstance().signIn(true, (bool success) =>
                {
                    waitSync = false;
                });
            }
            else if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                GPlayManager.getInstance().fakeUser(FreeData.testUserId, FreeData.testUsername);
            }

            // The server date and login requests go out only after the wait ends.
            yield return new WaitUntil(() => !waitSync);
            RServer.getDate();
            RServer.login();
        }

        public void importData(string pGameData, bool pDifferentUser)
        {
            // The second delegate is the gate: no intro is playing and no tutorial is in progress.
            Utilities.Common.WaitUtil.Start(() =>
            {
                // Non-empty data always asks the player first. Empty data outside a game resets
                // the save silently, and inside a game it still asks.
                if (!string.IsNullOrEmpty(pGameData))
                {
                    SuperUI.instance.showQuestionPopup(new QuestionPopup.SetUp()
                    {
                        showCloseButton = false,
                        noAnswer = "NO",
                        yesAnswer = "YES",
                        question = pDifferentUser ? Lang.get(426) : Lang.get(424),
                        title = pDifferentUser ? Lang.get(425) : Lang.get(423),
                        onYes = () =>
                        {
                            // Outside a running game the save is replaced in place. The text is
                            // written before loadTextContent, so the saver reloads the imported
                            // content, and then the game data and artifacts are reloaded in order.
                            if (GameManager.instance == null)
                            {
                                var saver = gameData.getDataSaver() as OneKeyDataSaver;
                                string content = saver.getFullDataContent();

                                gameData.getArtifactGroup().clearAllArtifacts();
                                gameData.resetData();
                                saver.saveTextContent(pGameData);
                                saver.loadTextContent();
                                gameData.refresh();
                                gameData.load();
                                gameData.postLoad();
                                gameData.getArtifactGroup().load();
                                gameData.getArtifactGroup().postLoad();

                                // Records the signed-in user as the owner of the local save, so
                                // later SyncData checks treat that user as the same user.
                                FreeData.lastUserId = GPlayManager.userId;
                            }
                            else
                            {
                                // During a game, the data goes to the GameManager instead of being
                                // loaded here.
                                GameManager.instance.rollbackWithData(pGameData);
                            }
                        },
                        onNo = null,
                    });
                }
                else
                {
                    if (GameManager.instance == null)
                    {
                        var saver = gameData.getDataSaver() as OneKeyDataSaver;
                        string content = saver.getFullDataContent();

                        gameData.getArtifactGroup().clearAllArtifacts();
                        gameData.resetData();
                        saver.saveTextContent(pGameData);
                        saver.loadTextContent();
                        gameData.refresh();
                        gameData.load();
                        gameData.postLoad();
                        gameData.getArtifactGroup().load();
                        gameData.getArtifactGroup().postLoad();

                        FreeData.lastUserId = GPlayManager.userId;
                    }
                    else
                    {
                        SuperUI.instance.showQuestionPopup(new QuestionPopup.SetUp()
                        {
                            showCloseButton = false,
                            noAnswer = "NO",
                            yesAnswer = "YES",
                            question = pDifferentUser ? Lang.get(426) : Lang.get(424),
                            title = pDifferentUser ? Lang.get(425) : Lang.get(423),
                            onYes = () =>
                            {
                                GameManager.instance.rollbackWithData(pGameData);
                            },
                            onNo = null,
                        });
                    }
                }
            }, () =>
            {
                return !SuperUI.instance.isPlayingIntro() && (TutorialManager.getInstance() == null || (TutorialManager.getInstance() != null && !TutorialManager.getInstance().isProcessing()));
            });
        }

        void loginFirebase()
        {

            // OnUserChanged is subscribed whether or not initialization succeeded, on every call
            // of this callback.
            RFirebaseManager.instance.initialize((bool initilized) =>
            {
                if (initilized)
                {
                    CheckCloudData();
                }
                GPlayManager.OnUserChanged += OnUserChanged;
            });
        }

        void CheckCloudData(bool pDoubleCheck = true)
        {
            // Set when the storage transfer reports back. The 15 s unscaled countdown retries once
            // unless this flag is set; the retry passes false, so it never schedules another.
            bool checkDataDone = false;
            if (pDoubleCheck)
            {
                WaitUtil.Start(new WaitUtil.CountdownEvent
                {
                    waitTime = 15,
                    breakCondition = () =>
                    {
                        return checkDataDone;
                    },
                    unscaledTime = true,
                    doSomething = (float f) =>
                    {
                        CheckCloudData(false);
                        Debug.Log("Try to Init Firebase again!");
                    }
                });
            }
            // Nothing further happens when the database connection check fails.
            RFirebaseManager.database.checkFirebaseDatabaseConnection(success =>
            {
                if (success)
                {
                    RFirebaseManager.storage.TransferDatabaseToStorage(synced =>
                    {
                        // Counts as done even when the transfer did not sync, which stops the
                        // retry.
                        checkDataDone = true;
                        gameData.playTrackingGroup.syncedDatabaseToStorage = synced;
                        if (synced)
                        {
                            SyncData();
                            // After a successful sync the database copy is deleted once, and the
                            // stored flag prevents another deletion.
                            if (!gameData.playTrackingGroup.deletedFirebaseDatabase)
                            {
                                RFirebaseManager.database.deleteGameData(deleted =>
                                {
                                    if (deleted)
                                    {
                                        gameData.playTrackingGroup.deletedFirebaseDatabase = deleted;
                                        RFirebaseManager.LogEvent("delete_realtime_data");
                                    }
                                });
                            }
                        }
                    });
                }
            });
        }

        void OnUserChanged()
        {
            RFirebaseManager.instance.changeUser(GPlayManager.userId, GPlayManager.userName);
            // A user change reruns the cloud check and the server date and login requests for the
            // new user.
            CheckCloudData();
            RServer.getDate();
            RServer.login();
        }

        void SyncData()
        {
            // Cloud comparison needs a completed transfer; otherwise the local save is left alone.
            if (!RFirebaseManager.storage.transferSuccess)
                return;

            var saver = gameData.getDataSaver() as OneKeyDataSaver;
            string content = saver.getFullDataContent();
            bool isEmpty = string.IsNullOrEmpty(content);
            string lastUser = FreeData.lastUserId;
            string currentUser = GPlayManager.userId;

            // Same user as the last recorded owner: the cloud save is imported only if its summary
            // is newer. Storage data is downloaded only when not cached.
            if (!string.IsNullOrEmpty(lastUser) && lastUser == currentUser)
            {
                if (RFirebaseManager.storage.storageData == null)
                {
                    RFirebaseManager.storage.DownloadStorageGameData(success =>
                    {

                        if (success)
                        {
                            var localData = RFirebaseManager.CreateLocalSumaryData();
                            var storageData = RFirebaseManager.storage.storageData.summaryData;
                            // The cloud copy replaces the local one only when its summary is newer
                            // than the local summary built here.
                            if (storageData.IsNewerThan(localData))
                            {
                                importData(RFirebaseManager.storage.storageData.gameData, false);
                            }
                        }
                    });
                }
                else
                {
                    var localData = RFirebaseManager.CreateLocalSumaryData();
                    var storageData = RFirebaseManager.storage.storageData.summaryData;
                    if (storageData.IsNewerThan(localData))
                    {
                        importData(RFirebaseManager.storage.storageData.gameData, false);
                    }
                }
            }
            else if (string.IsNullOrEmpty(lastUser))
            {
                if (RFirebaseManager.storage.storageData == null)
                {
                    RFirebaseManager.storage.DownloadStorageGameData(success =>
                    {

                        if (success)
                        {
                            var localData = RFirebaseManager.CreateLocalSumaryData();
                            var storageData = RFirebaseManager.storage.storageData.summaryData;
                            if (storageData.IsNewerThan(localData))
                            {
                                importData(RFirebaseManager.storage.storageData.gameData, false);
                            }
                        }
                    });
                }
                else
                {
                    var localData = RFirebaseManager.CreateLocalSumaryData();
                    var storageData = RFirebaseManager.storage.storageData.summaryData;
                    if (storageData.IsNewerThan(localData))
                    {
                        importData(RFirebaseManager.storage.storageData.gameData, false);
                    }
                }
            }
            else if (!string.IsNullOrEmpty(lastUser) && lastUser != currentUser)
            {
                if (RFirebaseManager.storage.storageData == null)
                {
                    RFirebaseManager.storage.DownloadStorageGameData(success =>
                    {
                        if (success)
                        {
                            importData(RFirebaseManager.storage.storageData.gameData, true);
                        }
                    });
                }
                else
                {
                    importData(RFirebaseManager.storage.storageData.gameData, true);
                }
            }
        }
    }
}
