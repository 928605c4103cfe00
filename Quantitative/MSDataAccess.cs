/*
 * Every handle and every cached trace lives in two static tables guarded by one lock, so all
 * instances share them. A sample folder gets one handle per normalized path, and reusing that
 * handle reuses its cached traces. Compound, qualifier and area correction requests each turn a
 * row into an m/z window, then go through Extract. Extract reads or reuses the raw trace,
 * optionally subtracts the background, and trims the trace to a scan range. Closing clears the
 * handle's file, so any later data access through it throws ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.CoreDataTypes;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Reads one sample's scans through the sample data file reader and computes the compound,
    /// qualifier and area correction chromatograms and the compound spectrum from them. An open
    /// sample is kept per folder until it is closed, and the traces extracted from it are cached
    /// per m/z range until <see cref="ClearChromRangeCache"/>.
    /// </summary>
    public sealed class MSDataAccess : IMSDataAccess
    {
        private const double DefaultWindowAMU = 0.5;
        private const double DefaultWindowPpm = 20.0;
        private const double DefaultWindowPercent = 0.01;
        // Half width, in scans, of the moving minimum taken as the background.
        private const int BackgroundHalfWidth = 25;

        /// <summary>
        /// This one lock guards both tables, and the file read in Extract also happens under it, so
        /// extractions from different samples run one at a time.
        /// </summary>
        private static readonly object s_lock = new object();
        /// <summary>
        /// Keys are full paths compared case-insensitively, so differently cased spellings of a
        /// folder share one handle.
        /// </summary>
        private static readonly Dictionary<string, MSDataAccess> s_openSamples =
            new Dictionary<string, MSDataAccess>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Keys are "path|low|high". Values are the raw intensity arrays, before any background
        /// subtraction, so turning subtraction on never needs a reread.
        /// </summary>
        private static readonly Dictionary<string, double[]> s_chromRangeCache = new Dictionary<string, double[]>();

        private readonly string m_path;
        private SampleDataFile m_file;
        private bool m_subtractBackground;

        /// <summary>
        /// The file is opened here, before Open adds the handle to the table, so a failing open
        /// leaves no entry behind.
        /// </summary>
        private MSDataAccess(string path)
        {
            m_path = path;
            m_file = SampleDataFile.Open(path);
        }

        /// <summary>
        /// Opens the sample folder at path, or hands back the handle already open on it. Throws
        /// FileNotFoundException when the folder holds no scan file.
        /// </summary>
        public static IMSDataAccess OpenSampleData(QuantitationDataSet dataSet, short batchId, short sampleId, string path)
        {
            return Open(path);
        }

        public static void CloseAllSamples()
        {
            lock (s_lock)
            {
                foreach (MSDataAccess access in s_openSamples.Values)
                {
                    // Handles still held by callers become closed: IsOpen turns false and DataFile
                    // throws.
                    access.m_file = null;
                }
                s_openSamples.Clear();
                s_chromRangeCache.Clear();
            }
        }

        public static void ClearChromRangeCache()
        {
            lock (s_lock)
            {
                s_chromRangeCache.Clear();
            }
        }

        internal static MSDataAccess Open(string path)
        {
            // Normalizing first makes relative and absolute spellings of a folder find the same
            // entry.
            string fullPath = Path.GetFullPath(path);
            lock (s_lock)
            {
                MSDataAccess access;
                if (!s_openSamples.TryGetValue(fullPath, out access))
                {
                    // Construction runs inside the lock, so two concurrent opens of one folder
                    // still yield a single handle.
                    access = new MSDataAccess(fullPath);
                    s_openSamples.Add(fullPath, access);
                }
                return access;
            }
        }

        public bool IsOpen
        {
            get { return m_file != null; }
        }

        public string SampleDataPath
        {
            get { return m_path; }
        }

        internal FileInformation FileInformation
        {
            get { return DataFile.FileInformation; }
        }

        private SampleDataFile DataFile
        {
            get
            {
                // The field is read once into a local, so the null check and the returned value
                // cannot disagree if a close runs in between.
                SampleDataFile file = m_file;
                if (file == null)
                {
                    throw new ObjectDisposedException(m_path, "The sample data is closed.");
                }
                return file;
            }
        }

        public void CloseSampleData()
        {
            lock (s_lock)
            {
                m_file = null;
                s_openSamples.Remove(m_path);
                // The keys are copied first because removing from the dictionary while enumerating
                // it would throw. The trailing "|" keeps a path from matching a longer path that
                // starts with it.
                List<string> keys = new List<string>(s_chromRangeCache.Keys);
                foreach (string key in keys)
                {
                    if (key.StartsWith(m_path + "|", StringComparison.Ordinal))
                    {
                        s_chromRangeCache.Remove(key);
                    }
                }
            }
        }

        public void DynamicBackgroundSubtract()
        {
            // Nothing turns this off again; every later Extract on this handle returns
            // background-subtracted traces.
            m_subtractBackground = true;
        }

        public IChromatogram GetCompoundChromatogram(QuantitationDataSet.TargetCompoundRow compoundRow, bool refresh)
        {
            return Extract(GetCompoundParameters(compoundRow), refresh);
        }

        public IChromatogram GetQualifierChromatogram(QuantitationDataSet.TargetQualifierRow qualifierRow, bool refresh)
        {
            return Extract(GetQualifierParameters(qualifierRow), refresh);
        }

        public IChromatogram GetAreaCorrectionChromatogram(QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            return Extract(GetWindow(compoundRow.AreaCorrectionMZ, compoundRow), false);
        }

        public ISpectrum GetCompoundSpectrum(QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            QuantitationDataSet.PeakRow primaryPeak = ((QuantitationDataSet)compoundRow.Table.DataSet).FindPrimaryPeak(compoundRow);
            // The spectrum is taken at the primary peak's measured time when it has one; otherwise
            // it is taken at the compound's expected time.
            double retentionTime = primaryPeak != null && !primaryPeak.IsRetentionTimeNull()
                ? primaryPeak.RetentionTime : compoundRow.RetentionTime;
            MassSpectrum spectrum = DataFile.GetSpectrum(retentionTime);
            return new QuantXYData(spectrum.XValues, spectrum.YValues, spectrum.Title, spectrum.Description);
        }

        internal IChromatogram GetTIC()
        {
            // The unbounded m/z range lets every ion count toward the trace.
            return Extract(new ChromatogramParameters(double.NegativeInfinity, double.PositiveInfinity), false);
        }

        /// <summary>
        /// The chromatogram the parameters describe. The trace over all scans is cached per m/z
        /// range; a ScanRange cuts the points outside it off a copy.
        /// </summary>
        internal IChromatogram Extract(ChromatogramParameters parameters, bool refresh)
        {
            SampleDataFile file = DataFile;
            // The round-trip "R" format keeps ranges that differ in late digits on separate keys,
            // and the invariant culture fixes the decimal separator.
            string key = string.Format(CultureInfo.InvariantCulture, "{0}|{1:R}|{2:R}", m_path, parameters.MZLow, parameters.MZHigh);
            double[] y;
            lock (s_lock)
            {
                // With refresh set, the file is read again and the new array replaces the cached
                // one.
                if (refresh || !s_chromRangeCache.TryGetValue(key, out y))
                {
                    y = file.GetExtractedIonChromatogram(parameters.MZLow, parameters.MZHigh).YValues;
                    s_chromRangeCache[key] = y;
                }
            }
            if (m_subtractBackground)
            {
                y = SubtractBackground(y);
            }
            // The trim below relies on x being ascending and as long as y.
            double[] x = file.RetentionTimes;
            if (parameters.ScanRange != null)
            {
                // Example: with x = [1.0, 1.5, 2.0, 2.5] and the range 1.2 to 2.2, first is 1 and
                // last is 2, so two points remain. A range outside the run leaves last = first - 1
                // and empty arrays.
                int first = 0;
                while (first < x.Length && x[first] < parameters.ScanRange.Start)
                {
                    first++;
                }
                int last = x.Length - 1;
                while (last >= first && x[last] > parameters.ScanRange.End)
                {
                    last--;
                }
                double[] xs = new double[last - first + 1];
                double[] ys = new double[xs.Length];
                Array.Copy(x, first, xs, 0, xs.Length);
                Array.Copy(y, first, ys, 0, ys.Length);
                x = xs;
                y = ys;
            }
            return new QuantMSChromatogram(x, y);
        }

        internal static ChromatogramParameters GetCompoundParameters(QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            // A set MZ wins; SelectedMZ is used only when MZ is null.
            double mz = compoundRow.IsMZNull() ? compoundRow.SelectedMZ : compoundRow.MZ;
            return GetWindow(mz, compoundRow);
        }

        internal static ChromatogramParameters GetQualifierParameters(QuantitationDataSet.TargetQualifierRow qualifierRow)
        {
            double mz = qualifierRow.IsMZNull() ? qualifierRow.SelectedMZ : qualifierRow.MZ;
            // A qualifier has no window settings of its own; its parent compound's settings are
            // used.
            return GetWindow(mz, qualifierRow.TargetCompoundRowParent);
        }

        /// <summary>
        /// The m/z range around mz that the compound's extraction window gives: Left below and
        /// Right above, in AMU, ppm or percent of mz (MZExtractionWindowUnits). Absent settings
        /// are 0.5 AMU on each side; absent sides in ppm or percent are 20 ppm or 0.01 percent.
        /// </summary>
        private static ChromatogramParameters GetWindow(double mz, QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            MZDeltaUnits units = MZDeltaUnits.AMU;
            // Null units mean AMU. The parse ignores case, and any other unknown text throws.
            if (!compoundRow.IsMZExtractionWindowUnitsNull() &&
                !Enum.TryParse(compoundRow.MZExtractionWindowUnits, true, out units))
            {
                throw new ApplicationException(string.Format(CultureInfo.InvariantCulture,
                    "Unknown m/z extraction window units: {0}", compoundRow.MZExtractionWindowUnits));
            }
            // Example for mz 500: 20 ppm gives 499.99 to 500.01, 0.01 percent gives 499.95 to
            // 500.05, and 0.5 AMU gives 499.5 to 500.5.
            double defaultWidth = units == MZDeltaUnits.Ppm ? DefaultWindowPpm
                : units == MZDeltaUnits.Percent ? DefaultWindowPercent : DefaultWindowAMU;
            double left = compoundRow.IsMZExtractionWindowFilterLeftNull() ? defaultWidth : compoundRow.MZExtractionWindowFilterLeft;
            double right = compoundRow.IsMZExtractionWindowFilterRightNull() ? defaultWidth : compoundRow.MZExtractionWindowFilterRight;
            switch (units)
            {
                case MZDeltaUnits.Ppm:
                    // Left and right are applied separately, so the window can be asymmetric.
                    return new ChromatogramParameters(mz * (1.0 - left / 1e6), mz * (1.0 + right / 1e6));
                case MZDeltaUnits.Percent:
                    return new ChromatogramParameters(mz * (1.0 - left / 100.0), mz * (1.0 + right / 100.0));
                default:
                    return new ChromatogramParameters(mz - left, mz + right);
            }
        }

        /// <summary>
        /// The trace minus its moving minimum over 2 x 25 + 1 scans, which follows the background
        /// but not peaks narrower than the window.
        /// </summary>
        private static double[] SubtractBackground(double[] y)
        {
            // The result has the same length as the input, so an empty trace gives an empty
            // result.
            double[] result = new double[y.Length];
            for (int i = 0; i < y.Length; i++)
            {
                double min = y[i];
                // The window is clipped at both ends of the trace, so edge scans use fewer
                // neighbours. The cost is up to 51 comparisons per point.
                for (int j = Math.Max(0, i - BackgroundHalfWidth); j <= Math.Min(y.Length - 1, i + BackgroundHalfWidth); j++)
                {
                    min = Math.Min(min, y[j]);
                }
                // The minimum never exceeds y[i], so no value drops below zero. Example: y = [5,
                // 3, 8, 4], all within one window, gives [2, 0, 5, 1].
                result[i] = y[i] - min;
            }
            return result;
        }
    }
}
