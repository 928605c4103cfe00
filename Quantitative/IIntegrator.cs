namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Finds and integrates the peaks of a chromatogram.
    /// </summary>
    public interface IIntegrator
    {
        /// <summary>
        /// The chromatogram's peaks in retention time order, each with its start, apex, end,
        /// straight baseline, height above the baseline and area.
        /// </summary>
        IChromPeakList FindPeaks(IChromatogram chromatogram);

        /// <summary>
        /// Integrates the chromatogram between (xStart, yStart) and (xEnd, yEnd) over the straight
        /// baseline through those points, puts the peak into peakList (replacing the peaks whose
        /// apex lies in the range; a new list when null) and returns it.
        /// </summary>
        IChromPeak ManualIntegrate(IChromatogram chromatogram, double xStart, double yStart, double xEnd, double yEnd, ref IChromPeakList peakList);
    }
}
