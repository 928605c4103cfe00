/*
 * Checks the plot window's picture export, print settings, print preview and printing, both for
 * the plot and for a DataGridView of sample rows. Every dialog is answered by a handler queued
 * with FormDriver.OnNextDialog before the call that opens it, and every file picker by a name
 * queued with OnNextFileDialog. Drawn pictures are judged by counting strongly red pixels. Printed
 * output is judged by the PostScript header and its page count comment.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;
using QuantExample;
using Xunit;

namespace Quantitative.Tests
{
    [Collection("Forms")]
    public class PlotPrintTests
    {
        [Fact]
        public void ExportPlot_WritesAPngOfTheChosenSize()
        {
            using (PlotWindow window = NewWindow())
            {
                window.Show();
                string file = Path.Combine(TestUtil.NewTempDir(), "tic");
                FormDriver.OnNextDialog(dialog =>
                {
                    FormDriver.Find<TextBox>(dialog, "File").Text = file;
                    ComboBox format = FormDriver.Find<ComboBox>(dialog, "Format");
                    format.SelectedIndex = format.FindString("PNG");
                    // With the first units entry, the 400 and 300 entered come out as a 400 by 300
                    // pixel image.
                    FormDriver.Find<ComboBox>(dialog, "Units").SelectedIndex = 0;
                    FormDriver.Find<NumericUpDown>(dialog, "Width").Value = 400;
                    FormDriver.Find<NumericUpDown>(dialog, "Height").Value = 300;
                    FormDriver.Find<Button>(dialog, "OK").PerformClick();
                });
                Assert.True(window.ExportPlot());
                // The bare name tic gets the extension .PNG added, in upper case.
                Assert.Equal(file + ".PNG", window.ExportParameters.FilePath);
                using (Bitmap png = new Bitmap(window.ExportParameters.FilePath))
                {
                    Assert.Equal(ImageFormat.Png.Guid, png.RawFormat.Guid);
                    Assert.Equal(new Size(400, 300), png.Size);
                    // More than 100 red pixels shows the plot was drawn into the picture, not just
                    // a background.
                    Assert.True(Count(png, IsRed) > 100);
                }
            }
        }

        [Fact]
        public void PrintPlot_DialogSetsTheZoom_PreviewDrawsThePlot_PrintGoesToTheFileNamed()
        {
            using (PlotWindow window = NewWindow())
            {
                window.Show();
                FormDriver.OnNextDialog(dialog =>
                {
                    // Index 3 of the size list gives the FitToSheetWidth zoom checked below.
                    FormDriver.Find<ComboBox>(dialog, "Size").SelectedIndex = 3;
                    FormDriver.Find<Button>(dialog, "Apply").PerformClick();
                });
                Assert.Equal(PrintGraphicsDialogResult.Apply, window.PrintPlot());
                Assert.Equal(PrintPlotZoomType.FitToSheetWidth, window.PageSettings.Zoom);

                Bitmap page = null;
                FormDriver.OnNextDialog(dialog =>
                {
                    // ShownPage copies the page image into a new bitmap, so it stays usable after
                    // the preview is closed.
                    page = ShownPage(dialog);
                    dialog.Close();
                });
                window.PreviewPlot();
                Assert.True(Count(page, IsRed) > 100);

                // The stand-in printer prints to the file whose name is asked for.
                string file = Path.Combine(TestUtil.NewTempDir(), "plot.ps");
                FormDriver.OnNextDialog(dialog =>
                {
                    // The file answer is queued inside the handler, before Print is clicked,
                    // because the name is asked for once Print is clicked.
                    FormDriver.OnNextFileDialog(file);
                    FormDriver.Find<Button>(dialog, "Print").PerformClick();
                });
                Assert.Equal(PrintGraphicsDialogResult.Print, window.PrintPlot());
                AssertPages(file, 1);
            }
        }

        [Fact]
        public void PrintPreview_OfADataGridView_DrawsItsRows_PrintToFileWritesThePage()
        {
            using (PlotWindow window = NewWindow(SampleTable(12)))
            {
                window.Show();
                DataGridView grid = FormDriver.Get<DataGridView>(window, "m_table");
                // Red grid lines make the table's borders findable among the page's pixels.
                grid.GridColor = Color.Red;
                Bitmap page = null;
                FormDriver.OnNextDialog(dialog =>
                {
                    page = ShownPage(dialog);
                    dialog.Close();
                });
                PrintDataGridViewUtil.PrintPreview(grid, "Samples");
                // The borders of the header and the twelve rows, down the row header column
                // from the table's top left corner.
                int corner = 0;
                // Scans the page one index at a time in reading order, with x = index % width and
                // y = index / width, so the first red pixel found is the table's top left corner.
                while (!IsRed(page.GetPixel(corner % page.Width, corner / page.Width)))
                {
                    corner++;
                }
                // Moving half the row header width to the right puts x in the middle of the row
                // header column, where a vertical walk crosses each horizontal border.
                int x = corner % page.Width + grid.RowHeadersWidth / 2;
                int lines = 0;
                for (int y = corner / page.Width; y < page.Height; y++)
                {
                    // A red pixel with a non-red one above it counts one border, however thick.
                    // The header and 12 rows make 13 cells, bounded by 14 lines.
                    if (IsRed(page.GetPixel(x, y)) && !IsRed(page.GetPixel(x, y - 1)))
                    {
                        lines++;
                    }
                }
                Assert.Equal(14, lines);

                // Mono's print dialog, with the stand-in printer and the dialog's "Print to file".
                string file = Path.Combine(TestUtil.NewTempDir(), "table.ps");
                FormDriver.OnNextDialog(dialog =>
                {
                    ((CheckBox)FormDriver.FindByText(dialog, "Print to fil&e")).Checked = true;
                    FormDriver.OnNextFileDialog(file);
                    ((Button)FormDriver.FindByText(dialog, "OK")).PerformClick();
                });
                PrintDataGridViewUtil.Print(grid, true, "Samples");
                AssertPages(file, 1);
            }
        }

        [Fact]
        public void PrintOfADataGridView_PrintsOnlyThePagesChosen()
        {
            // 120 rows span several pages, so choosing a page range shows up in the page count.
            using (PlotWindow window = NewWindow(SampleTable(120)))
            {
                window.Show();
                string file = Path.Combine(TestUtil.NewTempDir(), "table.ps");
                FormDriver.OnNextDialog(dialog =>
                {
                    ((RadioButton)FormDriver.FindByText(dialog, "Pa&ges")).Checked = true;
                    // The two boxes of the print range group are sorted left to right into the
                    // from and to pages. Setting both to 2 prints the second page alone.
                    Control[] range = FormDriver.FindByText(dialog, "Print range").Controls.OfType<TextBox>().OrderBy(box => box.Left).ToArray();
                    range[0].Text = "2";
                    range[1].Text = "2";
                    ((CheckBox)FormDriver.FindByText(dialog, "Print to fil&e")).Checked = true;
                    FormDriver.OnNextFileDialog(file);
                    ((Button)FormDriver.FindByText(dialog, "OK")).PerformClick();
                });
                PrintDataGridViewUtil.Print(FormDriver.Get<DataGridView>(window, "m_table"), true, "Samples");
                AssertPages(file, 1);
            }
        }

        /// <summary>The file is PostScript of the given number of pages.</summary>
        private static void AssertPages(string file, int pages)
        {
            string postScript = File.ReadAllText(file);
            Assert.StartsWith("%!PS-Adobe", postScript);
            // The newline after the count keeps a count of 1 from matching one such as 12.
            Assert.Contains("%%Pages: " + pages + "\n", postScript);
        }

        /// <summary>A table of one Sample column with the rows "Cal 1" to "Cal <paramref name="rows"/>".</summary>
        private static DataTable SampleTable(int rows)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Sample", typeof(string));
            for (int i = 1; i <= rows; i++)
            {
                table.Rows.Add("Cal " + i);
            }
            return table;
        }

        private static PlotWindow NewWindow(DataTable table = null)
        {
            // Without a table the window gets the view of an empty DataTable; the plot data always
            // comes from the example Cal_L4.d folder.
            return new PlotWindow(Path.Combine(DataAccessTests.ExampleBatchFolder, "Cal_L4.d"), (table ?? new DataTable()).DefaultView);
        }

        /// <summary>A copy of the first page a print preview dialog shows.</summary>
        private static Bitmap ShownPage(Form dialog)
        {
            // The first control that has any child decides the result: its first child is cast to
            // a PictureBox and its image copied. The result is null only if no control of the
            // dialog has children.
            foreach (Control pages in dialog.Controls)
            {
                foreach (Control page in pages.Controls)
                {
                    return new Bitmap(((PictureBox)page).Image);
                }
            }
            return null;
        }

        private static int Count(Bitmap bitmap, Func<Color, bool> test)
        {
            int count = 0;
            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    count += test(bitmap.GetPixel(x, y)) ? 1 : 0;
                }
            }
            return count;
        }

        private static bool IsRed(Color c)
        {
            // Strongly red means R above 200 with G and B below 100. For example, 255,0,0 passes,
            // while white and black fail.
            return c.R > 200 && c.G < 100 && c.B < 100;
        }
    }
}
