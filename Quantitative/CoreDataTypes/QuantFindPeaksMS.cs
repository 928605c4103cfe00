using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CoreDataTypes
{
    /// <summary>
    /// Peak finding for centroided spectra (QuantSpectrum): every point with a positive abundance
    /// is a peak; the filter's thresholds then apply as in FindPeaksMS.
    /// </summary>
    public class QuantFindPeaksMS : FindPeaksMS
    {
        public override void FindPeaks(ISpectrum spectrum, FindPeaksMSParameters parameters, out IPeakList peakList)
        {
            PeakList<SpectrumPeak> peaks = new PeakList<SpectrumPeak>();
            IXYStore store = spectrum.XYStore;
            for (int i = 0; i < store.Count; i++)
            {
                double mz, abundance;
                store.GetPoint(i, out mz, out abundance);
                if (abundance > 0)
                {
                    peaks.Add(new SpectrumPeak(mz, abundance, null));
                }
            }
            peakList = Filter(peaks, parameters.PeakFilterParameters);
        }
    }
}
