// Stand-in for the MS data core's peak interfaces (IPeak, IChromPeak, IPeakList, IChromPeakList,
// ILastOperation).
using System.Collections;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// A peak: its centre, its height above the baseline and the baseline under the centre.
    /// </summary>
    public interface IPeak
    {
        double CenterX { get; }

        double Height { get; set; }

        double BaselineAtCenterX { get; }
    }

    /// <summary>
    /// A chromatographic peak between StartX and EndX over a straight baseline from
    /// (StartX, StartY) to (EndX, EndY). MaxY is the absolute apex value; Area is the area above
    /// the baseline (abundance times minutes). SignalToNoise is NaN until computed.
    /// </summary>
    public interface IChromPeak : IPeak
    {
        double StartX { get; }

        double EndX { get; }

        double StartY { get; }

        double EndY { get; }

        double MaxY { get; set; }

        double Area { get; }

        double SignalToNoise { get; set; }
    }

    /// <summary>
    /// The peaks found on a data series, in X order.
    /// </summary>
    public interface IPeakList : IEnumerable
    {
        int Count { get; }

        IPeak this[int index] { get; }
    }

    /// <summary>
    /// The peaks found on a chromatogram.
    /// </summary>
    public interface IChromPeakList : IPeakList
    {
    }

    /// <summary>
    /// The outcome of the operation that made an object: 0 = success, else an error code and
    /// message.
    /// </summary>
    public interface ILastOperation
    {
        int LastError { get; }

        string LastErrorMessage { get; }
    }
}
