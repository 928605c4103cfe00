// Stand-in for the MS data core's deconvolution results (Component, ComponentSpectrum).
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// A deconvoluted component: the ions that rise and fall together, as one spectrum.
    /// </summary>
    public class Component
    {
        private readonly ComponentSpectrum m_spectrum;
        private readonly bool m_isAccurateMass;

        public Component(ComponentSpectrum spectrum, bool isAccurateMass)
        {
            m_spectrum = spectrum;
            m_isAccurateMass = isAccurateMass;
        }

        public ComponentSpectrum Spectrum
        {
            get { return m_spectrum; }
        }

        public bool IsAccurateMass
        {
            get { return m_isAccurateMass; }
        }
    }

    /// <summary>
    /// The spectrum of a component: its peaks in m/z order, their arrays and its base peak.
    /// </summary>
    public class ComponentSpectrum
    {
        private readonly SpectrumPeak[] m_peaks;
        private readonly double[] m_mz;
        private readonly double[] m_abundances;
        private readonly SpectrumPeak m_basePeak;

        public ComponentSpectrum(IEnumerable<SpectrumPeak> peaks)
        {
            List<SpectrumPeak> sorted = new List<SpectrumPeak>(peaks);
            sorted.Sort((a, b) => a.MZ.CompareTo(b.MZ));
            m_peaks = sorted.ToArray();
            m_mz = new double[m_peaks.Length];
            m_abundances = new double[m_peaks.Length];
            for (int i = 0; i < m_peaks.Length; i++)
            {
                m_mz[i] = m_peaks[i].MZ;
                m_abundances[i] = m_peaks[i].Abundance;
                if (m_basePeak == null || m_peaks[i].Abundance > m_basePeak.Abundance)
                {
                    m_basePeak = m_peaks[i];
                }
            }
        }

        public double[] MZValues
        {
            get { return m_mz; }
        }

        public double[] Abundances
        {
            get { return m_abundances; }
        }

        public SpectrumPeak BasePeak
        {
            get { return m_basePeak; }
        }

        public SpectrumPeak[] SpectrumPeaks
        {
            get { return m_peaks; }
        }
    }
}
