using System.Drawing;
using System.Drawing.Imaging;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIScriptIF
{
    /// <summary>
    /// The choices of a plot export: file, image format, size, zoom, panes and fit.
    /// </summary>
    public interface IExportPlotParameters
    {
        ImageFormat ImageFormat { get; set; }

        float Zoom { get; set; }

        /// <summary>Size of the picture in pixels.</summary>
        SizeF PageSize { get; set; }

        bool AllPanes { get; set; }

        PrintPlotFitType FitType { get; set; }

        string FilePath { get; set; }
    }
}
