namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    using System;

    /// <summary>
    /// ResultsLogLevel enum.
    /// </summary>
    public enum ResultsLogLevel
    {
        /// <summary>
        /// Error only.
        /// </summary>
        Error,

        /// <summary>
        /// Warning and above.
        /// </summary>
        Warning,

        /// <summary>
        /// Info and above.
        /// </summary>
        Info,

        /// <summary>
        /// Verbose and above.
        /// </summary>
        Verbose
    }

    /// <summary>
    /// IReportGraphicsLog interface.
    /// </summary>
    public interface IReportGraphicsLog : IDisposable
    {
        /// <summary>
        /// Method to write messages to log object.
        /// </summary>
        /// <param name="level">Log level</param>
        /// <param name="format">Output format</param>
        /// <param name="args">Output arguments</param>
        void WriteLog(ResultsLogLevel level, string format, params object[] args);
    }
}
