// Stand-in for the MS data core's spectrum peak.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// A peak of a mass spectrum: m/z and abundance (baseline 0); in a deconvoluted component,
    /// also the ion's chromatographic peak.
    /// </summary>
    public class SpectrumPeak : IPeak
    {
        public SpectrumPeak(double mz, double abundance, IonPeak ionPeak)
        {
            MZ = mz;
            Abundance = abundance;
            IonPeak = ionPeak;
        }

        public double MZ { get; set; }

        public double Abundance { get; set; }

        public IonPeak IonPeak { get; set; }

        double IPeak.CenterX
        {
            get { return MZ; }
        }

        double IPeak.Height
        {
            get { return Abundance; }
            set { Abundance = value; }
        }

        double IPeak.BaselineAtCenterX
        {
            get { return 0.0; }
        }
    }
}
