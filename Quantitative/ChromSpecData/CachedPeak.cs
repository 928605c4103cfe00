using System.Data;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.ChromSpecData
{
    /// <summary>
    /// A found peak as a chromatogram plot draws it: its apex, its integration bounds and baseline,
    /// and the text of its label, taken from a Peak or PeakQualifier row.
    /// </summary>
    public class CachedPeak
    {
        public double RetentionTime { get; private set; }

        /// <summary>Height of the trace at the retention time, where the label goes.</summary>
        public double Height { get; private set; }

        public bool IsQualifier { get; private set; }

        /// <summary>Time where the peak's baseline starts; null when not integrated.</summary>
        public double? Base1Start { get; set; }

        /// <summary>Time where the peak's baseline ends; null when not integrated.</summary>
        public double? Base2End { get; set; }

        /// <summary>Abundance of the baseline at its start, and at its end.</summary>
        public double? BaselineStart { get; private set; }

        public double? BaselineEnd { get; private set; }

        /// <summary>A qualifier peak's response as a percentage of the quantifier's.</summary>
        public double? ResponseRatio { get; private set; }

        public string CompoundName { get; set; }

        public double? CalculatedConcentration { get; set; }

        public double? FinalConcentration { get; set; }

        public string ConcentrationUnits { get; set; }

        /// <summary>Takes a compound peak; false (nothing to draw) when it has no retention time.</summary>
        public bool Initialize(QuantitationDataSet.PeakRow row, double height)
        {
            return Initialize(row, height, false);
        }

        /// <summary>Takes a qualifier peak; false (nothing to draw) when it has no retention time.</summary>
        public bool Initialize(QuantitationDataSet.PeakQualifierRow row, double height, bool isQualifier)
        {
            ResponseRatio = Get(row, "QualifierResponseRatio");
            return Initialize((DataRow)row, height, isQualifier);
        }

        private bool Initialize(DataRow row, double height, bool isQualifier)
        {
            double? retentionTime = Get(row, "RetentionTime");
            if (!retentionTime.HasValue)
            {
                return false;
            }
            RetentionTime = retentionTime.Value;
            Height = height;
            IsQualifier = isQualifier;
            Base1Start = Get(row, "IntegrationStartTime");
            Base2End = Get(row, "IntegrationEndTime");
            BaselineStart = Get(row, "BaselineStart");
            BaselineEnd = Get(row, "BaselineEnd");
            return true;
        }

        private static double? Get(DataRow row, string column)
        {
            return row.IsNull(column) ? (double?)null : (double)row[column];
        }
    }
}
