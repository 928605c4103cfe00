using System.Data;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.ChromSpecData
{
    /// <summary>
    /// One ion trace of a compound's qualifier overlay: the quantifier's or a qualifier's
    /// chromatogram with its m/z, the retention time of the compound's primary peak, and for a
    /// qualifier its response ratio at that peak.
    /// </summary>
    public class QualifierChromatogram
    {
        public QualifierChromatogram(QuantitationDataSet.TargetCompoundRow row, IFXData data)
        {
            Data = data;
            MZ = GetMZ(row);
            SetPeak(row, null);
        }

        public QualifierChromatogram(QuantitationDataSet.TargetQualifierRow row, IFXData data)
        {
            Data = data;
            MZ = GetMZ(row);
            IsQualifier = true;
            SetPeak(row.TargetCompoundRowParent, row);
        }

        public IFXData Data { get; private set; }

        /// <summary>The ion's m/z (its MZ, else its SelectedMZ); null when it has neither.</summary>
        public double? MZ { get; private set; }

        public bool IsQualifier { get; private set; }

        /// <summary>Retention time of the compound's primary peak; null when it has none.</summary>
        public double? PeakRetentionTime { get; private set; }

        /// <summary>Integration start and end of the compound's primary peak; null when not integrated.</summary>
        public double? PeakStart { get; private set; }

        public double? PeakEnd { get; private set; }

        /// <summary>The qualifier's response as a percentage of the quantifier's at the primary peak.</summary>
        public double? ResponseRatio { get; private set; }

        private void SetPeak(QuantitationDataSet.TargetCompoundRow compoundRow, QuantitationDataSet.TargetQualifierRow qualifierRow)
        {
            QuantitationDataSet.PeakRow peak = ((QuantitationDataSet)compoundRow.Table.DataSet).FindPrimaryPeak(compoundRow);
            if (peak == null || peak.IsRetentionTimeNull())
            {
                return;
            }
            PeakRetentionTime = peak.RetentionTime;
            PeakStart = peak.IsIntegrationStartTimeNull() ? (double?)null : peak.IntegrationStartTime;
            PeakEnd = peak.IsIntegrationEndTimeNull() ? (double?)null : peak.IntegrationEndTime;
            if (qualifierRow == null)
            {
                return;
            }
            foreach (QuantitationDataSet.PeakQualifierRow qualifierPeak in qualifierRow.GetPeakQualifierRows())
            {
                if (qualifierPeak.PeakID == peak.PeakID && !qualifierPeak.IsNull("QualifierResponseRatio"))
                {
                    ResponseRatio = qualifierPeak.QualifierResponseRatio;
                }
            }
        }

        private static double? GetMZ(DataRow row)
        {
            return !row.IsNull("MZ") ? (double)row["MZ"] : row.IsNull("SelectedMZ") ? (double?)null : (double)row["SelectedMZ"];
        }
    }
}
