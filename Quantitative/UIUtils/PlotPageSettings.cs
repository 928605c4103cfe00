namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    /// <summary>
    /// Page layout of a printed plot: margins, zoom mode, scale, and the plot size for
    /// <see cref="PrintPlotZoomType.FitTo"/>. Lengths are in inches.
    /// </summary>
    public class PlotPageSettings
    {
        private const float CmPerInch = 2.54f;

        public PlotPageSettings()
        {
            MarginTop = MarginLeft = MarginRight = MarginBottom = 0.5f;
            Zoom = PrintPlotZoomType.FitToSheet;
            Scale = 1f;
            Width = 6f;
            Height = 4f;
        }

        public float MarginTop { get; set; }

        public float MarginLeft { get; set; }

        public float MarginRight { get; set; }

        public float MarginBottom { get; set; }

        public PrintPlotZoomType Zoom { get; set; }

        /// <summary>Scale factor of <see cref="PrintPlotZoomType.AdjustTo"/>.</summary>
        public float Scale { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        /// <summary>
        /// A length in inches in the unit the print dialog shows: cm when metric, else inches.
        /// </summary>
        public static float ToDialogUnit(float inches, bool metric)
        {
            return metric ? inches * CmPerInch : inches;
        }

        /// <summary>
        /// A length the print dialog shows (cm when metric, else inches) in inches.
        /// </summary>
        public static float FromDialogUnit(float value, bool metric)
        {
            return metric ? value / CmPerInch : value;
        }
    }
}
