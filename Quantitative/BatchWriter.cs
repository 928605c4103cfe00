using System.IO;
using System.Text;
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Writes a batch file: the data set's XML (written into this writer by
    /// <c>DataSet.WriteXml</c> between WriteStartDocument and WriteEndDocument) with the data
    /// version and the batch attributes on the root element, and the hash in its HashCode
    /// attribute. The file is written when the writer is closed.
    /// </summary>
    public class BatchWriter : XmlHashWriter
    {
        /// <summary>Version of the batch file format, written as the root's DataVersion attribute.</summary>
        internal const int DataVersion = 1;

        private const string HashAttribute = "HashCode";

        private readonly BatchFile m_batchFile;
        private bool m_rootWritten;
        private bool m_complete;

        /// <param name="stream">Where the file goes; it is left open.</param>
        /// <param name="dataSet">The data set that is written into this writer.</param>
        /// <param name="batchFile">The batch whose attributes go on the root.</param>
        public BatchWriter(Stream stream, QuantitationDataSet dataSet, BatchFile batchFile)
            : base(stream, new UTF8Encoding(false), HashAttribute)
        {
            m_batchFile = batchFile;
            Formatting = Formatting.Indented;
        }

        /// <summary>True when the batch file in the stream carries a matching hash.</summary>
        public static bool CheckHashCode(Stream stream)
        {
            return CheckHashCode(stream, HashAttribute);
        }

        public override void WriteStartElement(string prefix, string localName, string ns)
        {
            base.WriteStartElement(prefix, localName, ns);
            if (!m_rootWritten)
            {
                m_rootWritten = true;
                WriteAttributeString("DataVersion", XmlConvert.ToString(DataVersion));
                m_batchFile.BatchAttributes.WriteTo(this);
            }
        }

        public override void WriteEndDocument()
        {
            base.WriteEndDocument();
            m_complete = true;
        }

        /// <summary>Writes the hashed file, once the document is complete, and closes the writer.</summary>
        public override void Close()
        {
            if (m_complete && HashCode == null)
            {
                ComputeAndWriteHash();
            }
            base.Close();
        }
    }
}
