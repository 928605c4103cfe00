namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// An open batch file: where it is and its attributes.
    /// </summary>
    public class BatchFile
    {
        public BatchFile(string batchFilePath, BatchAttributes batchAttributes, bool readOnly)
        {
            BatchFilePath = batchFilePath;
            BatchAttributes = batchAttributes;
            ReadOnly = readOnly;
        }

        public BatchAttributes BatchAttributes { get; private set; }

        /// <summary>Full path of the .batch.xml file.</summary>
        public string BatchFilePath { get; internal set; }

        /// <summary>True when the batch was opened read-only; it cannot then be saved in place.</summary>
        public bool ReadOnly { get; internal set; }
    }
}
