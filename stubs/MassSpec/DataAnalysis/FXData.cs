// Stand-in for the MS data core's base of chromatograms and spectra.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// An XY data series over two parallel arrays, with its peak list and axis units.
    /// </summary>
    public abstract class FXData : IFXData
    {
        private readonly ArrayXYStore m_store;
        private readonly UnitsAndPrecision m_xUnits;
        private readonly UnitsAndPrecision m_yUnits;
        private IPeakList m_peakList;

        protected FXData(double[] x, double[] y, UnitsAndPrecision xUnits, UnitsAndPrecision yUnits)
        {
            m_store = new ArrayXYStore(x, y);
            m_xUnits = xUnits;
            m_yUnits = yUnits;
        }

        public IXYStore XYStore
        {
            get { return m_store; }
        }

        public int Count
        {
            get { return m_store.Count; }
        }

        /// <summary>
        /// The X values (ascending); the array itself, not a copy.
        /// </summary>
        public double[] XValues
        {
            get { return m_store.XValues; }
        }

        /// <summary>
        /// The Y values; the array itself, not a copy.
        /// </summary>
        public double[] YValues
        {
            get { return m_store.YValues; }
        }

        public IPeakList PeakList
        {
            get { return m_peakList; }
            set { m_peakList = value; }
        }

        public UnitsAndPrecision XUnitsAndPrecision
        {
            get { return m_xUnits; }
        }

        public UnitsAndPrecision YUnitsAndPrecision
        {
            get { return m_yUnits; }
        }

        /// <summary>
        /// Axis labels from the units: e.g. "Acquisition Time" in "min" over "Counts".
        /// </summary>
        public virtual void InitializePlotPreferences(IPlotPreferences prefs)
        {
            prefs.XAxisLabel = BaseUtilities.GetEnumString(m_xUnits.DataValueType, DataValueType.Unknown, StringType.Full, StringCasing.TitleCase, true);
            prefs.XAxisUnitLabel = BaseUtilities.GetEnumString(m_xUnits.DataUnit, m_xUnits.DataValueType, StringType.ShortAbbreviation, StringCasing.None, true);
            prefs.YAxisLabel = BaseUtilities.GetEnumString(m_yUnits.DataUnit, m_yUnits.DataValueType, StringType.ShortAbbreviation, StringCasing.TitleCase, true);
        }
    }
}
