// Stand-in for the MS data core's range collection.
using System.Collections.ObjectModel;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Ranges of one kind of value (e.g. acquisition time in minutes).
    /// </summary>
    public class RangeCollection : Collection<IRange>
    {
        public DataValueType DataValueType { get; set; }

        public DataUnit DataUnit { get; set; }
    }
}
