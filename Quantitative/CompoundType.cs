namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// The kind of a compound (TargetCompound.CompoundType holds the name).
    /// </summary>
    public enum CompoundType
    {
        Target,
        ISTD,
        Surrogate,
        QC,
        Analyte,
        NoLevelMatrix
    }
}
