namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// How calibration samples are assigned to the samples of a batch.
    /// </summary>
    public enum BracketingType
    {
        Default,
        OverlappedCalibration,
        StandardAddition
    }
}
