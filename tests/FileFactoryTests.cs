/*
 * Checks that GetFileForSeq refuses a path ending in .seq by throwing FileException instead of
 * returning a data file.
 */
using System.IO;
using Keysight.Wfe.FileOperations;
using Xunit;

namespace Keysight.Wfe.FileOperations.Tests
{
    public class FileFactoryTests
    {
        [Fact]
        public void GetFileForSeq_RefusesASequenceFile()
        {
            Assert.Throws<FileException>(() => FileFactory.GetFileForSeq(Path.Combine(Path.GetTempPath(), "steps.seq")));
        }
    }
}
