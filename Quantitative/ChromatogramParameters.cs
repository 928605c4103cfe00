namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// What to extract from a sample's scans: the abundances within an m/z range (all m/z for a
    /// total ion chromatogram) over the scans of ScanRange (all scans when null).
    /// </summary>
    public class ChromatogramParameters
    {
        public ChromatogramParameters(double mzLow, double mzHigh)
        {
            MZLow = mzLow;
            MZHigh = mzHigh;
        }

        public double MZLow { get; private set; }

        public double MZHigh { get; private set; }

        /// <summary>Retention time range in minutes; null for every scan.</summary>
        public IRange ScanRange { get; set; }
    }
}
