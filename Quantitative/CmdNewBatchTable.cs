using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Creates a new, empty batch file with its attributes (and whether it keeps an audit trail)
    /// and makes it the context's open batch. Execute returns the batch ID (a boxed short).
    /// </summary>
    public class CmdNewBatchTable : BatchCommandBase
    {
        private readonly string m_batchFolder;
        private readonly string m_batchFile;
        private readonly bool m_auditTrail;

        public CmdNewBatchTable(AppCommandContext context, string batchFolder, string batchFile, bool auditTrail)
            : base(context)
        {
            m_batchFolder = batchFolder;
            m_batchFile = batchFile;
            m_auditTrail = auditTrail;
        }

        public override object Execute()
        {
            string path = Path.GetFullPath(Path.Combine(m_batchFolder, m_batchFile));
            BatchAttributes attributes = new BatchAttributes();
            attributes.AuditTrail = m_auditTrail;
            BatchFile batchFile = new BatchFile(path, attributes, false);
            BatchDataSet dataSet = new BatchDataSet();
            WriteBatch(dataSet, batchFile, path);
            short batchId = 1;
            OpenInContext(batchId, batchFile, dataSet);
            return batchId;
        }
    }
}
