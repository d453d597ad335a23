using System;
using System.IO;

namespace Keysight.Wfe.FileOperations.Tests
{
    /// <summary>
    /// Paths in a new folder of the temp directory, one folder a call.
    /// </summary>
    internal static class TestFiles
    {
        public static string NewPath(string strFileName)
        {
            string strFolder = Path.Combine(Path.GetTempPath(), "wfe-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strFolder);
            return Path.Combine(strFolder, strFileName);
        }
    }
}
