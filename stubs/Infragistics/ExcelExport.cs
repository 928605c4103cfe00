// Stands in for the Infragistics grid library: the grid's Excel exporter, which hands the
// workbook on to ClosedXML.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using ClosedXML.Excel;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Infragistics.Win.UltraWinGrid;

namespace Infragistics.Excel
{
    /// <summary>File format of a written workbook.</summary>
    public enum WorkbookFormat
    {
        /// <summary>
        /// Only the two Open XML workbook formats exist in this stub, while the library's enum also
        /// has other formats, such as Excel97To2003.
        /// </summary>
        Excel2007,
        Excel2007MacroEnabled
    }
}

namespace Infragistics.Win.UltraWinGrid.ExcelExport
{
    /// <summary>Writes a grid's shown columns and rows to an Excel 2007 workbook.</summary>
    public class UltraGridExcelExporter : Component
    {
        /// <summary>
        /// Writes one sheet: each band's visible column captions, then its rows that are not
        /// filtered out, in row-walk order, child bands indented one column per level. Numbers,
        /// dates and booleans keep their type; other values are written as the cell text.
        /// </summary>
        public void Export(UltraGrid grid, string fileName, Infragistics.Excel.WorkbookFormat format)
        {
            // Unlike the library's exporter, this stub raises none of the export events and copies
            // no cell appearance, so only values and bold captions reach the sheet.
            using (XLWorkbook workbook = new XLWorkbook())
            using (MemoryStream stream = new MemoryStream())
            {
                IXLWorksheet sheet = workbook.Worksheets.Add("Sheet1");
                grid.Export(new SheetWriter(sheet));
                workbook.SaveAs(stream);
                if (Infragistics.Excel.WorkbookFormat.Excel2007MacroEnabled == format)
                {
                    using (SpreadsheetDocument document = SpreadsheetDocument.Open(stream, true))
                        document.ChangeDocumentType(SpreadsheetDocumentType.MacroEnabledWorkbook);
                }
                File.WriteAllBytes(fileName, stream.ToArray());
            }
        }

        private sealed class SheetWriter : IUltraGridExporter
        {
            private readonly IXLWorksheet m_sheet;
            private UltraGridBand m_band;
            private int m_line;

            internal SheetWriter(IXLWorksheet sheet)
            {
                m_sheet = sheet;
            }

            public void BeginExport(UltraGridLayout exportLayout, RowsCollection rows)
            {
                if (0 == exportLayout.Bands.Count)
                    return;
                int column = 1;
                foreach (UltraGridColumn visible in exportLayout.Bands[0].VisibleColumns())
                    m_sheet.Column(column++).Width = visible.Width / 7.0;
            }

            public void ProcessRow(UltraGridRow row, ProcessRowParams processRowParams)
            {
                for (UltraGridRow r = row; null != r; r = r.ParentRow)
                {
                    if (r.IsFilteredOut)
                        return;
                }
                // Group-by rows are left out here, while the library's exporter writes them as
                // rows of their own.
                if (row.IsGroupByRow)
                    return;
                int level = 0;
                for (UltraGridBand band = row.Band; null != band.ParentColumn; band = band.ParentColumn.Band)
                    level++;
                List<UltraGridColumn> columns = row.Band.VisibleColumns();
                if (row.Band != m_band)
                {
                    m_band = row.Band;
                    m_line++;
                    for (int i = 0; i < columns.Count; i++)
                    {
                        IXLCell header = m_sheet.Cell(m_line, level + i + 1);
                        header.Value = columns[i].Header.Caption;
                        header.Style.Font.Bold = true;
                    }
                }
                m_line++;
                for (int i = 0; i < columns.Count; i++)
                    SetValue(m_sheet.Cell(m_line, level + i + 1), row.Cells[columns[i]]);
            }

            public void EndExport(bool canceled)
            {
            }

            private static void SetValue(IXLCell target, UltraGridCell cell)
            {
                object value = cell.Value;
                if (null == value || value is DBNull)
                    return;
                if (null != cell.Column.ValueList)
                    target.Value = cell.Text;
                else if (value is bool)
                    target.Value = (bool)value;
                else if (value is DateTime)
                    target.Value = (DateTime)value;
                else if (value is TimeSpan)
                    target.Value = (TimeSpan)value;
                else if (value is IConvertible && TypeCode.SByte <= Type.GetTypeCode(value.GetType()) && Type.GetTypeCode(value.GetType()) <= TypeCode.Decimal)
                    target.Value = Convert.ToDouble(value);
                else
                    target.Value = cell.Text;
            }
        }
    }
}
