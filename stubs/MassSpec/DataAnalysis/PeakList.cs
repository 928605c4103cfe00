// Stand-in for the MS data core's peak list classes (ChromPeakList<T> and its base).
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// A list of peaks; it is also an IEnumerable&lt;IPeak&gt; through covariance.
    /// </summary>
    public class PeakList<T> : List<T>, IPeakList where T : class, IPeak
    {
        IPeak IPeakList.this[int index]
        {
            get { return this[index]; }
        }
    }

    /// <summary>
    /// The peaks of a chromatogram, with the error of the peak finding that made them.
    /// </summary>
    public class ChromPeakList<T> : PeakList<T>, IChromPeakList, ILastOperation where T : class, IChromPeak
    {
        public int LastError { get; set; }

        public string LastErrorMessage { get; set; }
    }
}
