namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    using System;

    /// <summary>
    /// IReportGraphics insterface.
    /// </summary>
    public interface IReportGraphics : IDisposable
    {
        /// <summary>
        /// Method to set experiment context.
        /// </summary>
        /// <param name="context">Application command context</param>
        /// <param name="instrumentType">Instrument type</param>
        void SetContext(AppCommandContext context, InstrumentType instrumentType);

        /// <summary>
        /// Method to generate graphics.
        /// </summary>
        /// <param name="parameters">Graphics parameters</param>
        /// <param name="type">Result graphics type to generate</param>
        /// <param name="keys">Result keys</param>
        /// <param name="outputFile">Output file name</param>
        /// <param name="log">Log object for logging messages</param>
        void Generate(
            IReportGraphicsParameters parameters,
            ResultGraphicsType type,
            object[] keys,
            string outputFile,
            IReportGraphicsLog log);

        /// <summary>
        /// Method to generate ion trace data file.
        /// </summary>
        /// <param name="type">Result graphics type to generate</param>
        /// <param name="keys">Result keys</param>
        /// <param name="outputFile">Output file name</param>
        /// <param name="log">Log object for logging messages</param>
        void GenerateIonTrace(
            ResultGraphicsType type,
            object[] keys,
            string outputFile,
            IReportGraphicsLog log);
    }
}
