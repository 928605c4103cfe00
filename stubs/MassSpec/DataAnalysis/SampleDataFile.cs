// Stand-in for the MS data core's sample data-file reader: reads one sample's scans from the
// plain text file "scans.txt" in its "<name>.d" folder (see README, "Sample data format") and
// computes chromatograms and spectra from them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// The scans of one sample and the acquisition settings from the file's header.
    /// </summary>
    public class SampleDataFile
    {
        /// <summary>
        /// The name of the scan file inside a sample folder.
        /// </summary>
        public const string ScanFileName = "scans.txt";

        private readonly string m_dataFileName;
        private readonly Dictionary<string, string> m_header;
        private readonly double[] m_retentionTimes;
        private readonly double[][] m_mz;
        private readonly double[][] m_abundances;

        private SampleDataFile(string dataFileName, ScanTextReader.Entry entry)
        {
            m_dataFileName = dataFileName;
            m_header = entry.Header;
            m_retentionTimes = entry.RetentionTimes.ToArray();
            m_mz = entry.MZ.ToArray();
            m_abundances = entry.Abundances.ToArray();
        }

        /// <summary>
        /// Reads a sample: path is its ".d" folder or the scan file itself. Throws
        /// FileNotFoundException when there is no scan file, InvalidDataException on a bad line.
        /// </summary>
        public static SampleDataFile Open(string path)
        {
            string file = Directory.Exists(path) ? Path.Combine(path, ScanFileName) : path;
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("Sample data file not found.", file);
            }
            List<ScanTextReader.Entry> entries = ScanTextReader.Read(file);
            ScanTextReader.Entry entry = entries.Count > 0 ? entries[0] : new ScanTextReader.Entry();
            return new SampleDataFile(Path.GetDirectoryName(Path.GetFullPath(file)), entry);
        }

        /// <summary>
        /// The full path of the sample's ".d" folder.
        /// </summary>
        public string DataFileName
        {
            get { return m_dataFileName; }
        }

        /// <summary>
        /// A header value by key (any case), or null.
        /// </summary>
        public string GetHeader(string key)
        {
            string value;
            return m_header.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// Header InstrumentType (e.g. GCMS, QQQ, TOF, QTOF), or "" when absent.
        /// </summary>
        public string InstrumentType
        {
            get { return GetHeader("InstrumentType") ?? string.Empty; }
        }

        /// <summary>
        /// Header ScanType: an MSScanType name or SIM, MRM, SMRM; Scan when absent.
        /// </summary>
        public MSScanType ScanType
        {
            get
            {
                string value = GetHeader("ScanType") ?? "Scan";
                switch (value.ToUpperInvariant())
                {
                    case "SIM":
                        return MSScanType.SelectedIon;
                    case "MRM":
                    case "SMRM":
                        return MSScanType.MultipleReaction;
                    default:
                        return ParseHeader(value, MSScanType.Unspecified);
                }
            }
        }

        /// <summary>
        /// Header Polarity; Positive when absent.
        /// </summary>
        public IonPolarity Polarity
        {
            get { return ParseHeader(GetHeader("Polarity"), IonPolarity.Positive); }
        }

        /// <summary>
        /// Header IonizationMode; Unspecified when absent.
        /// </summary>
        public IonizationMode IonizationMode
        {
            get { return ParseHeader(GetHeader("IonizationMode"), IonizationMode.Unspecified); }
        }

        /// <summary>
        /// Header Chromatography (GC, LC); Unspecified when absent.
        /// </summary>
        public ChromatographyType ChromatographyType
        {
            get { return ParseHeader(GetHeader("Chromatography"), ChromatographyType.Unspecified); }
        }

        /// <summary>
        /// Header AcqDateTime (ISO 8601, e.g. 2024-03-05T09:00:00), or null.
        /// </summary>
        public DateTime? AcqDateTime
        {
            get
            {
                DateTime value;
                return DateTime.TryParse(GetHeader("AcqDateTime"), CultureInfo.InvariantCulture, DateTimeStyles.None, out value) ? value : (DateTime?)null;
            }
        }

        /// <summary>
        /// The scan types the file holds.
        /// </summary>
        public FileInformation FileInformation
        {
            get
            {
                MSScanTypes types;
                switch (ScanType)
                {
                    case MSScanType.Scan:
                        types = MSScanTypes.MSScan;
                        break;
                    case MSScanType.Unspecified:
                        types = MSScanTypes.None;
                        break;
                    default:
                        types = (MSScanTypes)Enum.Parse(typeof(MSScanTypes), ScanType.ToString());
                        break;
                }
                return new FileInformation(new MSScanFileInformation(types));
            }
        }

        public int ScanCount
        {
            get { return m_retentionTimes.Length; }
        }

        /// <summary>
        /// The scans' retention times in minutes (the array itself, not a copy).
        /// </summary>
        public double[] RetentionTimes
        {
            get { return m_retentionTimes; }
        }

        /// <summary>
        /// The total ion chromatogram: the sum of each scan's abundances, for the scans with
        /// rtMin &lt;= rt &lt;= rtMax.
        /// </summary>
        public Chromatogram GetTic(double rtMin = double.NegativeInfinity, double rtMax = double.PositiveInfinity)
        {
            return GetExtractedIonChromatogram(double.NegativeInfinity, double.PositiveInfinity, rtMin, rtMax);
        }

        /// <summary>
        /// The extracted ion chromatogram: per scan with rtMin &lt;= rt &lt;= rtMax, the sum of the
        /// abundances with mzLow &lt;= m/z &lt;= mzHigh (0 where none).
        /// </summary>
        public Chromatogram GetExtractedIonChromatogram(double mzLow, double mzHigh, double rtMin = double.NegativeInfinity, double rtMax = double.PositiveInfinity)
        {
            int first, last;
            GetScanRange(rtMin, rtMax, out first, out last);
            int count = Math.Max(0, last - first + 1);
            double[] x = new double[count];
            double[] y = new double[count];
            for (int i = 0; i < count; i++)
            {
                x[i] = m_retentionTimes[first + i];
                y[i] = SumAbundances(first + i, mzLow, mzHigh);
            }
            return new Chromatogram(x, y);
        }

        /// <summary>
        /// The spectrum of the scan nearest to rt.
        /// </summary>
        public MassSpectrum GetSpectrum(double rt)
        {
            int nearest = NearestScan(rt);
            return GetSpectrum(m_retentionTimes[nearest], m_retentionTimes[nearest]);
        }

        /// <summary>
        /// The average spectrum of the scans with rtStart &lt;= rt &lt;= rtEnd (each m/z's
        /// abundances summed and divided by the number of scans); the scan nearest to the range's
        /// middle when no scan lies in it. Throws InvalidOperationException for a file without scans.
        /// </summary>
        public MassSpectrum GetSpectrum(double rtStart, double rtEnd)
        {
            int first, last;
            GetScanRange(rtStart, rtEnd, out first, out last);
            if (first > last)
            {
                first = last = NearestScan((rtStart + rtEnd) / 2.0);
            }
            SortedDictionary<double, double> sums = new SortedDictionary<double, double>();
            for (int scan = first; scan <= last; scan++)
            {
                for (int i = 0; i < m_mz[scan].Length; i++)
                {
                    double sum;
                    sums.TryGetValue(m_mz[scan][i], out sum);
                    sums[m_mz[scan][i]] = sum + m_abundances[scan][i];
                }
            }
            int scans = last - first + 1;
            double[] mz = new double[sums.Count];
            double[] abundances = new double[sums.Count];
            int k = 0;
            foreach (KeyValuePair<double, double> pair in sums)
            {
                mz[k] = pair.Key;
                abundances[k++] = pair.Value / scans;
            }

            RangeCollection acqTimes = new RangeCollection();
            acqTimes.DataValueType = DataValueType.AcqTime;
            acqTimes.DataUnit = DataUnit.Minutes;
            acqTimes.Add(new DoubleRange(m_retentionTimes[first], m_retentionTimes[last]));
            MSDetails details = new MSDetails();
            details.IonPolarity = Polarity;
            details.MSScanType = ScanType;
            details.IonizationMode = IonizationMode;
            MassSpecDescription description = new MassSpecDescription(acqTimes, m_dataFileName, details);
            string title = string.Format(CultureInfo.InvariantCulture, "{0} {1} ({2:0.000}-{3:0.000} min) {4}",
                Polarity == IonPolarity.Positive ? "+" : "-", ScanType, m_retentionTimes[first], m_retentionTimes[last], Path.GetFileName(m_dataFileName));
            if (InstrumentType.ToUpperInvariant().Contains("TOF"))
            {
                return new TofSpectrum(mz, abundances, title, description);
            }
            return new MassSpectrum(mz, abundances, title, description);
        }

        /// <summary>
        /// The sum of one scan's abundances with mzLow &lt;= m/z &lt;= mzHigh.
        /// </summary>
        internal double SumAbundances(int scan, double mzLow, double mzHigh)
        {
            double sum = 0;
            double[] mz = m_mz[scan];
            for (int i = 0; i < mz.Length; i++)
            {
                if (mzLow <= mz[i] && mz[i] <= mzHigh)
                {
                    sum += m_abundances[scan][i];
                }
            }
            return sum;
        }

        internal double[] GetScanMZ(int scan)
        {
            return m_mz[scan];
        }

        /// <summary>
        /// The first and last scan index with rtMin &lt;= rt &lt;= rtMax (first &gt; last if none).
        /// </summary>
        internal void GetScanRange(double rtMin, double rtMax, out int first, out int last)
        {
            first = 0;
            while (first < m_retentionTimes.Length && m_retentionTimes[first] < rtMin)
            {
                first++;
            }
            last = m_retentionTimes.Length - 1;
            while (last >= 0 && m_retentionTimes[last] > rtMax)
            {
                last--;
            }
        }

        private int NearestScan(double rt)
        {
            if (m_retentionTimes.Length == 0)
            {
                throw new InvalidOperationException("The sample data file holds no scans: " + m_dataFileName);
            }
            int nearest = 0;
            for (int i = 1; i < m_retentionTimes.Length; i++)
            {
                if (Math.Abs(m_retentionTimes[i] - rt) < Math.Abs(m_retentionTimes[nearest] - rt))
                {
                    nearest = i;
                }
            }
            return nearest;
        }

        private static T ParseHeader<T>(string value, T absent) where T : struct
        {
            T parsed;
            if (value == null)
            {
                return absent;
            }
            if (!Enum.TryParse(value, true, out parsed))
            {
                throw new InvalidDataException("Unknown " + typeof(T).Name + " in sample data header: " + value);
            }
            return parsed;
        }
    }
}
