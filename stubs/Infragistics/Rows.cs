// Stands in for the Infragistics grid library: rows, cells, selection, the grid's UI elements
// and the row list the WinForms grid is bound to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// A row: a list item of a band, or a group-by row holding the rows that share a value.
    /// </summary>
    public class UltraGridRow
    {
        internal UltraGridRow(UltraGridBand band, object listObject, bool isGroupByRow)
        {
            Band = band;
            ListObject = listObject;
            IsGroupByRow = isGroupByRow;
            Cells = new CellsCollection(this);
        }

        public UltraGridBand Band { get; private set; }
        public UltraGridRow ParentRow { get; internal set; }
        public object ListObject { get; internal set; }
        public bool IsGroupByRow { get; private set; }
        public CellsCollection Cells { get; private set; }

        /// <summary>The rows of a group-by row.</summary>
        internal List<UltraGridRow> GroupRows { get; set; }

        /// <summary>True when the band's row filters hide the row (a group-by row: all its rows).</summary>
        public bool IsFilteredOut
        {
            get
            {
                if (IsGroupByRow)
                    return GroupRows.TrueForAll(r => r.IsFilteredOut);
                return null != Band.Grid && Band.Grid.IsFilteredOut(this);
            }
        }

        /// <summary>Place among the rows shown; -1 when not shown.</summary>
        public int VisibleIndex => null != Band.Grid ? Band.Grid.ShownIndexOf(this) : -1;

        public bool Selected
        {
            get { return 0 <= VisibleIndex && Band.Grid.GridRows[VisibleIndex].Selected; }
            set
            {
                if (0 <= VisibleIndex)
                    Band.Grid.GridRows[VisibleIndex].Selected = value;
            }
        }

        /// <summary>The rows below this one in the row walk.</summary>
        internal IEnumerable<UltraGridRow> ChildRows()
        {
            if (IsGroupByRow)
                return GroupRows;
            List<UltraGridRow> children = new List<UltraGridRow>();
            foreach (UltraGridBand band in Band.Layout.Bands)
            {
                if (null == band.ParentColumn || band.ParentColumn.Band != Band)
                    continue;
                IList list = band.ParentColumn.PropertyDescriptor.GetValue(ListObject) as IList;
                if (null == list)
                    continue;
                foreach (object item in Band.Grid.SortItems(band, list))
                {
                    UltraGridRow child = band.RowFor(item);
                    child.ParentRow = this;
                    children.Add(child);
                }
            }
            return children;
        }
    }

    /// <summary>The cells of a row, by column.</summary>
    public class CellsCollection
    {
        private readonly UltraGridRow m_row;

        internal CellsCollection(UltraGridRow row)
        {
            m_row = row;
        }

        public UltraGridCell this[UltraGridColumn column] => new UltraGridCell(m_row, column);

        public UltraGridCell this[string key] => new UltraGridCell(m_row, m_row.Band.Columns[key]);
    }

    /// <summary>A cell: the value of a column's property on a row's list item.</summary>
    public class UltraGridCell
    {
        internal UltraGridCell(UltraGridRow row, UltraGridColumn column)
        {
            Row = row;
            Column = column;
        }

        public UltraGridRow Row { get; private set; }
        public UltraGridColumn Column { get; private set; }

        public UltraGridBand Band => Column.Band;

        private UltraGrid Grid => Column.Band.Grid;

        /// <summary>The stored value; setting it raises BeforeCellUpdate first.</summary>
        public object Value
        {
            get
            {
                if (null == Row.ListObject || null == Column.PropertyDescriptor)
                    return null;
                return Column.PropertyDescriptor.GetValue(Row.ListObject);
            }
            set { Grid.CommitValue(this, value); }
        }

        public string Text => UltraGrid.FormatValue(Column, Value);

        public void SetValue(object value, bool storeInUndoStack)
        {
            Value = value;
        }

        public void Refresh()
        {
            DataGridViewCell cell = Grid.GridCellOf(this);
            if (null != cell)
                Grid.InvalidateCell(cell);
        }

        public bool IsInEditMode => Grid.IsCurrentCellInEditMode && Grid.GridCellOf(this) == Grid.CurrentCell;

        public bool CanEnterEditMode
        {
            get
            {
                return Activation.AllowEdit == Column.CellActivation && !Column.IsChaptered && null != Row.ListObject
                    && null != Column.PropertyDescriptor && !Column.PropertyDescriptor.IsReadOnly;
            }
        }

        public EmbeddableEditorBase EditorResolved => Column.Editor;

        public bool Selected
        {
            get { return null != Grid.GridCellOf(this) && Grid.GridCellOf(this).Selected; }
            set
            {
                if (null != Grid.GridCellOf(this))
                    Grid.GridCellOf(this).Selected = value;
            }
        }
    }

    /// <summary>Rows at one level of the row walk.</summary>
    public class RowsCollection : ReadOnlyCollection<UltraGridRow>
    {
        internal RowsCollection(IList<UltraGridRow> rows)
            : base(rows)
        {
        }

        /// <summary>Data rows not filtered out, counted through group-by rows.</summary>
        public int VisibleRowCount
        {
            get
            {
                int count = 0;
                foreach (UltraGridRow row in this)
                {
                    if (row.IsGroupByRow)
                        count += new RowsCollection(row.GroupRows).VisibleRowCount;
                    else if (!row.IsFilteredOut)
                        count++;
                }
                return count;
            }
        }

        /// <summary>
        /// Nothing to do: the stand-in shows the data rows flat and walks every level when
        /// exporting, so rows have no collapsed state.
        /// </summary>
        public void ExpandAll(bool recursive)
        {
        }

        /// <summary>Nothing to do (see ExpandAll).</summary>
        public void CollapseAll(bool recursive)
        {
        }
    }

    /// <summary>
    /// What is selected now. Cells of wholly selected rows count as selected rows only; whole
    /// columns are never selected (a header click sorts).
    /// </summary>
    public class Selected
    {
        private readonly UltraGrid m_grid;

        internal Selected(UltraGrid grid)
        {
            m_grid = grid;
        }

        public ReadOnlyCollection<UltraGridCell> Cells
        {
            get
            {
                List<DataGridViewCell> cells = new List<DataGridViewCell>();
                foreach (DataGridViewCell cell in m_grid.SelectedCells)
                {
                    if (!cell.OwningRow.Selected)
                        cells.Add(cell);
                }
                cells.Sort((a, b) => a.RowIndex != b.RowIndex ? a.RowIndex.CompareTo(b.RowIndex) : a.OwningColumn.DisplayIndex.CompareTo(b.OwningColumn.DisplayIndex));
                return new ReadOnlyCollection<UltraGridCell>(cells.ConvertAll(c => m_grid.CellAt(c.RowIndex, c.ColumnIndex)));
            }
        }

        public ReadOnlyCollection<UltraGridRow> Rows
        {
            get
            {
                List<int> indexes = new List<int>();
                foreach (DataGridViewRow row in m_grid.SelectedRows)
                    indexes.Add(row.Index);
                indexes.Sort();
                return new ReadOnlyCollection<UltraGridRow>(indexes.ConvertAll(i => m_grid.RowAt(i)));
            }
        }

        public ReadOnlyCollection<UltraGridColumn> Columns => new ReadOnlyCollection<UltraGridColumn>(new List<UltraGridColumn>());
    }

    /// <summary>The grid's whole area; hit tests find cells, check boxes, headers and row selectors.</summary>
    public class GridUIElement : UIElement
    {
        private readonly UltraGrid m_grid;

        internal GridUIElement(UltraGrid grid)
            : base(null, grid.ClientRectangle, grid)
        {
            m_grid = grid;
        }

        public override UIElement ElementFromPoint(Point point)
        {
            if (!Rect.Contains(point))
                return null;
            DataGridView.HitTestInfo hit = m_grid.HitTest(point.X, point.Y);
            if (DataGridViewHitTestType.Cell == hit.Type && null != m_grid.ColumnOf(hit.ColumnIndex))
            {
                Rectangle rect = m_grid.GetCellDisplayRectangle(hit.ColumnIndex, hit.RowIndex, false);
                CellUIElement cell = new CellUIElement(this, rect, m_grid.CellAt(hit.RowIndex, hit.ColumnIndex));
                if (m_grid.Columns[hit.ColumnIndex] is DataGridViewCheckBoxColumn)
                {
                    Rectangle check = new Rectangle(rect.X + (rect.Width - 14) / 2, rect.Y + (rect.Height - 14) / 2, 14, 14);
                    if (check.Contains(point))
                        return new CheckIndicatorUIElement(cell, check);
                }
                return cell;
            }
            if (DataGridViewHitTestType.ColumnHeader == hit.Type && null != m_grid.ColumnOf(hit.ColumnIndex))
            {
                Rectangle rect = m_grid.GetCellDisplayRectangle(hit.ColumnIndex, -1, false);
                return new HeaderUIElement(this, rect, m_grid.ColumnOf(hit.ColumnIndex).Header);
            }
            if (DataGridViewHitTestType.RowHeader == hit.Type)
            {
                Rectangle rect = m_grid.GetCellDisplayRectangle(-1, hit.RowIndex, false);
                return new RowSelectorUIElement(this, rect, m_grid.RowAt(hit.RowIndex));
            }
            return this;
        }
    }

    /// <summary>The area of a cell.</summary>
    public class CellUIElement : UIElement
    {
        internal CellUIElement(UIElement parent, Rectangle rect, UltraGridCell cell)
            : base(parent, rect, cell, cell.Row, cell.Column)
        {
            Cell = cell;
        }

        public UltraGridCell Cell { get; private set; }
    }

    /// <summary>The area of a column header.</summary>
    public class HeaderUIElement : UIElement
    {
        internal HeaderUIElement(UIElement parent, Rectangle rect, HeaderBase header)
            : base(parent, rect, header)
        {
            Header = header;
        }

        public HeaderBase Header { get; private set; }
    }

    /// <summary>The row selector (row header) area of a row.</summary>
    public class RowSelectorUIElement : UIElement
    {
        internal RowSelectorUIElement(UIElement parent, Rectangle rect, UltraGridRow row)
            : base(parent, rect, row)
        {
            Row = row;
        }

        public UltraGridRow Row { get; private set; }
    }

    /// <summary>
    /// The rows the WinForms grid shows: band 0's items, sorted, without filtered-out ones. Its
    /// properties store values through the grid, so every edit raises BeforeCellUpdate.
    /// </summary>
    internal sealed class GridRowList : BindingList<object>, ITypedList
    {
        private PropertyDescriptorCollection m_properties = new PropertyDescriptorCollection(null);
        private string m_name = string.Empty;

        internal GridRowList()
        {
            AllowNew = false;
            AllowRemove = false;
        }

        internal void SetColumns(UltraGrid grid, UltraGridBand band)
        {
            List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
            if (null != band)
            {
                foreach (UltraGridColumn column in band.Columns)
                {
                    if (null != column.PropertyDescriptor && !column.IsChaptered)
                        properties.Add(new GridPropertyDescriptor(grid, column));
                }
            }
            m_properties = new PropertyDescriptorCollection(properties.ToArray());
            m_name = null != band ? band.Key : string.Empty;
        }

        internal void Fill(IEnumerable<object> items)
        {
            RaiseListChangedEvents = false;
            Clear();
            foreach (object item in items)
                Add(item);
            RaiseListChangedEvents = true;
            ResetBindings();
        }

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors) => m_properties;

        public string GetListName(PropertyDescriptor[] listAccessors) => m_name;
    }

    /// <summary>
    /// A column's property as the WinForms grid sees it: values are stored through the grid, and
    /// a value-list column deals in item texts (Mono's drop-down cells do not map values).
    /// </summary>
    internal sealed class GridPropertyDescriptor : PropertyDescriptor
    {
        private readonly UltraGrid m_grid;
        private readonly UltraGridColumn m_column;

        internal GridPropertyDescriptor(UltraGrid grid, UltraGridColumn column)
            : base(column.Key, null)
        {
            m_grid = grid;
            m_column = column;
        }

        public override Type ComponentType => m_column.PropertyDescriptor.ComponentType;

        public override bool IsReadOnly => m_column.PropertyDescriptor.IsReadOnly;

        /// <summary>A value-list column shows and takes the item texts.</summary>
        public override Type PropertyType => null != m_column.ValueList ? typeof(string) : m_column.PropertyDescriptor.PropertyType;

        public override TypeConverter Converter => TypeDescriptor.GetConverter(PropertyType);

        public override object GetValue(object component)
        {
            object value = m_column.PropertyDescriptor.GetValue(component);
            return null != m_column.ValueList ? UltraGrid.FormatValue(m_column, value) : value;
        }

        public override void SetValue(object component, object value)
        {
            if (null != m_column.ValueList)
            {
                foreach (ValueListItem item in m_column.ValueList.ValueListItems)
                {
                    if (Equals(item.DisplayText, value))
                        value = item.DataValue;
                }
            }
            m_grid.CommitValue(new UltraGridCell(m_column.Band.RowFor(component), m_column), value);
        }

        public override bool CanResetValue(object component) => false;

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component) => false;
    }
}
