// Stands in for the outside plot control library: an axis range (minimum and maximum value).
namespace Agilent.MassSpectrometry.GUI.Plot
{
    /// <summary>
    /// A closed range of axis values, from Min to Max.
    /// </summary>
    public struct PlotRange
    {
        private readonly double m_min;
        private readonly double m_max;

        public PlotRange(double min, double max)
        {
            m_min = min;
            m_max = max;
        }

        public double Min
        {
            get { return m_min; }
        }

        public double Max
        {
            get { return m_max; }
        }
    }
}
