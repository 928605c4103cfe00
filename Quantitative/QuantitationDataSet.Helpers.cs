using System.Data;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public partial class QuantitationDataSet
    {
        /// <summary>The compound's primary peak (PeakID = PrimaryHitPeakID); null when it has none.</summary>
        public PeakRow FindPrimaryPeak(TargetCompoundRow compoundRow)
        {
            if (compoundRow.IsPrimaryHitPeakIDNull())
            {
                return null;
            }
            return Peak.FindByBatchIDSampleIDCompoundIDPeakID(compoundRow.BatchID, compoundRow.SampleID,
                compoundRow.CompoundID, compoundRow.PrimaryHitPeakID);
        }

        /// <summary>
        /// A calibration level ID above every level ID of the compound, so it and the IDs after it
        /// are free.
        /// </summary>
        public short FindUnusedCalibrationLevelID(TargetCompoundRow compoundRow)
        {
            short levelId = 0;
            foreach (CalibrationRow row in compoundRow.GetCalibrationRows())
            {
                if (row.LevelID > levelId)
                {
                    levelId = row.LevelID;
                }
            }
            return (short)(levelId + 1);
        }

        /// <summary>
        /// The same compound in the sample that calibrates this one (its CalibrationReferenceSampleID);
        /// the row itself when the sample names no reference; null when the reference lacks it.
        /// </summary>
        public TargetCompoundRow GetCalReferenceCompoundRow(TargetCompoundRow compoundRow)
        {
            BatchRow sampleRow = compoundRow.BatchRowParent;
            if (sampleRow == null || sampleRow.IsCalibrationReferenceSampleIDNull())
            {
                return compoundRow;
            }
            return TargetCompound.FindByBatchIDSampleIDCompoundID(compoundRow.BatchID,
                sampleRow.CalibrationReferenceSampleID, compoundRow.CompoundID);
        }

        /// <summary>The calibration rows of the compound's calibration reference compound.</summary>
        public CalibrationRow[] GetCalibrationRows(TargetCompoundRow compoundRow)
        {
            TargetCompoundRow referenceRow = GetCalReferenceCompoundRow(compoundRow);
            return referenceRow == null ? new CalibrationRow[0] : referenceRow.GetCalibrationRows();
        }

        public partial class TargetCompoundRow
        {
            private readonly object m_primaryHitPeakIDLock = new object();

            /// <summary>Lock held while PrimaryHitPeakID is written.</summary>
            public object PrimaryHitPeakIDLockObj
            {
                get { return m_primaryHitPeakIDLock; }
            }

            public DataColumn PrimaryHitPeakIDColumn
            {
                get { return tableTargetCompound.PrimaryHitPeakIDColumn; }
            }
        }
    }
}
