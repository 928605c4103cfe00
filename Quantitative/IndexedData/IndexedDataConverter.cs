using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.IndexedData
{
    /// <summary>
    /// Indexes the sample folders (*.d) of a batch folder: each gets a small index file with its
    /// scan count and retention time range. A folder without one counts as unconverted.
    /// </summary>
    public class IndexedDataConverter
    {
        /// <summary>The index file written into a sample folder.</summary>
        public const string IndexFileName = "scans.index";

        private readonly string m_batchFolder;
        private readonly bool m_reconvert;

        /// <summary>
        /// A converter for the sample folders of batchFolder; with reconvert, folders that already
        /// have an index are indexed again.
        /// </summary>
        public IndexedDataConverter(string batchFolder, bool reconvert)
        {
            m_batchFolder = batchFolder;
            m_reconvert = reconvert;
        }

        /// <summary>Raised before each sample folder is indexed.</summary>
        public event SampleConversionStartingEventHandler SampleConversionStarting;

        public static int GetUnconvertedSampleCount(string batchFolder)
        {
            return GetSamples(batchFolder, false).Count;
        }

        /// <summary>The number of sample folders in folder that Convert would index.</summary>
        public int CountSamples(string folder)
        {
            return GetSamples(folder, m_reconvert).Count;
        }

        /// <summary>
        /// Indexes the sample folders. A folder without a readable scan file throws, leaving the
        /// folders after it unconverted.
        /// </summary>
        public void Convert()
        {
            foreach (string sample in GetSamples(m_batchFolder, m_reconvert))
            {
                SampleConversionStartingEventHandler handler = SampleConversionStarting;
                if (handler != null)
                {
                    handler(this, new ConversionEventArgs(sample));
                }
                SampleDataFile file = SampleDataFile.Open(sample);
                double[] times = file.RetentionTimes;
                string text = string.Format(CultureInfo.InvariantCulture, "ScanCount={0}\nStartTime={1}\nEndTime={2}\n",
                    file.ScanCount, times.Length > 0 ? times[0] : 0.0, times.Length > 0 ? times[times.Length - 1] : 0.0);
                File.WriteAllText(Path.Combine(sample, IndexFileName), text);
            }
        }

        private static List<string> GetSamples(string folder, bool all)
        {
            List<string> samples = new List<string>();
            foreach (string sample in Directory.GetDirectories(folder, "*.d"))
            {
                if (all || !File.Exists(Path.Combine(sample, IndexFileName)))
                {
                    samples.Add(sample);
                }
            }
            samples.Sort(System.StringComparer.OrdinalIgnoreCase);
            return samples;
        }
    }
}
