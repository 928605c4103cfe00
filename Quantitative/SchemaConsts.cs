namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Names of tables, columns and relations of <see cref="QuantitationDataSet"/>.
    /// </summary>
    public static class SchemaConsts
    {
        public const string BatchBatchID = "BatchID";
        public const string TargetCompoundBatchID = "BatchID";
        public const string PeakQualifierBatchID = "BatchID";
        public const string TargetQualifierQualifierID = "QualifierID";
        public const string RelationFkPeakPeakQualifier = "FK_Peak_PeakQualifier";
    }
}
