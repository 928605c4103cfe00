/*
 * Adapts the shared number-format table to INumericFormat by fixing the instrument type at
 * construction and passing it along with each requested column category.
 */
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration.Reporting;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils {
   public sealed class NumericFormat : INumericFormat
   {
      public NumericFormat(InstrumentType instrumentType) {
         m_instrumentType = instrumentType;
      }

      string INumericFormat.GetFormat(NumericColumnCategory category) {
         return NumberFormats.GetCategoryNumberFormat(m_instrumentType, category);
      }

      InstrumentType m_instrumentType;
   }
}
