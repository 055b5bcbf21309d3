using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

// The program's singletons (Settings, Config, UserMsg, the simulated instruments) are process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenriVio.Tests
{
    /// <summary>Scratch folders for the tests, under the system's temp folder; the program's culture (en-US).</summary>
    static class TestDirs
    {
        static TestDirs()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }

        public static string Fresh(string name)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            // One root per test process: test runs of other work trees on this machine use their own.
            string dir = Path.Combine(Path.GetTempPath(), "zenrivio-tests", System.Diagnostics.Process.GetCurrentProcess().Id.ToString(), name);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
