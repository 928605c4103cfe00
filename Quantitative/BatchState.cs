namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// How far a batch has been processed.
    /// </summary>
    public enum BatchState
    {
        Unknown,
        Calibrated
    }
}
