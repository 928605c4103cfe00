namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    using System;
    using System.Drawing;
    using Agilent.MassSpectrometry.GUI.Plot;

    /// <summary>
    /// IReportGraphicsParameters insterface.
    /// </summary>
    public interface IReportGraphicsParameters : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether overwrite is allowed.
        /// </summary>
        bool AllowOverwrite { get; }

        /// <summary>
        /// Gets the back color.
        /// </summary>
        Color BackColor { get; }

        /// <summary>
        /// Gets the broder color.
        /// </summary>
        Color BorderColor { get; }

        /// <summary>
        /// Sets the application context.
        /// </summary>
        /// <param name="context">Application context</param>
        void SetContext(AppCommandContext context);

        /// <summary>
        /// Method to get graphics size.
        /// </summary>
        /// <param name="graphicsType">Graphics type</param>
        /// <param name="keys">Object keys</param>
        /// <returns>Size of the graphics</returns>
        SizeF GetGraphicsSize(ResultGraphicsType graphicsType, object[] keys);

        /// <summary>
        /// Method to check if we skip graphics generation.
        /// </summary>
        /// <param name="graphicsType">Graphics type</param>
        /// <returns>True to skip</returns>
        bool SkipGraphics(ResultGraphicsType graphicsType);

        /// <summary>
        /// Gets the X range for sample by name.
        /// </summary>
        /// <param name="name">Sample name</param>
        /// <returns>Plot range or null</returns>
        PlotRange? GetSampleRangeX(string name);

        /// <summary>
        /// Gets the Y range for sample by name.
        /// </summary>
        /// <param name="name">Sample name</param>
        /// <returns>Plot range or null</returns>
        PlotRange? GetSampleRangeY(string name);

        /// <summary>
        /// Gets the X range for compound by name.
        /// </summary>
        /// <param name="name">Compound name</param>
        /// <returns>Plot range or null</returns>
        PlotRange? GetCompoundRangeX(string name);

        /// <summary>
        /// Gets the Y range for compound by name.
        /// </summary>
        /// <param name="name">Compound name</param>
        /// <returns>Plot range or null</returns>
        PlotRange? GetCompoundRangeY(string name);

        /// <summary>
        /// Gets the X range for spectrum.
        /// </summary>
        /// <param name="name">Name of the spectrum</param>
        /// <returns>Plot range or null</returns>
        PlotRange? GetSpectrumRangeX(string name);
    }
}
