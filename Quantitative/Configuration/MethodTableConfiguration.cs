namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration
{
    /// <summary>
    /// Captions of the method and batch table columns.
    /// </summary>
    public static class MethodTableConfiguration
    {
        /// <summary>
        /// The caption of a column of a table: no caption table is configured, so the column name.
        /// </summary>
        public static string GetColumnCaption(string table, string column, InstrumentType instrumentType)
        {
            return column;
        }
    }
}
