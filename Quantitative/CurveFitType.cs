namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// The calibration curve a compound is fitted with; the names are the values of the
    /// TargetCompound CurveFit column.
    /// </summary>
    public enum CurveFitType
    {
        /// <summary>y = a x + b.</summary>
        Linear,
        /// <summary>y = a x^2 + b x + c.</summary>
        Quadratic,
        /// <summary>y = RF x, RF the mean of the levels' response factors y / x.</summary>
        AverageOfResponseFactors
    }
}
