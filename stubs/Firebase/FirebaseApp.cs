// Stand-in for Firebase's app object: the dependency check always finds the (local) services available; the cloud the
// local Storage and Database keep is a folder that every data folder (device) of this machine shares.
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available = 0
    }

    public sealed class AppOptions
    {
        // No google-services file here: empty, so callers keep their own default bucket.
        public string StorageBucket { get; set; } = string.Empty;
    }

    public sealed class FirebaseApp
    {
        static FirebaseApp sDefault;

        public static FirebaseApp DefaultInstance
        {
            get
            {
                if (sDefault == null) sDefault = new FirebaseApp();
                return sDefault;
            }
        }

        public AppOptions Options { get; } = new AppOptions();

        // The FIREBASE_CLOUD_DIR setting, else "firebase-cloud" beside the data folder.
        internal static string cloudPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("FIREBASE_CLOUD_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Application.persistentDataPath)), "firebase-cloud") : dir;
            }
        }

        // A cloud file is replaced whole, so a program that quits while the service writes leaves the old file or the new.
        internal static void writeCloudFile(string pFile, byte[] pData)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(pFile));
            string part = pFile + "." + Environment.ProcessId + ".part";
            File.WriteAllBytes(part, pData);
            File.Move(part, pFile, true);
        }

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return UnityEngine.Engine.Outside(Task.Run(() => DependencyStatus.Available));
        }
    }
}
