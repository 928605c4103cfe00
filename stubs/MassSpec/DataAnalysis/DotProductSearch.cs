// Stand-in for the MS data core's dot-product spectral library search.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Scores a spectrum against the spectra of a library that belong to one compound, found by
    /// CAS number or by name (see MassSpecLibrary.ComputeMatchScore); -1 when the library has none.
    /// </summary>
    public class DotProductSearch
    {
        private readonly MassSpecLibrary m_library;

        /// <summary>Opens the library; the plain text format is the only one, and the parameters add nothing to a single score.</summary>
        public DotProductSearch(string libraryPath, MSLibraryFormat format, LibrarySearchParams searchParams)
        {
            m_library = new MassSpecLibrary(libraryPath);
        }

        public double ComputeMatchScore_ByCASNumber(double[] mz, double[] abundances, string casNumber,
            SpectrumSearchFilter filter, LibrarySearchMassAccuracy accuracy)
        {
            return m_library.ComputeMatchScore(mz, abundances, casNumber, true, filter, accuracy);
        }

        public double ComputeMatchScore_ByCompoundName(double[] mz, double[] abundances, string compoundName,
            SpectrumSearchFilter filter, LibrarySearchMassAccuracy accuracy)
        {
            return m_library.ComputeMatchScore(mz, abundances, compoundName, false, filter, accuracy);
        }
    }
}
