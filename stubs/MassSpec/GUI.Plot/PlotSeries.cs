// Stands in for the outside plot control library: one data series of a pane.
using System;
using System.Drawing;

namespace Agilent.MassSpectrometry.GUI.Plot
{
    /// <summary>
    /// One series of x/y data drawn in a <see cref="Pane"/> as a line, sticks or points.
    /// </summary>
    public class PlotSeries
    {
        private readonly SeriesType m_type;
        private readonly double[] m_x;
        private readonly double[] m_y;

        public PlotSeries(SeriesType type, double[] x, double[] y, Color color)
        {
            if (x == null || y == null || x.Length != y.Length)
                throw new ArgumentException("x and y must be arrays of the same length.");
            m_type = type;
            m_x = x;
            m_y = y;
            Color = color;
            MarkerSize = 6f;
            LineWidth = 1f;
        }

        public SeriesType Type
        {
            get { return m_type; }
        }

        public double[] X
        {
            get { return m_x; }
        }

        public double[] Y
        {
            get { return m_y; }
        }

        public Color Color { get; set; }

        /// <summary>Marker diameter in pixels, for <see cref="SeriesType.Points"/>.</summary>
        public float MarkerSize { get; set; }

        /// <summary>Pen width in pixels, for lines and sticks.</summary>
        public float LineWidth { get; set; }
    }
}
