// Stands in for the outside plot control library: kinds of pane annotation.
namespace Agilent.MassSpectrometry.GUI.Plot
{
    /// <summary>
    /// The kind of a <see cref="PlotAnnotation"/>.
    /// </summary>
    public enum AnnotationType
    {
        /// <summary>Text centred above a data point.</summary>
        Text,
        /// <summary>A straight line between two data points (a peak baseline).</summary>
        Segment,
        /// <summary>A vertical line across the plot area at an x value.</summary>
        VerticalLine,
        /// <summary>A filled polygon through data points (a peak area).</summary>
        ShadedRegion
    }
}
