namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// How a compound list is filtered; the numeric order is used for sorting.
    /// </summary>
    public enum CompoundFilterType
    {
        NoFiltering,
        All,
        NoGroup,
        ByGroup,
        FilterNoIstd,
        FilterByCompound,
        FilterNoTimeSegment
    }
}
