namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// The results a grid shows, as named in the grid configuration.
    /// </summary>
    public static class QuantitativeResults
    {
        /// <summary>Which results; the grid base asks with <see cref="Unknown"/>.</summary>
        public enum ResultsIdentifier
        {
            Unknown
        }
    }
}
