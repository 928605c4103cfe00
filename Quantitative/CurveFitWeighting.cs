namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// The weight each calibration point gets in the fit; the names are the values of the
    /// TargetCompound CurveFitWeight column.
    /// </summary>
    public enum CurveFitWeighting
    {
        /// <summary>Every point weighs 1.</summary>
        None,
        /// <summary>1 / x.</summary>
        OneOverX,
        /// <summary>1 / x^2.</summary>
        OneOverX2,
        /// <summary>1 / y.</summary>
        OneOverY,
        /// <summary>1 / y^2.</summary>
        OneOverY2
    }
}
