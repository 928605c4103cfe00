// Stand-in for the MS data core's plot preference interface.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Axis labels of a plot, filled from the data drawn.
    /// </summary>
    public interface IPlotPreferences
    {
        string XAxisLabel { get; set; }

        string XAxisUnitLabel { get; set; }

        string YAxisLabel { get; set; }
    }
}
