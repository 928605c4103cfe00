namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIScriptIF
{
    /// <summary>
    /// One message of a method validation.
    /// </summary>
    public interface IMethodValidationMessage
    {
        bool IsError { get; }

        bool IsWarning { get; }
    }
}
