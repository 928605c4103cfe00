// Stand-in for the MS data core's library lookup interface and its small result types
// (INistLibrarySearch, ISpectrumId, LibraryCompoundInfo).
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Looks up the spectra and compounds of a spectral library by spectrum id.
    /// </summary>
    public interface INistLibrarySearch
    {
        void GetSpectrum(ISpectrumId id, out double[] mz, out double[] abundances);

        LibraryCompoundInfo GetCompoundInfo(ISpectrumId id);
    }

    /// <summary>
    /// Identifies one spectrum of a library.
    /// </summary>
    public interface ISpectrumId
    {
        int SpectrumID { get; }
    }

    /// <summary>
    /// The compound a library spectrum belongs to.
    /// </summary>
    public class LibraryCompoundInfo
    {
        public string CompoundName { get; set; }

        public string CASNumber { get; set; }
    }
}
