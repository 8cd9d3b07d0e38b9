using System.IO;
using weldeRel.Util;

namespace weldeRel.Tests
{
    internal static class TestEnvironment
    {
        /// <summary>
        /// Keeps the product's debug log in the test's temp folder.
        /// </summary>
        public static void Init()
        {
            DebugLogger.LogFilePath = Path.Combine(Path.GetTempPath(), "weldeRel.Tests.debug_log.txt");
        }
    }
}
