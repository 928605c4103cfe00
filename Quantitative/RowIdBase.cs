namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Identifies a sample row (Batch table) by its keys.
    /// </summary>
    public class RowIdBase
    {
        public RowIdBase(short batchId, short sampleId)
        {
            BatchId = batchId;
            SampleId = sampleId;
        }

        public short BatchId { get; private set; }

        public short SampleId { get; private set; }
    }
}
