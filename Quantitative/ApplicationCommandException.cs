using System;
using System.Runtime.Serialization;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// A command or analysis step failed for a reason the user can be told about; the message is
    /// shown as it is.
    /// </summary>
    [Serializable]
    public class ApplicationCommandException : ApplicationException
    {
        public ApplicationCommandException(string message) : base(message)
        {
        }

        public ApplicationCommandException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ApplicationCommandException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            HelpId = info.GetInt32("HelpId");
        }

        /// <summary>Help topic shown with the message; 0 for none.</summary>
        public int HelpId { get; set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("HelpId", HelpId);
        }
    }
}
