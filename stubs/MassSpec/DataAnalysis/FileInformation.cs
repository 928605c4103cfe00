// Stand-in for the MS data core's data-file information types.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// What a sample data file holds.
    /// </summary>
    public class FileInformation
    {
        private readonly MSScanFileInformation m_msScanFileInformation;

        public FileInformation(MSScanFileInformation msScanFileInformation)
        {
            m_msScanFileInformation = msScanFileInformation;
        }

        public MSScanFileInformation MSScanFileInformation
        {
            get { return m_msScanFileInformation; }
        }
    }

    /// <summary>
    /// The MS scans of a sample data file.
    /// </summary>
    public class MSScanFileInformation
    {
        private readonly MSScanTypes m_scanTypes;

        public MSScanFileInformation(MSScanTypes scanTypes)
        {
            m_scanTypes = scanTypes;
        }

        public MSScanTypes ScanTypes
        {
            get { return m_scanTypes; }
        }
    }
}
