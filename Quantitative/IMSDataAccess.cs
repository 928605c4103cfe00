namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// The acquired data of one open sample, read through the rows of the batch's method.
    /// </summary>
    public interface IMSDataAccess
    {
        bool IsOpen { get; }

        /// <summary>Full path of the sample data folder.</summary>
        string SampleDataPath { get; }

        void CloseSampleData();

        /// <summary>
        /// From now on the chromatograms of this sample come with their slowly varying
        /// background removed.
        /// </summary>
        void DynamicBackgroundSubtract();

        /// <summary>
        /// The extracted ion chromatogram of the compound's m/z (MZ, else SelectedMZ) in the row's
        /// extraction window; refresh extracts it again instead of taking the cached trace.
        /// </summary>
        IChromatogram GetCompoundChromatogram(QuantitationDataSet.TargetCompoundRow compoundRow, bool refresh);

        /// <summary>The qualifier's extracted ion chromatogram in its compound's window.</summary>
        IChromatogram GetQualifierChromatogram(QuantitationDataSet.TargetQualifierRow qualifierRow, bool refresh);

        /// <summary>The extracted ion chromatogram of the compound's AreaCorrectionMZ.</summary>
        IChromatogram GetAreaCorrectionChromatogram(QuantitationDataSet.TargetCompoundRow compoundRow);

        /// <summary>
        /// The spectrum at the apex of the compound's primary peak, or at its RetentionTime when
        /// it has none.
        /// </summary>
        ISpectrum GetCompoundSpectrum(QuantitationDataSet.TargetCompoundRow compoundRow);
    }
}
