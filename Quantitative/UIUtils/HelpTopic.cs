namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    /// <summary>
    /// Help topic IDs of the batch file dialog's modes in the program's help file.
    /// </summary>
    public static class HelpTopic
    {
        public const int QuantitateSaveOpenBatch = 5101;
        public const int QuantitateSaveBatchAs = 5102;
        public const int QuantitateCreateBatch = 5103;
    }
}
