using System.Data;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Applies the edited method to every sample of a batch: each sample's compounds (with their
    /// qualifiers, calibration levels and results) are replaced by copies of the method's
    /// compounds, qualifiers and calibration levels. The method's changes are accepted.
    /// </summary>
    public class CmdApplyMethodToAllSamples : MethodCommandBase
    {
        private readonly short m_batchId;

        public CmdApplyMethodToAllSamples(AppCommandContext context, short batchId) : base(context)
        {
            m_batchId = batchId;
        }

        public override object Execute()
        {
            QuantitationDataSet method = GetMethod();
            GetBatchFile(m_batchId);
            BatchDataSet batch = Context.BatchDataSet;
            foreach (QuantitationDataSet.BatchRow sampleRow in batch.Batch.Select("BatchID=" + m_batchId))
            {
                foreach (QuantitationDataSet.TargetCompoundRow compoundRow in sampleRow.GetTargetCompoundRows())
                {
                    compoundRow.Delete();
                }
                foreach (QuantitationDataSet.TargetCompoundRow methodRow in method.TargetCompound)
                {
                    if (methodRow.RowState != DataRowState.Deleted)
                    {
                        batch.CopyCompoundRow(methodRow, methodRow, sampleRow.BatchID, sampleRow.SampleID, methodRow.CompoundID);
                    }
                }
            }
            method.AcceptChanges();
            return null;
        }
    }
}
