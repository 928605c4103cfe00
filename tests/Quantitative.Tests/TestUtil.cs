/*
 * Creates a fresh, uniquely named folder under the system temp path, one per call.
 */
using System;
using System.IO;

namespace Quantitative.Tests
{
    internal static class TestUtil
    {
        public static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "quanttest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
