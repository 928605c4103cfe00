/*
 * Exports a grid either to an Excel workbook or as delimited text. Both Export overrides set the
 * grid's Exporting flag for the duration and clear it in a finally block, so it resets even when
 * the export throws; only a null grid returns false. The text path works through the
 * IUltraGridExporter callbacks BeginExport, ProcessRow and EndExport. ProcessRow keeps a stack of
 * the last row at each open band level and turns band changes into OnBeginBand and OnEndBand
 * calls, which GridTextExporter prints as indented, delimited lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinGrid.ExcelExport;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Grid
{
	public abstract class GridExporter : IDisposable
	{
		public abstract bool Export(GridControlBase grid);

		protected GridExporter() { }
		~GridExporter() { Dispose(false); }
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing) { }
	}

	public class GridExcelExporter : GridExporter
	{
		private string _file;

		public GridExcelExporter(string file)
		{
			this._file = file;
		}

		private static int GetVisibleColumnCount(UltraGridBand band)
		{
			if (band == null)
			{
				return 0;
			}

			int count = 0;
			foreach (UltraGridColumn column in band.Columns)
			{
				if (!column.Hidden)
				{
					count++;
				}
			}

			return count;
		}

		public override bool Export(GridControlBase grid)
		{
			if (grid == null)
			{
				return false;
			}

			try
			{
				grid.Exporting = true;
				using (UltraGridExcelExporter exporter = new UltraGridExcelExporter())
				{
					// Always written in the 2007 workbook format (.xlsx), whatever the file
					// name's extension.
					exporter.Export(grid, _file, Infragistics.Excel.WorkbookFormat.Excel2007);
				}
				return true;
			}
			finally
			{
				grid.Exporting = false;
			}
		}
	}

	public class GridTextExporterBase : GridExporter, IUltraGridExporter
	{
		/// <summary>
		/// One entry per open band level, holding the last row emitted at that level; its count is
		/// Depth, the nesting level of the current band.
		/// </summary>
		private List<UltraGridRow> _rowStack;

		protected GridTextExporterBase()
		{
			_rowStack = new List<UltraGridRow>();
		}

		public override bool Export(GridControlBase grid)
		{
			if (grid == null)
			{
				return false;
			}

			try
			{
				grid.Exporting = true;
				grid.Export(this);
				return true;
			}
			finally
			{
				grid.Exporting = false;
			}
		}

		protected int Depth
		{
			get { return _rowStack.Count; }
		}

		protected virtual void OnBeginDocument()
		{ }

		protected virtual void OnEndDocument()
		{ }

		protected virtual void OnBeginBand(UltraGridBand band)
		{ }

		protected virtual void OnEndBand(UltraGridBand band)
		{ }

		protected virtual void OnRow(UltraGridRow row)
		{ }

		/// <summary>
		/// Returns true if the row or any of its ancestors is filtered out, so the children of a
		/// filtered parent are skipped too.
		/// </summary>
		private static bool IsFilteredOut(UltraGridRow row)
		{
			while (row != null)
			{
				if (row.IsFilteredOut)
				{
					return true;
				}
				row = row.ParentRow;
			}
			return false;
		}

		/// <summary>
		/// Starts from an empty stack, so rows left over from an earlier export don't affect
		/// nesting.
		/// </summary>
		public void BeginExport(UltraGridLayout exportLayout, RowsCollection rows)
		{
			_rowStack.Clear();
			OnBeginDocument();
		}

		/// <summary>
		/// On a normal finish, closes the open bands innermost first and then the document. On
		/// cancel, neither end callback runs, but the stack is still cleared.
		/// </summary>
		public void EndExport(bool canceled)
		{
			if (!canceled)
			{
				while (0 < _rowStack.Count)
				{
					OnEndBand(_rowStack[_rowStack.Count - 1].Band);
					_rowStack.RemoveAt(_rowStack.Count - 1);
				}

				OnEndDocument();
			}
			_rowStack.Clear();
		}

		/// <summary>
		/// Example: parent P1, its children C1 and C2, then parent P2. P1 opens the top band (case
		/// 1), C1 opens a child band (case 2), and C2 replaces C1 (case 3). P2 falls through to
		/// case 5, which closes the child band and the top band and then reopens the top band, so
		/// that band's header is written again.
		/// </summary>
		public void ProcessRow(UltraGridRow row, ProcessRowParams processRowParams)
		{
			// skip over any rows that were filtered out
			if (IsFilteredOut(row))
			{
				return;
			}

			// ignore any rows that exist only to display the existence of other rows (i.e. groupByRows or summary rows)
			if (row.IsGroupByRow)
			{
				return;
			}

			// case 1: initial band displayed in document, start new band
			if (_rowStack.Count == 0)
			{
				OnBeginBand(row.Band);
				_rowStack.Add(row);
				OnRow(row);
				return;
			}

			// case 2: subsequent band (child of current band) displayed in document, start new band
			if (object.ReferenceEquals(row.ParentRow, _rowStack[_rowStack.Count - 1]))
			{
				OnBeginBand(row.Band);
				_rowStack.Add(row);
				OnRow(row);
				return;
			}

			// case 3: another row in current band, just update lastRow
			if (object.ReferenceEquals(row.Band, _rowStack[_rowStack.Count - 1].Band))
			{
				_rowStack[_rowStack.Count - 1] = row;
				OnRow(row);
				return;
			}

			// case 4: another band in same hierarchy, end previous band and start new one
			if (object.ReferenceEquals(row.ParentRow, _rowStack[_rowStack.Count - 1].ParentRow))
			{
				OnEndBand(_rowStack[_rowStack.Count - 1].Band);
				_rowStack.RemoveAt(_rowStack.Count - 1);
				OnBeginBand(row.Band);
				_rowStack.Add(row);
				OnRow(row);
				return;
			}

			// case 5: start a new band in a new hiearchy, complete all band current bands.
			while (0 < _rowStack.Count)
			{
				if (object.ReferenceEquals(row.ParentRow, _rowStack[_rowStack.Count - 1]))
				{
					break;
				}

				OnEndBand(_rowStack[_rowStack.Count - 1].Band);
				_rowStack.RemoveAt(_rowStack.Count - 1);
			}

			// Reached after popping until the top row is this row's parent, or until the stack is
			// empty.
			OnBeginBand(row.Band);
			_rowStack.Add(row);
			OnRow(row);
		}
	}

	public class GridTextExporter : GridTextExporterBase, Infragistics.Win.UltraWinGrid.IUltraGridExporter
	{
		private TextWriter _writer;
		private string _delimiter;

		public GridTextExporter(TextWriter writer, string delimiter)
		{
			this._writer    = writer;
			this._delimiter = delimiter;
		}

		private void WriteDelimiter()
		{
			_writer.Write(this._delimiter);
		}

		protected void WriteContent(string content)
		{
			// With an empty delimiter, Contains is always true, so every non-empty value is
			// quoted.
			if (!string.IsNullOrEmpty(content) && content.Contains(this._delimiter))
            {
				this._writer.Write('\"');
				this._writer.Write(content);
				this._writer.Write('\"');
				return;
            }
			this._writer.Write(content);
		}

		/// <summary>
		/// Called before the row is pushed, so Depth counts the enclosing bands. The headers line
		/// up with the band's rows, which OnRow indents by Depth - 1 after the push.
		/// </summary>
		protected override void OnBeginBand(UltraGridBand band)
		{
			if (band.HeaderVisible)
			{
				for (int i = 0; i < Depth; i++)
				{
					WriteDelimiter();
				}
				WriteContent(band.Header.Caption);
				_writer.WriteLine();
			}

			UltraGridColumn column = null;
			// Writes each group caption above the group's first visible column, with a delimiter
			// for every further column. For example, columns a and b in G1 and c in G2 give
			// "G1,,G2" with a comma delimiter.
			if (band.GroupHeadersVisible && 0 < band.Groups.Count)
			{
				for (int i = 0; i < Depth; i++)
				{
					WriteDelimiter();
				}

				UltraGridGroup group = null;
				column = band.GetFirstVisibleCol(null, true);
				while (column != null)
				{
					if (!object.ReferenceEquals(group, column.Group))
					{
						if (group != null)
						{
							WriteDelimiter();
						}
						WriteContent(column.Group.Header.Caption);
						group = column.Group;
					}
					else
					{
						WriteDelimiter();
					}
					column = column.GetRelatedVisibleColumn(VisibleRelation.Next);
				}
				_writer.WriteLine();
			}

			for (int i = 0; i < Depth; i++)
			{
				WriteDelimiter();
			}
			// The band needs at least one visible column here. The caption row and each data row
			// follow the same visible-column chain, so cells sit under their captions.
			column = band.GetFirstVisibleCol(null, true);
			WriteContent(column.Header.Caption);
			column = column.GetRelatedVisibleColumn(VisibleRelation.Next);
			while (column != null)
			{
				WriteDelimiter();
				WriteContent(column.Header.Caption);
				column = column.GetRelatedVisibleColumn(VisibleRelation.Next);
			}
			_writer.WriteLine();
		}

		protected override void OnRow(UltraGridRow row)
		{
			for (int i = 0; i < this.Depth - 1; i++)
			{
				WriteDelimiter();
			}

			UltraGridColumn column = row.Band.GetFirstVisibleCol(null, true);
			OnContent(row.Cells[column]);
			column = column.GetRelatedVisibleColumn(VisibleRelation.Next);
			while (column != null)
			{
				WriteDelimiter();
				OnContent(row.Cells[column]);
				column = column.GetRelatedVisibleColumn(VisibleRelation.Next);
			}
			_writer.WriteLine();
		}

		/// <summary>
		/// Writes the cell's display text rather than its Value; overriding this changes how every
		/// cell is written.
		/// </summary>
		protected virtual void OnContent(UltraGridCell cell)
		{
			WriteContent(cell.Text);
		}
	}
}
