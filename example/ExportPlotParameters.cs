using System.Drawing;
using System.Drawing.Imaging;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIScriptIF;
using Agilent.MassSpectrometry.GUI.Plot;

namespace QuantExample
{
    /// <summary>
    /// The start's choices for exporting a plot (at first a PNG of 800 x 600 pixels, fitted, all
    /// panes), and the export itself.
    /// </summary>
    public class ExportPlotParameters : IExportPlotParameters
    {
        public ExportPlotParameters()
        {
            ImageFormat = ImageFormat.Png;
            Zoom = 1f;
            PageSize = new SizeF(800, 600);
            AllPanes = true;
            FitType = PrintPlotFitType.FitPlotToPage;
        }

        public ImageFormat ImageFormat { get; set; }

        public float Zoom { get; set; }

        public SizeF PageSize { get; set; }

        public bool AllPanes { get; set; }

        public PrintPlotFitType FitType { get; set; }

        public string FilePath { get; set; }

        /// <summary>
        /// Draws the plot into a picture of PageSize pixels on white, fitted to it or at the plot's
        /// own size times Zoom, all panes or the first, and saves it at FilePath in ImageFormat.
        /// </summary>
        public void Export(PlotControl plot)
        {
            Size size = Size.Round(PageSize);
            Rectangle rect = new Rectangle(Point.Empty, size);
            if (FitType == PrintPlotFitType.PrintPlotFullSize)
            {
                rect.Size = Size.Round(new SizeF(plot.DrawingRectangle.Width * Zoom, plot.DrawingRectangle.Height * Zoom));
            }
            using (Bitmap bitmap = new Bitmap(size.Width, size.Height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    plot.DrawPageTo(g, rect, 0, 0, !AllPanes);
                }
                bitmap.Save(FilePath, ImageFormat);
            }
        }
    }
}
