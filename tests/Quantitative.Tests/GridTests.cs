/*
 * Checks the batch grid, hosted in a shown form and bound to a three-row batch table, for copy and
 * paste, sorting, export and saved column layouts. It also checks that the main window's compound
 * grid rejects letters in a number cell. ShowGrid adds the samples in the order Cal_L2, Blank,
 * Cal_L1 with level names L0 to L2, so paste and sort results can be predicted exactly. A grid
 * created later in the class reads the layout an earlier grid saved, because all of them share the
 * configuration folder set once for the class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Grid;
using ClosedXML.Excel;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Infragistics.Win.UltraWinGrid;
using QuantExample;
using Xunit;

namespace Quantitative.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, so this class and the other window
    /// tests don't drive forms at the same time.
    /// </summary>
    [Collection("Forms")]
    public class GridTests
    {
        /// <summary>
        /// A static constructor runs once, before the class is first used. The variable is
        /// therefore set before any grid here resolves its configuration folder, and all tests of
        /// the class share that one folder.
        /// </summary>
        static GridTests()
        {
            // The grid configuration is written under the application data folder: keep it apart.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", TestUtil.NewTempDir());
        }

        [Fact]
        public void PastesCopiedCellOnlyIntoEditableCellOfItsType()
        {
            using (Form form = new Form())
            {
                BatchGrid grid = ShowGrid(form);
                // Row 0's sample name is Cal_L2. Row 1's data file name cell refuses it, while its
                // level name cell, also text, accepts it and changes from L1 to Cal_L2.
                Select(grid, grid.Rows[0].Cells["SampleName"]);
                grid.Copy();
                Select(grid, grid.Rows[1].Cells["DataFileName"]);
                Assert.False(grid.CanPaste);
                Select(grid, grid.Rows[1].Cells["LevelName"]);
                Assert.True(grid.CanPaste);
                grid.Paste();
                Assert.Equal("Cal_L2", grid.Rows[1].Cells["LevelName"].Value);

                // A number is not pasted into a text column.
                Select(grid, grid.Rows[0].Cells["Dilution"]);
                grid.Copy();
                Select(grid, grid.Rows[2].Cells["LevelName"]);
                grid.Paste();
                // Row 2's level name stays L2, the value ShowGrid gave index 2, so the copied
                // dilution number 1 was not pasted as text.
                Assert.Equal("L2", grid.Rows[2].Cells["LevelName"].Value);
            }
        }

        [Fact]
        public void CompoundGrid_RefusesLettersInANumberCell_AndTheCommandRuns()
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                // Opens the example batch through the application command, after which the
                // Compounds grid has a first row to edit.
                form.UIState.ExecuteCommand(null, typeof(CmdOpenBatchTable), DataAccessTests.ExampleBatchFolder, "Example.batch.xml", true);
                DataGridView grid = FormDriver.Find<DataGridView>(form, "Compounds");
                // TimeSegment is a number column, and the letters are left in the editor of the
                // first compound's cell.
                grid.CurrentCell = grid[grid.Columns["TimeSegment"].Index, 0];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "abc";
                string message = null;
                // The handler is queued before the run, so it is in place when the message box
                // opens. It stores the box's text and closes the box so the run can go on.
                FormDriver.OnNextDialog(box => { message = FormDriver.Get<string>(box, "msgbox_text"); box.Close(); });
                bool ran = false;
                form.Run(() => ran = true);
                Assert.Equal("Please enter a valid number.", message);
                // Together these show that the message was shown, the queued action still ran, the
                // editor closed and the cell still holds DBNull, so the letters were never stored.
                Assert.True(ran);
                Assert.False(grid.IsCurrentCellInEditMode);
                Assert.Equal(DBNull.Value, grid[grid.Columns["TimeSegment"].Index, 0].Value);
            }
        }

        [Fact]
        public void SortReordersRows()
        {
            using (Form form = new Form())
            {
                BatchGrid grid = ShowGrid(form);
                // Sort takes the band key, the column key and whether to sort ascending. From the
                // insertion order Cal_L2, Blank, Cal_L1, ascending gives Blank, Cal_L1, Cal_L2,
                // and descending reverses it.
                grid.Sort("Batch", "SampleName", true);
                Assert.Equal(new[] { "Blank", "Cal_L1", "Cal_L2" }, grid.Rows.Select(r => r.Cells["SampleName"].Value));
                grid.Sort("Batch", "SampleName", false);
                Assert.Equal(new[] { "Cal_L2", "Cal_L1", "Blank" }, grid.Rows.Select(r => r.Cells["SampleName"].Value));
            }
        }

        [Fact]
        public void EachExportWritesShownRowsAndColumns()
        {
            using (Form form = new Form())
            {
                BatchGrid grid = ShowGrid(form);
                // The data file name column is hidden and the rows sorted before export, so each
                // file must follow the shown columns and row order rather than the bound table.
                grid.DisplayLayout.Bands[0].Columns["DataFileName"].Hidden = true;
                grid.Sort("Batch", "SampleName", true);
                string dir = TestUtil.NewTempDir();
                foreach (string extension in new[] { ".csv", ".txt", ".xml", ".xlsx" })
                {
                    // The format written is chosen by the file name's extension.
                    grid.ExportTo(Path.Combine(dir, "batch" + extension));
                }

                string[] csv = File.ReadAllLines(Path.Combine(dir, "batch.csv"));
                // One header line of column captions plus the three sample rows; the first data
                // row is Blank because of the sort.
                Assert.Equal(4, csv.Length);
                Assert.StartsWith("Sample Name,Sample Type,Level Name,", csv[0]);
                Assert.StartsWith("Blank,", csv[1]);
                // Every data file name ends in .d, so finding no .d anywhere shows the hidden
                // column was left out.
                Assert.DoesNotContain(".d", File.ReadAllText(Path.Combine(dir, "batch.csv")));
                Assert.StartsWith("Sample Name\tSample Type\t", File.ReadAllLines(Path.Combine(dir, "batch.txt"))[0]);

                // The XML export puts one Row element per grid row under an element named after
                // the band, with child elements named by column key.
                List<XElement> rows = XDocument.Load(Path.Combine(dir, "batch.xml")).Root.Element("Batch").Elements("Row").ToList();
                Assert.Equal(new[] { "Blank", "Cal_L1", "Cal_L2" }, rows.Select(r => r.Element("SampleName").Value));
                Assert.Null(rows[0].Element("DataFileName"));

                string xlsx = Path.Combine(dir, "batch.xlsx");
                // The Open XML SDK confirms the file is a real workbook package; ClosedXML then
                // reads its cells.
                using (SpreadsheetDocument document = SpreadsheetDocument.Open(xlsx, false))
                {
                    Assert.Equal(SpreadsheetDocumentType.Workbook, document.DocumentType);
                }
                using (XLWorkbook workbook = new XLWorkbook(xlsx))
                {
                    IXLWorksheet sheet = workbook.Worksheet(1);
                    Assert.Equal("Sample Name", sheet.Cell(1, 1).GetString());
                    // Row 1 holds the captions, so the three sorted samples fill rows 2 to 4 and
                    // Cal_L2 comes last.
                    Assert.Equal("Cal_L2", sheet.Cell(4, 1).GetString());
                    Assert.Equal(4, sheet.LastRowUsed().RowNumber());
                }
            }
        }

        [Fact]
        public void SavedColumnLayoutComesBack()
        {
            using (Form form = new Form())
            {
                BatchGrid grid = ShowGrid(form);
                UltraGridBand band = grid.DisplayLayout.Bands[0];
                band.Columns["LevelName"].Header.VisiblePosition = 0;
                band.Columns["DataFileName"].Hidden = true;
                // The second grid is created after this form is disposed and reads this saved
                // layout back.
                grid.SaveLayout();
            }
            using (Form form = new Form())
            {
                BatchGrid grid = ShowGrid(form);
                UltraGridColumn first = grid.DisplayLayout.Bands[0].GetFirstVisibleCol(null, true);
                Assert.Equal("LevelName", first.Key);
                Assert.Equal("Level Name", first.Header.Caption);
                Assert.False(grid.IsColumnVisible("Batch", "DataFileName"));
                grid.ResetColumns();
                Assert.True(grid.IsColumnVisible("Batch", "DataFileName"));
                // Saving the reset layout leaves the default stored, so grids created by later
                // tests of this class show every column again.
                grid.SaveLayout();
            }
        }

        [Fact]
        public void BandConfig_NamesTheVisibleColumnsByIndexAfterOneIsHidden()
        {
            BandConfig config = new BandConfig("Batch");
            config.SetVisibleColumnNames(new[] { "A", "B", "C" });
            config.HideColumn("A");
            // After A is hidden the count is 2, and indexes 0 and 1 map to B and C, skipping the
            // hidden column rather than keeping its slot.
            string[] names = Enumerable.Range(0, config.VisibleColumnCount).Select(config.GetVisibleColumnName).ToArray();
            Assert.Equal(new[] { "B", "C" }, names);
        }

        private static BatchGrid ShowGrid(Form form)
        {
            QuantitationDataSet data = new QuantitationDataSet();
            string[] names = { "Cal_L2", "Blank", "Cal_L1" };
            // The loop index is a short to match SampleID. IDs run 1 to 3 and level names L0 to
            // L2, and the sample names are not in alphabetical order, which the sort test relies
            // on.
            for (short i = 0; i < names.Length; i++)
            {
                QuantitationDataSet.BatchRow row = data.Batch.NewBatchRow();
                row.BatchID = 1;
                row.SampleID = (short)(i + 1);
                row.SampleName = names[i];
                row.DataFileName = names[i] + ".d";
                row.LevelName = "L" + i;
                row.Dilution = 1;
                data.Batch.AddBatchRow(row);
            }
            // A compound of the first sample, which the batch grid does not show.
            data.TargetCompound.Rows.Add((short)1, (short)1, (short)1, "Analyte");
            BatchGrid grid = new BatchGrid();
            form.Controls.Add(grid);
            form.Show();
            grid.DataSource = data.Batch;
            return grid;
        }

        private static void Select(BatchGrid grid, UltraGridCell cell)
        {
            // Sets both the active cell and the selection, so Copy, Paste and CanPaste all act on
            // the same single cell.
            grid.ActiveCell = cell;
            cell.Selected = true;
        }
    }
}
