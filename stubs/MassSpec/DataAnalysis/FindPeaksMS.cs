// Stand-in for the MS data core's spectrum peak finder (IFindPeaks, FindPeaksMS and its
// parameter sets).
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Finds the peaks of a spectrum.
    /// </summary>
    public interface IFindPeaks
    {
        void FindPeaks(ISpectrum spectrum, FindPeaksMSParameters parameters, out IPeakList peakList);
    }

    /// <summary>
    /// Parameters of FindPeaksMS; TOFParameters is set for time-of-flight spectra.
    /// </summary>
    public class FindPeaksMSParameters
    {
        public PSetMSPeakFilter PeakFilterParameters { get; set; }

        public PSetTofPeakFinder TOFParameters { get; set; }
    }

    /// <summary>
    /// Peaks lower than the absolute threshold or than the percentage of the base peak are dropped.
    /// </summary>
    public class PSetMSPeakFilter
    {
        public double PeakHeightAbsThreshold { get; set; }

        public double PeakHeightPctThreshold { get; set; }
    }

    /// <summary>
    /// Time-of-flight peak finding: profile points closer than MzTolerance form one peak.
    /// </summary>
    public class PSetTofPeakFinder
    {
        public PSetTofPeakFinder()
        {
            MzTolerance = 0.05;
        }

        public double MzTolerance { get; set; }
    }

    /// <summary>
    /// Groups neighbouring points (closer than 0.5 m/z, or the TOF tolerance) into one peak at
    /// their abundance-weighted m/z with the group's highest abundance, and keeps the peaks that
    /// pass the filter.
    /// </summary>
    public class FindPeaksMS : IFindPeaks
    {
        public virtual void FindPeaks(ISpectrum spectrum, FindPeaksMSParameters parameters, out IPeakList peakList)
        {
            double tolerance = parameters.TOFParameters != null ? parameters.TOFParameters.MzTolerance : 0.5;
            PeakList<SpectrumPeak> peaks = new PeakList<SpectrumPeak>();
            IXYStore store = spectrum.XYStore;
            double groupSum = 0, groupWeighted = 0, groupMax = 0, lastX = double.NaN;
            for (int i = 0; i <= store.Count; i++)
            {
                double x = double.NaN, y = 0;
                if (i < store.Count)
                {
                    store.GetPoint(i, out x, out y);
                }
                if (i > 0 && !(x - lastX <= tolerance) && groupSum > 0)
                {
                    peaks.Add(new SpectrumPeak(groupWeighted / groupSum, groupMax, null));
                    groupSum = groupWeighted = groupMax = 0;
                }
                if (y > 0)
                {
                    groupSum += y;
                    groupWeighted += x * y;
                    groupMax = Math.Max(groupMax, y);
                }
                lastX = x;
            }
            peakList = Filter(peaks, parameters.PeakFilterParameters);
        }

        /// <summary>
        /// The peaks whose abundance reaches both thresholds of the filter (none if it is null).
        /// </summary>
        protected static IPeakList Filter(PeakList<SpectrumPeak> peaks, PSetMSPeakFilter filter)
        {
            if (filter == null)
            {
                return peaks;
            }
            double basePeak = 0;
            foreach (SpectrumPeak peak in peaks)
            {
                basePeak = Math.Max(basePeak, peak.Abundance);
            }
            double threshold = Math.Max(filter.PeakHeightAbsThreshold, basePeak * filter.PeakHeightPctThreshold / 100.0);
            peaks.RemoveAll(peak => peak.Abundance < threshold);
            return peaks;
        }
    }
}
