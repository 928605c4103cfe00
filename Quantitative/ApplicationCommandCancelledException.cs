using System;
using System.Runtime.Serialization;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// A command or analysis was cancelled by the user.
    /// </summary>
    [Serializable]
    public class ApplicationCommandCancelledException : ApplicationCommandException
    {
        public ApplicationCommandCancelledException(string message) : base(message)
        {
        }

        protected ApplicationCommandCancelledException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
