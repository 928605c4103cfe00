namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Scripting
{
    /// <summary>
    /// Script hooks of a batch. An implementation named in the settings (see ComponentManager)
    /// is called instead of the batch's own empty hooks.
    /// </summary>
    public interface IScriptableBatch
    {
        void _OnBatchLoaded(QuantitationDataSet dataSet, short batchId);

        void _OnBatchAnalysisStarting(QuantitationDataSet dataSet, short batchId);

        void _OnBatchAnalyzed(QuantitationDataSet dataSet, short batchId);
    }
}
