/*
 * Builds a temporary batch folder with a results folder of mixed files and a few sibling entries.
 * It checks which names FileUtilities reports as batch files and sample folders, and the path it
 * builds for a batch file.
 */
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;
using Xunit;

namespace Quantitative.Tests
{
    public class FileUtilitiesTests
    {
        [Fact]
        public void FindsBatchFilesInTheResultsFolderAndSampleFoldersInTheBatchFolder()
        {
            string dir = TestUtil.NewTempDir();
            string results = Directory.CreateDirectory(Path.Combine(dir, FileUtilities.ResultsFolderName)).FullName;
            File.WriteAllText(Path.Combine(results, "a.batch.xml"), string.Empty);
            File.WriteAllText(Path.Combine(results, "b.batch.bin"), string.Empty);
            File.WriteAllText(Path.Combine(results, "notes.txt"), string.Empty);
            Directory.CreateDirectory(Path.Combine(dir, "S1.d"));
            Directory.CreateDirectory(Path.Combine(dir, "other"));
            File.WriteAllText(Path.Combine(dir, "S2.d.txt"), string.Empty);

            // Both .batch.xml and .batch.bin count as batch files, in the order shown, and
            // notes.txt does not.
            Assert.Equal(new[] { "b.batch.bin", "a.batch.xml" }, FileUtilities.FindBatchFiles(dir));
            // Only the directory ending in ".d" counts as a sample folder: not "other", and not
            // the file S2.d.txt.
            Assert.Equal(new[] { "S1.d" }, FileUtilities.FindSampleDirectories(dir));
            // The batch file path points into the results folder, not the batch folder itself.
            Assert.Equal(Path.Combine(results, "a.batch.xml"), FileUtilities.GetBatchFilePath(dir, "a.batch.xml"));
        }
    }
}
