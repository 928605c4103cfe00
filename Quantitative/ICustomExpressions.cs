namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Custom expressions run after the built-in final concentration and accuracy of a peak;
    /// they may overwrite them. An implementation named in the settings (see ComponentManager)
    /// is used instead of the quantifier ion's empty ones.
    /// </summary>
    public interface ICustomExpressions
    {
        void _UpdateFinalConcentration(QuantitationDataSet.PeakRow peakRow);

        void _UpdateAccuracy(QuantitationDataSet.PeakRow peakRow);
    }
}
