// Stands in for the Infragistics grid library: the grid layout object model (layout, override
// settings, bands, columns, headers, sorted columns, groups).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>The grid's layout: bands, default settings and view style.</summary>
    public class UltraGridLayout
    {
        private ViewStyleBand m_viewStyleBand;

        internal UltraGridLayout(UltraGrid grid)
        {
            Grid = grid;
            Bands = new BandsCollection(this);
            Override = new UltraGridOverride();
            GroupByBox = new GroupByBox();
        }

        public UltraGrid Grid { get; private set; }

        public BandsCollection Bands { get; private set; }

        /// <summary>Designer code adds its bands here before the data is bound.</summary>
        public BandsCollection BandsSerializer => Bands;

        public UltraGridOverride Override { get; private set; }

        public GroupByBox GroupByBox { get; private set; }

        public ViewStyle ViewStyle { get; set; }

        /// <summary>OutlookGroupBy makes the band's group-by sorted columns build group-by rows.</summary>
        public ViewStyleBand ViewStyleBand
        {
            get { return m_viewStyleBand; }
            set
            {
                m_viewStyleBand = value;
                Grid.RefreshRows();
            }
        }

        public ScrollBounds ScrollBounds { get; set; }

        public ScrollStyle ScrollStyle { get; set; }

        public TabNavigation TabNavigation { get; set; }

        /// <summary>The grid's whole area, for hit tests.</summary>
        public UIElement UIElement => new GridUIElement(Grid);
    }

    /// <summary>The box users drag columns into to group (never shown by the stand-in).</summary>
    public class GroupByBox
    {
        public bool Hidden { get; set; }
    }

    /// <summary>
    /// Default behaviour of all bands. Settings with a WinForms counterpart are applied when data
    /// is bound or the rows are refreshed; the others are kept.
    /// </summary>
    public class UltraGridOverride
    {
        internal UltraGridOverride()
        {
            CellAppearance = new Appearance();
            HeaderAppearance = new Appearance();
            CellPadding = -1;
        }

        public CellClickAction CellClickAction { get; set; }
        public HeaderClickAction HeaderClickAction { get; set; }
        public Appearance CellAppearance { get; set; }
        public Appearance HeaderAppearance { get; set; }
        public ColumnSizingArea ColumnSizingArea { get; set; }
        public HeaderStyle HeaderStyle { get; set; }
        public AllowAddNew AllowAddNew { get; set; }
        public SummaryDisplayAreas SummaryDisplayArea { get; set; }
        public SelectType SelectTypeCell { get; set; }
        public AllowColMoving AllowColMoving { get; set; }
        public DefaultableBoolean AllowDelete { get; set; }
        public DefaultableBoolean WrapHeaderText { get; set; }
        public AllowColSizing AllowColSizing { get; set; }
        public int MinRowHeight { get; set; }
        public int DefaultRowHeight { get; set; }
        public int MaxSelectedRows { get; set; }
        public DefaultableBoolean RowSelectors { get; set; }

        /// <summary>Pixels left and right of cell text; negative keeps the default.</summary>
        public int CellPadding { get; set; }

        /// <summary>True shows a filter drop-down in each column header.</summary>
        public DefaultableBoolean AllowRowFiltering { get; set; }
    }

    /// <summary>The bands of a layout: band 0 is the bound list, the others its child relations.</summary>
    public class BandsCollection : ReadOnlyCollection<UltraGridBand>
    {
        private readonly UltraGridLayout m_layout;

        internal BandsCollection(UltraGridLayout layout)
            : base(new List<UltraGridBand>())
        {
            m_layout = layout;
        }

        public UltraGridBand this[string key]
        {
            get
            {
                UltraGridBand band = Find(key);
                if (null == band)
                    throw new ArgumentException("No band with key " + key, "key");
                return band;
            }
        }

        public bool Exists(string key) => null != Find(key);

        public void Add(UltraGridBand band)
        {
            band.Layout = m_layout;
            Items.Add(band);
        }

        internal void Clear()
        {
            Items.Clear();
        }

        private UltraGridBand Find(string key) => this.FirstOrDefault(b => string.Equals(b.Key, key, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>A level of the data: band 0 is the bound list; a child band is a relation of its parent.</summary>
    public class UltraGridBand
    {
        private readonly Dictionary<object, UltraGridRow> m_rows = new Dictionary<object, UltraGridRow>();

        public UltraGridBand(string key, int parentIndex)
        {
            Key = key;
            Columns = new ColumnsCollection(this);
            SortedColumns = new SortedColumnsCollection(this);
            Groups = new GroupsCollection();
            Header = new BandHeader(this);
            GroupHeadersVisible = true;
        }

        public string Key { get; private set; }
        public UltraGridLayout Layout { get; internal set; }
        public ColumnsCollection Columns { get; private set; }
        public SortedColumnsCollection SortedColumns { get; private set; }
        public GroupsCollection Groups { get; private set; }
        public BandHeader Header { get; private set; }
        public bool Hidden { get; set; }
        public bool HeaderVisible { get; set; }
        public bool GroupHeadersVisible { get; set; }

        /// <summary>The chaptered column of the parent band this band hangs from (null for band 0).</summary>
        internal UltraGridColumn ParentColumn { get; set; }

        internal UltraGrid Grid => null != Layout ? Layout.Grid : null;

        /// <summary>The first column shown, by visible position; the arguments are not used.</summary>
        public UltraGridColumn GetFirstVisibleCol(object colScrollRegion, bool includeNonActivateable)
        {
            List<UltraGridColumn> visible = VisibleColumns();
            return 0 < visible.Count ? visible[0] : null;
        }

        /// <summary>Columns ordered by visible position (ties by index).</summary>
        internal List<UltraGridColumn> OrderedColumns() => Columns.OrderBy(c => c.Position).ThenBy(c => c.Index).ToList();

        internal List<UltraGridColumn> VisibleColumns() => OrderedColumns().FindAll(c => !c.Hidden && !c.IsChaptered);

        internal void RenumberPositions()
        {
            List<UltraGridColumn> ordered = OrderedColumns();
            for (int i = 0; i < ordered.Count; i++)
                ordered[i].Position = i;
        }

        /// <summary>The one row object of a list item in this band.</summary>
        internal UltraGridRow RowFor(object item)
        {
            DataRowView view = item as DataRowView;
            object key = null != view ? view.Row : item;
            UltraGridRow row;
            if (!m_rows.TryGetValue(key, out row))
            {
                row = new UltraGridRow(this, item, false);
                m_rows.Add(key, row);
            }
            row.ListObject = item;
            return row;
        }

        internal void ClearRows()
        {
            m_rows.Clear();
        }
    }

    /// <summary>The columns of a band, by key or index.</summary>
    public class ColumnsCollection : ReadOnlyCollection<UltraGridColumn>
    {
        private readonly UltraGridBand m_band;

        internal ColumnsCollection(UltraGridBand band)
            : base(new List<UltraGridColumn>())
        {
            m_band = band;
        }

        public UltraGridColumn this[string key]
        {
            get
            {
                UltraGridColumn column = Find(key);
                if (null == column)
                    throw new ArgumentException("No column with key " + key, "key");
                return column;
            }
        }

        public bool Exists(string key) => null != Find(key);

        public void AddRange(object[] columns)
        {
            foreach (UltraGridColumn column in columns)
                Add(column);
        }

        internal void Add(UltraGridColumn column)
        {
            column.Band = m_band;
            column.Index = Count;
            if (column.Position < 0)
                column.Position = int.MaxValue;
            Items.Add(column);
            if (SortIndicator.None != column.InitialSort)
                m_band.SortedColumns.Add(column.Key, SortIndicator.Descending == column.InitialSort, false);
        }

        internal void Clear()
        {
            Items.Clear();
        }

        internal UltraGridColumn Find(string key) => this.FirstOrDefault(c => string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// The sort keys of a band, group-by columns first. Any change re-sorts the grid.
    /// </summary>
    public class SortedColumnsCollection : ReadOnlyCollection<UltraGridColumn>
    {
        private readonly UltraGridBand m_band;

        internal SortedColumnsCollection(UltraGridBand band)
            : base(new List<UltraGridColumn>())
        {
            m_band = band;
        }

        public UltraGridColumn this[string key] => this.FirstOrDefault(c => string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase));

        public bool Exists(string key) => null != this[key];

        /// <summary>Adds (or updates) a sort key; a group-by key goes after the other group-by keys.</summary>
        public UltraGridColumn Add(string key, bool descending, bool groupBy)
        {
            UltraGridColumn column = m_band.Columns[key];
            Items.Remove(column);
            column.SortDescending = descending;
            column.IsGroupByColumn = groupBy;
            Items.Insert(groupBy ? this.Count(c => c.IsGroupByColumn) : Count, column);
            Changed();
            return column;
        }

        public void Remove(string key)
        {
            UltraGridColumn column = this[key];
            if (null != column && Items.Remove(column))
            {
                column.IsGroupByColumn = false;
                Changed();
            }
        }

        public void Clear()
        {
            foreach (UltraGridColumn column in this)
                column.IsGroupByColumn = false;
            Items.Clear();
            Changed();
        }

        /// <summary>Drops every sort key but the group-by ones and keep, without re-sorting.</summary>
        internal void KeepOnly(UltraGridColumn keep)
        {
            foreach (UltraGridColumn column in this.Where(c => c != keep && !c.IsGroupByColumn).ToList())
                Items.Remove(column);
        }

        private void Changed()
        {
            if (null != m_band.Grid)
                m_band.Grid.SortChanged(m_band);
        }
    }

    /// <summary>Column groups of a band (the stand-in builds none).</summary>
    public class GroupsCollection
    {
        private readonly List<UltraGridGroup> m_groups = new List<UltraGridGroup>();

        public int Count => m_groups.Count;

        public void Clear()
        {
            m_groups.Clear();
        }
    }

    /// <summary>A group of columns under one header.</summary>
    public class UltraGridGroup
    {
        public UltraGridGroup()
        {
            Header = new GroupHeader();
        }

        public GroupHeader Header { get; private set; }
    }

    /// <summary>A header: of a column, a band or a group.</summary>
    public abstract class HeaderBase
    {
        public abstract string Caption { get; set; }
    }

    /// <summary>The header of a band.</summary>
    public class BandHeader : HeaderBase
    {
        private string m_caption;

        internal BandHeader(UltraGridBand band)
        {
            Band = band;
        }

        public UltraGridBand Band { get; private set; }

        public override string Caption
        {
            get { return m_caption ?? Band.Key; }
            set { m_caption = value; }
        }
    }

    /// <summary>The header of a column group.</summary>
    public class GroupHeader : HeaderBase
    {
        public override string Caption { get; set; }
    }

    /// <summary>A column header: caption and visible position.</summary>
    public class ColumnHeader : HeaderBase
    {
        private string m_caption;

        internal ColumnHeader(UltraGridColumn column)
        {
            Column = column;
        }

        public UltraGridColumn Column { get; private set; }

        public UltraGridBand Band => Column.Band;

        /// <summary>The caption; the column key until one is set.</summary>
        public override string Caption
        {
            get { return m_caption ?? Column.Key; }
            set { m_caption = value; Column.Changed(false); }
        }

        /// <summary>
        /// Place among the band's columns, hidden ones included. Setting a place swaps the column
        /// with the one there, so assigning places in any order gives the assigned order.
        /// </summary>
        public int VisiblePosition
        {
            get { return Column.Position; }
            set
            {
                UltraGridBand band = Column.Band;
                if (null == band)
                {
                    Column.Position = value;
                    return;
                }
                List<UltraGridColumn> ordered = band.OrderedColumns();
                int from = ordered.IndexOf(Column);
                int to = Math.Max(0, Math.Min(value, ordered.Count - 1));
                ordered[from] = ordered[to];
                ordered[to] = Column;
                for (int i = 0; i < ordered.Count; i++)
                    ordered[i].Position = i;
                if (null != band.Grid)
                    band.Grid.SyncDisplayIndexes(band);
            }
        }

        public int VisiblePositionWithinBand => VisiblePosition;
    }

    /// <summary>
    /// A column of a band, keyed by the bound property's name. A chaptered column holds a child
    /// relation and is never shown.
    /// </summary>
    public class UltraGridColumn
    {
        private bool m_hidden;
        private int m_width = 100;
        private Activation m_cellActivation;
        private ColumnStyle m_style;
        private ValueList m_valueList;
        private string m_format;
        private EmbeddableEditorBase m_editor;

        public UltraGridColumn(string key)
            : this(key, -1, null, -1, SortIndicator.None, false)
        {
        }

        public UltraGridColumn(string key, int index, object valueList, int sortIndex, SortIndicator sortIndicator, bool hidden)
        {
            Key = key;
            Header = new ColumnHeader(this);
            Position = -1;
            InitialSort = sortIndicator;
            m_valueList = valueList as ValueList;
            m_hidden = hidden;
        }

        public string Key { get; private set; }
        public UltraGridBand Band { get; internal set; }
        public ColumnHeader Header { get; private set; }
        public IComparer SortComparer { get; set; }
        public UltraGridGroup Group { get; set; }

        /// <summary>The bound property (null until data is bound).</summary>
        public PropertyDescriptor PropertyDescriptor { get; internal set; }

        public Type DataType => null != PropertyDescriptor ? PropertyDescriptor.PropertyType : typeof(string);

        public bool Hidden
        {
            get { return m_hidden; }
            set { m_hidden = value; Changed(false); }
        }

        public int Width
        {
            get { return m_width; }
            set { m_width = value; Changed(false); }
        }

        public Activation CellActivation
        {
            get { return m_cellActivation; }
            set { m_cellActivation = value; Changed(false); }
        }

        /// <summary>Display format of the cell text (a .NET format string).</summary>
        public string Format
        {
            get { return m_format; }
            set { m_format = value; Changed(false); }
        }

        public ColumnStyle Style
        {
            get { return m_style; }
            set { m_style = value; m_editor = null; Changed(true); }
        }

        /// <summary>Items offered in the cell drop-down.</summary>
        public ValueList ValueList
        {
            get { return m_valueList; }
            set { m_valueList = value; m_editor = null; Changed(true); }
        }

        public SortIndicator SortIndicator
        {
            get
            {
                if (null == Band)
                    return InitialSort;
                if (!Band.SortedColumns.Exists(Key))
                    return SortIndicator.None;
                return SortDescending ? SortIndicator.Descending : SortIndicator.Ascending;
            }
            set
            {
                if (null == Band)
                    InitialSort = value;
                else if (SortIndicator.None == value)
                    Band.SortedColumns.Remove(Key);
                else
                    Band.SortedColumns.Add(Key, SortIndicator.Descending == value, IsGroupByColumn);
            }
        }

        /// <summary>The editor cells of this column use: a link, drop-down or text editor.</summary>
        public EmbeddableEditorBase Editor
        {
            get
            {
                UltraGrid grid = null != Band ? Band.Grid : null;
                if (null == m_editor && null != grid)
                {
                    if (ColumnStyle.URL == m_style)
                        m_editor = new Infragistics.Win.FormattedLinkLabel.FormattedLinkEditor(grid);
                    else if (null != m_valueList)
                        m_editor = new EditorWithCombo(grid);
                    else
                        m_editor = new EditorWithText(grid);
                }
                return m_editor;
            }
        }

        /// <summary>Sizes the column to its shown cells and, if asked, its header.</summary>
        public void PerformAutoResize(PerformAutoSizeType type, bool includeHeader)
        {
            if (null != GridColumn)
            {
                GridColumn.DataGridView.AutoResizeColumn(GridColumn.Index, includeHeader
                    ? DataGridViewAutoSizeColumnMode.DisplayedCells : DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader);
                m_width = GridColumn.Width;
            }
        }

        public UltraGridColumn GetRelatedVisibleColumn(VisibleRelation relation)
        {
            List<UltraGridColumn> visible = Band.VisibleColumns();
            int index = visible.IndexOf(this) + 1;
            return index < visible.Count ? visible[index] : null;
        }

        internal int Index { get; set; }
        internal int Position { get; set; }
        internal SortIndicator InitialSort { get; set; }
        internal bool SortDescending { get; set; }
        internal bool IsGroupByColumn { get; set; }
        internal RowFilterCondition Filter { get; set; }

        /// <summary>The WinForms column showing this one (null when not shown).</summary>
        internal DataGridViewColumn GridColumn { get; set; }

        internal bool IsChaptered => null != PropertyDescriptor && typeof(IList).IsAssignableFrom(PropertyDescriptor.PropertyType);

        internal void Changed(bool rebuild)
        {
            if (null != Band && null != Band.Grid)
                Band.Grid.ColumnChanged(this, rebuild);
        }
    }
}
