namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// How a calibration curve treats the origin; the names are the values of the
    /// TargetCompound CurveFitOrigin column.
    /// </summary>
    public enum CurveFitOrigin
    {
        /// <summary>The intercept is fitted freely.</summary>
        Ignore,
        /// <summary>The origin is added as one more calibration point.</summary>
        Include,
        /// <summary>The curve goes through the origin.</summary>
        Force,
        /// <summary>The curve goes through the average blank response (BlankResponseOffset) at x = 0.</summary>
        BlankResponse
    }
}
