// Stand-in for the MS data core's mass spectrum types.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Abundance (counts) over m/z, with a title and its acquisition description.
    /// </summary>
    public class MassSpectrum : FXData, IMassSpectrum
    {
        private readonly string m_title;
        private readonly ISpecDescription m_description;

        public MassSpectrum(double[] mz, double[] abundances, string title, ISpecDescription description)
            : base(mz, abundances,
                   new UnitsAndPrecision(DataValueType.MassToCharge, DataUnit.MassToCharge),
                   new UnitsAndPrecision(DataValueType.Abundance, DataUnit.AbsoluteCounts))
        {
            m_title = title;
            m_description = description;
        }

        public string Title
        {
            get { return m_title; }
        }

        public ISpecDescription Description
        {
            get { return m_description; }
        }
    }

    /// <summary>
    /// A mass spectrum from a time-of-flight instrument.
    /// </summary>
    public class TofSpectrum : MassSpectrum, ITofSpectrum
    {
        public TofSpectrum(double[] mz, double[] abundances, string title, ISpecDescription description)
            : base(mz, abundances, title, description)
        {
        }
    }
}
