// Stand-in for the MS data core's peak list helpers.
using System;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Queries over a chromatogram's peak list; a null list counts as empty.
    /// </summary>
    public static class PeakUtil
    {
        /// <summary>
        /// The peaks whose centre lies in [xMin, xMax], in list order.
        /// </summary>
        public static List<IChromPeak> GetPeaksInRange(IChromPeakList peaks, double xMin, double xMax)
        {
            List<IChromPeak> result = new List<IChromPeak>();
            if (peaks != null)
            {
                foreach (IChromPeak peak in peaks)
                {
                    if (xMin <= peak.CenterX && peak.CenterX <= xMax)
                    {
                        result.Add(peak);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The peak with the greatest height (byHeight) or area; the first one on a tie; null if none.
        /// </summary>
        public static IChromPeak GetLargestPeak(IChromPeakList peaks, bool byHeight)
        {
            IChromPeak largest = null;
            if (peaks != null)
            {
                foreach (IChromPeak peak in peaks)
                {
                    if (largest == null || (byHeight ? peak.Height > largest.Height : peak.Area > largest.Area))
                    {
                        largest = peak;
                    }
                }
            }
            return largest;
        }

        /// <summary>
        /// The peak whose centre is nearest to x; the first one on a tie; null if none.
        /// </summary>
        public static IChromPeak GetNearestPeak(IChromPeakList peaks, double x)
        {
            IChromPeak nearest = null;
            if (peaks != null)
            {
                foreach (IChromPeak peak in peaks)
                {
                    if (nearest == null || Math.Abs(peak.CenterX - x) < Math.Abs(nearest.CenterX - x))
                    {
                        nearest = peak;
                    }
                }
            }
            return nearest;
        }
    }
}
