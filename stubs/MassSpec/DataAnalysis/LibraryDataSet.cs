// Stand-in for the MS data core's library data set; here a plain holder of the spectrum rows of a
// plain text library file (see README, "Sample data format").
using System.Collections.Generic;
using System.Globalization;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// The spectra of a library, one row each.
    /// </summary>
    public class LibraryDataSet
    {
        private readonly List<SpectrumRow> m_spectrum = new List<SpectrumRow>();

        public List<SpectrumRow> Spectrum
        {
            get { return m_spectrum; }
        }

        /// <summary>
        /// One library spectrum: its m/z and abundance arrays and the header keys of its entry
        /// (CompoundName, CASNumber, ...); a key not in the entry reads as null.
        /// </summary>
        public class SpectrumRow : ISpectrumId
        {
            private readonly int m_id;
            private readonly Dictionary<string, string> m_values;
            private readonly double? m_acqRetentionTime;

            internal SpectrumRow(int id, Dictionary<string, string> values, double? acqRetentionTime, double[] mz, double[] abundances)
            {
                m_id = id;
                m_values = values;
                m_acqRetentionTime = acqRetentionTime;
                MZValues = mz;
                Abundances = abundances;
            }

            public int SpectrumID
            {
                get { return m_id; }
            }

            public double[] MZValues { get; private set; }

            public double[] Abundances { get; private set; }

            public string CompoundName { get { return Text("CompoundName"); } }
            public string CASNumber { get { return Text("CASNumber"); } }
            public string InstrumentType { get { return Text("InstrumentType"); } }
            public string IonPolarity { get { return Text("IonPolarity"); } }
            public string IonizationType { get { return Text("IonizationType"); } }
            public string Origin { get { return Text("Origin"); } }
            public string Owner { get { return Text("Owner"); } }
            public string SampleID { get { return Text("SampleID"); } }
            public string ScanType { get { return Text("ScanType"); } }
            public string SeparationType { get { return Text("SeparationType"); } }
            public double CollisionEnergy { get { return Number("CollisionEnergy"); } }
            public double IonizationEnergy { get { return Number("IonizationEnergy"); } }
            public double SelectedMZ { get { return Number("SelectedMZ"); } }
            public double AcqRetentionTime { get { return m_acqRetentionTime.Value; } }

            public bool IsInstrumentTypeNull() { return Text("InstrumentType") == null; }
            public bool IsIonPolarityNull() { return Text("IonPolarity") == null; }
            public bool IsIonizationTypeNull() { return Text("IonizationType") == null; }
            public bool IsOriginNull() { return Text("Origin") == null; }
            public bool IsOwnerNull() { return Text("Owner") == null; }
            public bool IsSampleIDNull() { return Text("SampleID") == null; }
            public bool IsScanTypeNull() { return Text("ScanType") == null; }
            public bool IsSeparationTypeNull() { return Text("SeparationType") == null; }
            public bool IsCollisionEnergyNull() { return Text("CollisionEnergy") == null; }
            public bool IsIonizationEnergyNull() { return Text("IonizationEnergy") == null; }
            public bool IsSelectedMZNull() { return Text("SelectedMZ") == null; }
            public bool IsAcqRetentionTimeNull() { return !m_acqRetentionTime.HasValue; }

            private string Text(string key)
            {
                string value;
                return m_values.TryGetValue(key, out value) ? value : null;
            }

            private double Number(string key)
            {
                return double.Parse(Text(key), CultureInfo.InvariantCulture);
            }
        }
    }
}
