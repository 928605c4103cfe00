using System.Collections.Generic;
using System.Data;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// The data set of the open batch: a <see cref="QuantitationDataSet"/> with the registry of
    /// open batch files and the row operations the analysis needs.
    /// </summary>
    public class BatchDataSet : QuantitationDataSet
    {
        /// <summary>Name of the folder, beside the batch file, that holds its results.</summary>
        public static readonly string QuantResultsDir = "QuantResults";

        private Dictionary<short, BatchFile> m_batchFiles = new Dictionary<short, BatchFile>();

        /// <summary>The open batch files by batch ID (shared with the <see cref="AppCommandContext"/>).</summary>
        public Dictionary<short, BatchFile> BatchFiles
        {
            get { return m_batchFiles; }
            internal set { m_batchFiles = value; }
        }

        /// <summary>Clears the messages left on a compound and its qualifiers by the last analysis.</summary>
        public static void ClearResultsInCompoundRow(TargetCompoundRow compoundRow)
        {
            compoundRow.QuantitationMessage = null;
            foreach (TargetQualifierRow qualifierRow in compoundRow.GetTargetQualifierRows())
            {
                qualifierRow.QuantitationMessage = null;
            }
        }

        public TargetCompoundRow GetCompoundRow(BatchRow sampleRow, short compoundId)
        {
            return TargetCompound.FindByBatchIDSampleIDCompoundID(sampleRow.BatchID, sampleRow.SampleID, compoundId);
        }

        /// <summary>
        /// Copies a compound row, with its qualifier rows, under new keys; the copy gets the
        /// calibration rows of <paramref name="calRefCompoundRow"/> (when given). The sample row
        /// of the new keys must exist.
        /// </summary>
        public TargetCompoundRow CopyCompoundRow(TargetCompoundRow compoundRow, TargetCompoundRow calRefCompoundRow,
            short batchId, short sampleId, short compoundId)
        {
            TargetCompoundRow newRow = TargetCompound.NewTargetCompoundRow();
            newRow.ItemArray = compoundRow.ItemArray;
            newRow.BatchID = batchId;
            newRow.SampleID = sampleId;
            newRow.CompoundID = compoundId;
            TargetCompound.AddTargetCompoundRow(newRow);
            foreach (TargetQualifierRow qualifierRow in compoundRow.GetTargetQualifierRows())
            {
                TargetQualifierRow newQualifierRow = TargetQualifier.NewTargetQualifierRow();
                newQualifierRow.ItemArray = qualifierRow.ItemArray;
                newQualifierRow.BatchID = batchId;
                newQualifierRow.SampleID = sampleId;
                newQualifierRow.CompoundID = compoundId;
                TargetQualifier.AddTargetQualifierRow(newQualifierRow);
            }
            if (calRefCompoundRow != null)
            {
                CopyCalibrationRows(calRefCompoundRow, newRow);
            }
            return newRow;
        }

        /// <summary>
        /// Moves the calibration rows of every compound of one sample to the same compound of
        /// another, replacing that compound's own rows.
        /// </summary>
        public void MoveCalibrationData(BatchRow fromSampleRow, BatchRow toSampleRow)
        {
            foreach (TargetCompoundRow fromRow in fromSampleRow.GetTargetCompoundRows())
            {
                TargetCompoundRow toRow = GetCompoundRow(toSampleRow, fromRow.CompoundID);
                if (toRow == null)
                {
                    continue;
                }
                foreach (CalibrationRow calibrationRow in toRow.GetCalibrationRows())
                {
                    calibrationRow.Delete();
                }
                CopyCalibrationRows(fromRow, toRow);
                foreach (CalibrationRow calibrationRow in fromRow.GetCalibrationRows())
                {
                    calibrationRow.Delete();
                }
            }
        }

        /// <summary>Makes <paramref name="referenceSampleRow"/> the calibration reference of the target sample.</summary>
        public void SetupCalibrationReference(BatchRow targetSampleRow, BatchRow referenceSampleRow)
        {
            targetSampleRow.CalibrationReferenceSampleID = referenceSampleRow.SampleID;
        }

        private void CopyCalibrationRows(TargetCompoundRow fromRow, TargetCompoundRow toRow)
        {
            foreach (CalibrationRow calibrationRow in fromRow.GetCalibrationRows())
            {
                CalibrationRow newRow = Calibration.NewCalibrationRow();
                newRow.ItemArray = calibrationRow.ItemArray;
                newRow.BatchID = toRow.BatchID;
                newRow.SampleID = toRow.SampleID;
                newRow.CompoundID = toRow.CompoundID;
                Calibration.AddCalibrationRow(newRow);
            }
        }
    }
}
