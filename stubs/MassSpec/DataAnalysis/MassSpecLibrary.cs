// Stand-in for the MS data core's spectral library: reads a plain text library file (see README,
// "Sample data format") and scores spectra against it by dot product.
using System;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// A spectral library read from a plain text library file: one entry per spectrum, its header
    /// lines (CompoundName, CASNumber, ScanType, IonPolarity, ...) followed by one scan line whose
    /// retention time is the spectrum's AcqRetentionTime. Spectrum ids count from 1 in file order.
    /// </summary>
    public class MassSpecLibrary : INistLibrarySearch
    {
        private readonly string m_path;
        private readonly LibraryDataSet m_dataSet = new LibraryDataSet();

        public MassSpecLibrary(string path)
        {
            m_path = path;
            foreach (ScanTextReader.Entry entry in ScanTextReader.Read(path))
            {
                bool hasScan = entry.RetentionTimes.Count > 0;
                m_dataSet.Spectrum.Add(new LibraryDataSet.SpectrumRow(m_dataSet.Spectrum.Count + 1, entry.Header,
                    hasScan ? entry.RetentionTimes[0] : (double?)null,
                    hasScan ? entry.MZ[0] : new double[0], hasScan ? entry.Abundances[0] : new double[0]));
            }
        }

        public string Path
        {
            get { return m_path; }
        }

        public LibraryDataSet DataSet
        {
            get { return m_dataSet; }
        }

        /// <summary>
        /// The row with the id's SpectrumID; throws KeyNotFoundException when there is none.
        /// </summary>
        public LibraryDataSet.SpectrumRow GetSpectrumById(ISpectrumId id)
        {
            LibraryDataSet.SpectrumRow row = m_dataSet.Spectrum.Find(r => r.SpectrumID == id.SpectrumID);
            if (row == null)
            {
                throw new KeyNotFoundException("No library spectrum with id " + id.SpectrumID);
            }
            return row;
        }

        public void GetSpectrum(ISpectrumId id, out double[] mz, out double[] abundances)
        {
            LibraryDataSet.SpectrumRow row = GetSpectrumById(id);
            mz = (double[])row.MZValues.Clone();
            abundances = (double[])row.Abundances.Clone();
        }

        public LibraryCompoundInfo GetCompoundInfo(ISpectrumId id)
        {
            LibraryDataSet.SpectrumRow row = GetSpectrumById(id);
            LibraryCompoundInfo info = new LibraryCompoundInfo();
            info.CompoundName = row.CompoundName;
            info.CASNumber = row.CASNumber;
            return info;
        }

        /// <summary>
        /// The best match score (0-100) of the spectrum against the library spectra whose CAS
        /// number (byCASNumber) or compound name equals key, ignoring case, and that pass the
        /// filter (if any); -1 when no library spectrum qualifies. The score is
        /// 100 (sum wq wl)^2 / (sum wq^2 sum wl^2) over m/z bins of the given accuracy, with
        /// w = sqrt(abundance).
        /// </summary>
        public double ComputeMatchScore(double[] mz, double[] abundances, string key, bool byCASNumber, SpectrumSearchFilter filter, LibrarySearchMassAccuracy accuracy)
        {
            double best = -1.0;
            Dictionary<long, double> query = Bin(mz, abundances, accuracy);
            foreach (LibraryDataSet.SpectrumRow row in m_dataSet.Spectrum)
            {
                string rowKey = byCASNumber ? row.CASNumber : row.CompoundName;
                if (rowKey == null || key == null || !string.Equals(rowKey.Trim(), key.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (filter != null && !filter.Matches(row))
                {
                    continue;
                }
                best = Math.Max(best, Score(query, Bin(row.MZValues, row.Abundances, accuracy)));
            }
            return best;
        }

        private static Dictionary<long, double> Bin(double[] mz, double[] abundances, LibrarySearchMassAccuracy accuracy)
        {
            double scale = accuracy == LibrarySearchMassAccuracy.HighResolution ? 100.0 : 1.0;
            Dictionary<long, double> bins = new Dictionary<long, double>();
            for (int i = 0; i < mz.Length; i++)
            {
                long bin = (long)Math.Round(mz[i] * scale);
                double sum;
                bins.TryGetValue(bin, out sum);
                bins[bin] = sum + Math.Max(0.0, abundances[i]);
            }
            return bins;
        }

        private static double Score(Dictionary<long, double> query, Dictionary<long, double> library)
        {
            double cross = 0, queryNorm = 0, libraryNorm = 0;
            foreach (KeyValuePair<long, double> pair in query)
            {
                double other;
                queryNorm += pair.Value;
                if (library.TryGetValue(pair.Key, out other))
                {
                    cross += Math.Sqrt(pair.Value * other);
                }
            }
            foreach (double value in library.Values)
            {
                libraryNorm += value;
            }
            return queryNorm > 0 && libraryNorm > 0 ? 100.0 * cross * cross / (queryNorm * libraryNorm) : 0.0;
        }
    }
}
