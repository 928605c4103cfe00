namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration.Reporting
{
    /// <summary>
    /// Gives the number format string for a category of numbers.
    /// </summary>
    public interface INumericFormat
    {
        string GetFormat(NumericColumnCategory category);
    }
}
