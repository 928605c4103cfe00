using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.ChromSpecData;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;
using Agilent.MassSpectrometry.GUI.Plot;

namespace QuantExample
{
    /// <summary>
    /// A plot of a sample (the spectrum of its highest scan) above a table; its menu exports and
    /// prints the plot, prints the table and takes a snapshot of the spectrum.
    /// </summary>
    public class PlotWindow : Form
    {
        private readonly QuantChromSpecControl m_plot = new QuantChromSpecControl();
        private readonly DataGridView m_table = new DataGridView();
        private readonly PlotPageSettings m_pageSettings = new PlotPageSettings();
        private readonly ExportPlotParameters m_exportParameters = new ExportPlotParameters();
        private readonly MassSpectrum m_spectrum;

        public PlotWindow(string samplePath, DataView table)
        {
            Text = Path.GetFileName(samplePath);
            Size = new Size(700, 600);
            PreviewPrinter.RegisterWhereNoPrinter();

            // The spectrum of the sample's highest scan, its base peak marked, in the report
            // graphics' plot; drawing it into a scratch bitmap fills the plot's pane.
            SampleDataFile sample = SampleDataFile.Open(samplePath);
            Chromatogram tic = sample.GetTic();
            m_spectrum = sample.GetSpectrum(tic.XValues[Array.IndexOf(tic.YValues, tic.YValues.Max())]);
            using (Bitmap scratch = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(scratch))
            {
                m_plot.DrawSpectrumTo(m_spectrum, m_spectrum.XValues[Array.IndexOf(m_spectrum.YValues, m_spectrum.YValues.Max())],
                    0, 0, graphics, new Rectangle(0, 0, 1, 1), null, null, null, Text, null);
            }
            m_plot.Dock = DockStyle.Fill;

            m_table.DataSource = table;
            m_table.ReadOnly = true;
            m_table.AllowUserToAddRows = false;
            m_table.Dock = DockStyle.Bottom;
            m_table.Height = 150;

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("&Export Plot...", null, delegate { ExportPlot(); });
            file.DropDownItems.Add("&Print Plot...", null, delegate { Print(() => PrintPlot()); });
            file.DropDownItems.Add("Print Pre&view of Plot...", null, delegate { PreviewPlot(); });
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add("Print &Table...", null, delegate { Print(() => PrintDataGridViewUtil.Print(m_table, true, Text)); });
            file.DropDownItems.Add("Print Preview of T&able...", null, delegate { PrintDataGridViewUtil.PrintPreview(m_table, Text); });
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add("&Spectrum Snapshot", null, delegate { ShowSnapshot(); });
            menu.Items.Add(file);
            Controls.Add(m_plot);
            Controls.Add(m_table);
            Controls.Add(menu);
            MainMenuStrip = menu;
        }

        public PlotControl Plot
        {
            get { return m_plot; }
        }

        public PlotPageSettings PageSettings
        {
            get { return m_pageSettings; }
        }

        public ExportPlotParameters ExportParameters
        {
            get { return m_exportParameters; }
        }

        /// <summary>Asks for the export choices; writes the picture when accepted.</summary>
        public bool ExportPlot()
        {
            if (!ExportPlotDialog.ShowDialog(m_plot, m_exportParameters))
            {
                return false;
            }
            m_exportParameters.Export(m_plot);
            return true;
        }

        /// <summary>Shows the print dialog and prints when asked to.</summary>
        public PrintGraphicsDialogResult PrintPlot()
        {
            using (PlotPrintDocument document = NewPrintDocument())
            {
                PrintGraphicsDialogResult result = document.ShowPrintDialog(RegionInfo.CurrentRegion.IsMetric);
                if (result == PrintGraphicsDialogResult.Print)
                {
                    // The stand-in printer takes prints to a file only, whose name Mono's print
                    // status asks for (as it does after Mono's own print dialog).
                    if (document.PrinterSettings.PrinterName == PreviewPrinter.Name)
                    {
                        document.PrinterSettings.PrintToFile = true;
                        document.PrintController = new PrintControllerWithStatusDialog(new StandardPrintController());
                    }
                    document.Print();
                }
                return result;
            }
        }

        /// <summary>
        /// Runs a print. Where the user cancels the name of the file to print to, Mono's print
        /// status throws: the print is cancelled, which is no error.
        /// </summary>
        private static void Print(Action print)
        {
            try
            {
                print();
            }
            catch (Exception e) when (e.TargetSite != null && e.TargetSite.DeclaringType == typeof(PrintControllerWithStatusDialog))
            {
            }
        }

        public void PreviewPlot()
        {
            using (PlotPrintDocument document = NewPrintDocument())
            using (PrintUtils.PrintPreviewDialog dialog = new PrintUtils.PrintPreviewDialog())
            {
                dialog.Document = document;
                dialog.Size = Size;
                dialog.ShowDialog(this);
            }
        }

        /// <summary>The spectrum normalized to 100, as a snapshot; shows its base peak.</summary>
        public SpectrumTransfer ShowSnapshot()
        {
            SpectrumTransfer snapshot = new SpectrumTransfer(m_spectrum);
            snapshot.Normalize(100);
            double? x, y;
            snapshot.GetBasePeak(out x, out y);
            Utilities.ShowMessage(this, string.Format(CultureInfo.CurrentCulture,
                "{0}: {1} points, base peak m/z {2} ({3}), retention time {4:F2} min, {5}",
                snapshot.Title, snapshot.Count, x, y, snapshot.RetentionTime, snapshot.InstrumentType),
                Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return snapshot;
        }

        public PlotPrintDocument NewPrintDocument()
        {
            PlotPrintDocument document = new PlotPrintDocument(m_plot, PrintUtils.PrinterSettings, m_pageSettings);
            document.DocumentName = Text;
            return document;
        }
    }
}
