using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.ChromSpecData
{
    /// <summary>
    /// Spectrum ranges of a compound.
    /// </summary>
    public static class SpecData
    {
        /// <summary>Room left and right of the compound's ions, in m/z.</summary>
        private const double Margin = 10.0;

        /// <summary>
        /// The m/z range that fits a compound's ions (its quantifier and qualifier m/z) with some
        /// room on either side; null bounds when the compound names no m/z.
        /// </summary>
        public static void GetFitToPeakMZRange(QuantitationDataSet.TargetCompoundRow compoundRow, out double? mzMin, out double? mzMax)
        {
            mzMin = mzMax = null;
            double min = double.MaxValue, max = double.MinValue;
            Include(compoundRow, ref min, ref max);
            foreach (QuantitationDataSet.TargetQualifierRow qualifier in compoundRow.GetTargetQualifierRows())
            {
                Include(qualifier, ref min, ref max);
            }
            if (min <= max)
            {
                mzMin = Math.Max(0.0, min - Margin);
                mzMax = max + Margin;
            }
        }

        private static void Include(System.Data.DataRow row, ref double min, ref double max)
        {
            foreach (string column in new string[] { "MZ", "SelectedMZ" })
            {
                if (!row.IsNull(column))
                {
                    min = Math.Min(min, (double)row[column]);
                    max = Math.Max(max, (double)row[column]);
                }
            }
        }
    }
}
