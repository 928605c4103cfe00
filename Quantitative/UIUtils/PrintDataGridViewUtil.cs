/*
 * Prints or previews a DataGridView by laying its cells out over pages and drawing each cell by
 * hand. The static Print and PrintPreview methods build a PrintDataGridViewDocument with the
 * shared PrintUtils settings. When the first page is requested, the document measures every
 * visible column and splits the rows into bands that fit the page height. It then splits each
 * band's columns into pages that fit the width. Pages are drawn cell by cell from that layout,
 * which is dropped when the job ends, so the next print or preview measures the grid again.
 * Header, text box and check box cells are drawn; other cell types leave blank space.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using System.Drawing.Printing;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    /// <summary>
    /// Provides basic print and print preview support for a <see cref="T:System.Windows.Forms.DataGridView"/>
    /// </summary>
    /// <remarks>
    /// This is a rough implementation and supports only a limited number of cell types. In particular, 
    /// cell content is printed in single-line form, clipped to fit into the cell, and images are not supported.
    /// </remarks>
    public sealed class PrintDataGridViewUtil
    {
        /// <summary>
        /// The private constructor leaves only the static methods usable.
        /// </summary>
        private PrintDataGridViewUtil()
        {
        }

        /// <summary>
        /// Prints a <see cref="T:System.Windows.Forms.DataGridView"/>
        /// </summary>
        /// <param name="grid">The grid to be printed</param>
        /// <param name="displayDialogs">Specifies if printer selection and page settings dialogs shoud be shown</param>
        /// <param name="documentName">The name of the print job as it will appear in the print queue</param>
        public static void Print(DataGridView grid, bool displayDialogs, string documentName)
        {
#pragma warning disable 1634
            using (PrintDataGridViewDocument doc = new PrintDataGridViewDocument(grid))
            {
                doc.DocumentName = documentName;
				doc.PrinterSettings = PrintUtils.PrinterSettings;
                doc.DefaultPageSettings = PrintUtils.PageSettings;

				// The range on the shared settings is reset to all pages on every call. A range
				// from an earlier job does not carry over unless the user picks it again in the
				// dialog.
				doc.PrinterSettings.PrintRange = PrintRange.AllPages;

                if (displayDialogs)
                {
                    using (PrintDialog dialog = new PrintDialog())
                    {
                        dialog.Document = doc;

                        // The "Invalid Printer" issue is solved by setting UseEXDialog to true
                        //See this: http://support.microsoft.com/default.aspx?scid=kb;en-us;824393
                        dialog.AllowPrintToFile = true;
                        // Allowing some pages lets the user choose From and To pages, which
                        // OnPrintPage reads back from PrinterSettings.
                        dialog.AllowSomePages = true;
                        dialog.UseEXDialog = true;

                        // The grid owns the dialog. Any result other than OK prints nothing.
                        if (DialogResult.OK == dialog.ShowDialog(grid))
                        {
                            doc.Print();
                        }
                    }
                }
                else
                {
                    // Without dialogs the job goes straight to the shared printer settings with
                    // all pages.
                    doc.Print();
                }
            }
#pragma warning restore 1634
        }

        /// <summary>
        /// Shows a preview of a <see cref="T:System.Windows.Forms.DataGridView"/> as it would be printed, using the default preview dialog
        /// </summary>
        /// <param name="grid">The grid to be previewed before printing</param>
        /// <param name="documentName">The name of the print job as it will appear in the print queue</param>
        public static void PrintPreview(DataGridView grid, string documentName)
        {
            // Both the preview dialog and the document are disposed when the dialog closes. The
            // grid's top-level window is the owner and gives the dialog its size.
            using (PrintUtils.PrintPreviewDialog dialog = new PrintUtils.PrintPreviewDialog())
			{
                using (PrintDataGridViewDocument doc = new PrintDataGridViewDocument(grid))
                {
                    doc.DocumentName = documentName;
				    doc.DefaultPageSettings = PrintUtils.PageSettings;
                    doc.PrinterSettings = PrintUtils.PrinterSettings;
                    doc.PrinterSettings.PrintRange = PrintRange.AllPages;

                    dialog.Document = doc;
				    dialog.StartPosition = FormStartPosition.CenterParent;
				    dialog.Size = grid.TopLevelControl.Size;
				    dialog.ShowIcon = false;
                    dialog.ShowDialog(grid.TopLevelControl);
                }
			}
        }
    }

    /// <summary>
    /// A <see cref="T:System.Drawing.Printing.PrintDocument"/> for printing a <see cref="T:System.Windows.Forms.DataGridView"/>
    /// </summary>
    internal sealed class PrintDataGridViewDocument : PrintDocument
    {
        /// <summary>
        /// Encapsulates the print layout for a single page
        /// </summary>
        private class Page
        {
            /// <summary>
            /// The grid cells to be printed on the page
            /// </summary>
            /// <remarks>
            /// Point.X is column, Point.Y is row
            /// </remarks>
            internal List<List<Point>> Rows = new List<List<Point>>();
        }

        /// <summary>
        /// The grid whose current rows, columns and styles are read during layout and drawing.
        /// </summary>
        DataGridView m_grid;
        /// <summary>
        /// Page layout, built on the first OnPrintPage call and cleared in OnEndPrint. Null means
        /// the layout still has to be built.
        /// </summary>
        List<Page> m_pages;
        /// <summary>
        /// Rounded printed width of each visible column, measured on the printer's Graphics. Hidden
        /// columns have no entry.
        /// </summary>
        Dictionary<int, int> m_columnWidths;
        /// <summary>
        /// Index into m_pages of the next page to print. It is reset in OnBeginPrint and moved to
        /// the start of a chosen range.
        /// </summary>
        int m_currPage;

        internal PrintDataGridViewDocument(DataGridView grid)
        {
            m_grid = grid;
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            m_currPage = 0;
        }

        /// <summary>
        /// Builds the layout in two passes. First it measures every visible column. Then it walks
        /// the rows, adding each height to a running offset, and closes a band when the next row
        /// would pass the bottom margin. Each band goes to the other InitPages overload to be split
        /// by width. When headers are shown, the column header row, marked -1, starts every band.
        /// </summary>
        private void InitPages(Graphics graphics, Rectangle rect)
        {
            m_pages = new List<Page>();
            m_columnWidths = new Dictionary<int, int>();

            float pageLeft = rect.Left;
            float pageTop = rect.Top;
            float pageRight = rect.Right;
            float pageBottom = rect.Bottom;
            float offset = pageTop;

            for (int column = 0; column < m_grid.Columns.Count; column++)
            {
                if (m_grid.Columns[column].Visible)
                {
                    float width = GetColumnWidth(column, graphics);
                    // Adding 0.5 before rounding pushes fractional widths up: 37.2 becomes 37.7
                    // and rounds to 38.
                    m_columnWidths.Add(column, (int)Math.Round(width + 0.5f));
                }
            }

            List<int> rows = new List<int>();

            if (m_grid.ColumnHeadersVisible)
            {
                rows.Add(-1);
                offset += m_grid.ColumnHeadersHeight;
            }

            // With no data rows, the band holds only the column header row, or nothing when
            // headers are hidden, and is laid out at once.
            if (m_grid.Rows.Count == 0)
            {
                InitPages(rows.ToArray(), pageLeft, pageRight);
                return;
            }

            // A row is always added before the fit check, so a row taller than the page still
            // lands in a band. With top 100, bottom 1000, header 25 and rows of 20, the offset
            // after k rows is 125 + 20k. The band closes once 125 + 20k + 20 exceeds 1000, first
            // at k = 43, so each page holds 43 rows.
            for (int row = 0; row < m_grid.Rows.Count; row++)
            {
                int height = m_grid.Rows[row].Height;

                rows.Add(row);
                offset += height;

                // The last-row test comes first, so Rows[row + 1] is only read when that row
                // exists.
                if (row == m_grid.Rows.Count - 1 || offset + m_grid.Rows[row + 1].Height > pageBottom)
                {
                    // We've reached the end of the grid or filled a page...

                    InitPages(rows.ToArray(), pageLeft, pageRight);
                    // The next band restarts at the page top and repeats the column header row
                    // when headers are shown.
                    rows.Clear();
                    offset = pageTop;

                    if (m_grid.ColumnHeadersVisible)
                    {
                        rows.Add(-1);
                        offset += m_grid.ColumnHeadersHeight;
                    }
                }
            }
        }

        /// <summary>
        /// Splits one band of rows across pages by width. Visible columns are added while their
        /// widths fit between the margins, and a column that would cross the right margin starts a
        /// new page. The row header column, -1, appears only on the first page of each band. A
        /// column wider than the page is placed alone on a page and extends past the margin.
        /// </summary>
        private void InitPages(int[] rows, float pageLeft, float pageRight)
        {
            float offset = pageLeft;
            List<int> columns = new List<int>();

            if (m_grid.RowHeadersVisible)
            {
                columns.Add(-1);
                offset += m_grid.RowHeadersWidth;
            }

            for (int column = 0; column < m_grid.Columns.Count; column++)
            {
                if (m_grid.Columns[column].Visible)
                {
                    int width = m_columnWidths[column];

                    if (offset + width > pageRight)
                    {
                        InitPage(rows, columns.ToArray());
                        columns.Clear();
                        columns.Add(column);
                        // The new page begins with this column, so the offset becomes the left
                        // margin plus its width.
                        offset = pageLeft + width;
                    }
                    else
                    {
                        columns.Add(column);
                        offset += width;
                    }
                }
            }

            // Flushes the remaining columns as the band's last page. All pages of one band
            // therefore come before the next band's pages.
            if (0 < columns.Count)
            {
                InitPage(rows, columns.ToArray());
            }
        }

        /// <summary>
        /// Records one page as a grid of (column, row) cells: one list per row in band order, each
        /// holding the page's columns from left to right. A -1 in either coordinate marks a header.
        /// </summary>
        private void InitPage(int[] rows, int[] columns)
        {
            Page page = new Page();
            m_pages.Add(page);

            for (int row = 0; row < rows.Length; row++)
            {
                List<Point> cells = new List<Point>();
                page.Rows.Add(cells);

                for (int column = 0; column < columns.Length; column++)
                {
                    cells.Add(new Point(columns[column], rows[row]));
                }
            }
        }

        /// <summary>
        /// Dropping the layout makes the next print or preview of this document rebuild it from the
        /// grid's current state.
        /// </summary>
        protected override void OnEndPrint(PrintEventArgs e)
        {
            base.OnEndPrint(e);
            m_pages = null;
        }

        /// <summary>
        /// Prints one page of the layout per call. x returns to the left margin for each row and
        /// advances by each cell's width, and y advances by each row's height.
        /// </summary>
        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);

            // Layout needs the printer Graphics and margin bounds, which PrintEventArgs in
            // OnBeginPrint does not carry. It is therefore built on the first page of each job.
            if (m_pages == null)
            {
                using (new ShowWaitCursor(m_grid))
                {
                    InitPages(e.Graphics, e.MarginBounds);
                }
                // With a page range chosen, printing starts at its first page (numbered from 1),
                // or at the last page when the range starts past it.
                if (PrintRange.SomePages == PrinterSettings.PrintRange)
                {
                    // With 5 pages and From 8, Max(7, 0) = 7 and Min(7, 4) = 4, the last page. A
                    // From of 0 clamps to index 0.
                    m_currPage = Math.Min(Math.Max(PrinterSettings.FromPage - 1, 0), m_pages.Count - 1);
                }
            }

            int y = e.MarginBounds.Top;
            // The layout must hold at least one page for this index to exist.
            Page page = m_pages[m_currPage];

            for (int rowIndex = 0; rowIndex < page.Rows.Count; rowIndex++)
            {
                int x = e.MarginBounds.Left;
                int rowHeight = 0;

                for (int colIndex = 0; colIndex < page.Rows[rowIndex].Count; colIndex++)
                {
                    Point cellNumber = page.Rows[rowIndex][colIndex];
                    Size cellSize = DrawCell(e.Graphics, cellNumber.X, cellNumber.Y, x, y);
                    x += cellSize.Width;
                    // All cells in a row share one height, either the row's or the column
                    // header's, so the last cell's height serves as the row height.
                    rowHeight = cellSize.Height;
                }

                y += rowHeight;
            }

            // With From 2 and To 3, printing starts at index 1. After index 2 prints, m_currPage
            // is 3, which is not below ToPage, so the job ends.
            m_currPage++;
            // Each page in the layout, or in the chosen range, prints once, in the order of rows
            // first and then columns.
            e.HasMorePages = m_currPage < m_pages.Count
                && (PrintRange.SomePages != PrinterSettings.PrintRange || m_currPage < PrinterSettings.ToPage);
        }

        /// <summary>
        /// Works out the size of cell (c, r), with -1 meaning a header, draws it and returns the
        /// size so the caller can advance. The corner cell (-1, -1) is only filled with the column
        /// header back color, and cells of other types are sized but not drawn.
        /// </summary>
        private Size DrawCell(Graphics graphics, int c, int r, int x, int y)
        {
            int width = 0;
            int height = 0;
            DataGridViewCell cell = null;

            if (c < 0)
            {
                width = m_grid.RowHeadersWidth;
                if (r < 0)
                {
                    height = m_grid.ColumnHeadersHeight;
                    using (Brush brush = new SolidBrush(m_grid.ColumnHeadersDefaultCellStyle.BackColor))
                    {
                        graphics.FillRectangle(brush, x, y, width, height);
                    }
                }
                else
                {
                    height = m_grid.Rows[r].Height;
                    cell = m_grid.Rows[r].HeaderCell;
                }
            }
            else
            {
                width = m_columnWidths[c];
                if (r < 0)
                {
                    height = m_grid.ColumnHeadersHeight;
                    cell = m_grid.Columns[c].HeaderCell;
                }
                else
                {
                    height = m_grid.Rows[r].Height;
                    cell = m_grid.Rows[r].Cells[c];
                }
            }

            if (cell != null)
            {
                if (cell is DataGridViewHeaderCell) DrawCellText(graphics, cell, x, y, width, height);
                else if (cell is DataGridViewTextBoxCell) DrawCellText(graphics, cell, x, y, width, height);
                else if (cell is DataGridViewCheckBoxCell) DrawCellCheckbox(graphics, cell, x, y, width, height);
            }

            return new Size(width, height);
        }

        private void DrawCellText(Graphics graphics, DataGridViewCell cell, int x, int y, int w, int h)
        {
            // Header cells print their Value and other cells their FormattedValue, so the cell
            // style's formatting applies to data cells.
            object text = cell is DataGridViewHeaderCell ? cell.Value : cell.FormattedValue;
            DataGridViewCellStyle style = cell.InheritedStyle;
            // Background and border are drawn before the null check, so empty cells still show
            // their grid lines.
            DrawCellBackground(graphics, cell, x, y, w, h);

            if (text == null)
            {
                return;
            }

            using (Brush brush = new SolidBrush(style.ForeColor))
            {
                using (StringFormat format = CreateStringFormatFromStyle(style))
                {
                    Rectangle rect = new Rectangle(x, y, w, h);
                    // Text is clipped to the cell rectangle, using the alignment and wrapping
                    // taken from the style.
                    graphics.DrawString(text.ToString(), style.Font, brush, rect, format);
                }
            }
        }

        /// <summary>
        /// Picks a checkbox state from the value, renders the glyph into a bitmap and draws that
        /// bitmap centred in the cell.
        /// </summary>
        private void DrawCellCheckbox(Graphics graphics, DataGridViewCell cell, int x, int y, int w, int h)
        {
            // drawing is a bit a custom UI,  only use of the VisualStyles.CheckBoxRenderer class

            object value = cell.Value;
            DrawCellBackground(graphics, cell, x, y, w, h);

            CheckBoxState state;

            // A bool value selects checked or unchecked. Any other value, null included, shows
            // mixed for a three-state cell and unchecked otherwise.
            if (value is bool)
            {
                state = (bool)value ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
            }
            else if (((DataGridViewCheckBoxCell)cell).ThreeState)
            {
                state = CheckBoxState.MixedNormal;
            }
            else
            {
                state = CheckBoxState.UncheckedNormal;
            }

            Size glyphSize;
            // The glyph size is measured on the grid's screen Graphics, so the bitmap takes the
            // on-screen glyph size in pixels.
            using (Graphics screenGraphics = m_grid.CreateGraphics())
            {
                glyphSize = CheckBoxRenderer.GetGlyphSize(screenGraphics, state);
            }

            using (Bitmap bitmap = new Bitmap(glyphSize.Width, glyphSize.Height))
            {
                using (Graphics bitmapGraphics = Graphics.FromImage(bitmap))
                {
                    CheckBoxRenderer.DrawCheckBox(bitmapGraphics, new Point(0, 0), state);
                }

                // Centring uses integer halves: a 13 by 13 glyph in a 60 by 22 cell lands at x +
                // 30 - 6 = x + 24 and y + 11 - 6 = y + 5.
                graphics.DrawImage(bitmap, x + w / 2 - glyphSize.Width / 2, y + h / 2 - glyphSize.Height / 2);
            }
        }

        /// <summary>
        /// Fills only when the back color is set and differs from the system window color, leaving
        /// default backgrounds unpainted. It then always outlines the cell in the grid color.
        /// </summary>
        private void DrawCellBackground(Graphics graphics, DataGridViewCell cell, int x, int y, int w, int h)
        {
            DataGridViewCellStyle style = cell.InheritedStyle;

            if (Color.Empty != style.BackColor && SystemColors.Window != style.BackColor)
            {
                using (Brush brush = new SolidBrush(style.BackColor))
                {
                    graphics.FillRectangle(brush, x, y, w, h);
                }
            }

            using (Pen pen = new Pen(m_grid.GridColor))
            {
                graphics.DrawRectangle(pen, x, y, w, h);
            }
        }

        /// <summary>
        /// Creates a new <see cref="StringFormat"/> based on properties of the specified <see cref="DataGridViewCellStyle"/>
        /// </summary>
        /// <param name="style">The <see cref="DataGridViewCellStyle"/> to use as a basis for the new <see cref="StringFormat"/></param>
        /// <returns>A <see cref="StringFormat"/> with the formatting to apply when drawing a string within a cell</returns>
        private static StringFormat CreateStringFormatFromStyle(DataGridViewCellStyle style)
        {
            // The caller disposes the returned format. Alignments not listed, such as NotSet, keep
            // the default near alignment on both axes.
            StringFormat format = new StringFormat();

            switch (style.Alignment)
            {
                case DataGridViewContentAlignment.BottomCenter:
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Far;
                    break;

                case DataGridViewContentAlignment.BottomLeft:
                    format.Alignment = StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Far;
                    break;

                case DataGridViewContentAlignment.BottomRight:
                    format.Alignment = StringAlignment.Far;
                    format.LineAlignment = StringAlignment.Far;
                    break;

                case DataGridViewContentAlignment.MiddleCenter:
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    break;

                case DataGridViewContentAlignment.MiddleLeft:
                    format.Alignment = StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Center;
                    break;

                case DataGridViewContentAlignment.MiddleRight:
                    format.Alignment = StringAlignment.Far;
                    format.LineAlignment = StringAlignment.Center;
                    break;

                case DataGridViewContentAlignment.TopCenter:
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Near;
                    break;

                case DataGridViewContentAlignment.TopLeft:
                    format.Alignment = StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Near;
                    break;

                case DataGridViewContentAlignment.TopRight:
                    format.Alignment = StringAlignment.Far;
                    format.LineAlignment = StringAlignment.Near;
                    break;
            }

            // Only an explicit True wrap mode allows line breaks. NotSet and False draw a single
            // line trimmed with an ellipsis.
            if (DataGridViewTriState.True != style.WrapMode)
            {
                format.FormatFlags = StringFormatFlags.NoWrap;
                format.Trimming = StringTrimming.EllipsisCharacter;
            }

            return format;
        }

        /// <summary>
        /// Width is the widest of the header text and, for text box columns, every row's text.
        /// Check box columns compare the header with the checked and unchecked glyph widths, and
        /// other column types use the header width alone. Measuring every row makes layout time
        /// grow with the row count.
        /// </summary>
        private float GetColumnWidth(int columnIndex, Graphics g)
        {
       		DataGridViewColumn column = m_grid.Columns[columnIndex];
      
            // Header width for the column
         	float width = GetTextCellWidth(column.HeaderCell, g);

			if (column as DataGridViewTextBoxColumn != null)
			{
				DataGridViewRowCollection rows = m_grid.Rows;
            	for (int rowIndex = 0; rowIndex < rows.Count; rowIndex++)
            	{
               		DataGridViewRow row = rows[rowIndex];

				    float cellWidth = GetTextCellWidth(row.Cells[columnIndex], g);
				    if (width < cellWidth) width = cellWidth;
				}
			}
			else if (column as DataGridViewCheckBoxColumn != null)
			{
				Size size = CheckBoxRenderer.GetGlyphSize(g, CheckBoxState.CheckedNormal);
				if (width < size.Width) width = size.Width;

				size = CheckBoxRenderer.GetGlyphSize(g, CheckBoxState.UncheckedNormal);
				if (width < size.Width) width = size.Width;
			}
			
            return width;
        }

        private static float GetTextCellWidth(DataGridViewCell cell, Graphics g)
        {
            // Uses the same value choice as DrawCellText, so measured and drawn text agree. A
            // missing value or style counts as width 0.
            object text = cell is DataGridViewHeaderCell ? cell.Value : cell.FormattedValue;
            DataGridViewCellStyle style = cell.InheritedStyle;

            if (text != null && style != null)
            {
                return g.MeasureString(text.ToString(), style.Font).Width;
            }

            return 0f;
        }
    }
}
