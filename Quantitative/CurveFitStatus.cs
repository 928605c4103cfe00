namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// The state of a compound's calibration curve fit (TargetCompound.CurveFitStatus holds the name).
    /// </summary>
    public enum CurveFitStatus
    {
        Unknown,
        Ok,
        Fit,
        Infinity,
        NotEnoughDataPoints,
        NoGoodCurveFit,
        Outlier
    }
}
