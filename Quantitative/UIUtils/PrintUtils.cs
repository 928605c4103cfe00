using System.Drawing.Printing;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    /// <summary>
    /// Printing shared by the program's printouts: one printer and page setup for all of them, and
    /// the print preview dialog they show.
    /// </summary>
    public static class PrintUtils
    {
        private static PrinterSettings s_printerSettings;
        private static PageSettings s_pageSettings;

        /// <summary>
        /// The printer settings every printout uses, created on first use for the default printer.
        /// </summary>
        public static PrinterSettings PrinterSettings
        {
            get
            {
                if (s_printerSettings == null)
                {
                    s_printerSettings = new PrinterSettings();
                }
                return s_printerSettings;
            }
        }

        /// <summary>
        /// The page settings every printout uses, those of <see cref="PrinterSettings"/> at first.
        /// </summary>
        public static PageSettings PageSettings
        {
            get
            {
                if (s_pageSettings == null)
                {
                    s_pageSettings = new PageSettings(PrinterSettings);
                }
                return s_pageSettings;
            }
        }

        /// <summary>
        /// The print preview dialog of the program's printouts.
        /// </summary>
        public class PrintPreviewDialog : System.Windows.Forms.PrintPreviewDialog
        {
        }
    }
}
