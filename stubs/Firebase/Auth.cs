// Stand-in for Firebase Auth: anonymous sign-in gives a local id, kept in a file under Application.persistentDataPath.
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Auth
{
    public class FirebaseUser
    {
        internal FirebaseUser(string pUserId) { UserId = pUserId; }

        public string UserId { get; private set; }
        public bool IsAnonymous { get { return true; } }
    }

    public sealed class FirebaseAuth : IDisposable
    {
        static readonly object sLock = new object();
        static FirebaseAuth sDefault;

        public static FirebaseAuth DefaultInstance
        {
            get
            {
                lock (sLock)
                {
                    if (sDefault == null) sDefault = new FirebaseAuth();
                    return sDefault;
                }
            }
        }

        /// <summary>
        /// In this stub CurrentUser stays null until SignInAnonymouslyAsync runs. Firebase Auth
        /// instead restores a user signed in on an earlier run.
        /// </summary>
        public FirebaseUser CurrentUser { get; private set; }

        // The same id on every sign-in from this data folder, as the service remembers the device's anonymous account.
        public Task<FirebaseUser> SignInAnonymouslyAsync()
        {
            return UnityEngine.Engine.Outside(Task.Run(() =>
            {
                lock (sLock)
                {
                    string file = Path.Combine(Application.persistentDataPath, "firebase-auth.txt");
                    string id = File.Exists(file) ? File.ReadAllText(file).Trim() : string.Empty;
                    if (id.Length == 0)
                    {
                        id = Guid.NewGuid().ToString("N");
                        Directory.CreateDirectory(Path.GetDirectoryName(file));
                        File.WriteAllText(file, id);
                    }
                    CurrentUser = new FirebaseUser(id);
                    return CurrentUser;
                }
            }));
        }

        public void Dispose()
        {
            lock (sLock)
            {
                CurrentUser = null;
                if (sDefault == this) sDefault = null;
            }
        }
    }
}
