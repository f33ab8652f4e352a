// Stand-in for Firebase Storage: objects are files under <cloud folder>/storage/<bucket>/<path> (see FirebaseApp), each
// with its metadata in a "<file>.meta" JSON beside it; transfers complete on a worker thread like the service's tasks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Firebase.Storage
{
    public sealed class FirebaseStorage
    {
        static readonly Dictionary<string, FirebaseStorage> sInstances = new Dictionary<string, FirebaseStorage>();
        readonly string mBucket;

        FirebaseStorage(string pBucket) { mBucket = pBucket; }

        /// <summary>
        /// The default instance here uses the empty bucket name, so its objects lie directly under
        /// the storage folder. Firebase Storage's default instance uses the bucket configured for
        /// the app.
        /// </summary>
        public static FirebaseStorage DefaultInstance { get { return GetInstance(string.Empty); } }

        public static FirebaseStorage GetInstance(string url)
        {
            lock (sInstances)
            {
                string bucket = string.IsNullOrEmpty(url) ? string.Empty : new Uri(url).Host;
                if (!sInstances.TryGetValue(bucket, out FirebaseStorage storage))
                {
                    storage = new FirebaseStorage(bucket);
                    sInstances[bucket] = storage;
                }
                return storage;
            }
        }

        public StorageReference GetReference(string location) { return new StorageReference(mBucket, location); }

        // "gs://bucket/a/b.json" → the object "a/b.json" of that bucket.
        public StorageReference GetReferenceFromUrl(string fullUrl)
        {
            var uri = new Uri(fullUrl);
            return new StorageReference(uri.Host, Uri.UnescapeDataString(uri.AbsolutePath));
        }
    }

    public class StorageReference
    {
        internal static readonly object sLock = new object();
        readonly string mBucket;
        readonly string mPath;

        internal StorageReference(string pBucket, string pPath)
        {
            mBucket = pBucket;
            mPath = string.Join("/", (pPath ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
        }

        public string Path { get { return "/" + mPath; } }
        internal string name { get { return mPath.Substring(mPath.LastIndexOf('/') + 1); } }
        internal string bucket { get { return mBucket; } }

        internal string file { get { return System.IO.Path.Combine(FirebaseApp.cloudPath, "storage", mBucket, mPath); } }

        public Task DeleteAsync()
        {
            return UnityEngine.Engine.Outside(Task.Run(() =>
            {
                lock (sLock)
                {
                    requireObject();
                    File.Delete(file);
                    File.Delete(file + ".meta");
                }
            }));
        }

        public Task<byte[]> GetBytesAsync(long maxDownloadSizeBytes, StorageProgress<DownloadState> progressHandler, CancellationToken cancelToken)
        {
            return UnityEngine.Engine.Outside(Task.Run(() =>
            {
                byte[] data = download(progressHandler, cancelToken);
                if (data.Length > maxDownloadSizeBytes)
                    throw new StorageException(StorageException.ErrorDownloadSizeExceeded, 0, "The download exceeded the maximum allowed size of " + maxDownloadSizeBytes + " bytes.");
                return data;
            }, cancelToken));
        }

        public Task GetStreamAsync(Action<Stream> streamProcessor, StorageProgress<DownloadState> progressHandler, CancellationToken cancelToken)
        {
            return UnityEngine.Engine.Outside(Task.Run(() =>
            {
                using (var stream = new MemoryStream(download(progressHandler, cancelToken))) streamProcessor(stream);
            }, cancelToken));
        }

        public Task GetFileAsync(string destinationFilePath, StorageProgress<DownloadState> progressHandler, CancellationToken cancelToken)
        {
            return UnityEngine.Engine.Outside(Task.Run(() =>
            {
                byte[] data = download(progressHandler, cancelToken);
                string target = localPath(destinationFilePath);
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
                File.WriteAllBytes(target, data);
            }, cancelToken));
        }

        public Task<StorageMetadata> PutBytesAsync(byte[] bytes, MetadataChange customMetadata, StorageProgress<UploadState> progressHandler, CancellationToken cancelToken)
        {
            return UnityEngine.Engine.Outside(Task.Run(() => upload(bytes, customMetadata, progressHandler, cancelToken), cancelToken));
        }

        public Task<StorageMetadata> PutStreamAsync(Stream stream, MetadataChange customMetadata, StorageProgress<UploadState> progressHandler, CancellationToken cancelToken)
        {
            return UnityEngine.Engine.Outside(Task.Run(() =>
            {
                var buffer = new MemoryStream();
                stream.CopyTo(buffer);
                return upload(buffer.ToArray(), customMetadata, progressHandler, cancelToken);
            }, cancelToken));
        }

        public Task<StorageMetadata> PutFileAsync(string filePath, MetadataChange customMetadata, StorageProgress<UploadState> progressHandler, CancellationToken cancelToken)
        {
            return UnityEngine.Engine.Outside(Task.Run(() => upload(File.ReadAllBytes(localPath(filePath)), customMetadata, progressHandler, cancelToken), cancelToken));
        }

        byte[] download(StorageProgress<DownloadState> pProgress, CancellationToken pCancel)
        {
            byte[] data;
            lock (sLock)
            {
                requireObject();
                data = File.ReadAllBytes(file);
            }
            pCancel.ThrowIfCancellationRequested();
            // Progress is reported once here, after the whole object is read, with an empty state.
            // Firebase Storage reports during the transfer, with byte counts.
            if (pProgress != null) pProgress.Report(new DownloadState());
            return data;
        }

        StorageMetadata upload(byte[] pData, MetadataChange pChange, StorageProgress<UploadState> pProgress, CancellationToken pCancel)
        {
            pCancel.ThrowIfCancellationRequested();
            StorageMetadata metadata;
            lock (sLock)
            {
                StorageMetadata.Record old = readRecord();
                // Generations here count up from 1 with each upload and start over after
                // DeleteAsync removes the .meta file. Firebase Storage gives generations as large
                // time-based numbers.
                var record = new StorageMetadata.Record
                {
                    Generation = old == null ? 1 : old.Generation + 1,
                    MetadataGeneration = 1,
                    Created = DateTime.UtcNow,
                    Updated = DateTime.UtcNow,
                    Size = pData.Length,
                    Md5 = Convert.ToBase64String(MD5.HashData(pData)),
                    Custom = new Dictionary<string, string>()
                };
                if (pChange != null)
                {
                    record.ContentType = pChange.ContentType;
                    record.CacheControl = pChange.CacheControl;
                    record.ContentDisposition = pChange.ContentDisposition;
                    record.ContentEncoding = pChange.ContentEncoding;
                    record.ContentLanguage = pChange.ContentLanguage;
                    if (pChange.CustomMetadata != null) record.Custom = new Dictionary<string, string>(pChange.CustomMetadata);
                }
                FirebaseApp.writeCloudFile(file, pData);
                FirebaseApp.writeCloudFile(file + ".meta", JsonSerializer.SerializeToUtf8Bytes(record));
                metadata = new StorageMetadata(this, record);
            }
            if (pProgress != null) pProgress.Report(new UploadState());
            return metadata;
        }

        void requireObject()
        {
            if (!File.Exists(file)) throw new StorageException(StorageException.ErrorObjectNotFound, 404, "Object does not exist at location: " + Path);
        }

        StorageMetadata.Record readRecord()
        {
            return File.Exists(file + ".meta") ? JsonSerializer.Deserialize<StorageMetadata.Record>(File.ReadAllText(file + ".meta")) : null;
        }

        // Accepts a plain path or a "file://" URI.
        static string localPath(string pPathOrUri)
        {
            return pPathOrUri.StartsWith(Uri.UriSchemeFile + "://") ? new Uri(pPathOrUri).LocalPath : pPathOrUri;
        }
    }

    public class MetadataChange
    {
        public string CacheControl { get; set; }
        public string ContentDisposition { get; set; }
        public string ContentEncoding { get; set; }
        public string ContentLanguage { get; set; }
        public string ContentType { get; set; }
        public IDictionary<string, string> CustomMetadata { get; set; }
    }

    public class StorageMetadata
    {
        internal class Record
        {
            public long Generation { get; set; }
            public long MetadataGeneration { get; set; }
            public DateTime Created { get; set; }
            public DateTime Updated { get; set; }
            public long Size { get; set; }
            public string Md5 { get; set; }
            public string ContentType { get; set; }
            public string CacheControl { get; set; }
            public string ContentDisposition { get; set; }
            public string ContentEncoding { get; set; }
            public string ContentLanguage { get; set; }
            public Dictionary<string, string> Custom { get; set; }
        }

        readonly Record mRecord;

        internal StorageMetadata(StorageReference pReference, Record pRecord)
        {
            Reference = pReference;
            mRecord = pRecord;
        }

        public StorageReference Reference { get; private set; }
        public string Path { get { return Reference.Path; } }
        public string Name { get { return Reference.name; } }
        public string Bucket { get { return Reference.bucket; } }
        public string Generation { get { return mRecord.Generation.ToString(); } }
        public string MetadataGeneration { get { return mRecord.MetadataGeneration.ToString(); } }
        public DateTime CreationTimeMillis { get { return mRecord.Created; } }
        public DateTime UpdatedTimeMillis { get { return mRecord.Updated; } }
        public long SizeBytes { get { return mRecord.Size; } }
        public string Md5Hash { get { return mRecord.Md5; } }
        public string ContentType { get { return mRecord.ContentType; } }
        public string CacheControl { get { return mRecord.CacheControl; } }
        public string ContentDisposition { get { return mRecord.ContentDisposition; } }
        public string ContentEncoding { get { return mRecord.ContentEncoding; } }
        public string ContentLanguage { get { return mRecord.ContentLanguage; } }
        // The local replacement serves its objects as files.
        public Uri DownloadUrl { get { return new Uri(Reference.file); } }
        public IList<Uri> DownloadUrls { get { return new List<Uri> { DownloadUrl }; } }
        public IEnumerable<string> CustomMetadataKeys { get { return mRecord.Custom.Keys; } }

        public string GetCustomMetadata(string key)
        {
            return mRecord.Custom.TryGetValue(key, out string value) ? value : null;
        }
    }

    public class StorageProgress<T> : IProgress<T>
    {
        readonly Action<T> mHandler;

        public StorageProgress(Action<T> handler) { mHandler = handler; }

        public void Report(T value) { mHandler(value); }
    }

    /// <summary>
    /// This class has no members in this stub, and neither does DownloadState. Firebase Storage's
    /// upload and download states carry the bytes transferred and the total byte count.
    /// </summary>
    public class UploadState
    {
    }

    public class DownloadState
    {
    }

    public class StorageException : Exception
    {
        public const int ErrorObjectNotFound = -13010;
        public const int ErrorDownloadSizeExceeded = -13032;

        internal StorageException(int pErrorCode, int pHttpResultCode, string pMessage) : base(pMessage)
        {
            ErrorCode = pErrorCode;
            HttpResultCode = pHttpResultCode;
        }

        public int ErrorCode { get; private set; }
        public int HttpResultCode { get; private set; }
        public bool IsRecoverableException { get { return false; } }
    }
}
