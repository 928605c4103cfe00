namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Saves an open batch to its file. A batch opened read-only must be saved under another name.
    /// </summary>
    public class CmdSaveBatchTable : BatchCommandBase
    {
        private readonly short m_batchId;

        public CmdSaveBatchTable(AppCommandContext context, short batchId) : base(context)
        {
            m_batchId = batchId;
        }

        public override object Execute()
        {
            BatchFile batchFile = GetBatchFile(m_batchId);
            if (batchFile.ReadOnly)
            {
                throw new ApplicationCommandException(Format(
                    "The batch '{0}' was opened read-only; save it under another name.", batchFile.BatchFilePath));
            }
            WriteBatch(Context.BatchDataSet, batchFile, batchFile.BatchFilePath);
            return null;
        }
    }
}
