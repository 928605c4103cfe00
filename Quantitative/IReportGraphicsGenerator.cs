namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    using System;

    /// <summary>
    /// IReportGraphicsGenerator insterface.
    /// </summary>
    public interface IReportGraphicsGenerator : IDisposable
    {
        /// <summary>
        /// Sets the application context.
        /// </summary>
        /// <param name="context">Application context.</param>
        void SetContext(AppCommandContext context);

        /// <summary>
        /// Gets or sets the report graphics parameters.
        /// </summary>
        IReportGraphicsParameters Parameters
        {
            // Generate receives a batch ID, a directory and a file name template. Graphics, Log
            // and Progress are held here as separate properties, so the caller can set each one
            // independently.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the report graphics.
        /// </summary>
        IReportGraphics Graphics
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the report graphics log.
        /// </summary>
        IReportGraphicsLog Log
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the report graphics progress.
        /// </summary>
        IReportGraphicsProgress Progress
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the cancel event.
        /// </summary>
        string CancelEventName
        {
            // This holds only a name. The generator decides how the name is used to detect
            // cancellation.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the reporter name.
        /// </summary>
        string ReporterName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether graphics will generated
        /// </summary>
        bool NoGraphics
        {
            // This flag and IonTraceFiles are independent. The two outputs match the separate
            // Generate and GenerateIonTrace methods of IReportGraphics.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether ion trace file will generated
        /// </summary>
        bool IonTraceFiles
        {
            // This selects the ion trace data output. It does not affect whether picture files are
            // produced, which NoGraphics controls.
            get;
            set;
        }

        /// <summary>
        /// Generates report graphics.
        /// </summary>
        /// <param name="batchId">Batch ID</param>
        /// <param name="outputDirectory">Output directory</param>
        /// <param name="outputFileName">Output file name template</param>
        void Generate(short batchId, string outputDirectory, string outputFileName);
    }
}
