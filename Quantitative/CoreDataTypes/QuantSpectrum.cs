using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CoreDataTypes
{
    /// <summary>
    /// A spectrum of the quantitation program. Its points are centroids (one per m/z), so
    /// QuantFindPeaksMS finds its peaks.
    /// </summary>
    public class QuantSpectrum : MassSpectrum
    {
        public QuantSpectrum(double[] mz, double[] abundances, string title, ISpecDescription description)
            : base(mz, abundances, title, description)
        {
        }
    }
}
