/*
 * Lists four ways of scaling a printed plot onto the sheet.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    public enum PrintPlotZoomType { FitToSheet, FitToSheetWidth, AdjustTo, FitTo };
}
