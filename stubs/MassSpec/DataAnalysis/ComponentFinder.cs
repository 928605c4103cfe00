// Stand-in for the MS data core's spectral deconvolution around a chromatographic peak.
using System;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Splits the ions seen between a peak's StartX and EndX into components: each ion's
    /// chromatogram over that window, less the straight line between its two ends, has an apex;
    /// ions whose apex is over 5 times their point-to-point noise and lies within 1.5 scan
    /// intervals of the group's first apex form one component, whose spectrum holds each ion's
    /// apex height.
    /// </summary>
    public static class ComponentFinder
    {
        private const double MzTolerance = 0.5;

        /// <summary>
        /// The components of the peak's window, in apex order. targetComponent is the one holding
        /// an ion within 0.5 of targetMz whose apex is nearest the peak's centre (null if none).
        /// </summary>
        public static List<Component> FindComponents(SampleDataFile file, IChromPeak peak, double targetMz, out Component targetComponent)
        {
            targetComponent = null;
            List<Component> components = new List<Component>();
            int first, last;
            file.GetScanRange(peak.StartX, peak.EndX, out first, out last);
            if (last - first < 2)
            {
                return components;
            }
            double[] rt = file.RetentionTimes;
            double gap = 1.5 * (rt[last] - rt[first]) / (last - first);

            // Apex of every ion that peaks inside the window, in apex order.
            List<SpectrumPeak> ions = new List<SpectrumPeak>();
            foreach (double mz in DistinctMZ(file, first, last))
            {
                int apex;
                double height = ApexAbove(file, mz, first, last, out apex);
                if (height > 5.0 * Noise(file, mz, first, last) && apex > first && apex < last)
                {
                    IonPeak ionPeak = new IonPeak();
                    ionPeak.RetentionTime = rt[apex];
                    ionPeak.MzOfInterest = mz;
                    ionPeak.SignalToNoise = double.NaN;
                    ionPeak.Polarity = file.Polarity;
                    ionPeak.ScanType = file.ScanType;
                    ionPeak.ChromRegion = new ChromRegion();
                    ionPeak.ChromRegion.ChromData = new ChromData();
                    ionPeak.ChromRegion.ChromData.DataAccess = file;
                    ions.Add(new SpectrumPeak(mz, height, ionPeak));
                }
            }
            ions.Sort((a, b) => a.IonPeak.RetentionTime.CompareTo(b.IonPeak.RetentionTime));

            double bestDistance = double.PositiveInfinity;
            for (int start = 0; start < ions.Count; )
            {
                int end = start;
                while (end + 1 < ions.Count && ions[end + 1].IonPeak.RetentionTime - ions[start].IonPeak.RetentionTime <= gap)
                {
                    end++;
                }
                List<SpectrumPeak> group = ions.GetRange(start, end - start + 1);
                Component component = new Component(new ComponentSpectrum(group), false);
                components.Add(component);
                foreach (SpectrumPeak ion in group)
                {
                    double distance = Math.Abs(ion.IonPeak.RetentionTime - peak.CenterX);
                    if (Math.Abs(ion.MZ - targetMz) <= MzTolerance && distance < bestDistance)
                    {
                        bestDistance = distance;
                        targetComponent = component;
                    }
                }
                start = end + 1;
            }
            return components;
        }

        /// <summary>
        /// Percent of the signal at the target component's apex scan (each ion of the window less
        /// its end-to-end line, positive parts only) that belongs to the component's ions.
        /// </summary>
        public static double ComputePurity(SampleDataFile file, IChromPeak peak, Component targetComponent)
        {
            int first, last;
            file.GetScanRange(peak.StartX, peak.EndX, out first, out last);
            if (last - first < 2 || targetComponent == null)
            {
                return 0.0;
            }
            double apexRt = targetComponent.Spectrum.BasePeak.IonPeak.RetentionTime;
            int apexScan = Array.IndexOf(file.RetentionTimes, apexRt);
            double total = 0, target = 0;
            foreach (double mz in DistinctMZ(file, first, last))
            {
                double above = Math.Max(0.0, file.SumAbundances(apexScan, mz, mz) - EndLine(file, mz, first, last, apexScan));
                total += above;
                if (Array.IndexOf(targetComponent.Spectrum.MZValues, mz) >= 0)
                {
                    target += above;
                }
            }
            return total > 0 ? 100.0 * target / total : 0.0;
        }

        private static SortedSet<double> DistinctMZ(SampleDataFile file, int first, int last)
        {
            SortedSet<double> mzs = new SortedSet<double>();
            for (int scan = first; scan <= last; scan++)
            {
                mzs.UnionWith(file.GetScanMZ(scan));
            }
            return mzs;
        }

        private static double EndLine(SampleDataFile file, double mz, int first, int last, int scan)
        {
            double y0 = file.SumAbundances(first, mz, mz);
            double y1 = file.SumAbundances(last, mz, mz);
            return y0 + (y1 - y0) * (scan - first) / (last - first);
        }

        /// <summary>
        /// The noise of an ion's trace from its successive differences: sqrt(sum d^2 / 2(n-1)).
        /// </summary>
        private static double Noise(SampleDataFile file, double mz, int first, int last)
        {
            double squares = 0;
            for (int scan = first + 1; scan <= last; scan++)
            {
                double d = file.SumAbundances(scan, mz, mz) - file.SumAbundances(scan - 1, mz, mz);
                squares += d * d;
            }
            return Math.Sqrt(squares / (2.0 * (last - first)));
        }

        private static double ApexAbove(SampleDataFile file, double mz, int first, int last, out int apex)
        {
            apex = first;
            double best = double.NegativeInfinity;
            for (int scan = first; scan <= last; scan++)
            {
                double above = file.SumAbundances(scan, mz, mz) - EndLine(file, mz, first, last, scan);
                if (above > best)
                {
                    best = above;
                    apex = scan;
                }
            }
            return best;
        }
    }
}
