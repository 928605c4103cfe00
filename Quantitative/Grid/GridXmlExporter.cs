using System.Xml;
using Infragistics.Win.UltraWinGrid;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Grid
{
    /// <summary>
    /// Writes a grid's rows that are not filtered out as XML: under the root element, an element
    /// per band (named by its key) holding a <c>Row</c> element per row, with an element per
    /// visible column (named by its key) holding the cell text. Child bands nest in their parent
    /// row. Dispose closes the writer.
    /// </summary>
    public class GridXmlExporter : GridTextExporterBase
    {
        private XmlTextWriter m_writer;
        private readonly string m_root;
        private bool m_rowOpen;

        public GridXmlExporter(XmlTextWriter writer, string root)
        {
            m_writer = writer;
            m_root = root;
        }

        protected override void OnBeginDocument()
        {
            m_writer.WriteStartDocument();
            m_writer.WriteStartElement(XmlConvert.EncodeLocalName(m_root));
        }

        protected override void OnEndDocument()
        {
            m_writer.WriteEndElement();
            m_writer.WriteEndDocument();
            m_writer.Flush();
        }

        protected override void OnBeginBand(UltraGridBand band)
        {
            m_writer.WriteStartElement(XmlConvert.EncodeLocalName(band.Key));
            m_rowOpen = false;
        }

        protected override void OnEndBand(UltraGridBand band)
        {
            // A band always ends after one of its rows: close that row, then the band.
            m_writer.WriteEndElement();
            m_writer.WriteEndElement();
        }

        protected override void OnRow(UltraGridRow row)
        {
            if (m_rowOpen)
            {
                m_writer.WriteEndElement();
            }
            m_rowOpen = true;
            m_writer.WriteStartElement("Row");
            for (UltraGridColumn column = row.Band.GetFirstVisibleCol(null, true); null != column; column = column.GetRelatedVisibleColumn(VisibleRelation.Next))
            {
                m_writer.WriteElementString(XmlConvert.EncodeLocalName(column.Key), row.Cells[column].Text);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && null != m_writer)
            {
                m_writer.Close();
                m_writer = null;
            }
            base.Dispose(disposing);
        }
    }
}
