// Stand-in for the MS data core's XY point store interfaces (IXYStore, IFXArrayStore).
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// The points of an XY data series, read by index.
    /// </summary>
    public interface IXYStore
    {
        int Count { get; }

        void GetPoint(int index, out double x, out double y);
    }

    /// <summary>
    /// An XY store that hands out its whole X and Y arrays.
    /// </summary>
    public interface IFXArrayStore : IXYStore
    {
        double[] GetXArray();

        float[] GetYArray();
    }

    /// <summary>
    /// Callers read points both with out and with ref arguments; the ref form lands here.
    /// </summary>
    public static class XYStoreExtensions
    {
        public static void GetPoint(this IXYStore store, int index, ref double x, ref double y)
        {
            store.GetPoint(index, out x, out y);
        }
    }
}
