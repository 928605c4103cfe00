using System;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// A plain peak finder. The signal is smoothed over three points to locate apexes and bounds;
    /// a peak's apex must rise more than five times the noise above the signal's floor, and its
    /// bounds lie where the signal falls back within twice the noise of the floor or rises again
    /// into a neighbour. Each
    /// peak is integrated on the raw points over the straight baseline between its bounds.
    /// </summary>
    internal sealed class ChromatogramIntegrator : IIntegrator
    {
        private const double ThresholdNoiseMultiple = 5.0;

        public IChromPeakList FindPeaks(IChromatogram chromatogram)
        {
            double[] x, y;
            GetPoints(chromatogram, out x, out y);
            ChromPeakList<ChromPeak> peaks = new ChromPeakList<ChromPeak>();
            int n = x.Length;
            if (n < 3)
            {
                return peaks;
            }

            double[] s = new double[n];
            s[0] = y[0];
            s[n - 1] = y[n - 1];
            for (int i = 1; i < n - 1; i++)
            {
                s[i] = (y[i - 1] + y[i] + y[i + 1]) / 3.0;
            }
            double noise = EstimateNoise(y);
            double floor = Percentile(s, 0.25);
            double threshold = ThresholdNoiseMultiple * noise;
            double baseLevel = floor + 2.0 * noise;

            // Highest apexes first: a smaller maximum inside a peak already found is a wiggle of it.
            List<int> apexes = new List<int>();
            for (int i = 1; i < n - 1; i++)
            {
                if (s[i] - floor > threshold && s[i] >= s[i - 1] && s[i] > s[i + 1])
                {
                    apexes.Add(i);
                }
            }
            apexes.Sort((a, b) => s[b].CompareTo(s[a]));

            foreach (int apex in apexes)
            {
                if (Inside(peaks, x[apex]))
                {
                    continue;
                }
                int start = apex;
                while (start > 0 && s[start] > baseLevel && s[start - 1] <= s[start] + noise)
                {
                    start--;
                }
                int end = apex;
                while (end < n - 1 && s[end] > baseLevel && s[end + 1] <= s[end] + noise)
                {
                    end++;
                }
                ChromPeak peak = new ChromPeak(x, y, x[start], s[start], x[end], s[end]);
                if (peak.Height > threshold)
                {
                    Insert(peaks, peak);
                }
            }
            return peaks;
        }

        public IChromPeak ManualIntegrate(IChromatogram chromatogram, double xStart, double yStart, double xEnd, double yEnd, ref IChromPeakList peakList)
        {
            double[] x, y;
            GetPoints(chromatogram, out x, out y);
            ChromPeak peak = new ChromPeak(x, y, xStart, yStart, xEnd, yEnd);

            ChromPeakList<ChromPeak> peaks = new ChromPeakList<ChromPeak>();
            if (peakList != null)
            {
                foreach (ChromPeak old in peakList)
                {
                    if (old.CenterX < xStart || old.CenterX > xEnd)
                    {
                        peaks.Add(old);
                    }
                }
            }
            Insert(peaks, peak);
            peakList = peaks;
            return peak;
        }

        private static void GetPoints(IChromatogram chromatogram, out double[] x, out double[] y)
        {
            IXYStore store = chromatogram.XYStore;
            x = new double[store.Count];
            y = new double[store.Count];
            for (int i = 0; i < x.Length; i++)
            {
                store.GetPoint(i, out x[i], out y[i]);
            }
        }

        /// <summary>
        /// The median step between neighbouring points; steps on the slopes of peaks are few, so
        /// it measures the baseline's scatter.
        /// </summary>
        private static double EstimateNoise(double[] y)
        {
            double[] steps = new double[y.Length - 1];
            for (int i = 0; i < steps.Length; i++)
            {
                steps[i] = Math.Abs(y[i + 1] - y[i]);
            }
            return Percentile(steps, 0.5);
        }

        private static double Percentile(double[] values, double fraction)
        {
            double[] sorted = (double[])values.Clone();
            Array.Sort(sorted);
            return sorted[(int)(fraction * (sorted.Length - 1))];
        }

        private static bool Inside(ChromPeakList<ChromPeak> peaks, double x)
        {
            foreach (ChromPeak peak in peaks)
            {
                if (peak.StartX <= x && x <= peak.EndX)
                {
                    return true;
                }
            }
            return false;
        }

        private static void Insert(ChromPeakList<ChromPeak> peaks, ChromPeak peak)
        {
            int index = 0;
            while (index < peaks.Count && peaks[index].CenterX < peak.CenterX)
            {
                index++;
            }
            peaks.Insert(index, peak);
        }
    }
}
