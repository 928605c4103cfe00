namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Trace switch.
    /// </summary>
    internal sealed class QuantReportTrace
    {
        /// <summary>
        /// Prevents a default instance of the QuantReportTrace class from being created.
        /// </summary>
        private QuantReportTrace()
        {
        }

        /// <summary>
        /// Gets TraceError.
        /// </summary>
        internal static bool TraceError
        {
            // These flags read cached fields, not the switch itself. The field initializers run in
            // textual order, so the switch must stay declared above the boolean fields or they
            // would read a null switch.
            get
            {
                // The value is read once, when the type is first used, so changing the switch
                // level afterwards does not change what this returns.
                return traceError;
            }
        }

        /// <summary>
        /// Gets TraceWarning.
        /// </summary>
        internal static bool TraceWarning
        {
            get
            {
                // TraceSwitch levels are cumulative: this is true whenever the configured level is
                // Warning, Info or Verbose.
                return traceWarning;
            }
        }

        /// <summary>
        /// Gets TraceInfo.
        /// </summary>
        internal static bool TraceInfo
        {
            get
            {
                // This is true for the Info and Verbose levels only. It is cached at type
                // initialization like the other flags.
                return traceInfo;
            }
        }

        /// <summary>
        /// Gets TraceVerbose.
        /// </summary>
        internal static bool TraceVerbose
        {
            get
            {
                // This is true only when the switch is set to Verbose, the highest level. With no
                // configured switch it stays false.
                return traceVerbose;
            }
        }

        /// <summary>
        /// Declare the TraceSwitch.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1802:UseLiteralsWhereAppropriate",
            MessageId = "Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantReportTrace.#traceError",
            Justification = "Supress CA complaining about assigning a static value")]
        [SuppressMessage("Microsoft.Performance", "CA1802:UseLiteralsWhereAppropriate",
            MessageId = "Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantReportTrace.#traceWarning",
            Justification = "Supress CA complaining about assigning a static value")]
        [SuppressMessage("Microsoft.Performance", "CA1802:UseLiteralsWhereAppropriate",
            MessageId = "Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantReportTrace.#traceInfo",
            Justification = "Supress CA complaining about assigning a static value")]
        [SuppressMessage("Microsoft.Performance", "CA1802:UseLiteralsWhereAppropriate",
            MessageId = "Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantReportTrace.#traceVerbose",
            Justification = "Supress CA complaining about assigning a static value")]
        private static TraceSwitch traceSwitch = new TraceSwitch(TraceSwitchName, "QuantReportGraphics trace switch");

        /// <summary>
        /// Holds the value of traceError.
        /// </summary>
        private static bool traceError = traceSwitch.TraceError;

        /// <summary>
        /// Holds the value of traceWarning.
        /// </summary>
        private static bool traceWarning = traceSwitch.TraceWarning;

        /// <summary>
        /// Holds the value of traceInfo.
        /// </summary>
        private static bool traceInfo = traceSwitch.TraceInfo;

        /// <summary>
        /// Holds the value of traceVerbose.
        /// </summary>
        private static bool traceVerbose = traceSwitch.TraceVerbose;

        /// <summary>
        /// Constant for the TraceSwitch name.
        /// </summary>
        private const string TraceSwitchName = "QuantReportGraphics";
    }
}
