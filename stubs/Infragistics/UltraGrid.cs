// Stands in for the Infragistics grid library: UltraGrid, a grid over WinForms' DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// A data grid over WinForms' DataGridView. DataSource (with DataMember) gives band 0: a
    /// DataSet with no member shows the table named by band 0's key, else its first table; a
    /// BindingSource is followed to its source. Band 0's columns are the list's properties (key =
    /// property name); each child relation is a chaptered column and a child band (key = relation
    /// name). The DataGridView shows band 0's rows, sorted by SortedColumns and without rows that
    /// the header filters drop; child bands and group-by rows appear in the row walk (Rows, Export).
    /// Every value stored, typed or set, goes through OnBeforeCellUpdate.
    /// </summary>
    public class UltraGrid : DataGridView
    {
        private const int FilterGlyphWidth = 14;
        private const int WM_KEYDOWN = 0x100;

        private readonly UltraGridLayout m_layout;
        private readonly GridKeyActionMappings m_keyActionMappings = new GridKeyActionMappings();
        private readonly Infragistics.Win.ToolTip m_tooltip;
        private readonly GridRowList m_rowList = new GridRowList();
        private readonly BindingContext m_bindingContext = new BindingContext();
        private readonly List<BindingSource> m_sources = new List<BindingSource>();
        private readonly Dictionary<object, int> m_shownIndex = new Dictionary<object, int>();
        private readonly HashSet<int> m_groupStarts = new HashSet<int>();
        private List<object> m_items = new List<object>();
        private object m_dataSource;
        private string m_dataMember = string.Empty;
        private IList m_list;
        private int m_updateLevel;
        private bool m_entering;
        private bool m_syncing;
        private int m_commitDepth;
        private bool m_refreshPending;
        private bool m_keyDone;

        public UltraGrid()
        {
            m_layout = new UltraGridLayout(this);
            m_tooltip = new Infragistics.Win.ToolTip(this);
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            EditMode = DataGridViewEditMode.EditProgrammatically;
            ShowCellToolTips = false;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            base.DataSource = m_rowList;
        }

        public UltraGridLayout DisplayLayout => m_layout;

        public Selected Selected => new Selected(this);

        public GridKeyActionMappings KeyActionMappings => m_keyActionMappings;

        public Infragistics.Win.ToolTip TooltipTool => m_tooltip;

        public IUIElementDrawFilter DrawFilter { get; set; }

        public event FilterRowEventHandler FilterRow;

        public event BeforeCustomRowFilterDialogEventHandler BeforeCustomRowFilterDialog;

        /// <summary>The bound data: a DataSet, DataTable, DataView, BindingSource or list.</summary>
        public new object DataSource
        {
            get { return m_dataSource; }
            set { m_dataSource = value; Rebind(); }
        }

        public new string DataMember
        {
            get { return m_dataMember; }
            set { m_dataMember = value ?? string.Empty; Rebind(); }
        }

        /// <summary>Band 0's top rows (group-by rows while grouping), including filtered-out rows.</summary>
        public new RowsCollection Rows
        {
            get
            {
                UltraGridBand band = Band0;
                if (null == band)
                    return new RowsCollection(new List<UltraGridRow>());
                List<UltraGridRow> rows = m_items.ConvertAll(item => band.RowFor(item));
                return new RowsCollection(GroupRows(band, rows, GroupByColumns(band), 0, null));
            }
        }

        public UltraGridCell ActiveCell
        {
            get { return null != CurrentCell ? CellAt(CurrentCell.RowIndex, CurrentCell.ColumnIndex) : null; }
            set { CurrentCell = null != value ? GridCellOf(value) : null; }
        }

        public UltraGridRow ActiveRow
        {
            get { return null != CurrentCell ? RowAt(CurrentCell.RowIndex) : null; }
            set
            {
                int index = null != value ? ShownIndexOf(value) : -1;
                DataGridViewColumn column = Columns.GetFirstColumn(DataGridViewElementStates.Visible);
                if (0 <= index && null != column)
                    CurrentCell = GridRows[index].Cells[column.Index];
            }
        }

        public UltraGridState CurrentState => IsCurrentCellInEditMode ? UltraGridState.InEdit : 0;

        public void BeginUpdate()
        {
            m_updateLevel++;
        }

        public void EndUpdate()
        {
            if (0 < m_updateLevel && 0 == --m_updateLevel)
                Invalidate();
        }

        public bool PerformAction(UltraGridAction action)
        {
            switch (action)
            {
                case UltraGridAction.EnterEditMode:
                    return EnterEditMode(false);
                case UltraGridAction.EnterEditModeAndDropdown:
                    return EnterEditMode(true);
                case UltraGridAction.ExitEditMode:
                    if (!IsCurrentCellInEditMode)
                        return false;
                    if (EditingControl.Text != Convert.ToString(CurrentCell.FormattedValue))
                        OnEditorChanged(EditingControl, EventArgs.Empty);
                    return EndEdit() && !IsCurrentCellInEditMode;
                case UltraGridAction.ToggleEditMode:
                    return PerformAction(IsCurrentCellInEditMode ? UltraGridAction.ExitEditMode : UltraGridAction.EnterEditMode);
            }
            return false;
        }

        /// <summary>Walks the rows depth first: group-by rows, then their rows, each followed by its child bands' rows.</summary>
        public void Export(IUltraGridExporter exporter)
        {
            RowsCollection rows = Rows;
            bool done = false;
            exporter.BeginExport(m_layout, rows);
            try
            {
                foreach (UltraGridRow row in rows)
                    ExportRow(exporter, row);
                done = true;
            }
            finally
            {
                exporter.EndExport(!done);
            }
        }

        private static void ExportRow(IUltraGridExporter exporter, UltraGridRow row)
        {
            exporter.ProcessRow(row, new ProcessRowParams());
            foreach (UltraGridRow child in row.ChildRows())
                ExportRow(exporter, child);
        }

        #region Overridables

        protected virtual void OnCellDataError(CellDataErrorEventArgs e)
        {
        }

        protected virtual void OnBeforeEnterEditMode(CancelEventArgs e)
        {
        }

        protected virtual void OnBeforeCellUpdate(BeforeCellUpdateEventArgs e)
        {
        }

        protected virtual void OnAfterCellListCloseUp(CellEventArgs e)
        {
        }

        protected virtual void OnFilterRow(FilterRowEventArgs e)
        {
            if (null != FilterRow)
                FilterRow(this, e);
        }

        protected virtual void OnBeforeCustomRowFilterDialog(BeforeCustomRowFilterDialogEventArgs e)
        {
            if (null != BeforeCustomRowFilterDialog)
                BeforeCustomRowFilterDialog(this, e);
        }

        #endregion

        #region Binding and rows

        internal UltraGridBand Band0 => 0 < m_layout.Bands.Count ? m_layout.Bands[0] : null;

        internal DataGridViewRowCollection GridRows => base.Rows;

        private void Rebind()
        {
            Unbind();
            object source = m_dataSource;
            string member = m_dataMember;
            while (source is BindingSource)
            {
                BindingSource bindingSource = (BindingSource)source;
                bindingSource.DataSourceChanged += OnSourceChanged;
                bindingSource.DataMemberChanged += OnSourceChanged;
                m_sources.Add(bindingSource);
                member = string.IsNullOrEmpty(bindingSource.DataMember) ? member
                    : string.IsNullOrEmpty(member) ? bindingSource.DataMember : bindingSource.DataMember + "." + member;
                source = bindingSource.DataSource;
            }
            DataSet dataSet = source as DataSet;
            if (null != dataSet && string.IsNullOrEmpty(member) && 0 < dataSet.Tables.Count)
                member = null != Band0 && dataSet.Tables.Contains(Band0.Key) ? Band0.Key : dataSet.Tables[0].TableName;
            if (null != source && !(source is Type))
            {
                CurrencyManager manager = (CurrencyManager)m_bindingContext[source, member];
                m_list = manager.List;
                BuildBands(manager.GetItemProperties());
                if (m_list is IBindingList)
                    ((IBindingList)m_list).ListChanged += OnListChanged;
            }
            RefreshRows();
        }

        /// <summary>Stops listening to the bound sources.</summary>
        private void Unbind()
        {
            foreach (BindingSource old in m_sources)
            {
                old.DataSourceChanged -= OnSourceChanged;
                old.DataMemberChanged -= OnSourceChanged;
            }
            m_sources.Clear();
            IBindingList list = m_list as IBindingList;
            if (null != list)
                list.ListChanged -= OnListChanged;
            m_list = null;
        }

        private void OnSourceChanged(object sender, EventArgs e)
        {
            Rebind();
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (ListChangedType.ItemChanged == e.ListChangedType)
            {
                Invalidate();
            }
            else if (ListChangedType.PropertyDescriptorAdded <= e.ListChangedType && e.ListChangedType <= ListChangedType.PropertyDescriptorChanged)
            {
                Rebind();
            }
            else if ((0 < m_commitDepth || IsCurrentCellInEditMode) && IsHandleCreated)
            {
                // Refreshing would reset the rows under the edit: wait for it to end.
                if (!m_refreshPending)
                {
                    m_refreshPending = true;
                    BeginInvoke(new MethodInvoker(RefreshRows));
                }
            }
            else
            {
                RefreshRows();
            }
        }

        private static string ListName(IList list)
        {
            DataView view = list as DataView;
            if (null != view)
                return view.Table.TableName;
            ITypedList typed = list as ITypedList;
            return null != typed ? typed.GetListName(null) : list.GetType().Name;
        }

        private void BuildBands(PropertyDescriptorCollection properties)
        {
            string key = ListName(m_list);
            UltraGridBand band = Band0;
            if (null == band || !string.Equals(band.Key, key, StringComparison.OrdinalIgnoreCase))
                band = new UltraGridBand(key, -1);
            m_layout.Bands.Clear();
            m_layout.Bands.Add(band);
            AddBand(band, properties, new PropertyDescriptor[0]);

            EndEditSafe();
            m_rowList.SetColumns(this, band);
            RebuildGridColumns(band, false);
        }

        /// <summary>Sets a band's columns from the properties, keeping the settings of columns already there.</summary>
        private void AddBand(UltraGridBand band, PropertyDescriptorCollection properties, PropertyDescriptor[] path)
        {
            band.ClearRows();
            List<UltraGridColumn> old = new List<UltraGridColumn>(band.Columns);
            band.Columns.Clear();
            foreach (PropertyDescriptor property in properties)
            {
                UltraGridColumn column = old.Find(c => string.Equals(c.Key, property.Name, StringComparison.OrdinalIgnoreCase))
                    ?? new UltraGridColumn(property.Name);
                column.PropertyDescriptor = property;
                band.Columns.Add(column);
            }
            band.RenumberPositions();
            foreach (UltraGridColumn column in new List<UltraGridColumn>(band.Columns))
            {
                ITypedList typed = m_list as ITypedList;
                if (!column.IsChaptered || null == typed || 4 <= path.Length)
                    continue;
                column.Hidden = true;
                PropertyDescriptor[] childPath = path.Concat(new[] { column.PropertyDescriptor }).ToArray();
                UltraGridBand child = new UltraGridBand(column.Key, m_layout.Bands.Count - 1);
                child.ParentColumn = column;
                m_layout.Bands.Add(child);
                AddBand(child, typed.GetItemProperties(childPath), childPath);
            }
        }

        private DataGridViewColumn CreateGridColumn(UltraGridColumn column)
        {
            DataGridViewColumn gridColumn;
            if (ColumnStyle.URL == column.Style)
            {
                gridColumn = new DataGridViewLinkColumn();
            }
            else if (null != column.ValueList)
            {
                DataGridViewComboBoxColumn combo = new DataGridViewComboBoxColumn();
                combo.Items.AddRange(column.ValueList.ValueListItems.Select(item => (object)item.DisplayText).ToArray());
                gridColumn = combo;
            }
            else if (typeof(bool) == column.DataType || typeof(bool?) == column.DataType)
            {
                gridColumn = new DataGridViewCheckBoxColumn();
            }
            else
            {
                gridColumn = new DataGridViewTextBoxColumn();
            }
            gridColumn.Name = column.Key;
            gridColumn.DataPropertyName = column.Key;
            gridColumn.Tag = column;
            gridColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            column.GridColumn = gridColumn;
            ApplyColumn(column);
            return gridColumn;
        }

        private void ApplyColumn(UltraGridColumn column)
        {
            DataGridViewColumn gridColumn = column.GridColumn;
            bool wasSyncing = m_syncing;
            m_syncing = true;
            gridColumn.HeaderText = column.Header.Caption;
            gridColumn.Visible = !column.Hidden;
            gridColumn.Width = Math.Max(gridColumn.MinimumWidth, column.Width);
            // Check boxes change through cell.Value only (the grid's own click toggle is off).
            gridColumn.ReadOnly = Activation.NoEdit == column.CellActivation || gridColumn is DataGridViewCheckBoxColumn
                || column.PropertyDescriptor.IsReadOnly;
            gridColumn.DefaultCellStyle.Format = column.Format ?? string.Empty;
            gridColumn.HeaderCell.SortGlyphDirection = SortIndicator.Ascending == column.SortIndicator ? SortOrder.Ascending
                : SortIndicator.Descending == column.SortIndicator ? SortOrder.Descending : SortOrder.None;
            gridColumn.HeaderCell.Style.Padding = FilteringAllowed ? new Padding(0, 0, gridColumn.Width - FilterGlyphLeft(column, gridColumn.Width), 0) : Padding.Empty;
            m_syncing = wasSyncing;
        }

        internal void ColumnChanged(UltraGridColumn column, bool rebuild)
        {
            if (null == column.GridColumn || column.Band != Band0)
                return;
            if (rebuild)
                RebuildGridColumns(column.Band, true);
            else
                ApplyColumn(column);
        }

        internal void SyncDisplayIndexes(UltraGridBand band)
        {
            if (band != Band0)
                return;
            List<UltraGridColumn> order = band.OrderedColumns().Where(c => null != c.GridColumn).ToList();
            if (!order.Select((c, i) => c.GridColumn.DisplayIndex == i && c.GridColumn.Index == i).All(same => same))
                RebuildGridColumns(band, true);
        }

        /// <summary>
        /// Makes new WinForms columns for band 0 in visible-position order (Mono's DisplayIndex
        /// setter does not reorder reliably), keeping the active cell.
        /// </summary>
        private void RebuildGridColumns(UltraGridBand band, bool keepCurrent)
        {
            UltraGridCell current = keepCurrent ? ActiveCell : null;
            EndEditSafe();
            m_syncing = true;
            Columns.Clear();
            foreach (UltraGridColumn column in band.OrderedColumns())
            {
                column.GridColumn = null;
                if (null != column.PropertyDescriptor && !column.IsChaptered)
                    Columns.Add(CreateGridColumn(column));
            }
            m_syncing = false;
            if (null != current && null != current.Column.GridColumn)
                ActiveCell = current;
        }

        internal void SortChanged(UltraGridBand band)
        {
            if (band != Band0)
                return;
            foreach (UltraGridColumn column in band.Columns)
            {
                if (null != column.GridColumn)
                    ApplyColumn(column);
            }
            RefreshRows();
        }

        /// <summary>Sorts a band's items by its sorted columns (stable; DBNull first).</summary>
        internal List<object> SortItems(UltraGridBand band, IList list)
        {
            List<object> items = list.Cast<object>().ToList();
            List<UltraGridColumn> keys = band.SortedColumns.Where(c => null != c.PropertyDescriptor).ToList();
            if (0 == keys.Count)
                return items;
            return items.Select((item, index) => new KeyValuePair<int, object>(index, item)).OrderBy(p => p, Comparer<KeyValuePair<int, object>>.Create((a, b) =>
            {
                foreach (UltraGridColumn key in keys)
                {
                    int result = CompareValues(key.PropertyDescriptor.GetValue(a.Value), key.PropertyDescriptor.GetValue(b.Value));
                    if (0 != result)
                        return key.SortDescending ? -result : result;
                }
                return a.Key.CompareTo(b.Key);
            })).Select(p => p.Value).ToList();
        }

        private static int CompareValues(object a, object b)
        {
            bool nullA = null == a || a is DBNull;
            bool nullB = null == b || b is DBNull;
            if (nullA || nullB)
                return nullA == nullB ? 0 : nullA ? -1 : 1;
            if (a.GetType() == b.GetType() && a is IComparable)
                return ((IComparable)a).CompareTo(b);
            return string.Compare(Convert.ToString(a, CultureInfo.CurrentCulture), Convert.ToString(b, CultureInfo.CurrentCulture), StringComparison.CurrentCulture);
        }

        private static List<UltraGridColumn> GroupByColumns(UltraGridBand band)
        {
            if (ViewStyleBand.OutlookGroupBy != band.Layout.ViewStyleBand)
                return new List<UltraGridColumn>();
            return band.SortedColumns.Where(c => c.IsGroupByColumn).ToList();
        }

        /// <summary>Nests the rows under one group-by row per value of each group-by column in turn.</summary>
        private static List<UltraGridRow> GroupRows(UltraGridBand band, List<UltraGridRow> rows, List<UltraGridColumn> columns, int level, UltraGridRow parent)
        {
            if (level == columns.Count)
            {
                rows.ForEach(r => r.ParentRow = parent);
                return rows;
            }
            List<UltraGridRow> groups = new List<UltraGridRow>();
            Dictionary<object, UltraGridRow> byValue = new Dictionary<object, UltraGridRow>();
            foreach (UltraGridRow row in rows)
            {
                object value = row.Cells[columns[level]].Value ?? DBNull.Value;
                UltraGridRow group;
                if (!byValue.TryGetValue(value, out group))
                {
                    group = new UltraGridRow(band, null, true);
                    group.ParentRow = parent;
                    group.GroupRows = new List<UltraGridRow>();
                    byValue.Add(value, group);
                    groups.Add(group);
                }
                group.GroupRows.Add(row);
            }
            foreach (UltraGridRow group in groups)
                group.GroupRows = GroupRows(band, group.GroupRows, columns, level + 1, group);
            return groups;
        }

        /// <summary>Re-sorts and re-filters band 0 and shows the result, keeping the current cell.</summary>
        internal void RefreshRows()
        {
            m_refreshPending = false;
            ApplyOverride();
            UltraGridBand band = Band0;
            m_items = null != m_list && null != band ? SortItems(band, m_list) : new List<object>();
            bool filtering = null != band && (FilteringAllowed || band.Columns.Any(c => null != c.Filter));
            List<object> shown = new List<object>();
            foreach (object item in m_items)
            {
                bool filteredOut = filtering && IsFilteredOut(band.RowFor(item));
                if (filtering)
                    OnFilterRow(new FilterRowEventArgs(band.RowFor(item), filteredOut));
                if (!filteredOut)
                    shown.Add(item);
            }

            object current = null != CurrentCell && CurrentCell.RowIndex < m_rowList.Count ? m_rowList[CurrentCell.RowIndex] : null;
            int currentColumn = null != CurrentCell ? CurrentCell.ColumnIndex : -1;
            EndEditSafe();
            m_shownIndex.Clear();
            m_groupStarts.Clear();
            List<UltraGridColumn> groupBy = null != band ? GroupByColumns(band) : new List<UltraGridColumn>();
            for (int i = 0; i < shown.Count; i++)
            {
                m_shownIndex[RowKey(shown[i])] = i;
                if (0 < groupBy.Count && (0 == i || groupBy.Any(c => 0 != CompareValues(c.PropertyDescriptor.GetValue(shown[i]), c.PropertyDescriptor.GetValue(shown[i - 1])))))
                    m_groupStarts.Add(i);
            }
            m_rowList.Fill(shown);
            int index;
            if (null != current && 0 <= currentColumn && m_shownIndex.TryGetValue(RowKey(current), out index) && Columns[currentColumn].Visible)
                CurrentCell = GridRows[index].Cells[currentColumn];
            Invalidate();
        }

        private static object RowKey(object item)
        {
            DataRowView view = item as DataRowView;
            return null != view ? view.Row : item;
        }

        private void EndEditSafe()
        {
            if (IsCurrentCellInEditMode)
                EndEdit();
        }

        internal int ShownIndexOf(UltraGridRow row)
        {
            int index;
            if (row.IsGroupByRow || row.Band != Band0 || null == row.ListObject || !m_shownIndex.TryGetValue(RowKey(row.ListObject), out index))
                return -1;
            return index;
        }

        internal UltraGridRow RowAt(int rowIndex) => 0 <= rowIndex && rowIndex < m_rowList.Count ? Band0.RowFor(m_rowList[rowIndex]) : null;

        internal UltraGridColumn ColumnOf(int columnIndex) => 0 <= columnIndex && columnIndex < Columns.Count ? Columns[columnIndex].Tag as UltraGridColumn : null;

        internal UltraGridCell CellAt(int rowIndex, int columnIndex)
        {
            UltraGridRow row = RowAt(rowIndex);
            UltraGridColumn column = ColumnOf(columnIndex);
            return null != row && null != column ? row.Cells[column] : null;
        }

        internal DataGridViewCell GridCellOf(UltraGridCell cell)
        {
            int index = ShownIndexOf(cell.Row);
            if (0 > index || null == cell.Column.GridColumn || cell.Column.GridColumn.DataGridView != this)
                return null;
            return GridRows[index].Cells[cell.Column.GridColumn.Index];
        }

        /// <summary>Stores a cell value unless OnBeforeCellUpdate cancels.</summary>
        internal bool CommitValue(UltraGridCell cell, object value)
        {
            m_commitDepth++;
            try
            {
                BeforeCellUpdateEventArgs e = new BeforeCellUpdateEventArgs(cell, value);
                OnBeforeCellUpdate(e);
                if (!e.Cancel)
                    cell.Column.PropertyDescriptor.SetValue(cell.Row.ListObject, value ?? DBNull.Value);
                return !e.Cancel;
            }
            finally
            {
                m_commitDepth--;
                Invalidate();
            }
        }

        internal static string FormatValue(UltraGridColumn column, object value)
        {
            if (null == value || value is DBNull)
                return string.Empty;
            if (null != column.ValueList)
            {
                foreach (ValueListItem item in column.ValueList.ValueListItems)
                {
                    if (Equals(item.DataValue, value))
                        return item.DisplayText;
                }
            }
            IFormattable formattable = value as IFormattable;
            if (null != formattable && !string.IsNullOrEmpty(column.Format))
                return formattable.ToString(column.Format, CultureInfo.CurrentCulture);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        #endregion

        #region Filtering

        /// <summary>Where the filter glyph starts in a header: at the right, left of any sort glyph.</summary>
        private static int FilterGlyphLeft(UltraGridColumn column, int width) => width - FilterGlyphWidth - (SortIndicator.None == column.SortIndicator ? 0 : FilterGlyphWidth);

        private bool FilteringAllowed => DefaultableBoolean.True == m_layout.Override.AllowRowFiltering;

        internal bool IsFilteredOut(UltraGridRow row)
        {
            if (row.Band != Band0 || null == row.ListObject)
                return false;
            foreach (UltraGridColumn column in row.Band.Columns)
            {
                if (null != column.Filter && !column.Filter.Matches(row.Cells[column]))
                    return true;
            }
            return false;
        }

        private void ShowFilterMenu(UltraGridColumn column, Rectangle header)
        {
            ResourceCustomizer strings = Resources.Customizer;
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add(strings.Get("FilterAll", "(All)"), null, delegate { SetFilter(column, null); });
            menu.Items.Add(strings.Get("FilterCustom", "(Custom)"), null, delegate { ShowCustomFilterDialog(column); });
            menu.Items.Add(new ToolStripSeparator());
            // At most 200 values are listed; (Custom) reaches the others.
            foreach (string text in m_items.Select(item => FormatValue(column, column.PropertyDescriptor.GetValue(item))).Distinct().OrderBy(t => t).Take(200))
            {
                string value = text;
                menu.Items.Add(0 == value.Length ? strings.Get("FilterBlanks", "(Blanks)") : value, null,
                    delegate { SetFilter(column, new RowFilterCondition(FilterOperator.Equal, value)); });
            }
            menu.Closed += delegate { BeginInvoke(new MethodInvoker(menu.Dispose)); };
            menu.Show(this, new Point(header.Left, header.Bottom));
        }

        private void ShowCustomFilterDialog(UltraGridColumn column)
        {
            using (CustomRowFiltersDialog dialog = new CustomRowFiltersDialog(column.Header.Caption, column.Filter))
            {
                BeforeCustomRowFilterDialogEventArgs e = new BeforeCustomRowFilterDialogEventArgs(dialog);
                OnBeforeCustomRowFilterDialog(e);
                if (!e.Cancel && DialogResult.OK == dialog.ShowDialog(FindForm()))
                    SetFilter(column, dialog.Condition);
            }
        }

        /// <summary>Sets (or with null clears) a column's filter and re-filters.</summary>
        internal void SetFilter(UltraGridColumn column, RowFilterCondition condition)
        {
            column.Filter = condition;
            RefreshRows();
        }

        #endregion

        #region Settings, editing, keys and mouse

        private void ApplyOverride()
        {
            UltraGridOverride settings = m_layout.Override;
            MultiSelect = SelectType.Single != settings.SelectTypeCell && 1 != settings.MaxSelectedRows;
            AllowUserToDeleteRows = DefaultableBoolean.True == settings.AllowDelete;
            AllowUserToOrderColumns = AllowColMoving.WithinBand == settings.AllowColMoving;
            RowHeadersVisible = DefaultableBoolean.False != settings.RowSelectors;
            ColumnHeadersDefaultCellStyle.WrapMode = DefaultableBoolean.True == settings.WrapHeaderText ? DataGridViewTriState.True : DataGridViewTriState.False;
            // Left and right only: Mono draws no text in cells with top or bottom padding.
            if (0 <= settings.CellPadding)
                DefaultCellStyle.Padding = new Padding(settings.CellPadding, 0, settings.CellPadding, 0);
            if (0 < settings.DefaultRowHeight)
                RowTemplate.Height = settings.DefaultRowHeight;
            if (0 < settings.MinRowHeight)
                RowTemplate.MinimumHeight = Math.Min(settings.MinRowHeight, RowTemplate.Height);
            if (null != Band0)
            {
                foreach (UltraGridColumn column in Band0.Columns)
                {
                    if (null != column.GridColumn)
                        ApplyColumn(column);
                }
            }
        }

        private bool EnterEditMode(bool dropDown)
        {
            UltraGridCell cell = ActiveCell;
            if (null == cell || IsCurrentCellInEditMode || !cell.CanEnterEditMode)
                return false;
            CancelEventArgs e = new CancelEventArgs();
            OnBeforeEnterEditMode(e);
            if (e.Cancel)
                return false;
            bool focused = ContainsFocus;
            m_entering = true;
            try
            {
                BeginEdit(true);
            }
            finally
            {
                m_entering = false;
            }
            // Mono's grid hands keys (Enter too) to its editor only while it has the focus itself.
            if (focused && !Focused)
                Focus();
            ComboBox combo = EditingControl as ComboBox;
            if (dropDown && null != combo)
                combo.DroppedDown = true;
            return IsCurrentCellInEditMode;
        }

        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            if (!m_entering)
            {
                CancelEventArgs args = new CancelEventArgs();
                OnBeforeEnterEditMode(args);
                e.Cancel = args.Cancel;
            }
            base.OnCellBeginEdit(e);
        }

        protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
        {
            base.OnEditingControlShowing(e);
            ComboBox combo = e.Control as ComboBox;
            if (null != combo)
            {
                combo.DropDownClosed -= OnEditorListClosed;
                combo.DropDownClosed += OnEditorListClosed;
                combo.SelectionChangeCommitted -= OnEditorChanged;
                combo.SelectionChangeCommitted += OnEditorChanged;
            }
        }

        /// <summary>Marks the edit changed: Mono misses text set by code and picks in a drop-down, and then stores nothing.</summary>
        private void OnEditorChanged(object sender, EventArgs e)
        {
            IDataGridViewEditingControl editor = EditingControl as IDataGridViewEditingControl;
            if (null != editor)
            {
                editor.EditingControlValueChanged = true;
                NotifyCurrentCellDirty(true);
            }
        }

        private void OnEditorListClosed(object sender, EventArgs e)
        {
            BeginInvoke(new MethodInvoker(delegate
            {
                if (null != ActiveCell)
                    OnAfterCellListCloseUp(new CellEventArgs(ActiveCell));
            }));
        }

        protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
        {
            base.OnDataError(false, e);
            e.ThrowException = false;
            if (0 == (e.Context & (DataGridViewDataErrorContexts.Commit | DataGridViewDataErrorContexts.Parsing)) || !IsCurrentCellInEditMode)
                return;
            CellDataErrorEventArgs args = new CellDataErrorEventArgs(e.Exception);
            OnCellDataError(args);
            if (args.RaiseErrorEvent)
                MessageBox.Show(this, null != e.Exception ? e.Exception.Message : string.Empty, Resources.Customizer.Get("DataErrorCaption", "Data Error"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            if (args.RestoreOriginalValue)
                CancelEdit();
            e.Cancel = !args.RestoreOriginalValue;
        }

        protected override bool ProcessKeyEventArgs(ref Message m)
        {
            m_keyDone = false;
            return base.ProcessKeyEventArgs(ref m);
        }

        /// <summary>Mono passes the editor's keys through here, so key mappings work while editing.</summary>
        protected override bool ProcessKeyPreview(ref Message m)
        {
            if (WM_KEYDOWN == m.Msg && ProcessMappedKey((Keys)m.WParam.ToInt32() | ModifierKeys))
            {
                m_keyDone = true;
                return true;
            }
            return base.ProcessKeyPreview(ref m);
        }

        protected override bool ProcessDataGridViewKey(KeyEventArgs e) => m_keyDone || ProcessMappedKey(e.KeyData) || base.ProcessDataGridViewKey(e);

        /// <summary>Runs the first key mapping that matches the key and the grid state.</summary>
        private bool ProcessMappedKey(Keys keyData)
        {
            UltraGridState state = CurrentState;
            foreach (GridKeyActionMapping mapping in m_keyActionMappings)
            {
                if (mapping.Matches(keyData, state))
                {
                    PerformAction(mapping.ActionCode);
                    return true;
                }
            }
            return false;
        }

        protected override void OnCellClick(DataGridViewCellEventArgs e)
        {
            base.OnCellClick(e);
            if (0 <= e.RowIndex && CellClickAction.EditAndSelectText == m_layout.Override.CellClickAction)
                PerformAction(UltraGridAction.EnterEditMode);
        }

        protected override void OnCellContentClick(DataGridViewCellEventArgs e)
        {
            base.OnCellContentClick(e);
            UltraGridCell cell = CellAt(e.RowIndex, e.ColumnIndex);
            Infragistics.Win.FormattedLinkLabel.FormattedLinkEditor editor = null != cell ? cell.Column.Editor as Infragistics.Win.FormattedLinkLabel.FormattedLinkEditor : null;
            if (null != editor)
                editor.OnLinkClicked(new Infragistics.Win.FormattedLinkLabel.LinkClickedEventArgs(cell, cell.Text));
        }

        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnColumnHeaderMouseClick(e);
            UltraGridColumn column = ColumnOf(e.ColumnIndex);
            if (MouseButtons.Left != e.Button || null == column)
                return;
            Rectangle header = GetCellDisplayRectangle(e.ColumnIndex, -1, false);
            int glyph = FilterGlyphLeft(column, header.Width);
            if (FilteringAllowed && e.X >= glyph && e.X < glyph + FilterGlyphWidth)
            {
                ShowFilterMenu(column, header);
                return;
            }
            // A click sorts by this column alone; with SortMulti, Ctrl+click adds it to the sort.
            if (HeaderClickAction.SortMulti != m_layout.Override.HeaderClickAction || Keys.Control != (ModifierKeys & Keys.Control))
                column.Band.SortedColumns.KeepOnly(column);
            column.SortIndicator = SortIndicator.Ascending == column.SortIndicator ? SortIndicator.Descending : SortIndicator.Ascending;
        }

        protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            UltraGridColumn column = e.Column.Tag as UltraGridColumn;
            if (!m_syncing && null != column)
                column.Width = e.Column.Width;
        }

        protected override void OnColumnDisplayIndexChanged(DataGridViewColumnEventArgs e)
        {
            base.OnColumnDisplayIndexChanged(e);
            if (m_syncing || null == Band0)
                return;
            // A column dragged by the user: positions follow the shown order, unshown columns last.
            foreach (UltraGridColumn column in Band0.Columns)
                column.Position = null != column.GridColumn ? column.GridColumn.DisplayIndex : int.MaxValue;
            Band0.RenumberPositions();
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            UIElement element = null;
            if (0 > e.RowIndex && null != ColumnOf(e.ColumnIndex))
                element = new HeaderUIElement(null, e.CellBounds, ColumnOf(e.ColumnIndex).Header);
            else if (0 <= e.RowIndex && 0 <= e.ColumnIndex && null != CellAt(e.RowIndex, e.ColumnIndex))
                element = new CellUIElement(null, e.CellBounds, CellAt(e.RowIndex, e.ColumnIndex));
            else if (0 <= e.RowIndex && null != RowAt(e.RowIndex))
                element = new RowSelectorUIElement(null, e.CellBounds, RowAt(e.RowIndex));
            if (null != DrawFilter && null != element)
            {
                UIElementDrawParams drawParams = new UIElementDrawParams(element, e.Graphics);
                DrawPhase phases = DrawFilter.GetPhasesToFilter(ref drawParams);
                if (DrawPhase.None != phases && DrawFilter.DrawElement(phases, ref drawParams))
                {
                    e.Handled = true;
                    return;
                }
            }
            if (element is HeaderUIElement && FilteringAllowed)
            {
                e.Paint(e.ClipBounds, DataGridViewPaintParts.All);
                int x = e.CellBounds.Left + FilterGlyphLeft(ColumnOf(e.ColumnIndex), e.CellBounds.Width) + 2;
                int y = e.CellBounds.Top + (e.CellBounds.Height - 6) / 2;
                Point[] glyph = { new Point(x, y), new Point(x + 9, y), new Point(x + 4, y + 5) };
                if (null != ColumnOf(e.ColumnIndex).Filter)
                    e.Graphics.FillPolygon(Brushes.Black, glyph);
                else
                    e.Graphics.DrawPolygon(Pens.Gray, glyph);
                e.Handled = true;
            }
        }

        protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
        {
            base.OnRowPostPaint(e);
            // Group-by rows are not drawn; a line marks where each group starts.
            if (m_groupStarts.Contains(e.RowIndex))
                e.Graphics.DrawLine(SystemPens.ControlDarkDark, e.RowBounds.Left, e.RowBounds.Top, e.RowBounds.Right, e.RowBounds.Top);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (0 == m_updateLevel)
                base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Unbind();
                m_tooltip.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
