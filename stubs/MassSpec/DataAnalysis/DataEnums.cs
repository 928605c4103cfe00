// Stand-in for the MS data core's value, unit, string-form and noise enums.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// What a value measures.
    /// </summary>
    public enum DataValueType
    {
        Unknown,
        AcqTime,
        MassToCharge,
        Abundance,
        ExtractedQualifier
    }

    /// <summary>
    /// The unit of a value.
    /// </summary>
    public enum DataUnit
    {
        Unknown,
        Minutes,
        Seconds,
        MassToCharge,
        AbsoluteCounts,
        AbsoluteAbundance
    }

    /// <summary>
    /// Full name or abbreviation, for BaseUtilities.GetEnumString.
    /// </summary>
    public enum StringType
    {
        Full,
        ShortAbbreviation,
        MediumAbbreviation
    }

    /// <summary>
    /// Letter case, for BaseUtilities.GetEnumString.
    /// </summary>
    public enum StringCasing
    {
        None,
        TitleCase,
        Uppercase
    }

    /// <summary>
    /// How SNRCalculator measures the noise of a region (after removing its linear trend):
    /// peak to peak, root mean square, or the standard deviation times a multiplier.
    /// </summary>
    public enum NoiseType
    {
        PeakToPeak,
        Rms,
        StandardDeviation
    }
}
