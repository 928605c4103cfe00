using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    /// <summary>
    /// Prints the grids with one printer and page setup shared by all prints of a run. A grid is
    /// printed as it is shown (its shown columns and rows), through <see cref="PrintDataGridViewUtil"/>.
    /// </summary>
    public static class PrintUtils
    {
        private static PrinterSettings s_printerSettings;
        private static PageSettings s_pageSettings;

        public static PrinterSettings PrinterSettings
        {
            get { return s_printerSettings ?? (s_printerSettings = new PrinterSettings()); }
        }

        public static PageSettings PageSettings
        {
            get { return s_pageSettings ?? (s_pageSettings = new PageSettings(PrinterSettings)); }
        }

        public static void PrintGrid(bool displayPrintDialog, UltraGrid grid)
        {
            PrintDataGridViewUtil.Print(grid, displayPrintDialog, grid.Name);
        }

        public static void PrintPreviewGrid(UltraGrid grid)
        {
            PrintDataGridViewUtil.PrintPreview(grid, grid.Name);
        }

        /// <summary>Lets the user change the shared page settings.</summary>
        public static void PageSetup(UltraGrid grid)
        {
            using (PageSetupDialog dialog = new PageSetupDialog())
            {
                dialog.PageSettings = PageSettings;
                dialog.PrinterSettings = PrinterSettings;
                dialog.ShowDialog(grid);
            }
        }

        /// <summary>
        /// The preview window of the grid prints: the document's pages one below the other, at
        /// 100 pixels to the inch. The pages are drawn into bitmaps by the document's own print
        /// events, so no printer is needed (Mono can neither print nor preview without one).
        /// Without a valid printer the page is Letter with one-inch margins.
        /// </summary>
        public class PrintPreviewDialog : Form
        {
            private readonly FlowLayoutPanel m_pages = new FlowLayoutPanel();

            public PrintPreviewDialog()
            {
                Text = "Print Preview";
                m_pages.Dock = DockStyle.Fill;
                m_pages.AutoScroll = true;
                m_pages.FlowDirection = FlowDirection.TopDown;
                m_pages.WrapContents = false;
                m_pages.BackColor = SystemColors.AppWorkspace;
                Controls.Add(m_pages);
            }

            public PrintDocument Document { get; set; }

            protected override void OnLoad(EventArgs e)
            {
                base.OnLoad(e);
                PageSettings settings = Document.DefaultPageSettings;
                bool valid = Document.PrinterSettings.IsValid;
                Rectangle bounds = valid ? settings.Bounds : new Rectangle(0, 0, 850, 1100);
                Margins margins = valid ? settings.Margins : new Margins();
                Rectangle marginBounds = Rectangle.FromLTRB(bounds.Left + margins.Left, bounds.Top + margins.Top, bounds.Right - margins.Right, bounds.Bottom - margins.Bottom);
                PrintEventArgs print = new PrintEventArgs();
                Raise("OnBeginPrint", print);
                for (bool more = !print.Cancel; more; )
                {
                    Bitmap page = new Bitmap(bounds.Width, bounds.Height);
                    page.SetResolution(100, 100);
                    using (Graphics graphics = Graphics.FromImage(page))
                    {
                        graphics.Clear(Color.White);
                        PrintPageEventArgs args = new PrintPageEventArgs(graphics, marginBounds, bounds, settings);
                        Raise("OnPrintPage", args);
                        more = args.HasMorePages && !args.Cancel;
                    }
                    PictureBox box = new PictureBox();
                    box.Image = page;
                    box.SizeMode = PictureBoxSizeMode.AutoSize;
                    box.Margin = new Padding(10);
                    m_pages.Controls.Add(box);
                }
                Raise("OnEndPrint", print);
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    foreach (PictureBox box in m_pages.Controls)
                    {
                        box.Image.Dispose();
                    }
                }
                base.Dispose(disposing);
            }

            private void Raise(string method, EventArgs e)
            {
                typeof(PrintDocument).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { e.GetType() }, null).Invoke(Document, new object[] { e });
            }
        }
    }
}
