/*
 * Holds one grid band's layout settings (caption, hidden flag, per-column captions and hidden
 * flags, saved column widths and the order of visible columns) and moves them between the
 * configuration store, a data table and a live UltraGridBand. SetDefault seeds the settings from
 * the configuration and a DataTable's columns. UpdateColumns pushes them onto a band, ReadFromBand
 * pulls the user's current layout back, and SaveToConfigFile writes the visible order out. The
 * visible order is kept as name-to-index pairs, and each method that lists or positions visible
 * columns sorts names by those indexes through CompareColumnOrder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Text;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration;
using Infragistics.Win.UltraWinGrid;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Grid
{
	public sealed partial class BandConfig
	{
		/// <summary>
		/// Trace categories: TraceEnter and TraceFinish write the enter and finish lines, and
		/// UpdateColumns and ReadFromBand write the verbose lines.
		/// </summary>
		private const string CatEnter   = "[ENTER] BandConfig";
		private const string CatFinish  = "[FINISH] BandConfig";
		private const string CatVerbose = "[VERBOSE] BandConfig";

		private string _name;
		private bool _hidden;
		private string _caption;
		/// <summary>
		/// Maps each visible column name to its display position, numbered from 0 with no gaps;
		/// HideColumn renumbers the columns after the one it removes.
		/// </summary>
		private Dictionary<string, int> _visibleColumns;
		/// <summary>
		/// Per-column caption and hidden flag, keyed by column name; SetDefault, AddColumn or
		/// CopyFrom fill it.
		/// </summary>
		private Dictionary<string, ColumnConfig> _columnConfigs;
		/// <summary>
		/// ReadFromBand or SetColumnWidth record these widths. A missing name reads as width 0,
		/// which UpdateColumns treats as leaving the grid's own width in place.
		/// </summary>
		private Dictionary<string, int> _columnWidths;

		public BandConfig(string name)
		{
			this._name = name;
			_visibleColumns = new Dictionary<string, int>();
			_columnConfigs  = new Dictionary<string, ColumnConfig>();
			_columnWidths   = new Dictionary<string, int>();
		}

		~BandConfig()
		{
		}

		/// <summary>
		/// Empties the three dictionaries and then drops them. After this, most members throw
		/// NullReferenceException, while Clear stays callable because it checks each dictionary for
		/// null.
		/// </summary>
		internal void Dispose()
		{
			this.Clear();
			_visibleColumns = null;
			_columnConfigs  = null;
			_columnWidths   = null;
			GC.SuppressFinalize(this);
		}

		public string Name
		{
			get { return _name; }
		}

		public bool Hidden
		{
			get { return _hidden; }
			set { _hidden = value; }
		}

		public string Caption
		{
			get { return _caption; }
			set { _caption = value; }
		}

		public int VisibleColumnCount
		{
			get { return _visibleColumns.Count; }
		}

		public ColumnConfig this[string key]
		{
			get { return _columnConfigs[key]; }
		}

		public IEnumerable<ColumnConfig> ColumnConfigs
		{
			get { return _columnConfigs.Values; }
		}

		/// <summary>
		/// Each column of the table gets a ColumnConfig seeded from the configuration. Add throws
		/// on a name already present, so call this on a new or cleared instance. The visible order
		/// comes from the configuration when readConfig is true, with defaultVisibleColumnsOrder
		/// passed along to it; otherwise it is defaultVisibleColumnsOrder itself.
		/// </summary>
		public void SetDefault(string configSectionName, DataTable table, bool readConfig, string[] defaultVisibleColumnsOrder, InstrumentType instrumentType)
		{
			_caption = GridConfiguration.GetTableCaption(configSectionName, _name);
			if (table != null)
			{
				foreach (DataColumn c in table.Columns)
				{
					ColumnConfig columnConfig = new ColumnConfig(c.ColumnName);
					columnConfig.SetDefault(configSectionName, _name, instrumentType);
					_columnConfigs.Add(c.ColumnName, columnConfig);
				}
			}

			_visibleColumns.Clear();
			string[] names = readConfig ? GridConfiguration.GetVisibleColumns(configSectionName, _name, defaultVisibleColumnsOrder) : defaultVisibleColumnsOrder;
			if (names != null)
			{
				int index = 0;
				foreach (string name in names)
				{
					// A duplicate name keeps its first position and doesn't use up an index, so
					// ["A","B","A","C"] becomes A=0, B=1, C=2.
					if (!_visibleColumns.ContainsKey(name))
					{
						_visibleColumns[name] = index++;
					}
				}
			}
		}

		public bool Contains(string columnName)
		{
			return _columnConfigs.ContainsKey(columnName);
		}

		public void AddColumn(string columnName, ColumnConfig config)
		{
			_columnConfigs.Add(columnName, config);
		}

		public void RemoveColumn(string columnName)
		{
			_columnConfigs.Remove(columnName);
		}
		
		public bool IsColumnVisible(string column)
		{
			return _visibleColumns.ContainsKey(column);
		}

		/// <summary>
		/// Returns false for unknown columns. This is the config-level flag, separate from whether
		/// the column is in the visible order.
		/// </summary>
		public bool IsColumnHidden(string column)
		{
			return _columnConfigs.ContainsKey(column) && _columnConfigs[column].Hidden;
		}

		public IEnumerable<string> GetColumnWidthNames()
		{
			return _columnWidths.Keys;
		}

		public void ClearColumnWidths()
		{
			_columnWidths.Clear();
		}

		public void SetColumnWidth(string name, int width)
		{
			_columnWidths[name] = width;
		}

		public int GetColumnWidth(string name)
		{
			if (!_columnWidths.ContainsKey(name))
			{
				return 0;
			}
			return _columnWidths[name];
		}

		/// <summary>
		/// Resets each grid column's group and sort comparer and runs the attribute update. It then
		/// applies caption, visibility and width from this config, and finally places visible
		/// columns by their stored order. Band columns without a ColumnConfig get only the reset
		/// and attribute update, with no caption, visibility or width from here.
		/// </summary>
		public void UpdateColumns(GridConfigBase gridConfig, UltraGridBand band)
		{
			TraceEnter("UpdateColumns");
			if (ts.TraceVerbose)
			{
				StringBuilder line = new StringBuilder();
				line.AppendFormat("Band: {0}", band.Key);
				line.AppendFormat(", Hidden: {0}", _hidden);
				line.AppendFormat(", Caption: {0}", _caption);
				line.AppendFormat(", VisibleColumns: {0}", _visibleColumns.Count);
				System.Diagnostics.Trace.WriteLine(line.ToString(), CatVerbose);
			}

			band.Groups.Clear();
			band.Hidden = _hidden;
			band.Header.Caption = _caption;
			foreach (UltraGridColumn column in band.Columns)
			{
				gridConfig.UpdateColumnAttributes(column);
				column.SortComparer = null;
				column.Group        = null;
				if (_columnConfigs.ContainsKey(column.Key))
				{
					ColumnConfig config = _columnConfigs[column.Key];
					column.Header.Caption = config.Caption;
					// A column hidden in its ColumnConfig stays hidden even if it appears in the
					// visible order; otherwise it shows only when it is listed there.
					if (config.Hidden)
					{
						column.Hidden = true;
					}
					else
					{
						column.Hidden = !_visibleColumns.ContainsKey(column.Key);
					}
					int width = _columnWidths.ContainsKey(column.Key) ? _columnWidths[column.Key] : 0;
					if (0 < width)
					{
						column.Width = width;
					}
				}
			}

			// Example: visible A=0, C=1, B=2 sorts to [A, C, B], so A gets VisiblePosition 0, C
			// gets 1 and B gets 2; the loop assigns them from last to first.
			List<string> keys = new List<string>();
			keys.AddRange(_visibleColumns.Keys);
			keys.Sort(this.CompareColumnOrder);

			// Positions come from the sorted index. Names missing from the band are skipped but
			// still take an index.
			for (int index = keys.Count - 1; 0 <= index; index--)
			{
				if (band.Columns.Exists(keys[index]))
				{
					band.Columns[keys[index]].Header.VisiblePosition = index;
				}
			}

			TraceFinish("UpdateColumns");
		}

		/// <summary>
		/// Captures the user's current layout: the caption, the widths of shown columns, and a
		/// fresh visible order ranked by each column's VisiblePosition. Widths of hidden columns
		/// keep any earlier stored value, and _hidden and the column configs are not touched.
		/// </summary>
		public void ReadFromBand(UltraGridBand band)
		{
			TraceEnter("ReadFromBand");
			this._caption = band.Header.Caption;

			List<UltraGridColumn> visibleColumns = new List<UltraGridColumn>();
			foreach (UltraGridColumn column in band.Columns)
			{
				if (!column.Hidden)
				{
					visibleColumns.Add(column);
					_columnWidths[column.Key] = column.Width;
				}
			}

			if (ts.TraceVerbose)
			{
				StringBuilder line1 = new StringBuilder();
				line1.AppendFormat("Band: {0}, Visible Columns: ", band.Key);
				for (int index = 0; index < visibleColumns.Count; index++)
				{
					if (0 < index)
					{
						line1.Append(", ");
					}
					line1.Append(visibleColumns[index].Key);
				}
				System.Diagnostics.Trace.WriteLine(line1.ToString(), CatVerbose);
			}

			// Ranks replace raw positions, keeping indexes gap-free: positions 3, 7 and 5 for X, Y
			// and Z become X=0, Z=1, Y=2.
			visibleColumns.Sort(CompareColumnsWithVisiblePosition);
			this._visibleColumns.Clear();
			for (int i = 0; i < visibleColumns.Count; i++)
			{
				_visibleColumns.Add(visibleColumns[i].Key, i);
			}

			if (ts.TraceVerbose)
			{
				StringBuilder line2 = new StringBuilder();
				line2.AppendFormat("Visible Column Count: {0}, Order: ", _visibleColumns.Count);
				for (int k = 0; k < visibleColumns.Count; k++)
				{
					foreach (string columnName in _visibleColumns.Keys)
					{
						if (_visibleColumns[columnName] == k)
						{
							line2.Append(columnName);
							line2.Append(", ");
							break;
						}
					}
				}
				System.Diagnostics.Trace.WriteLine(line2.ToString(), CatVerbose);
			}
			TraceFinish("ReadFromBand");
		}

		/// <summary>
		/// Writes the visible names in display order; for example, A=1, B=0 is written as [B, A].
		/// </summary>
		public void SaveToConfigFile(string configSectionName)
		{
			List<string> keys = new List<string>();
			keys.AddRange(_visibleColumns.Keys);
			keys.Sort(CompareColumnOrder);
			GridConfiguration.SetVisibleColumns(configSectionName, this._name, keys);
		}

		/// <summary>
		/// Replaces this config with a copy of another: the hidden flag, caption, visible order and
		/// fresh ColumnConfig copies. The name stays as it was, and column widths end up empty
		/// because Clear runs first.
		/// </summary>
		public void CopyFrom(BandConfig config)
		{
			Clear();
			this._hidden  = config._hidden;
			this._caption = config._caption;
			foreach (string columnName in config._visibleColumns.Keys)
			{
				_visibleColumns.Add(columnName, config._visibleColumns[columnName]);
			}
			
			foreach (ColumnConfig oldConfig in config._columnConfigs.Values)
			{
				ColumnConfig newConfig = new ColumnConfig(oldConfig.Name);
				newConfig.CopyFrom(oldConfig);
				_columnConfigs.Add(newConfig.Name, newConfig);
			}
		}

		public void Clear()
		{
			if (_visibleColumns != null) { _visibleColumns.Clear(); }
			if (_columnConfigs  != null) { _columnConfigs.Clear(); }
			if (_columnWidths   != null) { _columnWidths.Clear(); }
		}

		public string[] GetVisibleColumnNames()
		{
			List<string> names = new List<string>();
			names.AddRange(_visibleColumns.Keys);
			names.Sort(CompareColumnOrder);
			return names.ToArray();
		}

		/// <summary>
		/// Numbers the names 0, 1, 2 and so on in the order given, skipping repeats; null leaves no
		/// visible columns.
		/// </summary>
		public void SetVisibleColumnNames(IEnumerable<string> columnNames)
		{
			_visibleColumns.Clear();
			if (columnNames != null)
			{
				int index = 0;
				foreach (string name in columnNames)
				{
					if (!_visibleColumns.ContainsKey(name))
					{
						_visibleColumns.Add(name, index);
						index++;
					}
				}
			}
		}

		/// <summary>
		/// Scans linearly for the name holding that index. It returns null when no name has it, for
		/// example with a negative index or one at or past VisibleColumnCount.
		/// </summary>
		public string GetVisibleColumnName(int index)
		{
			foreach (KeyValuePair<string, int> pair in _visibleColumns)
			{
				if (index == pair.Value)
				{
					return pair.Key;
				}
			}
			return null;
		}

		public string GetColumnCaption(string columnName)
		{
			if (_columnConfigs.ContainsKey(columnName))
			{
				return _columnConfigs[columnName].Caption;
			}
			return null;
		}

		/// <summary>
		/// Example: with A=0, B=1, C=2, hiding B leaves A=0, C=2, which the renumbering turns into
		/// A=0, C=1. Unknown names change nothing.
		/// </summary>
		public void HideColumn(string columnName)
		{
			if (_visibleColumns.ContainsKey(columnName))
			{
				_visibleColumns.Remove(columnName);
				SetVisibleColumnNames(GetVisibleColumnNames());
			}
		}

		/// <summary>
		/// With columnNameAfter null, the column goes last; otherwise it goes right after that
		/// name, and nothing is inserted if the name isn't found. If the column was already
		/// visible, its first occurrence in the list is the one kept after renumbering.
		/// </summary>
		public void ShowColumn(string columnName, string columnNameAfter)
		{
			List<string> names = new List<string>(_visibleColumns.Keys);
			if (columnNameAfter == null)
			{
				names.Add(columnName);
			}
			else
			{
				for (int index = 0; index < names.Count; index++)
				{
					if (names[index] == columnNameAfter)
					{
						names.Insert(index + 1, columnName);
						break;
					}
				}
			}
			SetVisibleColumnNames(names);
		}

		/// <summary>
		/// Both names must be in the visible order, or the dictionary lookup throws
		/// KeyNotFoundException.
		/// </summary>
		public int CompareColumnOrder(string c1, string c2)
		{
			return _visibleColumns[c1] - _visibleColumns[c2];
		}

		/// <summary>
		/// A null column sorts as position -1, ahead of every real column.
		/// </summary>
		public static int CompareColumnsWithVisiblePosition(UltraGridColumn c1, UltraGridColumn c2)
		{
			int p1 = (c1 != null) ? c1.Header.VisiblePosition : -1;
			int p2 = (c2 != null) ? c2.Header.VisiblePosition : -1;
			return p1 - p2;
		}

		private static void TraceEnter(string methodName)
		{
			if (!ts.TraceInfo)
				return;
			StringBuilder s = new StringBuilder("BandConfig.");
			s.Append(methodName);
			Trace.WriteLine(s.ToString(), CatEnter);
		}

		private static void TraceFinish(string methodName)
		{
			if (!ts.TraceInfo)
				return;
			StringBuilder s = new StringBuilder("BandConfig.");
			s.Append(methodName);
			Trace.WriteLine(s.ToString(), CatFinish);
		}
	}
}
