// Stands in for the outside plot control library: text, lines and shaded regions placed on a pane
// in data coordinates.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Agilent.MassSpectrometry.GUI.Plot
{
    /// <summary>
    /// An annotation of a <see cref="Pane"/>, placed in data coordinates. Create one with
    /// <see cref="CreateText"/>, <see cref="CreateSegment"/>, <see cref="CreateVerticalLine"/> or
    /// <see cref="CreateShadedRegion"/>.
    /// </summary>
    public class PlotAnnotation
    {
        private PlotAnnotation(AnnotationType type, double[] x, double[] y, string text, Color color)
        {
            Type = type;
            X = x;
            Y = y;
            Text = text;
            Color = color;
            DashStyle = DashStyle.Solid;
        }

        /// <summary>Text centred horizontally with its bottom edge just above (x, y).</summary>
        public static PlotAnnotation CreateText(double x, double y, string text, Color color)
        {
            return new PlotAnnotation(AnnotationType.Text, new double[] { x }, new double[] { y }, text, color);
        }

        /// <summary>A line from (x1, y1) to (x2, y2).</summary>
        public static PlotAnnotation CreateSegment(double x1, double y1, double x2, double y2, Color color)
        {
            return new PlotAnnotation(AnnotationType.Segment, new double[] { x1, x2 }, new double[] { y1, y2 }, null, color);
        }

        /// <summary>A vertical line at x from the bottom to the top of the plot area.</summary>
        public static PlotAnnotation CreateVerticalLine(double x, Color color)
        {
            return new PlotAnnotation(AnnotationType.VerticalLine, new double[] { x }, new double[0], null, color);
        }

        /// <summary>A polygon through the points (x[i], y[i]), filled with the colour.</summary>
        public static PlotAnnotation CreateShadedRegion(double[] x, double[] y, Color color)
        {
            return new PlotAnnotation(AnnotationType.ShadedRegion, x, y, null, color);
        }

        public AnnotationType Type { get; private set; }

        public double[] X { get; private set; }

        public double[] Y { get; private set; }

        public string Text { get; private set; }

        /// <summary>Text, line or fill colour; give a shaded region a translucent colour.</summary>
        public Color Color { get; set; }

        /// <summary>Dash style of segments and vertical lines.</summary>
        public DashStyle DashStyle { get; set; }
    }
}
