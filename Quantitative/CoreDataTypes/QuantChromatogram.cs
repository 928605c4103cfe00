using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CoreDataTypes
{
    /// <summary>
    /// A chromatogram of the quantitation program: abundance over retention time (minutes).
    /// </summary>
    public class QuantChromatogram : Chromatogram
    {
        public QuantChromatogram(double[] retentionTimes, double[] abundances)
            : base(retentionTimes, abundances)
        {
        }
    }
}
