// Stand-in for the MS data core's parameter-set builder (ParamSetBuilder.CreateRTRange).
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Builds pieces of data extraction parameter sets.
    /// </summary>
    public static class ParamSetBuilder
    {
        /// <summary>
        /// A retention time range [min, max] in minutes, for a parameter set's ScanRange.
        /// </summary>
        public static IRange CreateRTRange(double min, double max)
        {
            return new MinMaxRange(min, max);
        }
    }
}
