// Stand-in for the MS data core's range types (IRange, DoubleRange, MinMaxRange).
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// A closed interval of X values.
    /// </summary>
    public interface IRange
    {
        double Start { get; }

        double End { get; }
    }

    /// <summary>
    /// A closed interval [Min, Max].
    /// </summary>
    public class DoubleRange : IRange
    {
        private readonly double m_min;
        private readonly double m_max;

        public DoubleRange(double min, double max)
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

        double IRange.Start
        {
            get { return m_min; }
        }

        double IRange.End
        {
            get { return m_max; }
        }

        public bool Contains(double value)
        {
            return m_min <= value && value <= m_max;
        }
    }

    /// <summary>
    /// A closed interval [Min, Max] used by search filters and scan ranges.
    /// </summary>
    public class MinMaxRange : DoubleRange
    {
        public MinMaxRange(double min, double max)
            : base(min, max)
        {
        }
    }
}
