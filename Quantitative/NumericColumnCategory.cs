namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// The kind of quantity a number shows; it selects the number format.
    /// </summary>
    public enum NumericColumnCategory
    {
        Time,
        Mass
    }
}
