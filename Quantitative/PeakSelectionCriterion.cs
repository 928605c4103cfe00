namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// How the primary peak of a compound is chosen among the peaks found around its retention
    /// time; the names are the values of the TargetCompound PeakSelectionCriterion column.
    /// </summary>
    public enum PeakSelectionCriterion
    {
        /// <summary>The peak with the greatest area.</summary>
        GreatestArea,
        /// <summary>The peak with the greatest height.</summary>
        GreatestHeight,
        /// <summary>The peak whose apex is nearest the expected retention time.</summary>
        ClosestRT
    }
}
