namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// A command or analysis was cancelled by the user.
    /// </summary>
    public class ApplicationCommandCancelledException : ApplicationCommandException
    {
        public ApplicationCommandCancelledException(string message) : base(message)
        {
        }
    }
}
