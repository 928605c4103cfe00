using System;
using Infragistics.Win.UltraWinGrid;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration
{
    /// <summary>
    /// What a grid of one configuration section sets on each of its columns before the band's
    /// layout is applied: the caption from <see cref="GridConfiguration"/>, and hidden where it
    /// says so.
    /// </summary>
    public class GridConfigBase
    {
        private readonly string m_sectionName;
        private readonly InstrumentType m_instrumentType;

        public GridConfigBase(string sectionName, InstrumentType instrumentType)
        {
            m_sectionName = sectionName;
            m_instrumentType = instrumentType;
        }

        public virtual void UpdateColumnAttributes(UltraGridColumn column)
        {
            string band = column.Band.Key;
            column.Header.Caption = GridConfiguration.GetColumnCaption(m_sectionName, band, column.Key, m_instrumentType);
            if (GridConfiguration.IsColumnHidden(band, column.Key, m_instrumentType))
            {
                column.Hidden = true;
            }
        }

        /// <summary>True for the integer and floating point types (not enums, chars or booleans).</summary>
        public static bool IsNumericType(Type type)
        {
            TypeCode code = Type.GetTypeCode(type);
            return null != type && !type.IsEnum && TypeCode.SByte <= code && code <= TypeCode.Decimal;
        }
    }
}
