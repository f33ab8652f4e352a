using System.Threading.Tasks;
using Firebase.Auth;

namespace IdleDefense
{
    /// <summary>
    /// Signs the device in to Firebase with an anonymous account, which the database and storage
    /// services need. initialize must run before signinAnonymously.
    /// </summary>
    public class RFirebaseAuth
    {
        private FirebaseAuth mAuth;

        public void initialize()
        {
            mAuth = FirebaseAuth.DefaultInstance;
        }

        public Task<FirebaseUser> signinAnonymously()
        {
            return mAuth.SignInAnonymouslyAsync();
        }

        public void Dispose()
        {
            if (mAuth != null)
            {
                mAuth.Dispose();
                mAuth = null;
            }
        }
    }
}
