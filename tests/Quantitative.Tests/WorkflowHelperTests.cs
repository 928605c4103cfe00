using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;
using Xunit;

namespace Quantitative.Tests
{
    [Collection("Forms")]
    public class WorkflowHelperTests
    {
        private const string TwoSampleBatch =
            "<QuantitationDataSet xmlns=\"Quantitation\">\n" +
            "  <Batch><BatchID>1</BatchID><SampleID>1</SampleID><SampleName>Cal 1</SampleName><SampleType>Calibration</SampleType></Batch>\n" +
            "  <Batch><BatchID>1</BatchID><SampleID>2</SampleID><SampleName>Unknown 1</SampleName><SampleType>Sample</SampleType></Batch>\n" +
            "  <TargetCompound><BatchID>1</BatchID><SampleID>1</SampleID><CompoundID>1</CompoundID>" +
            "<CompoundName>Caffeine</CompoundName><RetentionTime>3.2</RetentionTime></TargetCompound>\n" +
            "  <TargetQualifier><BatchID>1</BatchID><SampleID>1</SampleID><CompoundID>1</CompoundID>" +
            "<QualifierID>1</QualifierID><MZ>138.1</MZ></TargetQualifier>\n" +
            "</QuantitationDataSet>\n";

        private static TestUIState OpenBatch(string dir)
        {
            File.WriteAllText(Path.Combine(dir, "two.batch.xml"), TwoSampleBatch);
            TestUIState ui = new TestUIState();
            new CmdOpenBatchTable(ui.Context, dir, "two.batch.xml", false).Execute();
            return ui;
        }

        /// <summary>The edited method: a copy of sample 1 with its compound's retention time changed.</summary>
        private static void EditMethod(TestUIState ui)
        {
            QuantitationDataSet method = new QuantitationDataSet();
            method.ReadXml(new StringReader(TwoSampleBatch));
            method.Batch.FindByBatchIDSampleID(1, 2).Delete();
            method.AcceptChanges();
            method.TargetCompound[0].RetentionTime = 4.5;
            ui.Context.MethodDataSet = method;
        }

        [Fact]
        public void SaveCloseBatch_AskSaveClose_CancelKeepsTheBatch_YesSavesAndCloses()
        {
            string dir = TestUtil.NewTempDir();
            using (TestUIState ui = OpenBatch(dir))
            {
                ui.Context.BatchDataSet.Batch[1].SampleName = "Edited";
                ui.Answers.Enqueue(DialogResult.Cancel);
                Assert.False(SaveCloseBatchHelper.AskSaveClose(ui));
                Assert.True(ui.HasBatch);
                Assert.Empty(ui.Commands);

                ui.Answers.Enqueue(DialogResult.Yes);
                Assert.True(SaveCloseBatchHelper.AskSaveClose(ui));
                Assert.Equal(new[] { "CmdSaveBatchTable", "CmdCloseBatchTable" }, ui.Commands);
                Assert.False(ui.HasBatch);
                new CmdOpenBatchTable(ui.Context, dir, "two.batch.xml", false).Execute();
                Assert.Equal("Edited", ui.Context.BatchDataSet.Batch.FindByBatchIDSampleID(1, 2).SampleName);
            }
        }

        [Fact]
        public void SaveExitMethod_Validate_ErrorsBlockUnlessTheCallerCanContinue()
        {
            using (TestUIState ui = new TestUIState())
            {
                ui.MethodMessages = new[] { new TestUIState.Message { IsError = true } };
                Assert.False(SaveExitMethodHelper.Validate(ui, false));
                Assert.True(ui.Visible);
                Assert.Single(ui.Messages);

                ui.Answers.Enqueue(DialogResult.Yes);
                Assert.True(SaveExitMethodHelper.Validate(ui, true));
            }
        }

        [Fact]
        public void SaveExitMethod_AskSaveClose_WithBatch_AppliesTheMethodToAllSamples()
        {
            string dir = TestUtil.NewTempDir();
            using (TestUIState ui = OpenBatch(dir))
            {
                EditMethod(ui);
                ui.Answers.Enqueue(DialogResult.Yes);
                Assert.True(SaveExitMethodHelper.AskSaveClose(ui));
                Assert.Equal(new[] { "CmdApplyMethodToAllSamples", "CmdMethodClear" }, ui.Commands);
                foreach (QuantitationDataSet.BatchRow sample in ui.Context.BatchDataSet.Batch)
                {
                    QuantitationDataSet.TargetCompoundRow compound = sample.GetTargetCompoundRows().Single();
                    Assert.Equal(4.5, compound.RetentionTime);
                    Assert.Equal(138.1, compound.GetTargetQualifierRows().Single().MZ);
                }
                Assert.True(ui.IsBatchDirty);
                Assert.Equal(0, ui.Context.MethodDataSet.TargetCompound.Count);
            }
        }

        [Fact]
        public void SaveExitMethod_AskSaveExit_WithoutBatch_SavesTheMethodFile()
        {
            string dir = TestUtil.NewTempDir();
            using (TestUIState ui = new TestUIState())
            {
                EditMethod(ui);
                string path = Path.Combine(dir, "m.quantmethod.xml");
                ui.Context.MethodFilePathName = path;
                ui.Answers.Enqueue(DialogResult.Yes);
                Assert.True(SaveExitMethodHelper.AskSaveExit(ui));
                Assert.Equal(new[] { "CmdSaveMethodAs", "CmdMethodClear", "CmdEndMethodEditing" }, ui.Commands);
                Assert.Null(ui.Context.MethodDataSet);
                QuantitationDataSet saved = new QuantitationDataSet();
                saved.ReadXml(path);
                Assert.Equal(4.5, saved.TargetCompound.Single().RetentionTime);
            }
        }
    }
}
