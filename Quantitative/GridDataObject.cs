/*
 * Builds a clipboard DataObject from a grid's selection. It stores the GridDataObject itself under
 * its own type and, when anything is selected, tab-separated text as well. Initialize collects the
 * cells and sorts them by visible row index and then column position, and CreateDataObjectFrom
 * walks that order, starting a new line at each row change.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
	[Serializable]
	internal class GridDataObject
	{
		[Serializable]
		internal class Cell
		{
			private int _row;
			private int _column;
			private string _text;
			private object _value;

			internal Cell(int row, int col, string text, object value)
			{
				this._row    = row;
				this._column = col;
				this._text   = text;
				this._value  = value;
			}

			internal int Row
			{
				get { return _row; }
			}
			internal int Column
			{
				get { return _column; }
			}
			internal string Text
			{
				get { return _text; }
			}
			internal object Value
			{
				get { return _value; }
			}
		}


		private List<Cell> _cells;

		internal GridDataObject()
		{
			this._cells = new List<Cell>();
		}

		internal int Count
		{
			get { return _cells.Count; }
		}

		internal Cell this[int index]
		{
			get { return _cells[index]; }
		}

		/// <summary>
		/// Example: cells (0,0,"a"), (0,1,"b") and (1,0,"c") give "a", a tab and "b", then a new
		/// line and "c". Cells in columns 0 and 2 of one row are joined by a single tab, with
		/// nothing for the gap.
		/// </summary>
		internal static DataObject CreateDataObjectFrom(UltraGrid grid)
		{
			DataObject dataObject = new DataObject();
			GridDataObject gridData = new GridDataObject();
			gridData.Initialize(grid);
			dataObject.SetData(typeof(GridDataObject), gridData);
			StringBuilder s = new StringBuilder();
			if (0 < gridData.Count)
            {
				int rowIndex = gridData[0].Row;
				bool isFirst = true;
				for (int i = 0; i < gridData.Count; i++)
				{
					if (gridData[i].Row != rowIndex)
					{
						s.AppendLine();
						isFirst = true;
					}
					if (!isFirst)
					{
						s.Append('\t');
					}
					isFirst = false;
					s.Append(gridData[i].Text);
					rowIndex = gridData[i].Row;
				}
				dataObject.SetData(s.ToString());
            }
			return dataObject;
		}

		/// <summary>
		/// Selected rows take priority: each one contributes every non-hidden column of its band.
		/// Selected cells are used only when no rows are selected, and an empty selection leaves no
		/// cells.
		/// </summary>
		internal void Initialize(UltraGrid grid)
		{
			this._cells.Clear();
			if (0 != grid.Selected.Rows.Count)
			{
				for (int i = 0; i < grid.Selected.Rows.Count; i++)
				{
					UltraGridRow row = grid.Selected.Rows[i];
					for (int j = 0; j < row.Band.Columns.Count; j++)
					{
						UltraGridColumn column = row.Band.Columns[j];
						if (!column.Hidden)
						{
							UltraGridCell cell   = row.Cells[column];
							object value         = cell.Value;
							string text          = cell.Text;
							this._cells.Add(new Cell(row.VisibleIndex, column.Header.VisiblePositionWithinBand, text, value));
						}
					}
				}
			}
			else if (0 != grid.Selected.Cells.Count)
			{
				for (int i = 0; i < grid.Selected.Cells.Count; i++)
				{
					UltraGridCell cell  = grid.Selected.Cells[i];
					object value        = cell.Value;
					string text         = cell.Text;
					this._cells.Add(new Cell(cell.Row.VisibleIndex, cell.Column.Header.VisiblePositionWithinBand, text, value));
				}
			}
			this._cells.Sort(CompareCells);
		}

		/// <summary>
		/// Orders by visible row index, then by column position within the band, which gives the
		/// reading order CreateDataObjectFrom relies on.
		/// </summary>
		private static int CompareCells(Cell cell1, Cell cell2)
		{
			int result = cell1.Row - cell2.Row;
			if (result == 0)
			{
				result = cell1.Column - cell2.Column;
			}
			return result;
		}
	}
}
