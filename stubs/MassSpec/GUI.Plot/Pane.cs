// Stands in for the outside plot control library: one pane of a plot, with its data series,
// annotations, axis titles and ranges, and the drawing of all of them with System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace Agilent.MassSpectrometry.GUI.Plot
{
    /// <summary>
    /// One pane of a <see cref="PlotControl"/>: a title, axis titles, x and y ranges (taken from
    /// the data when not set), data series and annotations, all in data coordinates.
    /// </summary>
    public class Pane
    {
        private const double MaxCoordinate = 1e5;
        private readonly List<PlotSeries> m_series = new List<PlotSeries>();
        private readonly List<PlotAnnotation> m_annotations = new List<PlotAnnotation>();

        /// <summary>Text above the plot area; may hold several lines.</summary>
        public string Title { get; set; }

        public string XAxisTitle { get; set; }

        public string YAxisTitle { get; set; }

        /// <summary>Fixed x range, or null for the range of the data.</summary>
        public PlotRange? XRange { get; set; }

        /// <summary>Fixed y range, or null for the range of the data inside the x range.</summary>
        public PlotRange? YRange { get; set; }

        public List<PlotSeries> Series
        {
            get { return m_series; }
        }

        public List<PlotAnnotation> Annotations
        {
            get { return m_annotations; }
        }

        /// <summary>Adds a new series to the pane and returns it.</summary>
        public PlotSeries AddSeries(SeriesType type, double[] x, double[] y, Color color)
        {
            PlotSeries series = new PlotSeries(type, x, y, color);
            m_series.Add(series);
            return series;
        }

        /// <summary>Removes all series and annotations, titles and fixed ranges.</summary>
        public void Clear()
        {
            m_series.Clear();
            m_annotations.Clear();
            Title = XAxisTitle = YAxisTitle = null;
            XRange = YRange = null;
        }

        /// <summary>The x range drawn: <see cref="XRange"/>, or that of the data with a margin for
        /// sticks and points.</summary>
        public PlotRange DisplayXRange
        {
            get
            {
                if (XRange.HasValue)
                    return Widen(XRange.Value);
                double min = double.MaxValue, max = double.MinValue;
                bool pad = false;
                foreach (PlotSeries s in m_series)
                {
                    pad |= s.Type != SeriesType.Line;
                    foreach (double x in s.X)
                    {
                        if (IsFinite(x))
                        {
                            min = Math.Min(min, x);
                            max = Math.Max(max, x);
                        }
                    }
                }
                if (min > max)
                    return new PlotRange(0, 1);
                double margin = pad ? (max - min) * 0.05 : 0;
                return Widen(new PlotRange(min - margin, max + margin));
            }
        }

        /// <summary>The y range: <see cref="YRange"/>, or from zero (or the lowest value) to the
        /// highest value inside the x range, plus 5%. Drawing adds room above for text labels.</summary>
        public PlotRange DisplayYRange
        {
            get
            {
                if (YRange.HasValue)
                    return Widen(YRange.Value);
                PlotRange xr = DisplayXRange;
                double min = 0, max = double.MinValue;
                foreach (PlotSeries s in m_series)
                {
                    for (int i = 0; i < s.X.Length; i++)
                    {
                        if (IsFinite(s.Y[i]) && s.X[i] >= xr.Min && s.X[i] <= xr.Max)
                        {
                            min = Math.Min(min, s.Y[i]);
                            max = Math.Max(max, s.Y[i]);
                        }
                    }
                }
                if (max <= min)
                    max = min + 1;
                return new PlotRange(min, max + (max - min) * 0.05);
            }
        }

        /// <summary>
        /// Draws the pane into rect: title, axes with tick labels and axis titles, and the plot area
        /// with its series and annotations.
        /// </summary>
        internal void Draw(Graphics g, Rectangle rect, Font font, Color foreColor, Color plotAreaBackColor, Color borderColor)
        {
            PlotRange xr = DisplayXRange;
            PlotRange yr = DisplayYRange;
            float fh = font.GetHeight(g);
            float tick = fh / 3;
            float titleHeight = string.IsNullOrEmpty(Title) ? 0 : g.MeasureString(Title, font, rect.Width).Height;
            float bottom = fh * 1.2f + tick + (string.IsNullOrEmpty(XAxisTitle) ? 0 : fh * 1.2f);
            float top = titleHeight + fh * 0.5f;
            float plotHeight = rect.Height - top - bottom;

            // An automatic y range grows so that text labels fit above the data.
            float labelHeight = 0;
            foreach (PlotAnnotation a in m_annotations)
            {
                if (a.Type == AnnotationType.Text && !string.IsNullOrEmpty(a.Text))
                    labelHeight = Math.Max(labelHeight, g.MeasureString(a.Text, font).Height + tick / 2);
            }
            if (!YRange.HasValue && labelHeight > 0 && labelHeight < plotHeight / 2)
                yr = new PlotRange(yr.Min, yr.Min + (yr.Max - yr.Min) * plotHeight / (plotHeight - labelHeight));

            double[] yTicks = Ticks(yr, plotHeight / (3f * fh));
            string yFormat = TickFormat(yr, yTicks);
            float yLabelWidth = 0;
            foreach (double v in yTicks)
                yLabelWidth = Math.Max(yLabelWidth, g.MeasureString(TickLabel(v, yFormat), font).Width);

            float left = yLabelWidth + tick + fh * 0.5f + (string.IsNullOrEmpty(YAxisTitle) ? 0 : fh * 1.2f);
            RectangleF plot = new RectangleF(rect.X + left, rect.Y + top, rect.Width - left - fh * 1.5f, plotHeight);

            using (Brush textBrush = new SolidBrush(foreColor))
            using (StringFormat centre = new StringFormat())
            {
                centre.Alignment = StringAlignment.Center;
                centre.FormatFlags = StringFormatFlags.NoClip;
                if (titleHeight > 0)
                    g.DrawString(Title, font, textBrush, new RectangleF(rect.X, rect.Y, rect.Width, titleHeight), centre);
                if (plot.Width < 4 || plot.Height < 4)
                    return;

                if (plotAreaBackColor.A != 0)
                {
                    using (Brush back = new SolidBrush(plotAreaBackColor))
                        g.FillRectangle(back, plot);
                }

                GraphicsState state = g.Save();
                g.IntersectClip(plot);
                DrawData(g, plot, xr, yr);
                g.Restore(state);

                using (Pen axisPen = new Pen(foreColor))
                {
                    double[] xTicks = Ticks(xr, plot.Width / (6f * fh));
                    string xFormat = TickFormat(xr, xTicks);
                    foreach (double v in xTicks)
                    {
                        float x = Map(v, xr, plot.Left, plot.Width);
                        g.DrawLine(axisPen, x, plot.Bottom, x, plot.Bottom + tick);
                        g.DrawString(TickLabel(v, xFormat), font, textBrush, x, plot.Bottom + tick, centre);
                    }
                    using (StringFormat right = new StringFormat())
                    {
                        right.Alignment = StringAlignment.Far;
                        right.LineAlignment = StringAlignment.Center;
                        foreach (double v in yTicks)
                        {
                            float y = plot.Bottom - Map(v, yr, 0, plot.Height);
                            g.DrawLine(axisPen, plot.Left - tick, y, plot.Left, y);
                            g.DrawString(TickLabel(v, yFormat), font, textBrush, plot.Left - tick, y, right);
                        }
                    }
                }
                using (Pen border = new Pen(borderColor))
                    g.DrawRectangle(border, plot.X, plot.Y, plot.Width, plot.Height);

                if (!string.IsNullOrEmpty(XAxisTitle))
                    g.DrawString(XAxisTitle, font, textBrush, plot.Left + plot.Width / 2, plot.Bottom + tick + fh * 1.2f, centre);
                if (!string.IsNullOrEmpty(YAxisTitle))
                {
                    GraphicsState rotated = g.Save();
                    g.TranslateTransform(rect.X, plot.Top + plot.Height / 2);
                    g.RotateTransform(-90);
                    g.DrawString(YAxisTitle, font, textBrush, 0, 0, centre);
                    g.Restore(rotated);
                }

                // Labels may stand out of the plot area, but stay inside the pane.
                GraphicsState labels = g.Save();
                g.IntersectClip(rect);
                foreach (PlotAnnotation a in m_annotations)
                {
                    if (a.Type != AnnotationType.Text || string.IsNullOrEmpty(a.Text))
                        continue;
                    SizeF size = g.MeasureString(a.Text, font);
                    float x = Map(a.X[0], xr, plot.Left, plot.Width);
                    float y = plot.Bottom - Map(a.Y[0], yr, 0, plot.Height) - size.Height - tick / 2;
                    x = Math.Max(rect.Left + size.Width / 2, Math.Min(x, rect.Right - size.Width / 2));
                    using (Brush brush = new SolidBrush(a.Color))
                        g.DrawString(a.Text, font, brush, new RectangleF(x - size.Width / 2, y, size.Width, size.Height), centre);
                }
                g.Restore(labels);
            }
        }

        /// <summary>Draws shaded regions, then series, then lines, inside the plot area.</summary>
        private void DrawData(Graphics g, RectangleF plot, PlotRange xr, PlotRange yr)
        {
            foreach (PlotAnnotation a in m_annotations)
            {
                if (a.Type != AnnotationType.ShadedRegion)
                    continue;
                PointF[] points = ToPoints(a.X, a.Y, plot, xr, yr);
                if (points.Length < 3)
                    continue;
                using (Brush brush = new SolidBrush(a.Color))
                    g.FillPolygon(brush, points);
            }

            foreach (PlotSeries s in m_series)
            {
                PointF[] points = ToPoints(s.X, s.Y, plot, xr, yr);
                using (Pen pen = new Pen(s.Color, s.LineWidth))
                using (Brush brush = new SolidBrush(s.Color))
                {
                    if (s.Type == SeriesType.Line && points.Length > 1)
                    {
                        g.DrawLines(pen, points);
                    }
                    else if (s.Type == SeriesType.Sticks)
                    {
                        float zero = Clamp(plot.Bottom - Map(0, yr, 0, plot.Height));
                        foreach (PointF p in points)
                            g.DrawLine(pen, p.X, zero, p.X, p.Y);
                    }
                    else if (s.Type == SeriesType.Points)
                    {
                        float r = s.MarkerSize / 2;
                        foreach (PointF p in points)
                            g.FillEllipse(brush, p.X - r, p.Y - r, s.MarkerSize, s.MarkerSize);
                    }
                }
            }

            foreach (PlotAnnotation a in m_annotations)
            {
                if (a.Type != AnnotationType.Segment && a.Type != AnnotationType.VerticalLine)
                    continue;
                using (Pen pen = new Pen(a.Color))
                {
                    pen.DashStyle = a.DashStyle;
                    if (a.Type == AnnotationType.Segment)
                    {
                        PointF[] ends = ToPoints(a.X, a.Y, plot, xr, yr);
                        if (ends.Length == 2)
                            g.DrawLine(pen, ends[0], ends[1]);
                    }
                    else
                    {
                        float x = Clamp(Map(a.X[0], xr, plot.Left, plot.Width));
                        g.DrawLine(pen, x, plot.Top, x, plot.Bottom);
                    }
                }
            }
        }

        /// <summary>Maps data points to the page, leaving out points that are not finite.</summary>
        private static PointF[] ToPoints(double[] xs, double[] ys, RectangleF plot, PlotRange xr, PlotRange yr)
        {
            List<PointF> points = new List<PointF>(xs.Length);
            for (int i = 0; i < xs.Length && i < ys.Length; i++)
            {
                if (!IsFinite(xs[i]) || !IsFinite(ys[i]))
                    continue;
                points.Add(new PointF(Clamp(Map(xs[i], xr, plot.Left, plot.Width)),
                                      Clamp(plot.Bottom - Map(ys[i], yr, 0, plot.Height))));
            }
            return points.ToArray();
        }

        private static float Map(double value, PlotRange range, float start, float length)
        {
            return (float)(start + (value - range.Min) / (range.Max - range.Min) * length);
        }

        // Far-off points are pulled in so that GDI+ is not handed overflowing coordinates.
        private static float Clamp(float value)
        {
            return (float)Math.Max(-MaxCoordinate, Math.Min(MaxCoordinate, value));
        }

        private static bool IsFinite(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }

        /// <summary>Gives an empty or reversed range a width, so it can be drawn.</summary>
        private static PlotRange Widen(PlotRange range)
        {
            if (range.Max > range.Min)
                return range;
            double half = range.Min == 0 ? 1 : Math.Abs(range.Min) * 0.05;
            return new PlotRange(range.Min - half, range.Min + half);
        }

        /// <summary>Tick values at a step of 1, 2 or 5 times a power of ten, about count of them.</summary>
        private static double[] Ticks(PlotRange range, float count)
        {
            double raw = (range.Max - range.Min) / Math.Max(2, Math.Min(10, count));
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double f = raw / magnitude;
            double step = (f < 1.5 ? 1 : f < 3 ? 2 : f < 7 ? 5 : 10) * magnitude;
            List<double> ticks = new List<double>();
            double first = Math.Ceiling(range.Min / step);
            for (double v = first * step; v <= range.Max + step * 1e-9; v = (first + ticks.Count) * step)
                ticks.Add(Math.Abs(v) < step * 1e-9 ? 0 : v);
            return ticks.ToArray();
        }

        private static string TickLabel(double value, string format)
        {
            return value == 0 ? "0" : value.ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>A number format with as many decimals as the tick step needs, or an exponent
        /// for large values.</summary>
        private static string TickFormat(PlotRange range, double[] ticks)
        {
            if (Math.Max(Math.Abs(range.Min), Math.Abs(range.Max)) >= 1e6)
                return "0.##E+0";
            if (ticks.Length < 2)
                return "G4";
            int decimals = (int)Math.Ceiling(-Math.Log10(ticks[1] - ticks[0]) - 1e-9);
            return "F" + Math.Max(0, Math.Min(6, decimals)).ToString(CultureInfo.InvariantCulture);
        }
    }
}
