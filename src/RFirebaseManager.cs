/*
 * Acts as the scene's single Firebase hub, exposing the analytics, auth, database and storage
 * wrappers through static accessors. initialize creates the wrappers and checks Firebase
 * dependencies. Then initializeServices signs in anonymously, initializes database and storage on
 * success, and raises OnConnected and the caller's callback on the main thread. saveGameData
 * throttles and guards cloud uploads, which go through the storage wrapper. The LogEvent overloads
 * send every event to FabricManager and to Firebase Analytics.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using Utilities.Common;
using Firebase;
using Firebase.Analytics;
namespace IdleDefense
{
    public class RFirebaseManager : MonoBehaviour
    {
        public static Action<bool> OnConnected;
        private const bool USE_STORAGE = true;
        private static RFirebaseManager mInstance;
        private RFirebaseAnalytics mAnalytics;
        private RFirebaseDatabase mDatabase;
        private RFirebaseAuth mAuth;
        private RFirebaseStorage mStorage;
        private bool mSaving = false;
        private bool mAuthenticated = false;
        /// <summary>
        /// Starts at -15 so that, at launch, the elapsed time already reads 15 seconds. A save with
        /// pConditionTime of 15 or less can then pass immediately.
        /// </summary>
        private float mLastTimeSentData = -15f;

        public static RFirebaseManager instance
        {
            get
            {
                return mInstance;
            }
        }

        public static RFirebaseAnalytics analytics
        {
            get
            {
               return mInstance != null? mInstance.mAnalytics : null;
            }
        }

        public static RFirebaseDatabase database
        {
            get
            {
                return mInstance != null? mInstance.mDatabase : null;
            }
        }

         public static RFirebaseAuth auth
        {
            get
            {
                return mInstance != null? mInstance.mAuth : null;
            }
        }

         public static RFirebaseStorage storage
        {
            get
            {
                return mInstance != null? mInstance.mStorage : null;
            }
        }

        public float lastTimeSentData
        {
            get{return mLastTimeSentData;}
        }

        /// <summary>
        /// The first instance becomes the singleton. Any later instance destroys its own
        /// GameObject, so only one manager exists.
        /// </summary>
        private void Awake()
        {
            if(mInstance == null)
            {
                mInstance = this;
            }
            else if(mInstance != this)
            {
                Destroy(gameObject);
                return;
            }
        }

        

        private void OnDestroy()
        {
            if(mAuth != null)
                mAuth.Dispose();
        }

        private void OnApplicationQuit() 
        {
            // Quit-time save: it requires 600 unscaled seconds since the last successful upload,
            // allows any reset count, and needs a stage lead of more than 1 when other fields tie.
            saveGameData(null, "Quit Game", 600, 0, 1);
        }


        /// <summary>
        /// Each wrapper is created only once, using the GPlayManager user at that moment. The
        /// dependency check finishes on a background thread, so both outcomes are queued onto the
        /// main thread.
        /// </summary>
        public void initialize(UnityAction<bool> pOnfinished)
        {
            if(mAuth== null)
                mAuth = new RFirebaseAuth();
            if(mAnalytics == null)
                mAnalytics = new RFirebaseAnalytics();
            if(mDatabase == null)
                mDatabase = new RFirebaseDatabase(GPlayManager.userId, GPlayManager.userName);
            if(mStorage == null)
                mStorage = new RFirebaseStorage(GPlayManager.userId, GPlayManager.userName);
            
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => 
            {
                if(task.Result == DependencyStatus.Available)
                {
                    UnityThreadDispatcher.Instance.Enqueue( () => {
                        initializeServices(pOnfinished);
                    });        
                }
                else
                {
                    UnityThreadDispatcher.Instance.Enqueue(()=>
                    {
                        OnConnected.Raise(false);
                        pOnfinished.Raise(false);
                    });
                }
               });
        }

        /// <summary>
        /// Has no effect until anonymous sign-in has succeeded. Otherwise it replaces the database
        /// and storage wrappers with fresh, initialized ones for the new user.
        /// </summary>
        public void changeUser(string pUserId, string pUserName)
        {
            if(mAuthenticated)
            {
                mDatabase = new RFirebaseDatabase(pUserId, pUserName);
                mStorage = new RFirebaseStorage(pUserId, pUserName);
                mDatabase.initialize();
                mStorage.initialize();
            }
        }

        /// <summary>
        /// Returns 101 when the account differs from the one that last uploaded, 102 while another
        /// save is running, and 103 without storage. In those cases pOnFinished gets false. In
        /// every other case it returns 100, even when throttling or an older local summary skips
        /// the upload and pOnFinished gets false.
        /// </summary>
        public int saveGameData(UnityAction<bool> pOnFinished, string pCalledFrom,int pConditionTime = 0, int pMinReset = 0, int pStageOffset = 0, Action pOnTimeOut = null)
        {
            var lastUserId = FreeData.lastUserId;
            var curUserId = GPlayManager.userId;
            if(!string.IsNullOrEmpty(lastUserId) && lastUserId != curUserId)
            {
                if(pOnFinished != null)
                {
                    pOnFinished(false);
                }
                Debug.LogError("Could not save because, the account is different");
                return 101;
            }
            if(mSaving)
            {
                Debug.LogError("Could not save because current operation is processing");
                if(pOnFinished != null)
                {
                    pOnFinished(false);
                }
                return 102;
            }
            
            if(mStorage== null)
            {
                if(pOnFinished != null)
                {
                    pOnFinished(false);
                }
                Debug.LogError("Could not save because Storage was not initialized");
                return 103;
            }
            // Both gates must pass: enough unscaled time since the last successful upload, and at
            // least pMinReset resets. For example, with pConditionTime 600, an upload 500 seconds
            // ago blocks the save.
            if(Time.unscaledTime - mLastTimeSentData >= pConditionTime && GameData.getInstance().getGamePlayGroup().resetTime >= pMinReset)
            {
                var localSummaryData = CreateLocalSumaryData();
                // With no summary downloaded yet, the upload proceeds unconditionally. Otherwise
                // the local summary must beat the stored one, and pStageOffset sets how far
                // currentStage must lead.
                if(mStorage.storageData == null || localSummaryData.IsNewerThan(mStorage.storageData.summaryData, pStageOffset))
                {
                    // mSaving is raised before the upload starts and cleared in its callback. This
                    // is what makes concurrent calls return 102.
                    mSaving = true;
                    mStorage.UploadGameData((success)=> 
                    {
                        mSaving = false;
                        if(success)
                        {
                            mLastTimeSentData = Time.unscaledTime;
                            // Remembering the uploading account lets later calls detect an account
                            // switch and refuse with 101.
                            FreeData.lastUserId = GPlayManager.userId;
                            FreeData.lastBackUp = JsonUtility.ToJson(mStorage.summaryData);
                            LogEvent("upload_data","position", pCalledFrom );
                        }
                        if(pOnFinished != null)
                        {
                            pOnFinished(success);
                        }
                    });
                    if(pOnTimeOut!= null)
                    {
                        var isTimeOut = false;
                        var wait = new ScheduledWait();
                        // The wait stops early once the upload clears mSaving. onDone checks
                        // mSaving, so it reports false and calls pOnTimeOut only when the upload
                        // is still pending after 20.
                        wait.breakCondition = () => {return !mSaving;};
                        wait.onDone = () => 
                        {
                            if(!isTimeOut && mSaving)
                            {
                                mSaving = false;
                                if(pOnFinished != null)
                                {
                                    pOnFinished(false);
                                }
                                if(pOnTimeOut != null)
                                {
                                    pOnTimeOut();
                                }
                            }
                        };
                        wait.time = 20;
                        wait.Run();
                    }
                }
                else if(pOnFinished != null)
                {
                    pOnFinished(false);
                }
            }
            else if(pOnFinished != null)
            {
                pOnFinished(false);
            }
            return 100;
        }

        /// <summary>
        /// The catch covers only exceptions thrown synchronously here. Failures inside the sign-in
        /// continuation surface through the task instead. Database and storage are initialized
        /// within that continuation, and only the events are queued onto the main thread.
        /// </summary>
        private void initializeServices(UnityAction<bool> pOnfinished)
        {
            try
            {
                mAnalytics.initialize();
                mAuth.initialize();
                mAuth.signinAnonymously().ContinueWith(task => 
                {
                    mAuthenticated = !task.IsFaulted && !task.IsCanceled;
                    if(mAuthenticated)
                    {
                        mDatabase.initialize();
                        mStorage.initialize();
                       
                    }
                    UnityThreadDispatcher.Instance.Enqueue(()=>
                    {
                        OnConnected.Raise(mAuthenticated);
                        pOnfinished.Raise( mAuthenticated);
                    });
                });
            }
            catch(Exception exeption)
            {
                Debug.LogError(exeption.ToString());
                FabricManager.LogError("My Custom Exception" ,"RFirebaseManager:initializeServices" ,exeption.StackTrace);
            }
        }

        /// <summary>
        /// Forwards to FabricManager when forceLogUniversal is set. When login is required but
        /// there is no user id, analytics records "not_login_send_event" instead, and the method
        /// returns false. It returns true only when analytics exists and receives the event.
        /// </summary>
        public static bool LogEvent(string pEventName, bool needLogin = false, bool forceLogUniversal = true)
        {
            if(forceLogUniversal)
                FabricManager.LogEvent(pEventName, needLogin);
            if(needLogin && !GPlayManager.hasUserId && analytics != null)
            {
                analytics.LogEvent("not_login_send_event");
                return false;
            }
            if(analytics != null)
            {
                analytics.LogEvent(pEventName);
                return true;
            }
            return false;
        }

        public static bool LogEvent(string pEventName, string pParamName , string pParamValue, bool needLogin = false, bool forceLogUniversal = true)
        {
            if(forceLogUniversal)
                FabricManager.LogEvent(pEventName, pParamName , pParamValue, needLogin);
            if(needLogin && !GPlayManager.hasUserId && analytics != null)
            {
                analytics.LogEvent("not_login_send_event");
                return false;
            }
            if(analytics != null)
            {
                analytics.LogEvent(pEventName, pParamName , pParamValue);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Unlike the string overload, this one always forwards to FabricManager.
        /// </summary>
        public static bool LogEvent(string pEventName, string pParamName , long pParamValue, bool needLogin = false)
        {
            FabricManager.LogEvent(pEventName, pParamName , pParamValue, needLogin);
            if(needLogin && !GPlayManager.hasUserId && analytics != null)
            {
                analytics.LogEvent("not_login_send_event");
                return false;
            }
            if(analytics != null)
            {
                analytics.LogEvent(pEventName, pParamName , pParamValue);
                return true;
            }
            return false;
        }

        public static bool LogEvent(string pEventName, string pParamName , double pParamValue, bool needLogin = false)
        {
            FabricManager.LogEvent(pEventName, pParamName , pParamValue, needLogin);
            if(needLogin && !GPlayManager.hasUserId && analytics != null)
            {
                analytics.LogEvent("not_login_send_event");
                return false;
            }
            if(analytics != null)
            {
                analytics.LogEvent(pEventName, pParamName , pParamValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Always forwards the event name to FabricManager, without the parameters. The parameters
        /// go only to Firebase Analytics.
        /// </summary>
        public static bool LogEvent(string pEventName, bool needLogin = false , params Parameter[] pParam)
        {
            FabricManager.LogEvent(pEventName, needLogin);
            if(needLogin && !GPlayManager.hasUserId && analytics != null)
            {
                analytics.LogEvent("not_login_send_event");
                return false;
            }
            if(analytics != null)
            {
                analytics.LogEvent(pEventName,pParam);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the summary that IsNewerThan compares against the cloud copy. When the server
        /// time is unavailable, it falls back to UTC shifted by 7 hours.
        /// </summary>
        public static BaseCompareData CreateLocalSumaryData()
        {
            var currentTime = RServer.getCurrentTime(); 
            if(currentTime == null)
                currentTime = DateTime.UtcNow.AddHours(7) ;
            var gameData = GameData.getInstance();
            var summaryData = new BaseCompareData()
            {
                currentStage = gameData.getGamePlayGroup().getCurrentStage(),
                highestStage = gameData.getGamePlayGroup().highestStage,
                resetTime = gameData.getGamePlayGroup().resetTime,
                lastTimeSync = currentTime.Value.ToString(),
                totalInvestValue = gameData.playTrackingGroup.totalMoneyInvest
            };
            return summaryData;
        }

        
    }
}
