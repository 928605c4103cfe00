namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Script hooks around peak finding and manual integration of a qualifier ion. An
    /// implementation named in the settings (see ComponentManager) replaces the ion's own empty
    /// hooks.
    /// </summary>
    public interface IScriptableQualifierIon
    {
        void _OnFindPeaksStarting(QuantitationDataSet.TargetQualifierRow qualifierRow);

        void _OnFindPeaksCompleted(QuantitationDataSet.TargetQualifierRow qualifierRow, IPeakList peakList);

        void _OnManualIntegrationStarting(QuantitationDataSet.TargetQualifierRow qualifierRow, IPeakList peakList, double xStart, double xEnd, double yStart, double yEnd);

        void _OnManualIntegrationCompleted(QuantitationDataSet.TargetQualifierRow qualifierRow, IPeakList peakList);
    }
}
