// Stand-in for the MS data core's axis unit description.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// What an axis of a data series measures and in which unit.
    /// </summary>
    public class UnitsAndPrecision
    {
        private readonly DataValueType m_valueType;
        private readonly DataUnit m_unit;

        public UnitsAndPrecision(DataValueType valueType, DataUnit unit)
        {
            m_valueType = valueType;
            m_unit = unit;
        }

        public DataValueType DataValueType
        {
            get { return m_valueType; }
        }

        public DataUnit DataUnit
        {
            get { return m_unit; }
        }
    }
}
