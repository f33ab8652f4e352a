using System.IO;
using Xunit;

// The engine stand-in is one world per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class TestSetup
    {
        /// <summary>A fresh, empty data folder for one test, alone in its folder so the cloud stand-ins beside it are its own.</summary>
        public static string newDataFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "idle-tests", Path.GetRandomFileName(), "data");
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
