using System;
using System.Runtime.Serialization;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.QueuedTask
{
    /// <summary>
    /// Thrown by a running task when it sees that the user asked to cancel it.
    /// </summary>
    [Serializable]
    public class CancelSignalDetectedException : Exception
    {
        public CancelSignalDetectedException()
            : base("The operation was cancelled.")
        {
        }

        public CancelSignalDetectedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected CancelSignalDetectedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
