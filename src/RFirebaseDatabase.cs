/*
 * Stores per-user game saves in Firebase Realtime Database and decides whether a local save is
 * newer than the one in the cloud. UserData resolves the user's node under data/users and its
 * gameData, compareData and username children, and reads or writes them asynchronously.
 * RFirebaseDatabase keeps the last known cloud summary as a cache: getComparitionData fills it,
 * CompareDataToSave compares against it, and writeGameData uploads only when the local summary
 * wins. BaseCompareData.IsNewerThan holds the ordering rule, and WaitForTaskCompletion lets
 * coroutines wait on Firebase tasks.
 */
using UnityEngine;
using System;
using System.Threading.Tasks;
using System.Collections;
using Firebase;
using Firebase.Database;
using Firebase.Storage;
namespace IdleDefense
{
    [Serializable]
    public class RFirebaseDatabase
    {
        /// <summary>
        /// Holds the database references for one user. When the id is null or empty it stays
        /// unavailable, all references stay null, and every read or write reports failure at once.
        /// </summary>
        [Serializable]
        public class UserData
        {
            public string id;
            public DatabaseReference data;
            public DatabaseReference gameData;
            public DatabaseReference compareData;
            public DatabaseReference username;
            public bool available = false;
            public UserData(string pId)
            {
                if (!string.IsNullOrEmpty(pId))
                {
                    id = pId;
                    // The id is passed through EncodeString because Realtime Database keys cannot
                    // contain '.', so an id like "a.b" is stored under the key "a,b".
                    data = FirebaseDatabase.DefaultInstance.GetReference("data").Child("users").Child(EncodeString(pId));
                    compareData = data.Child(COMPARITION);
                    gameData = data.Child(GAMEDATA);
                    username = data.Child(USERNAME);
                    available = true;
                }
                else
                {
                    Debug.LogWarning("Cannot sync data because user ID is null");
                    available = false;
                }
            }
            /// <summary>
            /// Reads a child once and hands back its value as a string. The Firebase continuation
            /// does not run on Unity's main thread, so the callback is queued through
            /// UnityThreadDispatcher. When the user is unavailable, the callback instead runs
            /// synchronously with ("", false).
            /// </summary>
            public void getChildData(DatabaseReference pData ,Action<string, bool> pOnFinished)
            {
                if(available)
                {
                    var task = pData.GetValueAsync();
                    task.ContinueWith(t => 
                    {
                        string loadData = string.Empty;
                        // A node that exists but holds no value still counts as a success with an
                        // empty string. Only a faulted or canceled task reports false.
                        if(!task.IsFaulted && !task.IsCanceled && task.Result != null && task.Result.Value != null)
                        {
                            loadData = task.Result.Value.ToString();
                        }
                       
                        if(pOnFinished != null)
                        {
                            
                            UnityThreadDispatcher.Instance.Enqueue(() => {
                                pOnFinished.Invoke(loadData, !task.IsFaulted && !task.IsCanceled);
                            });
                        }
                    });
                }
                else if(pOnFinished != null)
                {
                    pOnFinished.Invoke(string.Empty, false);
                }
            }

             /// <summary>
             /// Coroutine variant of getChildData. WaitForTaskCompletion is polled from the
             /// coroutine, so the callback runs on the main thread without the dispatcher.
             /// </summary>
             public void getChildData2(DatabaseReference pData ,Action<string, bool> pOnFinished)
            {
                if(available)
                {
                    Utilities.Common.CoroutineUtil.StartCoroutine(iEGetChildData(pData, pOnFinished));
                }
                else if(pOnFinished != null)
                {
                    pOnFinished.Invoke(string.Empty, false);
                }
            }

