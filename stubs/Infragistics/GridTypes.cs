// Stands in for the Infragistics grid library: the UltraWinGrid enums, event arguments, key
// mappings, the row-walk exporter interface and the grid's string table.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>What the grid is doing now.</summary>
    [Flags]
    public enum UltraGridState { InEdit = 1, Dragging = 2 }

    /// <summary>Actions the grid performs on request or on a mapped key.</summary>
    public enum UltraGridAction { EnterEditMode, EnterEditModeAndDropdown, ExitEditMode, ToggleEditMode }

    /// <summary>How rows are laid out: plainly or grouped by the group-by columns.</summary>
    public enum ViewStyleBand { Vertical, OutlookGroupBy }

    /// <summary>Whether child bands are shown.</summary>
    public enum ViewStyle { MultiBand, SingleBand }

    /// <summary>Sort direction of a column.</summary>
    public enum SortIndicator { None, Ascending, Descending }

    /// <summary>Whether a column's cells can be edited.</summary>
    public enum Activation { AllowEdit, NoEdit }

    /// <summary>Whether users can add rows (the stand-in never offers it).</summary>
    public enum AllowAddNew { Default, No }

    /// <summary>Whether users can drag columns to new places.</summary>
    public enum AllowColMoving { Default, WithinBand }

    /// <summary>How users can resize columns (kept; they always can).</summary>
    public enum AllowColSizing { Default, Free }

    /// <summary>What a click on a cell does.</summary>
    public enum CellClickAction { Default, CellSelect, EditAndSelectText }

    /// <summary>Where column sizing can start (kept).</summary>
    public enum ColumnSizingArea { Default, EntireColumn }

    /// <summary>What a click on a column header does.</summary>
    public enum HeaderClickAction { Default, SortMulti }

    /// <summary>How many cells can be selected.</summary>
    public enum SelectType { Default, Single }

    /// <summary>Where summaries go (kept; no summaries are shown).</summary>
    [Flags]
    public enum SummaryDisplayAreas { Default = 0, BottomFixed = 1 }

    /// <summary>How far the grid scrolls (kept).</summary>
    public enum ScrollBounds { ScrollToLastItem, ScrollToFill }

    /// <summary>How the grid scrolls (kept).</summary>
    public enum ScrollStyle { Default, Immediate }

    /// <summary>Where Tab moves.</summary>
    public enum TabNavigation { NextCell }

    /// <summary>Editor style of a column.</summary>
    public enum ColumnStyle { Default, URL, DropDown, DropDownList, DropDownValidate }

    /// <summary>Which rows a column is sized to.</summary>
    public enum PerformAutoSizeType { VisibleRows }

    /// <summary>Which neighbouring visible column to find.</summary>
    public enum VisibleRelation { Next }

    /// <summary>Runs an action when a key is pressed in a given grid state.</summary>
    public class GridKeyActionMapping
    {
        public GridKeyActionMapping(Keys keyCode, UltraGridAction actionCode, UltraGridState stateDisallowed, UltraGridState stateRequired, int specialKeysDisallowed, int specialKeysRequired)
        {
            KeyCode = keyCode;
            ActionCode = actionCode;
            StateDisallowed = stateDisallowed;
            StateRequired = stateRequired;
        }

        public Keys KeyCode { get; private set; }
        public UltraGridAction ActionCode { get; private set; }
        public UltraGridState StateDisallowed { get; private set; }
        public UltraGridState StateRequired { get; private set; }

        internal bool Matches(Keys keyData, UltraGridState state) => keyData == KeyCode && 0 == (state & StateDisallowed) && StateRequired == (state & StateRequired);
    }

    /// <summary>The grid's key mappings, tried in the order added.</summary>
    public class GridKeyActionMappings : Collection<GridKeyActionMapping>
    {
    }

    /// <summary>Names the cell an event is about.</summary>
    public class CellEventArgs : EventArgs
    {
        public CellEventArgs(UltraGridCell cell)
        {
            Cell = cell;
        }

        public UltraGridCell Cell { get; private set; }
    }

    /// <summary>Raised before a new cell value is stored; Cancel keeps the old value.</summary>
    public class BeforeCellUpdateEventArgs : CancelEventArgs
    {
        public BeforeCellUpdateEventArgs(UltraGridCell cell, object newValue)
        {
            Cell = cell;
            NewValue = newValue;
        }

        public UltraGridCell Cell { get; private set; }
        public object NewValue { get; private set; }
    }

    /// <summary>Raised when typed text cannot be stored in a cell.</summary>
    public class CellDataErrorEventArgs : EventArgs
    {
        public CellDataErrorEventArgs(Exception exception)
        {
            Exception = exception;
            RaiseErrorEvent = true;
        }

        public Exception Exception { get; private set; }

        /// <summary>True puts the cell's stored value back into the editor.</summary>
        public bool RestoreOriginalValue { get; set; }

        /// <summary>True shows the grid's own error message.</summary>
        public bool RaiseErrorEvent { get; set; }
    }

    /// <summary>Raised for each row when the row filters are evaluated.</summary>
    public class FilterRowEventArgs : EventArgs
    {
        public FilterRowEventArgs(UltraGridRow row, bool rowFilteredOut)
        {
            Row = row;
            RowFilteredOut = rowFilteredOut;
        }

        public UltraGridRow Row { get; private set; }
        public bool RowFilteredOut { get; private set; }
    }

    /// <summary>Handles FilterRow.</summary>
    public delegate void FilterRowEventHandler(object sender, FilterRowEventArgs e);

    /// <summary>Raised before the custom filter dialog of a column is shown.</summary>
    public class BeforeCustomRowFilterDialogEventArgs : CancelEventArgs
    {
        public BeforeCustomRowFilterDialogEventArgs(Form dialog)
        {
            CustomRowFiltersDialog = dialog;
        }

        public Form CustomRowFiltersDialog { get; private set; }
    }

    /// <summary>Handles BeforeCustomRowFilterDialog.</summary>
    public delegate void BeforeCustomRowFilterDialogEventHandler(object sender, BeforeCustomRowFilterDialogEventArgs e);

    /// <summary>Per-row options of an export walk (none are offered).</summary>
    public class ProcessRowParams
    {
    }

    /// <summary>Receives a grid's rows, depth first, from UltraGrid.Export.</summary>
    public interface IUltraGridExporter
    {
        void BeginExport(UltraGridLayout exportLayout, RowsCollection rows);

        void ProcessRow(UltraGridRow row, ProcessRowParams processRowParams);

        void EndExport(bool canceled);
    }

    /// <summary>String table of the grid.</summary>
    public static class Resources
    {
        public static readonly Infragistics.Win.ResourceCustomizer Customizer = new Infragistics.Win.ResourceCustomizer();
    }
}
