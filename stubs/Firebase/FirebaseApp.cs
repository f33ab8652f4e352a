// Stand-in for Firebase's app object: the dependency check always finds the (local) services available.
using System.Threading.Tasks;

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

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.Run(() => DependencyStatus.Available);
        }
    }
}
