/*
 * Stores one JSON save document per user in Firebase Cloud Storage and keeps the last downloaded
 * or uploaded copy in memory. A StorageDefinition supplies the user id, root folder and metadata
 * lines. GetLocation and GetStorageReference turn it into an object reference, and the byte,
 * stream and file helpers run the transfer, clear their busy flag and report to a callback. The
 * game-level methods wrap the byte helpers: they build or parse a StorageGameData with JsonUtility
 * and update mStorageGameData only when the transfer succeeds. initialize must run first, because
 * every public transfer method returns without calling back while mInitialized is false.
 */
using UnityEngine;
using System.Collections;
using Firebase.Auth;
using Firebase.Storage;
using Firebase;
using System.Threading;
using System;
using System.Text;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace IdleDefense
{
    /// <summary>
    /// Built per user: the StorageDefinition made in the constructor is the target of every
    /// game-level operation, while the lower-level helpers take any definition as a parameter.
    /// </summary>
    public class RFirebaseStorage
    {
        /// <summary>
        /// Serializable with public fields so JsonUtility can write and read it; the field names
        /// become the JSON keys of the stored object, so renaming one stops older uploads from
        /// filling it.
        /// </summary>
        [Serializable]
        public class StorageGameData
        {
            public string gameData;
            public BaseCompareData summaryData;
            public string username;

            /// <summary>
            /// A default instance stands for "no cloud save": empty game data and user name with a
            /// fresh summary. It is the value used when the remote object is missing and after a
            /// successful delete.
            /// </summary>
            public StorageGameData()
            {
                this.summaryData = new BaseCompareData();
                this.gameData = string.Empty;
                username = string.Empty;
            }

            /// <summary>
            /// Gives the same JSON that UploadGameData builds with JsonUtility.ToJson, so both
            /// upload paths write the same format.
            /// </summary>
            public override string ToString()
            {
                return JsonUtility.ToJson(this);
            }
        }

        /// <summary>
        /// Busy flags read by CancelOperation; each helper clears its flag once its task has
        /// finished.
        /// </summary>
        public bool isDownloading;
        public bool isUploading;
        public bool isDeleting;
        /// <summary>
        /// Set by the download handlers; false only after a download fails with a not-found
        /// message.
        /// </summary>
        public bool hasStorage;
        /// <summary>
        /// Set by TransferDatabaseToStorage to the outcome of its last completed path.
        /// </summary>
        public bool transferSuccess;
        
        /// <summary>
        /// Bucket URL used by GetLocation; initialize replaces it when the Firebase app options
        /// name a bucket.
        /// </summary>
        protected string mStorageBucket = "gs://game-storage.example/";
        /// <summary>
        /// One source shared by all uploads and downloads, so a single cancel reaches every running
        /// transfer that took its token; CancelOperation swaps in a new source afterwards.
        /// </summary>
        protected System.Threading.CancellationTokenSource mCancellationTokenSource = new CancellationTokenSource();

        private StorageDefinition mCurUserStorage;
        /// <summary>
        /// Cached cloud copy. It stays null until a download, upload or delete succeeds, and
        /// DownloadStorageGameData uses null to decide whether it must fetch.
        /// </summary>
        private StorageGameData mStorageGameData;

        /// <summary>
        /// Guard checked by every public transfer method; set only when initialize completes
        /// without throwing.
        /// </summary>
        private bool mInitialized = false;

        /// <summary>
        /// Uses the two-argument definition, so this user's object lives under the "android_users"
        /// root folder.
        /// </summary>
        public RFirebaseStorage (string pUserId, string pUserName)
        {
            this.mCurUserStorage = new StorageDefinition(pUserId, pUserName);
        }

        /// <summary>
        /// Null-safe view of the cached summary; returns null before any copy has been loaded or
        /// created.
        /// </summary>
        public BaseCompareData summaryData
        {
            get {
                return this.mStorageGameData == null ? null : this.mStorageGameData.summaryData;
            }
        }

        public StorageGameData storageData
        {
            get {
                return this.mStorageGameData;
            }
        }

        /// <summary>
        /// Runs once: later calls return early after a success. If reading the default app options
        /// throws, the error is logged and mInitialized stays false, so a later call retries.
        /// </summary>
        public void initialize()
        {
            try {
                if (this.mInitialized)
                    return;

                string tBucket = Firebase.FirebaseApp.DefaultInstance.Options.StorageBucket;
                if (!string.IsNullOrEmpty(tBucket)) {
                    this.mStorageBucket = string.Format("gs://{0}", tBucket);
                }
                this.mInitialized = true;
            } catch (Exception e) {
                Debug.LogError(e.ToString());
                FabricManager.LogError("My Custom Exception", "RFirebaseStorage:initialize", e.StackTrace);
            }
        }

        /// <summary>
        /// Snapshots the current local state: the full content of the game's data saver, a summary
        /// built by RFirebaseManager and this user's name. It makes no network call.
        /// </summary>
        public StorageGameData CreateLocalStorageData()
        {
            GameData tGameData = GameData.getInstance();
            ralderix.OneKeyDataSaver tDataSaver = tGameData.getDataSaver() as ralderix.OneKeyDataSaver;
			BaseCompareData tSumaryData = RFirebaseManager.CreateLocalSumaryData();
			return new StorageGameData() {
				summaryData = tSumaryData,
				gameData = tDataSaver.getFullDataContent(),
				username = this.mCurUserStorage.userName
			};
		}

		/// <summary>
		/// Fetches only when nothing is cached; otherwise it reports true at once with the cached
		/// copy. A fault whose text says "Not Found" or "Object does not exist" counts as success
		/// with an empty save and hasStorage false. Any other fault reports false with hasStorage
		/// true, and a cancel reports false while leaving the cache as it was.
		/// </summary>
		public void DownloadStorageGameData(System.Action<bool> pOnFinished)
		{
			if (this.mStorageGameData == null) {
				this.DownloadBytes2((task, content) => {
					bool tSuccess = !(task.IsFaulted || task.IsCanceled);
					if (tSuccess)
						this.mStorageGameData = JsonUtility.FromJson<StorageGameData>(content);

					// Reset before the fault check so a result from an earlier call cannot carry
					// over; only the not-found branch below lowers it.
					this.hasStorage = true;
					if (task.IsFaulted) {
						// Missing objects are recognized only by matching these phrases in the
						// exception text, so different wording in the exception would be treated
						// as a real failure.
						this.hasStorage = !(task.Exception.ToString().Contains("Not Found") || task.Exception.ToString().Contains("Object does not exist"));
						if (!this.hasStorage) {
							this.mStorageGameData = new StorageGameData();
							tSuccess = true;
						}
					}
					if (pOnFinished != null)
						pOnFinished(tSuccess);
				}, this.mCurUserStorage);
			} else {
				if (pOnFinished != null)
					pOnFinished(true);
			}
		}

		/// <summary>
		/// Same result handling as DownloadStorageGameData, but it always fetches and overwrites
		/// the cache on success, for when the remote copy may have changed.
		/// </summary>
		public void ForceDownloadStorageGameData(System.Action<bool> pOnFinished)
		{
			this.DownloadBytes2((task, content) => {
				bool tSuccess = !(task.IsFaulted || task.IsCanceled);
				if (tSuccess)
					this.mStorageGameData = JsonUtility.FromJson<StorageGameData>(content);

				this.hasStorage = true;
				if (task.IsFaulted) {
					this.hasStorage = !(task.Exception.ToString().Contains("Not Found") || task.Exception.ToString().Contains("Object does not exist"));
					if (!this.hasStorage) {
						this.mStorageGameData = new StorageGameData();
						tSuccess = true;
					}
				}
				if (pOnFinished != null)
					pOnFinished(tSuccess);
			}, this.mCurUserStorage);
		}

		/// <summary>
		/// The snapshot is taken before the upload starts and becomes the cache only after success,
		/// so a failed upload leaves the previous cached copy in place.
		/// </summary>
		public void UploadGameData(System.Action<bool> pOnFinished)
		{
			StorageGameData tStorageData = this.CreateLocalStorageData();
			this.UploadBytes2(JsonUtility.ToJson(tStorageData), (success) => {
				if (success) {
					this.mStorageGameData = tStorageData;
				}
				if (pOnFinished != null)
					pOnFinished(success);
			}, this.mCurUserStorage);
		}

		/// <summary>
		/// On success the cache becomes an empty StorageGameData rather than null, so a following
		/// DownloadStorageGameData reports true without fetching.
		/// </summary>
		public void DeletGameData(System.Action<bool> pOnFinished)
		{
			this.Delete2((success) => {
				if (success) {
					this.mStorageGameData = new StorageGameData();
				}
				if (pOnFinished != null)
					pOnFinished(success);
			}, this.mCurUserStorage);
		}

		/// <summary>
		/// Ensures this user's cloud storage holds their save. It first downloads; if an object
		/// exists or the realtime database was already checked, it records the summary and
		/// finishes. Otherwise, on Android, it reads the comparison summary and game data from
		/// RFirebaseManager.database and uploads them here as a new storage object. Every path ends
		/// by calling pOnFinished exactly once.
		/// </summary>
		public void TransferDatabaseToStorage(System.Action<bool> pOnFinished)
		{
			this.DownloadStorageGameData((getSuccess0) => {
				if (getSuccess0) {
					// Either condition means nothing is left to copy from the database, so the
					// download result stands as the backup.
					if (hasStorage || FreeData.checkedkRealtimeDatabase) {
						this.transferSuccess = true;
						// mStorageGameData is set on every successful download, either parsed from
						// the remote object or created empty for a missing one, so the summary
						// read here comes from that result.
						FreeData.lastBackUp = JsonUtility.ToJson(this.mStorageGameData.summaryData);
						if (pOnFinished != null)
							pOnFinished(true);
                    } else {
                        // Only Android reads from the realtime database; other platforms mark it
                        // checked and finish with the empty storage copy.
                        if (Application.platform == RuntimePlatform.Android) {
                            RFirebaseManager.database.getComparitionData((getSuccess1) => {
                                if (getSuccess1) {
                                    BaseCompareData tCloudSumaryData = RFirebaseManager.database.getLastCloudSumaryData();
                                    // Only database summaries with highestStage above 1 are
                                    // copied. With 1 or less, the database is marked checked and
                                    // the empty storage summary is recorded as the backup.
                                    if (tCloudSumaryData.highestStage > 1) {
                                        RFirebaseManager.database.getGameData((cloudData, getSuccess2) => {
                                            if (getSuccess2) {
                                                // Marked checked once the database game data has
                                                // been read, which happens before the upload result
                                                // is known.
                                                FreeData.checkedkRealtimeDatabase = true;
                                                StorageGameData tStorageData = new StorageGameData();
                                                tStorageData.summaryData = tCloudSumaryData;
                                                tStorageData.gameData = cloudData;
                                                tStorageData.username = this.mCurUserStorage.userName;
                                                // Uploads the database summary and game data under
                                                // this user's name; the cache and lastBackUp change
                                                // only when the upload succeeds.
                                                this.UploadBytes2(tStorageData.ToString(), (uploadSuccess) => {
                                                    this.transferSuccess = uploadSuccess;
                                                    if (uploadSuccess) {
                                                        FreeData.lastBackUp = JsonUtility.ToJson(tCloudSumaryData);
                                                        this.mStorageGameData = tStorageData;
                                                    }
                                                    if (pOnFinished != null)
                                                        pOnFinished(uploadSuccess);
                                                    Debug.Log("*** Transfer Data : " + this.transferSuccess);
                                                }, this.mCurUserStorage);
                                            } else {
                                                if (pOnFinished != null)
                                                    pOnFinished(false);
                                            }
                                        });
                                    } else {
                                        FreeData.checkedkRealtimeDatabase = true;
                                        this.transferSuccess = true;
                                        FreeData.lastBackUp = JsonUtility.ToJson(this.mStorageGameData.summaryData);
                                        if (pOnFinished != null)
                                            pOnFinished(true);
                                        Debug.Log("*** Transfer Data : " + this.transferSuccess);
                                    }
                                } else {
                                    // A failed database read reports false and leaves
                                    // transferSuccess and the checked flag unchanged, so a later
                                    // call repeats the database path.
                                    if (pOnFinished != null)
                                        pOnFinished(false);
                                }
                            });
                        } else {
                            FreeData.checkedkRealtimeDatabase = true;
                            this.transferSuccess = true;
                            FreeData.lastBackUp = JsonUtility.ToJson(this.mStorageGameData.summaryData);
                            if (pOnFinished != null)
                                pOnFinished(true);
                            Debug.Log("*** Transfer Data : " + this.transferSuccess);
                        }
					}
				} else {
					if (pOnFinished != null)
						pOnFinished(false);
				}
			});
		}

        /// <summary>
        /// Acts only while a busy flag is set. Cancel signals the token already given to running
        /// uploads and downloads. The new source lets later operations start with a token that is
        /// not cancelled. Deletes are unaffected, because DeleteAsync is called without a token.
        /// </summary>
        public void CancelOperation()
        {
            if (this.isUploading || this.isDownloading || this.isDeleting) {
                if (this.mCancellationTokenSource != null) {
                    this.mCancellationTokenSource.Cancel();
                    this.mCancellationTokenSource = new CancellationTokenSource();
                }
            }
        }

        /// <summary>
        /// Continuation version of delete. The continuation clears isDeleting and passes the
        /// callback to UnityThreadDispatcher instead of calling it from the task's thread. Success
        /// means the task neither faulted nor was cancelled.
        /// </summary>
        public void Delete2(Action<bool> pOnFinished, StorageDefinition pStoDef)
        {
            if (!this.mInitialized)
                return;
            StorageReference storageContent = GetStorageReference(pStoDef);
            Task deleteWorker = storageContent.DeleteAsync();

            this.isDeleting = true;
            deleteWorker.ContinueWith((t) => {
                if (t.IsFaulted) {
                    Debug.LogError(t.Exception.ToString());
                }
                bool success = !(t.IsFaulted || t.IsCanceled);

                this.isDeleting = false;
                if (pOnFinished != null) {
                    UnityThreadDispatcher.Instance.Enqueue(() => {
                        pOnFinished(success);
                    });
                }
            });
        }

        /// <summary>
        /// Coroutine version: CoroutineUtil drives IEDelete, which waits for the task and calls
        /// back directly from the coroutine.
        /// </summary>
        public void Delete(Action<bool> pOnFinished, StorageDefinition pStoDef)
        {
            if (!this.mInitialized)
                return;
            
            Utilities.Common.CoroutineUtil.StartCoroutine(IEDelete(pOnFinished, pStoDef));
        }

        /// <summary>
        /// Clears isDeleting after the wait and reports success unless the task faulted or was
        /// cancelled.
        /// </summary>
        protected IEnumerator IEDelete(Action<bool> pOnFinished, StorageDefinition pStoDef)
        {
            StorageReference storageContent = GetStorageReference(pStoDef);
            Task deleteWorker = storageContent.DeleteAsync();

            yield return new WaitForTaskCompletion(deleteWorker);

            if (deleteWorker.IsFaulted) {
                Debug.LogError(deleteWorker.Exception.ToString());
            }

            bool success = !(deleteWorker.IsFaulted || deleteWorker.IsCanceled);

            this.isDeleting = false;
            if (pOnFinished != null)
                pOnFinished(success);
        }

        /// <summary>
        /// Encodes the text as ASCII, so characters outside ASCII are replaced, and attaches
        /// metadata built from the definition's metadata lines. The callback is queued on
        /// UnityThreadDispatcher, and LogUploadComplete then runs on the continuation's thread.
        /// </summary>
        public void UploadStream2(string pContent, Action<bool> pOnFinished, StorageDefinition pStoDef)
        {
            if (!this.mInitialized)
                return;

			StorageReference storageContent = GetStorageReference(pStoDef);
			var stream = new MemoryStream(Encoding.ASCII.GetBytes(pContent));
            Task<StorageMetadata> uploadWorker = storageContent.PutStreamAsync(stream, 
                                 this.StringToMetadataChange(pStoDef.metaDataStr),
                                 new StorageProgress<UploadState>(this.DisplayUploadState),
                                 this.mCancellationTokenSource.Token);

            this.isUploading = true;
            uploadWorker.ContinueWith((t) => {
                if (t.IsFaulted) {
                    Debug.LogError(t.Exception.ToString());
                }

                this.isUploading = false;
                if (pOnFinished != null)
                {
                    UnityThreadDispatcher.Instance.Enqueue(() => {
                        pOnFinished(!(t.IsFaulted || t.IsCanceled));
                    });
                }
                this.LogUploadComplete(t);
            });
        }

        /// <summary>
        /// Coroutine counterpart of UploadStream2 with the same encoding and metadata.
        /// </summary>
        public void UploadStream(string pContent, Action<bool> pOnFinished, StorageDefinition pStoDef)
        {
            if (!this.mInitialized)
                return;
            
            Utilities.Common.CoroutineUtil.StartCoroutine(IEUploadStream(pContent, pOnFinished, pStoDef));
        }

        /// <summary>
        /// After the wait, the flag is cleared, the callback runs on the coroutine, and the
        /// completed task goes to LogUploadComplete.
        /// </summary>
        protected IEnumerator IEUploadStream(string pContent, Action<bool> pOnFinished, StorageDefinition pStoDef)
        {
            StorageReference storageContent = GetStorageReference(pStoDef);
            var stream = new MemoryStream(Encoding.ASCII.GetBytes(pContent));

            Task<StorageMetadata> uploadWorker = storageContent.PutStreamAsync(stream, 
                this.StringToMetadataChange(pStoDef.metaDataStr),
                new StorageProgress<UploadState>(this.DisplayUploadState),
                this.mCancellationTokenSource.Token);

            yield return new WaitForTaskCompletion(uploadWorker);

            if (uploadWorker.IsFaulted) {
                Debug.LogError(uploadWorker.Exception.ToString());
            }

            this.isUploading = false;
            if (pOnFinished != null)
                pOnFinished(!(uploadWorker.IsFaulted || uploadWorker.IsCanceled));
            this.LogUploadComplete(uploadWorker);
        }

        /// <summary>
        /// Reads the downloaded stream in 1024-byte chunks and appends each decoded chunk to
        /// content. The continuation reads that captured variable, so the callback receives the
        /// full text when the stream handler has finished, or the partial or empty text together
        /// with a faulted or cancelled task.
        /// </summary>
        public void DownloadStream2(Action<Task, string> pOnFinished, StorageDefinition pStoDef)
        {
            if (!this.mInitialized)
                return;
            
            string content = string.Empty;
			StorageReference storageContent = GetStorageReference(pStoDef);
            Task downloadWorker = storageContent.GetStreamAsync(
                stream => {
                    byte[] data = new byte[1024];
                    int bytesRead;
                    while((bytesRead = stream.Read(data, 0, data.Length)) > 0)
                    { 
                        content += Encoding.Default.GetString(data, 0, bytesRead); 
                    }
                },
                new StorageProgress<DownloadState>(this.DisplayDownloadState),
                this.mCancellationTokenSource.Token);

            this.isDownloading = true;
            downloadWorker.ContinueWith((t) => {
                if (t.IsFaulted) {
                    Debug.LogError(t.Exception.ToString());
                }

                this.isDownloading = false;
                if (pOnFinished != null) {
                    UnityThreadDispatcher.Instance.Enqueue(() => {
                        pOnFinished(t, content);
                    });
                }
            });
        }

        /// <summary>
        /// Coroutine counterpart of DownloadStream2; the callback gets the task so the caller can
        /// inspect IsFaulted and IsCanceled.
        /// </summary>
        public void DownloadStream(Action<Task, string> pOnFinished, StorageDefinition pStoDef)
        {
            if (!this.mInitialized)
                return;
            
            Utilities.Common.CoroutineUtil.StartCoroutine(IEDownloadStream(pOnFinished, pStoDef));
        }

        /// <summary>
        /// Same chunked read as DownloadStream2; content is passed to the callback after the wait,
        /// whatever the task's outcome.
        /// </summary>
        protected IEnumerator IEDownloadStream(Action<Task, string> pOnFinished, StorageDefinition pStoDef)
        {
            string content = string.Empty;
			StorageReference storageContent = GetStorageReference(pStoDef);
            Task downloadWorker = storageContent.GetStreamAsync(
                stream => {
                    byte[] data = new byte[1024];
                    int bytesRead;
                    while((bytesRead = stream.Read(data, 0, data.Length)) > 0)
                    { 
                        content += Encoding.Default.GetString(data, 0, bytesRead); 
                    }
                }, 
                new StorageProgress<DownloadState> (this.DisplayDownloadState),
                this.mCancellationTokenSource.Token);

            yield return new WaitForTaskCompletion(downloadWorker);

            if (downloadWorker.IsFaulted) {
                Debug.LogError(downloadWorker.Exception.ToString());
            }
            
            this.isDownloading = false;
            if (pOnFinished != null)
                pOnFinished(downloadWorker, content);
        }

        public void UploadFromFile(Action<bool> pOnFinished, string pFilePath, StorageDefinition pStoDef)
        {
            if (!this.mInitialized)
                return;
            
            Utilities.Common.CoroutineUtil.StartCoroutine(IEUploadFromFile(pOnFinished, pFilePath, pStoDef));
        }

        /// <summary>
        /// The file is read by PutFileAsync with the definition's metadata; success is reported
        /// once the task neither faulted nor was cancelled.
        /// </summary>
        protected IEnumerator IEUploadFromFile(Action<bool> pOnFinished, string pFilePath, StorageDefinition pStoDef)
        {
            string localFilenameUriString = PathToPersistentDataPathUriString(pFilePath);
			StorageReference storageContent = GetStorageReference(pStoDef);
			Task<StorageMetadata> uploadWorker = storageContent.PutFileAsync(localFilenameUriString, 
                                         this.StringToMetadataChange(pStoDef.metaDataStr),
                                         new StorageProgress<UploadState>(this.DisplayUploadState),
                                         this.mCancellationTokenSource.Token);

            yield return new WaitForTaskCompletion(uploadWorker);

            if (uploadWorker.IsFaulted) {
                Debug.LogError(uploadWorker.Exception.ToString());
            }

            this.isUploading = false;
            if (pOnFinished != null)
                pOnFinished(!(uploadWorker.IsFaulted || uploadWorker.IsCanceled));
            this.LogUploadComplete(uploadWorker);
        }

        /// <summary>
        /// Downloads the object to a local file under persistentDataPath and hands its text to the
        /// callback.
        /// </summary>
        public void DownloadToFile(Action<Task, string> pOnFinished, string pOutPutPath, StorageDefinition pStoDef)
        {
            if (!this.mInitialized)
                return;
            
            Utilities.Common.CoroutineUtil.StartCoroutine(IEDownloadToFile(pOnFinished, pOutPutPath, pStoDef));
        }

        /// <summary>
        /// On success the written file is read back through the path decoded from its URI. On
        /// failure the file is not read and content stays empty.
        /// </summary>
        protected IEnumerator IEDownloadToFile(Action<Task, string> pOnFinished, string pOutPutPath, StorageDefinition pStoDef)
        {
            StorageReference storageContent = GetStorageReference(pStoDef);
            string localFilenameUriString = PathToPersistentDataPathUriString(pOutPutPath);

            Task downloadWorker = storageContent.GetFileAsync(localFilenameUriString, 
                new StorageProgress<DownloadState>(this.DisplayDownloadState),
                this.mCancellationTokenSource.Token);

            string content = string.Empty;
            yield return new WaitForTaskCompletion(downloadWorker);

            if (downloadWorker.IsFaulted) {
                Debug.LogError(downloadWorker.Exception.ToString());
            }

            bool success = !(downloadWorker.IsFaulted || downloadWorker.IsCanceled);
            if (success) {
                string result_path = this.FileUriStringToPath(localFilenameUriString);
                content = System.IO.File.ReadAllText(result_path);
            }

            this.isDownloading = false;
            if (pOnFinished != null)
                pOnFinished(downloadWorker, content);
        }


        /// <summary>
        /// Continuation version of the byte upload. It is the only helper that logs an error when
        /// called before initialize. The text is sent as UTF-8 bytes with metadata from the
        /// definition, and the callback is queued on UnityThreadDispatcher.
        /// </summary>
        public void UploadBytes2(string pContent, System.Action<bool> pOnFinished, StorageDefinition pStoDef)
        {
            if (!this.mInitialized)
            {
                Debug.LogError("Not initialized!");
                return;
            }

            //Initial Upload Information
			StorageReference storageContent = GetStorageReference(pStoDef);
			Task<StorageMetadata> uploadWorker = storageContent.PutBytesAsync(UTF8Encoding.UTF8.GetBytes(pContent),
                                                                              this.StringToMetadataChange(pStoDef.metaDataStr),
                                                                              new StorageProgress<UploadState>(this.DisplayUploadState),
                                                                              this.mCancellationTokenSource.Token);

            this.isUploading = true;
            uploadWorker.ContinueWith(t => {

                bool success = !(t.IsFaulted || t.IsCanceled);

                this.isUploading = false;
                if (t.IsFaulted) {
                    Debug.LogError(t.Exception.ToString());
                }

                if (pOnFinished != null)
                {
                    UnityThreadDispatcher.Instance.Enqueue(() => {
                        pOnFinished(success);
                    });
                }
                LogUploadComplete(t);
            });
        }

        /// <summary>
        /// Coroutine counterpart of UploadBytes2 with the same UTF-8 encoding and metadata.
        /// </summary>
        public void UploadBytes(string pContent, System.Action<bool> pOnFinished, StorageDefinition pStoDef)
        {
            if (!this.mInitialized)
                return;
            
            Utilities.Common.CoroutineUtil.StartCoroutine(IEUploadBytes(pContent, pOnFinished, pStoDef));
        }

        /// <summary>
        /// Reports success unless the task faulted or was cancelled, then passes the task to
        /// LogUploadComplete.
        /// </summary>
        IEnumerator IEUploadBytes(string pContent, System.Action<bool> pOnFinished, StorageDefinition pStoDef)
        {
            //Initial Upload Information
			StorageReference storageContent = GetStorageReference(pStoDef);
			Task<StorageMetadata> uploadWorker = storageContent.PutBytesAsync(UTF8Encoding.UTF8.GetBytes(pContent),
				this.StringToMetadataChange(pStoDef.metaDataStr),
				new StorageProgress<UploadState>(this.DisplayUploadState),
				this.mCancellationTokenSource.Token);

			yield return new WaitForTaskCompletion(uploadWorker);

            if (uploadWorker.IsFaulted)
            {
                Debug.LogError(uploadWorker.Exception.ToString());
            }

            this.isUploading = false;
            if (pOnFinished != null)
                pOnFinished(!(uploadWorker.IsFaulted || uploadWorker.IsCanceled));
            this.LogUploadComplete(uploadWorker);
        }

        /// <summary>
        /// Continuation version of the byte download. It requests at most 16 * 1024 * 1024 =
        /// 16,777,216 bytes, decodes them to text on success, and queues the callback with the task
        /// and text. DownloadStorageGameData and ForceDownloadStorageGameData depend on this
        /// method.
        /// </summary>
        public void DownloadBytes2(System.Action<Task, string> pOnFinished, StorageDefinition pStoDef)
        {
            if (!this.mInitialized)
                return;
            
			StorageReference storageContent = GetStorageReference(pStoDef);
            const long maxAllowedSize = 16 * 1024 * 1024;

			Task<byte[]> downloadWorker = storageContent.GetBytesAsync(maxAllowedSize,
				new StorageProgress<DownloadState>(this.DisplayDownloadState),
				this.mCancellationTokenSource.Token);

            // Captured by the continuation; it stays empty unless the task succeeds, so callers
            // must check the task before parsing it.
            string content = string.Empty;
            this.isDownloading = true;
            downloadWorker.ContinueWith(t => {
                this.isDownloading = false;
                bool success = !(t.IsFaulted || t.IsCanceled);
                if (success) {
                    content = UTF8Encoding.Default.GetString(t.Result);
                }

                if (t.IsFaulted) {
                    Debug.LogError(t.Exception.ToString());
                    // Gives fuller error logging in addition to the plain exception text above.
                    this.LogException(t.Exception);
                }
                if (pOnFinished != null)
                {
                    UnityThreadDispatcher.Instance.Enqueue(() => {
                        pOnFinished(t, content);
                    });
                }
            });
        }

        /// <summary>
        /// Coroutine counterpart of DownloadBytes2 with the same 16,777,216-byte limit.
        /// </summary>
        public void DownloadBytes(System.Action<Task, string> pOnFinished, StorageDefinition pStoDef)
        {
            if (!this.mInitialized)
                return;
            
            Utilities.Common.CoroutineUtil.StartCoroutine(IEDownLoadBytes(pOnFinished, pStoDef));
        }

        /// <summary>
        /// The callback gets the task and the text, which stays empty on failure.
        /// </summary>
        IEnumerator IEDownLoadBytes(System.Action<Task, string> pOnFinished, StorageDefinition pStoDef)
        {

			StorageReference storageRef = GetStorageReference(pStoDef);
            const long maxAllowedSize = 16 * 1024 * 1024;

			Task<byte[]> downloadWorker = storageRef.GetBytesAsync(maxAllowedSize,
				new StorageProgress<DownloadState>(this.DisplayDownloadState),
				this.mCancellationTokenSource.Token);

            string content = string.Empty;
            yield return new WaitForTaskCompletion(downloadWorker);

            if (downloadWorker.IsFaulted)
            {
                Debug.LogError(downloadWorker.Exception.ToString());
            }

            bool success = !(downloadWorker.IsFaulted || downloadWorker.IsCanceled);
            if (success) {
                content = UTF8Encoding.Default.GetString(downloadWorker.Result);
            }

            this.isDownloading = false;
            if (pOnFinished != null)
                pOnFinished(downloadWorker, content);
        }

        private string FileUriStringToPath(string fileUriString)
        {
            var uri = new Uri(fileUriString);
            return Uri.UnescapeDataString(uri.PathAndQuery);
        }

        private StorageReference GetStorageReference(StorageDefinition pStoDef)
        {
            string location = GetLocation(pStoDef);
            if (location.StartsWith("gs://") || location.StartsWith("http://") || location.StartsWith("https://"))
            {
                var uri = new Uri(location);
                var firebaseStorage = FirebaseStorage.GetInstance(string.Format("{0}://{1}", uri.Scheme, uri.Host));
                return firebaseStorage.GetReferenceFromUrl(location);
            }
            return FirebaseStorage.DefaultInstance.GetReference(location);
        }

        private string PathToPersistentDataPathUriString(string filename)
        {
            if (filename.StartsWith(URI_FILE_SCHEME))
                return filename;
            return string.Format("{0}{1}/{2}", URI_FILE_SCHEME, UnityEngine.Application.persistentDataPath, filename);
        }

        /// <summary>
        /// Progress handler passed to every upload; its body is empty.
        /// </summary>
        private void DisplayUploadState(Firebase.Storage.UploadState uploadState)
        {
        }

        /// <summary>
        /// Called with each finished upload task; its body is empty.
        /// </summary>
        private void LogUploadComplete(Task<StorageMetadata> task)
        {
        }

        /// <summary>
        /// Parses "key=value" lines into a MetadataChange. The five standard keys set their own
        /// properties, and any other key becomes custom metadata. Blank lines and lines without
        /// exactly one '=' are skipped. For example, "username=bob\nuserId=u1" yields two custom
        /// entries. Returns null when no line qualified, so the upload carries no metadata change.
        /// </summary>
        private Firebase.Storage.MetadataChange StringToMetadataChange(string metadataString)
        {
            bool valid = false;
            var meta = new Firebase.Storage.MetadataChange();
            var customMeta = new Dictionary<string, string>();
            foreach (string line in metadataString.Split('\n'))
            {
                if (line.Trim() == string.Empty)
                    continue;
                string[] parts = line.Split('=');
                if (parts.Length != 2)
                    continue;
                valid = true;
                string left = parts[0];
                string right = parts[1];
                if (left == "CacheControl")
                {
                    meta.CacheControl = right;
                }
                else if (left == "ContentDisposition")
                {
                    meta.ContentDisposition = right;
                }
                else if (left == "ContentEncoding")
                {
                    meta.ContentEncoding = right;
                }
                else if (left == "ContentLanguage")
                {
                    meta.ContentLanguage = right;
                }
                else if (left == "ContentType")
                {
                    meta.ContentType = right;
                }
                else
                {
                    // The dictionary indexer is used, so a repeated key keeps the value from its
                    // last line.
                    customMeta[left] = right;
                }
            }
            if (customMeta.Count > 0)
            {
                meta.CustomMetadata = customMeta;
            }
            return valid ? meta : null;
        }

        /// <summary>
        /// Flattens metadata into "key=value" lines, the same format StringToMetadataChange reads.
        /// </summary>
        private string MetadataToString(Firebase.Storage.StorageMetadata metadata, bool onlyMutableFields)
        {
            // Map all metadata fields to values we will join into a string. Only
            // mutable fields are included if |onlyMutableFields| is true
            Dictionary<string, object> metadataMap = new Dictionary<string, object>
            {
                { "ContentType", metadata.ContentType },
                { "CacheControl", metadata.CacheControl },
                { "ContentDisposition", metadata.ContentDisposition },
                { "ContentEncoding", metadata.ContentEncoding },
                { "ContentLanguage", metadata.ContentLanguage }
            };
            if (!onlyMutableFields)
            {
                Dictionary<string, object> nonmutableMetadataMap = new Dictionary<string, object>
                {
                    { "Reference", metadata.Reference != null ? metadata.Reference.Path : null },
                    { "Path", metadata.Path },
                    { "Name", metadata.Name },
                    { "Bucket", metadata.Bucket },
                    { "Generation", metadata.Generation },
                    { "MetadataGeneration", metadata.MetadataGeneration },
                    { "CreationTimeMillis", metadata.CreationTimeMillis },
                    { "UpdatedTimeMillis", metadata.UpdatedTimeMillis },
                    { "SizeBytes", metadata.SizeBytes },
                    { "Md5Hash", metadata.Md5Hash },
                    { "DownloadUrl", metadata.DownloadUrl }
                };
                // Merged with the indexer, so each key appears once in the output.
                foreach (KeyValuePair<string, object> kv in nonmutableMetadataMap)
                {
                    metadataMap[kv.Key] = kv.Value;
                }
                IList<Uri> downloadURLs = metadata.DownloadUrls;
                for (int i = 0; i < downloadURLs.Count; ++i)
                {
                    // Each URL gets an indexed key, for example "DownloadUrls[0]" and
                    // "DownloadUrls[1]" for two URLs.
                    metadataMap[String.Format("DownloadUrls[{0}]", i)] = downloadURLs[i];
                }
            }

            // Add any custom metadata always.
            foreach (string key in metadata.CustomMetadataKeys)
            {
                // Custom keys are written last with the indexer, so a custom key that matches a
                // standard name replaces that value.
                metadataMap[key] = metadata.GetCustomMetadata(key);
            }
            List<string> components = new List<string>();
            foreach (KeyValuePair<string, object> kv in metadataMap)
            {
                components.Add(String.Format("{0}={1}", kv.Key, kv.Value));
            }
            return String.Join("\n", components.ToArray());
        }

        private void DisplayDownloadState(Firebase.Storage.DownloadState downloadState)
        {
        }

        private string GetLocation(StorageDefinition pStoDef)
        {
            string root = string.Format("{0}/{1}", this.mStorageBucket, pStoDef.rootFolder);
            return string.Format("{0}/{1}.json", root, pStoDef.userId);
        }

        // Log any exceptions from a task completion. This should be used in situations where the result of
        // the task result isn't logged and all exception from the task are being observed.
        private void LogException(Exception exception)
        {
            // Storage exceptions also log their error code, HTTP result code and recoverable flag;
            // anything else logs only its text.
            var storageException = exception as StorageException;
            if (storageException != null)
            {
                Debug.LogError(String.Format("[storage]: Error Code: {0}", storageException.ErrorCode));
                Debug.LogError(String.Format("[storage]: HTTP Result Code: {0}", storageException.HttpResultCode));
                Debug.LogError(String.Format("[storage]: Recoverable: {0}", storageException.IsRecoverableException));
                Debug.LogError("[storage]: " + storageException.ToString());
            }
            else
            {
                Debug.LogError(exception.ToString());
            }
        }

        // The URI scheme used when storing a local file as a URI string.
        protected static readonly string URI_FILE_SCHEME = System.Uri.UriSchemeFile + "://";

        //The definition of a storage
        public class StorageDefinition
        {
            /// <summary>
            /// Used as the object's file name by GetLocation and as the "userId" metadata value.
            /// </summary>
            public string userId
            {
                get;
                private set;
            }

            /// <summary>
            /// Stored in StorageGameData on upload; setUserName keeps it in step with the
            /// "username" metadata line.
            /// </summary>
            public string userName
            {
                get;
                private set;
            }

            /// <summary>
            /// Raw "key=value" lines; metaDataStr filters them before StringToMetadataChange parses
            /// them.
            /// </summary>
            public List<string> metaData
            {
                get;
                private set;
            }

            public string rootFolder
            {
                get;
                private set;
            }

            /// <summary>
            /// Joins with newlines the entries that split into exactly two parts with a non-empty
            /// value. An empty user name makes "username=", which is dropped, while "userId=u1" is
            /// kept.
            /// </summary>
            public string metaDataStr
            {
                get {
                    List<string> meta = new List<string>();
                    foreach (string data in this.metaData)
                    {
                        string[] str = data.Split('=');
                        if (str.Length == 2 && !string.IsNullOrEmpty(str[1])) {
                            meta.Add(data);
                        }
                    }
                    return string.Join("\n", meta.ToArray());
                }
            }

			/// <summary>
			/// Starts the metadata with "username" and "userId" lines and uses the "android_users"
			/// root folder.
			/// </summary>
			public StorageDefinition(string pUserId, string pUserName)
			{
                this.userId = pUserId;
                this.userName = pUserName;
				this.metaData = new List<string>();
				this.metaData.Add("username=" + pUserName);
				this.metaData.Add("userId=" + this.userId);
				this.rootFolder = "android_users";
			}

			/// <summary>
			/// Same as the two-argument constructor, but the caller chooses the root folder that
			/// GetLocation places before the user id.
			/// </summary>
			public StorageDefinition(string pUserId, string pUserName, string pRootFolder)
			{
				this.userId = pUserId;
                this.userName = pUserName;
                this.metaData = new List<string>();
				this.metaData.Add("username=" + pUserName);
				this.metaData.Add("userId=" + this.userId);
				this.rootFolder = pRootFolder;
			}

            /// <summary>
            /// Rewrites every "username=" entry in place, so the next upload carries the new name.
            /// The user id and root folder are left unchanged.
            /// </summary>
            public void setUserName(string pUserName)
            {
                this.userName = pUserName;
                for (int i = 0; i < this.metaData.Count; i++) {
                    if (this.metaData[i].StartsWith("username=")) {
                        this.metaData[i] = "username=" + pUserName;
                    }
                }
            }
        }
    }
}