            private IEnumerator iEGetChildData(DatabaseReference pData ,Action<string, bool> pOnFinished)
            {
                var task = pData.GetValueAsync();
                yield return new WaitForTaskCompletion(task);
                string loadData = string.Empty;
                if(!task.IsFaulted && !task.IsCanceled && task.Result != null && task.Result.Value != null)
                {
                    loadData = task.Result.Value.ToString();
                }
                if(pOnFinished != null)
                {
                    pOnFinished.Invoke(loadData, !task.IsFaulted && !task.IsCanceled);
                }
                // The analytics event is logged after every completed read, whether it succeeded
                // or not.
                RFirebaseManager.LogEvent("download_data");
            }
            /// <summary>
            /// Writes pContent as a string value through a coroutine. pOnFinished may be null for
            /// fire-and-forget writes, as writeGameData does for the username and compareData
            /// children.
            /// </summary>
            public void setChildData(DatabaseReference pData, string pContent , Action<bool> pOnFinished)
            {
                if(available)
                {
                    Utilities.Common.CoroutineUtil.StartCoroutine(iESetChildData(pData, pContent, pOnFinished));
                }
                else if(pOnFinished != null)
                {
                    pOnFinished.Invoke(false);
                }
            }

            private IEnumerator iESetChildData(DatabaseReference pData, string pContent , Action<bool> pOnFinished)
            {
                var task = pData.SetValueAsync(pContent);
                yield return new WaitForTaskCompletion(task);
               
                if(pOnFinished != null)
                {
                    pOnFinished.Invoke(!task.IsFaulted && ! task.IsCanceled);
                }
            }
        }
        public const string GAMEDATA = "gameData";
        public const string COMPARITION= "compareData";
        public const string USERNAME = "username";
        /// <summary>
        /// Set only by getComparitionData from the read's success flag. writeGameData refuses to
        /// run until it is true, so a successful comparison read must come first.
        /// </summary>
        public bool hasCompareData = false;
        /// <summary>
        /// Cached cloud summary. Null means it has not been fetched yet, which forces
        /// getComparitionData to go to the network.
        /// </summary>
        private BaseCompareData mCloudSumaryData = null;
        private UserData mBackupData;
       
        /// <summary>
        /// Incremented once for each upload that writeGameData starts.
        /// </summary>
        public static int count = 0;
        private string mUserId;
        private string mUserName;
        private bool mInitialized = false;
        public RFirebaseDatabase(string pUserId, string pUsername)
        {
            mUserId = pUserId;
            mUserName = pUsername;
            mBackupData = new UserData(mUserId);
        }

        public bool initialized
        {
            get
            {
                return mInitialized;
            }
        }

        /// <summary>
        /// Does no work beyond marking the instance ready. With an empty user id it stays
        /// uninitialized, which blocks writeGameData and deleteGameData.
        /// </summary>
        public void initialize()
        {
            try
            {
                if(initialized || string.IsNullOrEmpty(mUserId))
                {
                    return;
                }
                mInitialized = true;
            }
            catch(Exception exception)
            {
                mInitialized = false;
                Debug.LogError(exception.ToString());
                FabricManager.LogError("My Custom Exception" ,"RFirebaseDatabase:initialize" , exception.StackTrace);
            }
        }

        /// <summary>
        /// Runs only after initialize and a successful comparison read. It first rebuilds UserData
        /// when the earlier id was unusable, then compares summaries. When the local summary is
        /// newer, it writes gameData, username and compareData. pOnFinished reflects only the
        /// gameData write. If the guards fail, nothing is called back.
        /// </summary>
        public void writeGameData(string pGameDataStr, BaseCompareData pLocalSummaryData, Action<bool> pOnFinished, string calledFrom)
        {
            if(!initialized || !hasCompareData)
            {
                return;
            }
            if(!mBackupData.available)
            {
                mBackupData = new UserData(mUserId);
            }
            if(mBackupData.available)
            {
                CompareDataToSave(pLocalSummaryData,(result)=> 
                {
                    if(result)
                    {
                        mBackupData.setChildData(mBackupData.gameData,pGameDataStr, (success) => 
                        {
                            if(success)
                            {
                                // The cache advances only after gameData is stored, so a failed
                                // upload leaves the old summary to compare against next time.
                                mCloudSumaryData = pLocalSummaryData;
                            }
                            if(pOnFinished != null)
                            {
                                pOnFinished.Invoke(success);
                            }
                        });
                        mBackupData.setChildData(mBackupData.username, mUserName, null);
                        mBackupData.setChildData(mBackupData.compareData , JsonUtility.ToJson(pLocalSummaryData), null);
                        count++;
                        RFirebaseManager.LogEvent("upload_data", "position", calledFrom);
                    }
                    else if(pOnFinished != null)
                    {
                        pOnFinished.Invoke(false);
                    }
                });
                
            }        
        }

