// Stand-in for the MS data core's data-series helpers (FXDataSeries.GetYFromX).
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Reads values off a data series.
    /// </summary>
    public static class FXDataSeries
    {
        /// <summary>
        /// Y at x by linear interpolation between the neighbouring points; the first or last Y
        /// outside the series' X range; 0 for an empty series.
        /// </summary>
        public static double GetYFromX(IFXData data, double x)
        {
            IXYStore store = data.XYStore;
            int count = store.Count;
            if (count == 0)
            {
                return 0.0;
            }
            double x0, y0, x1, y1;
            store.GetPoint(0, out x0, out y0);
            if (x <= x0)
            {
                return y0;
            }
            for (int i = 1; i < count; i++)
            {
                store.GetPoint(i, out x1, out y1);
                if (x <= x1)
                {
                    return x1 == x0 ? y1 : y0 + (y1 - y0) * (x - x0) / (x1 - x0);
                }
                x0 = x1;
                y0 = y1;
            }
            return y0;
        }
    }
}
