// Stand-in for the MS data core's chromatographic peak.
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// A chromatographic peak (see IChromPeak). The integrating constructor measures it on the
    /// chromatogram's arrays between two baseline points.
    /// </summary>
    public class ChromPeak : IChromPeak
    {
        public ChromPeak()
        {
            SignalToNoise = double.NaN;
        }

        /// <summary>
        /// Integrates the points of (x, y) with startX &lt;= x &lt;= endX above the straight
        /// baseline from (startX, startY) to (endX, endY): the apex is the point highest above
        /// the baseline (CenterX, MaxY, Height); Area is the trapezoid sum of y minus baseline.
        /// A zero-width or empty range gives Height and Area 0 at the range's centre.
        /// </summary>
        public ChromPeak(double[] x, double[] y, double startX, double startY, double endX, double endY)
            : this()
        {
            StartX = startX;
            StartY = startY;
            EndX = endX;
            EndY = endY;
            CenterX = (startX + endX) / 2.0;
            MaxY = BaselineAt(CenterX);
            if (endX <= startX)
            {
                return;
            }
            int first = Array.BinarySearch(x, startX);
            first = first < 0 ? ~first : first;
            double best = double.NegativeInfinity;
            for (int i = first; i < x.Length && x[i] <= endX; i++)
            {
                double above = y[i] - BaselineAt(x[i]);
                if (above > best)
                {
                    best = above;
                    CenterX = x[i];
                    MaxY = y[i];
                    Height = above;
                }
                if (i > first)
                {
                    double previous = y[i - 1] - BaselineAt(x[i - 1]);
                    Area += (above + previous) / 2.0 * (x[i] - x[i - 1]);
                }
            }
        }

        public double CenterX { get; set; }

        public double Height { get; set; }

        public double StartX { get; set; }

        public double EndX { get; set; }

        public double StartY { get; set; }

        public double EndY { get; set; }

        public double MaxY { get; set; }

        public double Area { get; set; }

        public double SignalToNoise { get; set; }

        public double BaselineAtCenterX
        {
            get { return BaselineAt(CenterX); }
        }

        /// <summary>
        /// The baseline's value at x (StartY where the peak has no width).
        /// </summary>
        public double BaselineAt(double x)
        {
            if (EndX == StartX)
            {
                return StartY;
            }
            return StartY + (EndY - StartY) * (x - StartX) / (EndX - StartX);
        }
    }
}
