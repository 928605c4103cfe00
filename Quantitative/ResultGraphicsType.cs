namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// ResultGraphicsType enum.
    /// </summary>
    public enum ResultGraphicsType
    {
        /// <summary>
        /// Sample chromatogram
        /// </summary>
        SampleChromatogram,

        /// <summary>
        /// Target compound calibration curve
        /// </summary>
        TargetCompoundCalibration,

        /// <summary>
        /// Peak spectrum
        /// </summary>
        PeakSpectrum,

        /// <summary>
        /// Peak chromatogram
        /// </summary>
        PeakChromatogram,

        /// <summary>
        /// Peak qualifiers
        /// </summary>
        PeakQualifiers,

        /// <summary>
        /// Peak qualifier chromatogram
        /// </summary>
        PeakQualifierChromatogram
    }
}
