namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Script hooks around peak finding and manual integration of a compound's quantifier ion.
    /// An implementation named in the settings (see ComponentManager) replaces the ion's own
    /// empty hooks.
    /// </summary>
    public interface IScriptableQuantifierIon
    {
        void _OnFindPeaksStarting(QuantitationDataSet.TargetCompoundRow compoundRow);

        void _OnFindPeaksCompleted(QuantitationDataSet.TargetCompoundRow compoundRow, IPeakList peakList);

        void _OnManualIntegrationStarting(QuantitationDataSet.TargetCompoundRow compoundRow, IPeakList peakList, double xStart, double xEnd, double yStart, double yEnd);

        void _OnManualIntegrationCompleted(QuantitationDataSet.TargetCompoundRow compoundRow, IPeakList peakList);
    }
}
