using System;
using System.Runtime.Serialization;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Compliance
{
    /// <summary>
    /// Thrown when the compliance service cannot read or write the audit trail, or refuses a user.
    /// </summary>
    [Serializable]
    public class AuditTrailException : Exception
    {
        public AuditTrailException()
        {
        }

        public AuditTrailException(string message)
            : base(message)
        {
        }

        public AuditTrailException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected AuditTrailException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
