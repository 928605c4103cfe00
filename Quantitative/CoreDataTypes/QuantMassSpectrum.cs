using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CoreDataTypes
{
    /// <summary>
    /// A mass spectrum read from a sample's MS scans: counts over m/z.
    /// </summary>
    public class QuantMassSpectrum : QuantSpectrum
    {
        public QuantMassSpectrum(double[] mz, double[] abundances, string title, ISpecDescription description)
            : base(mz, abundances, title, description)
        {
        }
    }
}
