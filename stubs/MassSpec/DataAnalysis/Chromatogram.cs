// Stand-in for the MS data core's chromatogram.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Abundance (counts) over acquisition time (minutes).
    /// </summary>
    public class Chromatogram : FXData, IChromatogram
    {
        public Chromatogram(double[] retentionTimes, double[] abundances)
            : base(retentionTimes, abundances,
                   new UnitsAndPrecision(DataValueType.AcqTime, DataUnit.Minutes),
                   new UnitsAndPrecision(DataValueType.Abundance, DataUnit.AbsoluteCounts))
        {
        }
    }
}
