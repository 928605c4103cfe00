// Stand-in for the MS data core's spectrum description types (ISpecDescription,
// IMassSpecDescription, IMSDetails, IDataSource) and simple implementations of them.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Where and over which acquisition times a spectrum was taken.
    /// </summary>
    public interface ISpecDescription
    {
        RangeCollection AcqTimeRanges { get; }

        IDataSource DataSource { get; }
    }

    /// <summary>
    /// The description of a mass spectrum, with its MS settings.
    /// </summary>
    public interface IMassSpecDescription : ISpecDescription
    {
        IMSDetails MSDetails { get; }
    }

    /// <summary>
    /// MS acquisition settings of a spectrum.
    /// </summary>
    public interface IMSDetails
    {
        bool CollisionEnergyIsDynamic { get; }

        double CollisionEnergy { get; }

        IonPolarity IonPolarity { get; }

        MSScanType MSScanType { get; }

        IonizationMode IonizationMode { get; }

        RangeCollection MZOfInterest { get; }
    }

    /// <summary>
    /// The data file a spectrum came from.
    /// </summary>
    public interface IDataSource
    {
        string SourcePath { get; }
    }

    /// <summary>
    /// A mass spectrum's description: acquisition times, source path and MS settings.
    /// </summary>
    public class MassSpecDescription : IMassSpecDescription, IDataSource
    {
        private readonly RangeCollection m_acqTimeRanges;
        private readonly string m_sourcePath;
        private readonly MSDetails m_details;

        public MassSpecDescription(RangeCollection acqTimeRanges, string sourcePath, MSDetails details)
        {
            m_acqTimeRanges = acqTimeRanges;
            m_sourcePath = sourcePath;
            m_details = details;
        }

        public RangeCollection AcqTimeRanges
        {
            get { return m_acqTimeRanges; }
        }

        public IDataSource DataSource
        {
            get { return this; }
        }

        public string SourcePath
        {
            get { return m_sourcePath; }
        }

        public IMSDetails MSDetails
        {
            get { return m_details; }
        }
    }

    /// <summary>
    /// MS acquisition settings, filled by the reader of the data.
    /// </summary>
    public class MSDetails : IMSDetails
    {
        private readonly RangeCollection m_mzOfInterest = new RangeCollection();

        public bool CollisionEnergyIsDynamic { get; set; }

        public double CollisionEnergy { get; set; }

        public IonPolarity IonPolarity { get; set; }

        public MSScanType MSScanType { get; set; }

        public IonizationMode IonizationMode { get; set; }

        public RangeCollection MZOfInterest
        {
            get { return m_mzOfInterest; }
        }
    }
}
