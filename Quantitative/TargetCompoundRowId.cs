namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Identifies a TargetCompound row by its keys.
    /// </summary>
    public class TargetCompoundRowId : RowIdBase
    {
        public TargetCompoundRowId(short batchId, short sampleId, short compoundId) : base(batchId, sampleId)
        {
            CompoundId = compoundId;
        }

        public short CompoundId { get; private set; }
    }
}
