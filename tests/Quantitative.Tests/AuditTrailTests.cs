/*
 * Drives the audit trail dialog over a batch with four logged entries, two written before the
 * batch is reopened and two after. It then checks the grid's rows, which cells take edits,
 * grouping by action name, a custom filter on the Action column with its status count, and CSV
 * export of the filtered rows. Menu items and non-public grid methods are reached through
 * reflection.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Agilent.MassSpectrometry.Compliance;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs;
using Infragistics.Win.UltraWinGrid;
using Xunit;

namespace Quantitative.Tests
{
    /// <summary>
    /// Tests in this xUnit collection never run in parallel with each other, so only one test at a
    /// time shows forms.
    /// </summary>
    [Collection("Forms")]
    public class AuditTrailTests
    {
        [Fact]
        public void AuditTrail_ListsFiltersGroupsAndExportsTheEntries_CommentsOnlyThisSessions()
        {
            // Every test gets its own empty folder, so the audit trail file for the batch starts
            // out empty.
            string folder = TestUtil.NewTempDir();
            LocalCompliance compliance = new LocalCompliance();
            compliance.SetBatch(folder, "audited.batch.xml");
            compliance.AddEntry("CmdNewBatchTable", "Created New Batch", true, null, null);
            compliance.AddEntry("CmdOpenBatchTable", "Opened Existing Batch", true, null, null);
            // The batch opened again: the entries so far are read from its audit trail file.
            compliance.SetBatch(folder, "audited.batch.xml");
            compliance.AddEntry("CmdSaveBatchTable", "Saved Batch", true, null, null);
            compliance.AddEntry("CmdOpenBatchTable", "Opened Existing Batch", true, null, null);
            // The dialog reads its entries from the compliance object when it is built, so all
            // four entries must be added first.
            using (AuditTrailDialog dialog = new AuditTrailDialog(compliance))
            {
                dialog.Show();
                AuditTrailGrid grid = FormDriver.Get<AuditTrailGrid>(dialog, "m_grid");
                UltraGridBand band = grid.DisplayLayout.Bands["Entry"];
                // All four entries are shown: the two read back from the file and the two added
                // after reopening.
                Assert.Equal(4, grid.Rows.VisibleRowCount);
                // The first entry was written before the reopen, so its comment is locked, while
                // the last one, added in this session, can still take a comment.
                Assert.False(IsEditable(grid, grid.Rows[0].Cells["Comment"]));
                Assert.True(IsEditable(grid, grid.Rows[3].Cells["Comment"]));
                Assert.False(IsEditable(grid, grid.Rows[3].Cells["Action"]));

                ContextMenuStrip menu = FormDriver.Get<ContextMenuStrip>(dialog, "m_contextMenuStrip");
                ToolStripItem groupByName = menu.Items.Cast<ToolStripItem>().First(i => "GroupByName".Equals(i.Tag));
                Click(grid, groupByName);
                Assert.Equal(ViewStyleBand.OutlookGroupBy, grid.DisplayLayout.ViewStyleBand);
                // Three group rows, one for each distinct action name: CmdNewBatchTable,
                // CmdOpenBatchTable and CmdSaveBatchTable.
                Assert.Equal(3, grid.Rows.Count(r => r.IsGroupByRow));
                // The same menu item toggles grouping, so a second click brings the plain vertical
                // view back.
                Click(grid, groupByName);
                Assert.Equal(ViewStyleBand.Vertical, grid.DisplayLayout.ViewStyleBand);

                // Registers the answer before the filter dialog opens, because the dialog blocks
                // until it is closed.
                FormDriver.OnNextDialog(filter =>
                {
                    FormDriver.Get<ComboBox>(filter, "m_operator").SelectedIndex = 4;
                    FormDriver.Get<TextBox>(filter, "m_operand").Text = "Opened";
                    filter.AcceptButton.PerformClick();
                });
                // UltraGrid's ShowCustomFilterDialog is not public, so it is invoked through
                // reflection on the Action column.
                typeof(UltraGrid).GetMethod("ShowCustomFilterDialog", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(grid, new object[] { band.Columns["Action"] });
                // Only the two "Opened Existing Batch" entries pass the filter, and the status
                // label counts visible rows, not all rows.
                Assert.Equal(2, grid.Rows.VisibleRowCount);
                Assert.Equal("Count: 2", FormDriver.Get<ToolStripStatusLabel>(dialog, "m_statusLabelCount").Text);

                string file = Path.Combine(folder, "audit.csv");
                // The file dialog's answer is queued before the Export click, so the export writes
                // to this path.
                FormDriver.OnNextFileDialog(file, 2);
                Click(grid, menu.Items.Cast<ToolStripItem>().First(i => "Export".Equals(i.Tag)));
                string[] lines = File.ReadAllLines(file);
                // A header plus the two filtered rows: export writes only the rows the filter
                // leaves visible.
                Assert.Equal(3, lines.Length);
                Assert.StartsWith("Action Name,User,Time,Action", lines[0]);
                Assert.All(lines.Skip(1), line => Assert.StartsWith("CmdOpenBatchTable,", line));
            }
        }

        /// <summary>
        /// Clicks an item of the grid's context menu (Mono's PerformClick does not tell the menu)
        /// and lets the dialog run the tool.
        /// </summary>
        private static void Click(Control grid, ToolStripItem item)
        {
            // Raises the menu's ItemClicked path as a real click would, so the dialog's handler
            // for the item runs.
            typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid.ContextMenuStrip, new object[] { new ToolStripItemClickedEventArgs(item) });
            // Processes pending window messages so the tool's work on the grid is finished before
            // the caller asserts on it.
            Application.DoEvents();
        }

        private static bool IsEditable(AuditTrailGrid grid, UltraGridCell cell)
        {
            // Asks the grid's own non-public IsEditable rule for the given cell and unboxes its
            // bool result.
            return (bool)typeof(AuditTrailGrid).GetMethod("IsEditable", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid, new object[] { cell });
        }
    }
}
