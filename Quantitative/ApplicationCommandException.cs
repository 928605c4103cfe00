using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// A command or analysis step failed for a reason the user can be told about; the message is
    /// shown as it is.
    /// </summary>
    public class ApplicationCommandException : ApplicationException
    {
        public ApplicationCommandException(string message) : base(message)
        {
        }

        public ApplicationCommandException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>Help topic shown with the message; 0 for none.</summary>
        public int HelpId { get; set; }
    }
}