        /// <summary>
        /// Removes the user's whole node, including the game data, comparison summary and username.
        /// The callback is invoked from the task continuation directly, without the dispatcher.
        /// </summary>
        public void deleteGameData(Action<bool> pOnFinish)
        {
            if(!initialized)
            {
                return;
            }
            if(!mBackupData.available)
            {
                mBackupData = new UserData(mUserId);
            }
            if(mBackupData.available)
            {
                mBackupData.data.RemoveValueAsync().ContinueWith(task => 
                {
                    if(!task.IsFaulted && !task.IsCanceled)
                    {
                        // After a delete, the cache becomes an all-default summary, so any later
                        // local summary with a non-default value in a compared field counts as
                        // newer.
                        mCloudSumaryData = new BaseCompareData();
                    }
                    if(pOnFinish != null)
                    {
                        pOnFinish(!task.IsFaulted && !task.IsCanceled);
                    }
                });
            }
            else if(pOnFinish != null)
            {
                pOnFinish(false);
            }
        }

        public BaseCompareData getLastCloudSumaryData()
        {
            return mCloudSumaryData;
        }
        public UserData getBackUpData()
        {
            return mBackupData;
        }

        /// <summary>
        /// Returns without calling back when the user id is empty. The read's success flag is
        /// ignored. If the read failed, the cache stays null and IsNewerThan returns true for a
        /// null argument, so the save is allowed.
        /// </summary>
        public void CompareDataToSave(BaseCompareData pLocalSummaryData, Action<bool> pOnFinished)
        {
            if(string.IsNullOrEmpty(mUserId))
            {
                return;
            }
           getComparitionData((success)=> 
           {
                var needSave = pLocalSummaryData.IsNewerThan(mCloudSumaryData);
                if(pOnFinished != null)
                {
                    pOnFinished(needSave);
                }
           });
        }

        /// <summary>
        /// Fetches the summary only once per user. Later calls answer true from the cache without
        /// checking hasCompareData.
        /// </summary>
        public void getComparitionData(Action<bool> pOnFinish = null)
        {
            if(mCloudSumaryData == null)
            {
                mBackupData.getChildData(mBackupData.compareData, (loadData, complete) => 
                {
                    hasCompareData = complete;
                    if(!string.IsNullOrEmpty(loadData))
                    {
                        mCloudSumaryData = JsonUtility.FromJson<BaseCompareData>(loadData);
                    }
                    else if(complete)
                    {
                        // A successful read of an empty node means the cloud holds no save yet.
                        // The cache becomes a default summary rather than null, so it is not
                        // fetched again.
                        mCloudSumaryData = new BaseCompareData();
                    }
                    if(pOnFinish != null)
                    {
                        pOnFinish.Invoke(hasCompareData);
                    }
                    FabricManager.LogEvent("RFirebaseDatabase:getComparitionData");
                });
            }
            else if(pOnFinish != null)
            {
                pOnFinish.Invoke(true);
            }
        }

        /// <summary>
        /// Uses a read of the username child as a reachability probe. Only the task's success flag
        /// is reported, and the value is ignored.
        /// </summary>
        public void checkFirebaseDatabaseConnection(Action<bool> pOnFinished)
        {
             mBackupData.getChildData(mBackupData.username,(loadData, complete)=> 
            {
                if(pOnFinished != null)
                {
                    pOnFinished(complete);
                }
            });
        }

