using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
	/// <summary>
    /// Defines UIException.
    /// </summary>
	[Serializable()]
	public class UIException : Exception
	{
		/// <summary>
        /// Constructor.
        /// </summary>
        public UIException() 
			: base()
        {}
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">The message</param>
        public UIException(string message) 
			: base(message)
        {}
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">The Exception Message.</param>
        /// <param name="innerException">The Inner Exception.</param>
        public UIException(string message, Exception innerException) 
			: base(message, innerException)
		{}
		/// <summary>
        /// Constructor.
        /// </summary>
		protected UIException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) 
			: base(info, context)
		{}
	}
}
