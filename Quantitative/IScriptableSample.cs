namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Script hooks of a sample, called at each processing step. An implementation named in the
    /// settings (see ComponentManager) is called instead of the sample's own empty hooks.
    /// </summary>
    public interface IScriptableSample
    {
        void _OnSampleIntegrationStarting(QuantitationDataSet.BatchRow sampleRow);

        void _OnSampleIntegrated(QuantitationDataSet.BatchRow sampleRow);

        void _OnSampleCalibrationStarting(QuantitationDataSet.BatchRow sampleRow, bool average);

        void _OnSampleCalibrated(QuantitationDataSet.BatchRow sampleRow, bool average);

        void _OnSampleQuantitationStarting(QuantitationDataSet.BatchRow sampleRow);

        void _OnSampleQuantitated(QuantitationDataSet.BatchRow sampleRow);
    }
}
