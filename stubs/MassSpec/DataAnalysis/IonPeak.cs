// Stand-in for the MS data core's ion peak of a deconvoluted component and the chromatogram
// region it lies in (IonPeak, ChromRegion, ChromData).
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// The chromatographic peak of one ion of a component. SignalToNoise is NaN when not measured.
    /// </summary>
    public class IonPeak
    {
        public double RetentionTime { get; set; }

        public double MzOfInterest { get; set; }

        public double SignalToNoise { get; set; }

        public IonPolarity Polarity { get; set; }

        public MSScanType ScanType { get; set; }

        public ChromRegion ChromRegion { get; set; }
    }

    /// <summary>
    /// The region of chromatographic data an ion peak was found in.
    /// </summary>
    public class ChromRegion
    {
        public ChromData ChromData { get; set; }
    }

    /// <summary>
    /// The chromatographic data of a region and the sample data file it was read from.
    /// </summary>
    public class ChromData
    {
        public SampleDataFile DataAccess { get; set; }
    }
}
