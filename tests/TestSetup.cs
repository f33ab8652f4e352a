using System.IO;
using Xunit;

// The engine stand-in is one world per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class TestSetup
    {
        /// <summary>A fresh, empty data folder for one test.</summary>
        public static string newDataFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "idle-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
