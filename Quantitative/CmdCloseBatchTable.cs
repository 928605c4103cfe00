using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Closes an open batch, for analysis too, without saving it; the context is left with an empty
    /// data set.
    /// </summary>
    public class CmdCloseBatchTable : BatchCommandBase
    {
        private readonly short m_batchId;

        public CmdCloseBatchTable(AppCommandContext context, short batchId) : base(context)
        {
            m_batchId = batchId;
        }

        public override object Execute()
        {
            GetBatchFile(m_batchId);
            BatchAnalysisContext.CloseBatch();
            Context.BatchFiles.Remove(m_batchId);
            Context.BatchDataSet = new BatchDataSet();
            return null;
        }
    }
}
