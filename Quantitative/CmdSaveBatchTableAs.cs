/*
 * Writes the context's batch data set to a path built from the given folder and file name. It then
 * points the batch's BatchFile at that path and clears its read-only flag, so a later plain save
 * writes there.
 */
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Saves an open batch to another file, which becomes the batch's file (no longer read-only).
    /// </summary>
    public class CmdSaveBatchTableAs : BatchCommandBase
    {
        private readonly short m_batchId;
        private readonly string m_batchFolder;
        private readonly string m_batchFile;

        public CmdSaveBatchTableAs(AppCommandContext context, short batchId, string batchFolder, string batchFile)
            : base(context)
        {
            m_batchId = batchId;
            m_batchFolder = batchFolder;
            m_batchFile = batchFile;
        }

        public override object Execute()
        {
            BatchFile batchFile = GetBatchFile(m_batchId);
            string path = Path.GetFullPath(Path.Combine(m_batchFolder, m_batchFile));
            WriteBatch(Context.BatchDataSet, batchFile, path);
            // These run only after the write returns, so a write that throws leaves the batch's
            // path and read-only flag as they were.
            batchFile.BatchFilePath = path;
            batchFile.ReadOnly = false;
            return null;
        }
    }
}
