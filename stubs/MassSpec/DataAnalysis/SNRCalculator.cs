// Stand-in for the MS data core's signal-to-noise calculator.
using System;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Measures a chromatogram's noise in noise regions and writes each peak's signal-to-noise
    /// ratio (height / noise) onto the peaks of its PeakList.
    /// </summary>
    public static class SNRCalculator
    {
        private const int MinPointsPerRegion = 5;

        public static void AddNoiseRegion(double min, double max, RangeCollection regions)
        {
            regions.Add(new DoubleRange(min, max));
        }

        /// <summary>
        /// The stretches of the chromatogram outside every peak of its PeakList that hold at least
        /// 5 points; the whole chromatogram if it has no peaks.
        /// </summary>
        public static RangeCollection GetNoiseRegions(IChromatogram chromatogram)
        {
            RangeCollection regions = new RangeCollection();
            regions.DataValueType = DataValueType.AcqTime;
            regions.DataUnit = DataUnit.Minutes;
            IXYStore store = chromatogram.XYStore;
            int runStart = -1;
            double x, y, runStartX = 0, lastX = 0;
            for (int i = 0; i <= store.Count; i++)
            {
                bool inNoise = false;
                x = 0;
                if (i < store.Count)
                {
                    store.GetPoint(i, out x, out y);
                    inNoise = !InsidePeak(chromatogram.PeakList, x);
                }
                if (inNoise && runStart < 0)
                {
                    runStart = i;
                    runStartX = x;
                }
                else if (!inNoise && runStart >= 0)
                {
                    if (i - runStart >= MinPointsPerRegion)
                    {
                        AddNoiseRegion(runStartX, lastX, regions);
                    }
                    runStart = -1;
                }
                lastX = x;
            }
            return regions;
        }

        /// <summary>
        /// The noise is the mean over the regions with at least 5 points of each region's noise,
        /// measured as noiseType says after the region's least-squares line is removed (the
        /// multiplier scales StandardDeviation only). Each chromatographic peak gets
        /// Height / noise, or 0 when the noise is 0. Throws when no region has enough points.
        /// </summary>
        public static void ComputeSignalToNoise(IChromatogram chromatogram, RangeCollection noiseRegions, NoiseType noiseType, double multiplier)
        {
            double sum = 0;
            int count = 0;
            foreach (IRange region in noiseRegions)
            {
                List<double> xs = new List<double>();
                List<double> ys = new List<double>();
                IXYStore store = chromatogram.XYStore;
                for (int i = 0; i < store.Count; i++)
                {
                    double x, y;
                    store.GetPoint(i, out x, out y);
                    if (region.Start <= x && x <= region.End)
                    {
                        xs.Add(x);
                        ys.Add(y);
                    }
                }
                if (xs.Count >= MinPointsPerRegion)
                {
                    sum += MeasureNoise(xs, ys, noiseType, multiplier);
                    count++;
                }
            }
            if (count == 0)
            {
                throw new InvalidOperationException("No noise region holds enough data points.");
            }
            double noise = sum / count;
            if (chromatogram.PeakList == null)
            {
                return;
            }
            foreach (IPeak peak in chromatogram.PeakList)
            {
                IChromPeak chromPeak = peak as IChromPeak;
                if (chromPeak != null)
                {
                    chromPeak.SignalToNoise = noise > 0 ? chromPeak.Height / noise : 0.0;
                }
            }
        }

        private static bool InsidePeak(IPeakList peaks, double x)
        {
            if (peaks != null)
            {
                foreach (IPeak peak in peaks)
                {
                    IChromPeak chromPeak = peak as IChromPeak;
                    if (chromPeak != null && chromPeak.StartX <= x && x <= chromPeak.EndX)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static double MeasureNoise(List<double> xs, List<double> ys, NoiseType noiseType, double multiplier)
        {
            int n = xs.Count;
            double mx = 0, my = 0;
            for (int i = 0; i < n; i++)
            {
                mx += xs[i] / n;
                my += ys[i] / n;
            }
            double sxy = 0, sxx = 0;
            for (int i = 0; i < n; i++)
            {
                sxy += (xs[i] - mx) * (ys[i] - my);
                sxx += (xs[i] - mx) * (xs[i] - mx);
            }
            double slope = sxx > 0 ? sxy / sxx : 0;
            double min = double.PositiveInfinity, max = double.NegativeInfinity, squares = 0;
            for (int i = 0; i < n; i++)
            {
                double residual = ys[i] - (my + slope * (xs[i] - mx));
                min = Math.Min(min, residual);
                max = Math.Max(max, residual);
                squares += residual * residual;
            }
            switch (noiseType)
            {
                case NoiseType.PeakToPeak:
                    return max - min;
                case NoiseType.Rms:
                    return Math.Sqrt(squares / n);
                default:
                    return multiplier * Math.Sqrt(squares / (n - 2));
            }
        }
    }
}
