// Stand-in for the MS data core's m/z window unit enums; the callers use both spellings.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Unit of an m/z window: absolute (AMU), parts per million or percent of the m/z.
    /// </summary>
    public enum MZDeltaUnits
    {
        AMU,
        Ppm,
        Percent
    }

    /// <summary>
    /// Unit of the m/z deltas of component perception.
    /// </summary>
    public enum MzDeltaUnits
    {
        AMU,
        Ppm
    }
}
