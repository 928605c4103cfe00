// Stands in for the outside plot control library: how a data series is drawn.
namespace Agilent.MassSpectrometry.GUI.Plot
{
    /// <summary>
    /// How a <see cref="PlotSeries"/> is drawn.
    /// </summary>
    public enum SeriesType
    {
        /// <summary>A polyline through the points, in order (chromatograms, fitted curves).</summary>
        Line,
        /// <summary>A vertical stick from zero up to each point (spectra).</summary>
        Sticks,
        /// <summary>A filled round marker at each point (calibration levels).</summary>
        Points
    }
}
