namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantTargets
{
    /// <summary>How serious a method validation finding is; only errors stop processing.</summary>
    public enum ValidationMessageType
    {
        Error,
        Warning
    }
}
