using System.Drawing;
using Agilent.MassSpectrometry.GUI.Plot;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.ChromSpecData
{
    /// <summary>
    /// What the plots of chromatograms and spectra share: data series from MS data, text of
    /// numbers, and the start and end of a drawing.
    /// </summary>
    internal static class PlotTraces
    {
        /// <summary>The points of the data, or empty arrays for null.</summary>
        internal static void GetPoints(IFXData data, out double[] x, out double[] y)
        {
            int count = data == null ? 0 : data.Count;
            x = new double[count];
            y = new double[count];
            for (int i = 0; i < count; i++)
            {
                data.XYStore.GetPoint(i, out x[i], out y[i]);
            }
        }

        /// <summary>Adds the data to the pane as a series of the type and colour; null adds nothing.</summary>
        internal static PlotSeries Add(Pane pane, SeriesType type, IFXData data, Color color)
        {
            double[] x, y;
            GetPoints(data, out x, out y);
            return data == null ? null : pane.AddSeries(type, x, y, color);
        }

        /// <summary>The control's only pane, emptied.</summary>
        internal static Pane StartPane(PlotControl control)
        {
            control.Panes.SetSize(1, 1);
            Pane pane = control.Panes[0, 0];
            pane.Clear();
            return pane;
        }

        /// <summary>The number in the instrument's format for its category, or plainly without a navigator.</summary>
        internal static string Format(DataNavigator navigator, double value, NumericColumnCategory category)
        {
            string format = navigator == null ? "0.###" : navigator.State.GetNumberFormat(category);
            return value.ToString(format, System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
