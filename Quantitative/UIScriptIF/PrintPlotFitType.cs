namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIScriptIF
{
    /// <summary>
    /// Whether an exported plot is fitted to the page size or drawn at full size.
    /// </summary>
    public enum PrintPlotFitType
    {
        FitPlotToPage,
        PrintPlotFullSize
    }
}
