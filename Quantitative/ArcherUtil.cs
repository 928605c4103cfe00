namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Reads acquisition settings from a sample data folder's header.
    /// </summary>
    public static class ArcherUtil
    {
        /// <summary>
        /// The instrument type named in the sample's header (e.g. GCMS, QQQ, TOF), "" when it names
        /// none. Throws FileNotFoundException when the folder holds no scan file.
        /// </summary>
        public static string ReadInstrumentType(string dataPath)
        {
            return SampleDataFile.Open(dataPath).InstrumentType;
        }

        /// <summary>The separation named in the sample's header; Unspecified when it names none.</summary>
        public static ChromatographyType GetChromatographyType(string dataPath)
        {
            return SampleDataFile.Open(dataPath).ChromatographyType;
        }
    }
}
