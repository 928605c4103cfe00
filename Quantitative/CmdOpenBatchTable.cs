using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Opens a batch file (.batch.xml): reads its rows into a new data set and its attributes
    /// from the root, checks its hash when it has one, and makes it the context's open batch, open
    /// for analysis too (BatchAnalysisContext.CurrentBatch) unless its samples or method do not
    /// allow that.
    /// Execute returns the batch ID (a boxed short).
    /// </summary>
    public class CmdOpenBatchTable : BatchCommandBase
    {
        private readonly string m_batchFolder;
        private readonly string m_batchFile;
        private readonly bool m_readOnly;

        public CmdOpenBatchTable(AppCommandContext context, string batchFolder, string batchFile, bool readOnly)
            : base(context)
        {
            m_batchFolder = batchFolder;
            m_batchFile = batchFile;
            m_readOnly = readOnly;
        }

        public override object Execute()
        {
            string path = Path.GetFullPath(Path.Combine(m_batchFolder, m_batchFile));
            if (!File.Exists(path))
            {
                throw new ApplicationCommandException(Format("The batch file '{0}' does not exist.", path));
            }
            BatchAttributes attributes = new BatchAttributes();
            BatchDataSet dataSet = new BatchDataSet();
            try
            {
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.XmlResolver = null;
                    settings.CloseInput = false;
                    using (XmlReader reader = XmlReader.Create(stream, settings))
                    {
                        reader.MoveToContent();
                        attributes.ReadFrom(reader);
                    }
                    stream.Position = 0;
                    if (attributes.HashCode != null && !BatchWriter.CheckHashCode(stream))
                    {
                        throw new ApplicationCommandException(Format(
                            "The batch file '{0}' has been changed outside the program: its hash does not match.", path));
                    }
                    stream.Position = 0;
                    dataSet.ReadXml(stream, XmlReadMode.IgnoreSchema);
                }
            }
            catch (Exception e) when (e is XmlException || e is IOException || e is UnauthorizedAccessException ||
                e is FormatException)
            {
                dataSet.Dispose();
                throw new ApplicationCommandException(Format("The batch file '{0}' cannot be read: {1}", path, e.Message), e);
            }
            short batchId = dataSet.Batch.Count > 0 ? dataSet.Batch[0].BatchID : (short)1;
            BatchAnalysisContext.CloseBatch();
            OpenInContext(batchId, new BatchFile(path, attributes, m_readOnly), dataSet);
            try
            {
                BatchAnalysisContext.OpenBatch(Context, batchId);
            }
            catch (ApplicationCommandException e)
            {
                // The batch stays open to be viewed and its method mended; analysis reports the
                // reason when it opens the batch again.
                Trace.WriteLine("The batch cannot be opened for analysis: " + e, "[WARNING] CmdOpenBatchTable");
            }
            // The defaults that opening fills into the rows are not the user's changes.
            dataSet.AcceptChanges();
            return batchId;
        }
    }
}
