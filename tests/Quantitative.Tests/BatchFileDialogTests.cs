/*
 * Runs the batch file dialog in Open mode with a scripted answer and checks two things. One is
 * what it shows about a chosen file's root attributes. The other is what it returns: the folder,
 * the file name and the read-only choice. A file with any one malformed root attribute is shown as
 * no batch at all.
 */
using System.IO;
using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs;
using Xunit;

namespace Quantitative.Tests
{
    /// <summary>
    /// Shares the Forms collection so these dialogs never run alongside other form tests.
    /// </summary>
    [Collection("Forms")]
    public class BatchFileDialogTests
    {
        [Fact]
        public void Open_ShowsTheBatchFilesAttributes_AndReturnsFolderFileAndReadOnly()
        {
            string dir = TestUtil.NewTempDir();
            string path = Path.Combine(dir, "a.batch.xml");
            // A root element with only attributes is enough for the dialog to read the analyst,
            // audit trail flag and data version.
            File.WriteAllText(path, "<QuantitationDataSet xmlns=\"Quantitation\" AnalystName=\"Ann\" AuditTrail=\"true\" DataVersion=\"3\" />");
            string shown = null;
            // The callback runs while the dialog is open: it picks the file, saves the Batch
            // label's text for later asserts and ticks Read only.
            WorkflowHelperTests.AnswerBatchDialog(form =>
            {
                WorkflowHelperTests.TypeFile(form, path);
                shown = form.Controls.Find("Batch", true)[0].Text;
                ((CheckBox)form.Controls.Find("Read only", true)[0]).Checked = true;
            });
            using (BatchFileDialog dialog = new BatchFileDialog(BatchFileDialogMode.Open))
            {
                // The Read only choice is only honoured when AllowReadonly is set.
                dialog.AllowReadonly = true;
                Assert.True(dialog.ShowDialog(null));
                // The typed full path comes back split into its folder and its file name.
                Assert.Equal(dir, dialog.BatchFolder);
                Assert.Equal("a.batch.xml", dialog.BatchFile);
                Assert.True(dialog.Readonly);
            }
            // The label text is checked after the dialog is disposed, from the copy saved in the
            // callback.
            Assert.Contains("Analyst: Ann", shown);
            Assert.Contains("Data version: 3", shown);
            Assert.Contains("Audit trail: yes", shown);
        }

        [Fact]
        public void Open_ShowsAFileWithAMalformedAttributeAsNoBatch()
        {
            string dir = TestUtil.NewTempDir();
            // Each attribute is malformed in a different way: a number too large, a time stamp
            // that is not a date, and a flag that is neither true nor false.
            string[] attributes = { "DataVersion=\"99999999999\"", "AnalysisTimeStamp=\"yesterday\"", "AuditTrail=\"maybe\"" };
            string[] shown = new string[attributes.Length];
            WorkflowHelperTests.AnswerBatchDialog(form =>
            {
                for (int i = 0; i < attributes.Length; i++)
                {
                    string path = Path.Combine(dir, i + ".batch.xml");
                    // Each file holds just one malformed attribute, so each case is tested on its
                    // own.
                    File.WriteAllText(path, "<QuantitationDataSet xmlns=\"Quantitation\" " + attributes[i] + " />");
                    WorkflowHelperTests.TypeFile(form, path);
                    shown[i] = form.Controls.Find("Batch", true)[0].Text;
                }
            });
            using (BatchFileDialog dialog = new BatchFileDialog(BatchFileDialogMode.Open))
            {
                // The dialog still closes with a true result, so the bad files only change the
                // label text.
                Assert.True(dialog.ShowDialog(null));
            }
            Assert.All(shown, text => Assert.Equal("Not a batch file.", text));
        }
    }
}
