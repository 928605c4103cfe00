// Stand-in for the MS data core's data-series interfaces (IFXData, IChromatogram, ISpectrum,
// IMassSpectrum, ITofSpectrum).
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// An XY data series (chromatogram or spectrum) with the peaks found on it.
    /// </summary>
    public interface IFXData
    {
        IXYStore XYStore { get; }

        int Count { get; }

        IPeakList PeakList { get; set; }

        UnitsAndPrecision XUnitsAndPrecision { get; }

        void InitializePlotPreferences(IPlotPreferences prefs);
    }

    /// <summary>
    /// Abundance over retention time (minutes).
    /// </summary>
    public interface IChromatogram : IFXData
    {
    }

    /// <summary>
    /// Abundance over m/z, with a title and a description of how it was acquired.
    /// </summary>
    public interface ISpectrum : IFXData
    {
        string Title { get; }

        ISpecDescription Description { get; }
    }

    /// <summary>
    /// A mass spectrum.
    /// </summary>
    public interface IMassSpectrum : ISpectrum
    {
    }

    /// <summary>
    /// A mass spectrum from a time-of-flight instrument.
    /// </summary>
    public interface ITofSpectrum : IMassSpectrum
    {
    }
}
