using System.Drawing;
using System.Text;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.ChromSpecData;
using Agilent.MassSpectrometry.GUI.Plot;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.SampleData
{
    /// <summary>
    /// The plot of the current sample of its <see cref="DataNavigator"/>: the total ion chromatogram.
    /// </summary>
    public class SampleDataPlotControl : PlotControl
    {
        public DataNavigator DataNavigator { get; set; }

        /// <summary>Draws the current sample's TIC into rect of g; rangeX and rangeY, when given, fix the axes.</summary>
        public void DrawTicTo(Graphics g, Rectangle rect, PlotRange? rangeX, PlotRange? rangeY)
        {
            Pane pane = PlotTraces.StartPane(this);
            QuantitationDataSet.BatchRow sample = DataNavigator.SampleRow;
            StringBuilder title = new StringBuilder("TIC");
            if (sample != null && !sample.IsSampleNameNull())
            {
                title.Append(": ").Append(sample.SampleName);
            }
            if (sample != null && !sample.IsDataFileNameNull())
            {
                title.Append(" (").Append(sample.DataFileName).Append(')');
            }
            pane.Title = title.ToString();
            pane.XAxisTitle = "Acquisition Time (min)";
            pane.YAxisTitle = "Counts";
            PlotTraces.Add(pane, SeriesType.Line, DataNavigator.GetTIC(), Color.Blue);
            pane.XRange = rangeX;
            pane.YRange = rangeY;
            DrawPageTo(g, rect, 0, 0, true);
        }
    }
}
