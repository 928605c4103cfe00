/*
 * Drives the batch and method workflow helpers through TestUIState against real files in fresh
 * temp folders. Each test checks which commands a helper runs, in what order, and what ends up in
 * the data sets and on disk. OpenBatch writes and opens a small XML batch with two samples, one
 * compound and one qualifier, and EditMethod builds a method from the same XML. Dialog-driven
 * helpers get their file name from AnswerBatchDialog, which must be armed before the helper opens
 * its modal dialog. Message boxes are answered by queuing DialogResults beforehand.
 */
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
        /// <summary>
        /// Only sample 1 has a compound and a qualifier. Sample 2 has neither until a method is
        /// applied to it.
        /// </summary>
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
            // Executed directly rather than through ExecuteCommand, so Commands starts empty and
            // records only the helper's own commands.
            new CmdOpenBatchTable(ui.Context, dir, "two.batch.xml", false).Execute();
            return ui;
        }

        /// <summary>The edited method: a copy of sample 1 with its compound's retention time changed.</summary>
        private static void EditMethod(TestUIState ui)
        {
            QuantitationDataSet method = new QuantitationDataSet();
            method.ReadXml(new StringReader(TwoSampleBatch));
            // Dropping sample 2 leaves sample 1's single compound. AcceptChanges sets that as the
            // baseline, so the change from 3.2 to 4.5 is the one pending edit that makes IsDirty
            // true.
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
                // Batch[1] is sample 2 in file order. Renaming it leaves the batch with pending
                // changes.
                ui.Context.BatchDataSet.Batch[1].SampleName = "Edited";
                ui.Answers.Enqueue(DialogResult.Cancel);
                // Cancel returns false before any command runs, leaving the batch open.
                Assert.False(SaveCloseBatchHelper.AskSaveClose(ui));
                Assert.True(ui.HasBatch);
                Assert.Empty(ui.Commands);

                // Yes saves and then closes the batch; reopening the file shows the rename was
                // written.
                ui.Answers.Enqueue(DialogResult.Yes);
                Assert.True(SaveCloseBatchHelper.AskSaveClose(ui));
                Assert.Equal(new[] { "CmdSaveBatchTable", "CmdCloseBatchTable" }, ui.Commands);
                Assert.False(ui.HasBatch);
                new CmdOpenBatchTable(ui.Context, dir, "two.batch.xml", false).Execute();
                Assert.Equal("Edited", ui.Context.BatchDataSet.Batch.FindByBatchIDSampleID(1, 2).SampleName);
            }
        }

        [Fact]
        public void OpenBatch_WithFolderAndFile_ClosesTheOpenBatchAndOpensTheOther()
        {
            string dir = TestUtil.NewTempDir();
            using (TestUIState ui = OpenBatch(dir))
            {
                // A second copy gives the helper a different file in the same folder to switch to.
                File.Copy(Path.Combine(dir, "two.batch.xml"), Path.Combine(dir, "other.batch.xml"));
                Assert.True(OpenBatchHelper.Do(ui, dir, "other.batch.xml"));
                Assert.Equal(new[] { "CmdCloseBatchTable", "CmdOpenBatchTable" }, ui.Commands);
                Assert.Equal(Path.Combine(dir, "other.batch.xml"), ui.Context.BatchFiles[ui.CurrentBatchId].BatchFilePath);
                Assert.Equal(2, ui.Context.BatchDataSet.Batch.Count);
            }
        }

        /// <summary>Answers the next batch file dialog with the file typed in and OK.</summary>
        internal static void AnswerBatchDialog(Action<Form> fill)
        {
            EventHandler idle = null;
            idle = delegate
            {
                // Checked on every idle tick, since the helper's modal dialog only appears once
                // its message loop runs. A dialog is recognized by being visible, modal and
                // holding a File control.
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible && f.Controls.Find("File", true).Length > 0);
                if (form != null)
                {
                    // Unhooked before clicking OK, so the handler acts only once even if another
                    // matching dialog opens later.
                    Application.Idle -= idle;
                    fill(form);
                    ((Button)form.Controls.Find("OK", true)[0]).PerformClick();
                }
            };
            Application.Idle += idle;
        }

        internal static void TypeFile(Form form, string path)
        {
            // Sets the first File control found at any depth.
            form.Controls.Find("File", true)[0].Text = path;
        }

        [Fact]
        public void NewBatch_ClosesTheOpenBatchAndCreatesTheNamedOneAsXml()
        {
            string dir = TestUtil.NewTempDir();
            using (TestUIState ui = OpenBatch(dir))
            {
                // The name is typed without an extension, and the created batch is
                // fresh.batch.xml.
                AnswerBatchDialog(form => TypeFile(form, Path.Combine(dir, "fresh")));
                Assert.True(NewBatchHelper.Do(ui));
                Assert.Equal(new[] { "CmdCloseBatchTable", "CmdNewBatchTable" }, ui.Commands);
                Assert.Equal(Path.Combine(dir, "fresh.batch.xml"), ui.Context.BatchFiles[ui.CurrentBatchId].BatchFilePath);
                Assert.True(File.Exists(Path.Combine(dir, "fresh.batch.xml")));
                Assert.Equal(0, ui.Context.BatchDataSet.Batch.Count);
            }
        }

        [Fact]
        public void SaveBatchAs_RefusesAnotherFolder_SavesInTheSameOne()
        {
            string dir = TestUtil.NewTempDir();
            string other = TestUtil.NewTempDir();
            using (TestUIState ui = OpenBatch(dir))
            {
                AnswerBatchDialog(form => TypeFile(form, Path.Combine(other, "copy.batch.xml")));
                // A path in another folder is refused with one message and no command, and nothing
                // is written there.
                Assert.False(SaveBatchAsHelper.Do(ui));
                Assert.Equal(new[] { "Please save the batch in the same folder as the open batch." }, ui.Messages);
                Assert.Empty(ui.Commands);
                Assert.Empty(Directory.GetFiles(other));

                AnswerBatchDialog(form => TypeFile(form, Path.Combine(dir, "copy.batch.xml")));
                Assert.True(SaveBatchAsHelper.Do(ui));
                Assert.Equal(Path.Combine(dir, "copy.batch.xml"), ui.Context.BatchFiles[ui.CurrentBatchId].BatchFilePath);
                Assert.True(File.Exists(Path.Combine(dir, "copy.batch.xml")));
            }
        }

        [Fact]
        public void SaveExitMethod_Validate_ErrorsBlockUnlessTheCallerCanContinue()
        {
            using (TestUIState ui = new TestUIState())
            {
                // With one error and continuing not allowed, Validate returns false, makes the
                // pane visible and shows one message box.
                ui.MethodMessages = new[] { new TestUIState.Message { IsError = true } };
                Assert.False(SaveExitMethodHelper.Validate(ui, false));
                Assert.True(ui.Visible);
                Assert.Single(ui.Messages);

                // When the caller may continue, the message box is answered Yes and Validate
                // returns true.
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
                // With a batch open, Yes applies the method to the samples instead of saving a
                // file, and then clears the method.
                ui.Answers.Enqueue(DialogResult.Yes);
                Assert.True(SaveExitMethodHelper.AskSaveClose(ui));
                Assert.Equal(new[] { "CmdApplyMethodToAllSamples", "CmdMethodClear" }, ui.Commands);
                // Every sample, including sample 2, which had no compound before, now holds the
                // compound at 4.5 with its 138.1 qualifier.
                foreach (QuantitationDataSet.BatchRow sample in ui.Context.BatchDataSet.Batch)
                {
                    QuantitationDataSet.TargetCompoundRow compound = sample.GetTargetCompoundRows().Single();
                    Assert.Equal(4.5, compound.RetentionTime);
                    Assert.Equal(138.1, compound.GetTargetQualifierRows().Single().MZ);
                }
                // The batch is left changed but unsaved, and the method data set is emptied rather
                // than removed.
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
                // With no batch open, saving goes to the method file path held on the context.
                ui.Context.MethodFilePathName = path;
                ui.Answers.Enqueue(DialogResult.Yes);
                Assert.True(SaveExitMethodHelper.AskSaveExit(ui));
                Assert.Equal(new[] { "CmdSaveMethodAs", "CmdMethodClear", "CmdEndMethodEditing" }, ui.Commands);
                // Ending the editing drops the method data set entirely, unlike the batch case,
                // and the file read back holds the edited 4.5.
                Assert.Null(ui.Context.MethodDataSet);
                QuantitationDataSet saved = new QuantitationDataSet();
                saved.ReadXml(path);
                Assert.Equal(4.5, saved.TargetCompound.Single().RetentionTime);
            }
        }
    }
}
