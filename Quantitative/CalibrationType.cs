namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// The kind of a calibration level row (Calibration.CalibrationType holds the name).
    /// </summary>
    public enum CalibrationType
    {
        Unknown,
        Calibration,
        QC,
        CC,
        StandardAddition,
        Method,
        Point
    }
}
