using System;
using System.Runtime.Serialization;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// A quantitation step failed in a way the analysis may pass over, such as a peak that was
    /// not found.
    /// </summary>
    [Serializable]
    public class RecoverableQuantitationException : ApplicationCommandException
    {
        public RecoverableQuantitationException(string message) : base(message)
        {
        }

        protected RecoverableQuantitationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