        /// <summary>
        /// The callback is invoked without a null check, so callers must pass one.
        /// </summary>
        public void getGameData(Action<string, bool> pOnfinished)
        {
            mBackupData.getChildData(mBackupData.gameData,(data,complete)=> 
            {
                FabricManager.LogEvent("RFirebaseDatabase:getGameData");
                pOnfinished(data, complete);
            }
            );
        }
        public static string EncodeString(string pStr)
        {
            return pStr.Replace(".", ",");
        }

        public  static string DecodeString(string pStr)
        {
            return pStr.Replace(",", ".");
        }

        /// <summary>
        /// Switches to another account. Clearing the cache and hasCompareData forces a fresh
        /// comparison read before the next writeGameData.
        /// </summary>
        internal void setUser(string pUserId, string pUsername)
        {
            mUserId = pUserId;
            mUserName = pUsername;
            mBackupData = new UserData(mUserId);
            mCloudSumaryData = null;
            hasCompareData = false;
        }

    }

    [Serializable]
    public class BaseCompareData
    {
        public int resetTime = 0;
        public float totalInvestValue = 0;
        public int highestStage = 0;
        public int currentStage = 0;
        public string lastTimeSync = string.Empty;
        public BaseCompareData()
        {

        }

        /// <summary>
        /// Compares in priority order: resetTime first, then highestStage against the other's value
        /// plus pHighestStageOffset, then currentStage. Only the first field that differs decides
        /// the result. A null pOther counts as older.
        /// </summary>
        public bool IsNewerThan(BaseCompareData pOther, int pStageOffset = 4, int pHighestStageOffset = 0)
        {
            if(this == null)
			{
				return false;
			}
            if(pOther == null)
			{
				return true;
			}
            var result = false;
			var next = false;
			if(resetTime > pOther.resetTime)
			{
				next = false;
				result = true;
			}
			else if(resetTime < pOther.resetTime)
			{
				next =false;
				result =false;
			}
			else
			{
				next= true;
			}
            if(next)
			{
				if(highestStage > pOther.highestStage + pHighestStageOffset)
				{
					result = true;
					next = false;
				}
				else if(highestStage < pOther.highestStage + pHighestStageOffset)
				{
					result = false;
					next = false;
				}
				else
				{
					next = true;
				}
			}

             if(next)
			{
				// currentStage must exceed the other's value by more than pStageOffset. For
				// example, with the default offset 4 and the other at 6, a value of 10 returns
				// false and 11 returns true.
				if(currentStage > pOther.currentStage + pStageOffset)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
        }
    }

  

    /// <summary>
    /// Unity polls keepWaiting every frame while a coroutine yields this. It stops waiting once the
    /// task completes, whether it succeeded, faulted or was canceled.
    /// </summary>
    public class WaitForTaskCompletion : CustomYieldInstruction
    {
        private Task task;

        public WaitForTaskCompletion(Task task)
        {
            this.task = task;
        }
        public override bool keepWaiting {
            get 
            {
                // A faulted task is logged here, on the frame its completion is noticed, before
                // the coroutine resumes.
                if (task.IsCompleted) {
                if (task.IsFaulted) {
                    LogException(task.Exception);
                }
                return false;
            } else {
                return true;
            }
            }
        }

        private void LogException(System.Exception exception) {
            // When the exception is a StorageException, its error code, HTTP code and
            // recoverability are logged on separate lines. Any other exception is logged as a
            // whole.
            var storageException = exception as StorageException;
            if (storageException != null) {
                Debug.LogError(String.Format("[storage]: Error Code: {0}",
                                                storageException.ErrorCode));
                Debug.LogError(String.Format("[storage]: HTTP Result Code: {0}",
                                                storageException.HttpResultCode));
                Debug.LogError(String.Format("[storage]: Recoverable: {0}",
                                                storageException.IsRecoverableException));
                Debug.LogError("[storage]: " + exception.ToString());
            } else {
                Debug.LogError(exception.ToString());
            }
        }
    }
}
