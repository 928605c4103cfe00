using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CoreDataTypes
{
    /// <summary>
    /// A chromatogram extracted from MS scans (TIC or extracted ion chromatogram): counts over
    /// retention time (minutes).
    /// </summary>
    public class QuantMSChromatogram : QuantChromatogram
    {
        public QuantMSChromatogram(double[] retentionTimes, double[] abundances)
            : base(retentionTimes, abundances)
        {
        }
    }
}
