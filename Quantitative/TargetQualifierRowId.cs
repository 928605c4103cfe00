namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Identifies a TargetQualifier row by its keys.
    /// </summary>
    public class TargetQualifierRowId : TargetCompoundRowId
    {
        public TargetQualifierRowId(short batchId, short sampleId, short compoundId, short qualifierId)
            : base(batchId, sampleId, compoundId)
        {
            QualifierId = qualifierId;
        }

        public short QualifierId { get; private set; }
    }
}
