/*
 * Round-trips a hand-written batch through the open, save-as, close and reopen commands. It checks
 * that the rows, their parent-child links, the root attributes and the written hash code all
 * survive, and that a batch reopened with the last argument true refuses a plain save. A second
 * test checks that a missing file or a file edited after saving fails to open, with a message
 * naming the file.
 */
using System;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Xunit;

namespace Quantitative.Tests
{
    public class BatchFileTests
    {
        /// <summary>
        /// Two samples of batch 1, each with a Caffeine target; only sample 2 has a qualifier, and
        /// neither has a hash code or a CalibrationReferenceSampleID.
        /// </summary>
        private const string HandWrittenBatch =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
            "<QuantitationDataSet xmlns=\"Quantitation\" AnalystName=\"Ann\" AuditTrail=\"true\" RelativeISTD=\"true\" " +
            "BracketingType=\"OverlappedCalibration\" AnalysisTimeStamp=\"2024-03-01T10:20:30\">\n" +
            "  <Batch><BatchID>1</BatchID><SampleID>1</SampleID><SampleName>Cal 1</SampleName>" +
            "<SampleType>Calibration</SampleType><DataFileName>cal1.d</DataFileName><LevelName>L1</LevelName></Batch>\n" +
            "  <Batch><BatchID>1</BatchID><SampleID>2</SampleID><SampleName>Unknown 1</SampleName>" +
            "<SampleType>Sample</SampleType><DataFileName>unk1.d</DataFileName><Dilution>2.5</Dilution></Batch>\n" +
            "  <TargetCompound><BatchID>1</BatchID><SampleID>1</SampleID><CompoundID>1</CompoundID>" +
            "<CompoundName>Caffeine</CompoundName><MZ>195.1</MZ><RetentionTime>3.2</RetentionTime></TargetCompound>\n" +
            "  <TargetCompound><BatchID>1</BatchID><SampleID>2</SampleID><CompoundID>1</CompoundID>" +
            "<CompoundName>Caffeine</CompoundName><MZ>195.1</MZ><RetentionTime>3.2</RetentionTime></TargetCompound>\n" +
            "  <TargetQualifier><BatchID>1</BatchID><SampleID>2</SampleID><CompoundID>1</CompoundID>" +
            "<QualifierID>1</QualifierID><MZ>138.1</MZ></TargetQualifier>\n" +
            "</QuantitationDataSet>\n";

        [Fact]
        public void HandWrittenBatch_OpensSavesAsAndReopensWithSameRowsAttributesAndHash()
        {
            string dir = TestUtil.NewTempDir();
            File.WriteAllText(Path.Combine(dir, "hand.batch.xml"), HandWrittenBatch);
            using (AppCommandContext context = new AppCommandContext())
            {
                // The first batch opened in a fresh context gets id 1.
                short id = (short)new CmdOpenBatchTable(context, dir, "hand.batch.xml", false).Execute();
                Assert.Equal(1, id);
                Assert.Equal(2, context.BatchDataSet.Batch.Count);
                new CmdSaveBatchTableAs(context, id, dir, "copy.batch.xml").Execute();
                new CmdCloseBatchTable(context, id).Execute();
                // Closing the only open batch leaves the context's file list empty.
                Assert.Equal(0, context.BatchFiles.Count);

                string copy = Path.Combine(dir, "copy.batch.xml");
                using (FileStream stream = File.OpenRead(copy))
                {
                    // Save-as writes a HashCode attribute that CheckHashCode validates against the
                    // file's content.
                    Assert.True(XmlHashWriter.CheckHashCode(stream, "HashCode"));
                }
                id = (short)new CmdOpenBatchTable(context, dir, "copy.batch.xml", true).Execute();
                BatchDataSet ds = context.BatchDataSet;
                // The file path stored for the reopened batch is the full path of the copy, not of
                // the original.
                Assert.Equal(copy, context.BatchFiles[id].BatchFilePath);
                QuantitationDataSet.BatchRow unknown = ds.Batch.FindByBatchIDSampleID(1, 2);
                Assert.Equal("Unknown 1", unknown.SampleName);
                Assert.Equal(2.5, unknown.Dilution);
                // The column was absent from the hand-written file, so it is still null after the
                // round trip.
                Assert.True(unknown.IsCalibrationReferenceSampleIDNull());
                QuantitationDataSet.TargetCompoundRow[] compounds = unknown.GetTargetCompoundRows();
                // Sample 1 also has a Caffeine row, but only the one linked to sample 2 is
                // returned.
                Assert.Single(compounds);
                Assert.Equal("Caffeine", compounds[0].CompoundName);
                Assert.Equal(138.1, compounds[0].GetTargetQualifierRows()[0].MZ);
                // Both samples of batch 1 come back.
                Assert.Equal(2, ((QuantitationDataSet.BatchRow[])ds.Batch.Select("BatchID=1")).Length);

                BatchAttributes attributes = context.BatchFiles[id].BatchAttributes;
                Assert.Equal("Ann", attributes.AnalystName);
                Assert.True(attributes.AuditTrail);
                Assert.True(attributes.RelativeISTD);
                Assert.Equal(BracketingType.OverlappedCalibration, attributes.BracketingType);
                Assert.Equal(new DateTime(2024, 3, 1, 10, 20, 30), attributes.AnalysisTimeStamp);
                // The hand-written file had no hash, so this value was written by the save-as.
                Assert.False(string.IsNullOrEmpty(attributes.HashCode));
                // This batch was opened with the last argument true, and a plain save of it
                // throws.
                Assert.Throws<ApplicationCommandException>(() => new CmdSaveBatchTable(context, id).Execute());

                string created = Path.Combine(dir, "new.batch.xml");
                // A new batch is created, closed and reopened with no samples, and it keeps
                // AuditTrail set.
                id = (short)new CmdNewBatchTable(context, dir, "new.batch.xml", true).Execute();
                new CmdCloseBatchTable(context, id).Execute();
                id = (short)new CmdOpenBatchTable(context, dir, "new.batch.xml", false).Execute();
                Assert.Equal(0, context.BatchDataSet.Batch.Count);
                Assert.True(context.BatchFiles[id].BatchAttributes.AuditTrail);
            }
        }

        [Fact]
        public void OpenBatch_MissingOrAlteredFile_GivesMessageNamingIt()
        {
            string dir = TestUtil.NewTempDir();
            using (AppCommandContext context = new AppCommandContext())
            {
                // Opening a file that does not exist throws, and the message names the file.
                ApplicationCommandException e = Assert.Throws<ApplicationCommandException>(
                    () => new CmdOpenBatchTable(context, dir, "missing.batch.xml", false).Execute());
                Assert.Contains("missing.batch.xml", e.Message);

                File.WriteAllText(Path.Combine(dir, "hand.batch.xml"), HandWrittenBatch);
                short id = (short)new CmdOpenBatchTable(context, dir, "hand.batch.xml", false).Execute();
                // Saving in place writes the file back, so the text edit below comes after the
                // save.
                new CmdSaveBatchTable(context, id).Execute();
                string path = Path.Combine(dir, "hand.batch.xml");
                // Changing one sample name makes the file differ from what was saved, and
                // reopening it then throws with a message naming the file.
                File.WriteAllText(path, File.ReadAllText(path).Replace("Unknown 1", "Unknown 2"));
                e = Assert.Throws<ApplicationCommandException>(
                    () => new CmdOpenBatchTable(context, dir, "hand.batch.xml", false).Execute());
                Assert.Contains("hand.batch.xml", e.Message);
            }
        }
    }
}
