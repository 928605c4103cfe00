/*
 * Extends the Infragistics UltraGrid with a shared look, cell editing, clipboard copy and paste,
 * printing, header tooltips and lookups of bands and columns by name. IsEditable is the single
 * gate for editing: entering edit mode, type-to-edit, double-click, checkbox clicks and paste all
 * ask it, and the base returns false for every cell. CheckCellValue screens values from paste and
 * from cell updates before they are stored. ProcessKeyEventArgs sets m_ime for the duration of one
 * input-method character so that OnKeyPress can append it. ShowTooltip, OnMouseMove and
 * OnMouseLeave share m_tooltipElement to track which header's tip is showing. The base constructor
 * does not call SetDefaultBehavior, so each derived grid calls it itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;

using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;

using ColumnHeader = Infragistics.Win.UltraWinGrid.ColumnHeader;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using ToolTip = Infragistics.Win.ToolTip;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Grid
{
  public class GridControlBase : Infragistics.Win.UltraWinGrid.UltraGrid
  {
    // A grid base class that creates, prints, displays in print preview
    // and handles grid events required by Quant UI applications
    // (data editing, checkbox and color column support).
    // For further grid configuration, derive from this class and override
    // protected methods.
    #region New-Style Logging

    private const string CatDebug = "[DEBUG] GridControlBase";
    /// <summary>
    /// Category strings passed to Trace.WriteLineIf, so that logged exceptions are tagged with this
    /// class.
    /// </summary>
    private const string CatError = "[ERROR] GridControlBase";
    private const string CatVerbose = "[VERBOSE] GridControlBase";

    #endregion


    // Data

    private const int s_tooltipInitialDelay = 500;
    /// <summary>
    /// Tooltip delays. ShowTooltip applies the initial delay, and subclasses can read both values
    /// through the static properties below.
    /// </summary>
    private const int s_tooltipAutoPopDelay = 50000;

    /// <summary>
    /// ProcessKeyEventArgs compares incoming messages against this value to tell when a character
    /// came from an input method editor.
    /// </summary>
    private const int WM_IME_CHAR = 0x0286;   // 646 decimal (From WinUser.h)

    // Data - per raw-section
    private string m_lastRawBandName;
    /// <summary>
    /// Set from outside through LastRawBandName and LastRawColumnName. AutoFitColumns uses the band
    /// name to pick the band to resize.
    /// </summary>
    private string m_lastRawColumnName;
    /// <summary>
    /// Header element whose tooltip is currently configured, or null when none is. It lets
    /// ShowTooltip skip re-showing the tip while the mouse stays over the same header.
    /// </summary>
    private Infragistics.Win.UIElement m_tooltipElement = null;
    /// <summary>
    /// Only stored and returned through Exporting.
    /// </summary>
    private bool m_exporting;
    /// <summary>
    /// True only while base.ProcessKeyEventArgs runs for a WM_IME_CHAR message. The finally block
    /// resets it, so later ordinary key presses are not treated as IME input.
    /// </summary>
    private bool m_ime;

    // UI code

    public GridControlBase()
    {
      InitializeComponent();
      // Runs once for each grid instance, after component initialization.
      UIUtils.Localize.LocalizeUltraGrid();
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer-style initialization. Nothing is configured between BeginInit and EndInit.
    /// </summary>
    private void InitializeComponent()
    {
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      SuspendLayout();
      // 
      // GridControlBase
      // 
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      ResumeLayout(false);

    }

    /// <summary>
    /// Default is read-only. OnBeforeEnterEditMode, OnKeyPress, OnDoubleClick, OnMouseDown and
    /// CanPaste all consult this method, so no cell can change until a subclass overrides it.
    /// Overrides must accept a null cell, because ActiveCell may be null.
    /// </summary>
    protected virtual bool IsEditable(UltraGridCell cell)
    {
      return false; // At this point we can't tell whether the field is editable or not
    }

    /// <summary>
    /// Called from SetDefaultBehavior, so an override takes effect only when that method runs.
    /// </summary>
    protected virtual IUIElementDrawFilter CreateDrawFilter()
    {
      // Can be overridden by subclasses to customize drawing of the grid
      return new GridControlDrawFilterBase();
    }

    /// <summary>
    /// Must be called after construction, as AuditTrailGrid does in its constructor. It appends the
    /// Enter key mappings, so calling it twice adds them twice.
    /// </summary>
    public virtual void SetDefaultBehavior()
    {
      // Set the draw filter for colors and checkboxes
      DrawFilter = CreateDrawFilter();

      // Clicking a cell selects it
      DisplayLayout.Override.CellClickAction = CellClickAction.CellSelect;

      // SelectType, to be specialized for each inherited grid
      DisplayLayout.Override.SelectTypeCell = SelectType.Single;

      // Set up initial column configuration
      DisplayLayout.Override.AllowColMoving = AllowColMoving.WithinBand;
      // Clicking a header sorts by that column, and more than one column can take part in the
      // sort.
      DisplayLayout.Override.HeaderClickAction = HeaderClickAction.SortMulti;
      DisplayLayout.Override.CellAppearance.TextTrimming = TextTrimming.EllipsisCharacter;
      DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
      DisplayLayout.Override.WrapHeaderText = DefaultableBoolean.True;

      // Header text with ellipsis
      DisplayLayout.Override.HeaderAppearance.TextTrimming = TextTrimming.EllipsisCharacter;

      // Column resizing
      DisplayLayout.Override.ColumnSizingArea = ColumnSizingArea.EntireColumn;
      // Lets the user drag column edges to any width.
      DisplayLayout.Override.AllowColSizing = AllowColSizing.Free;

      // Layout
      DisplayLayout.TabNavigation = TabNavigation.NextCell;
      DisplayLayout.ScrollStyle = ScrollStyle.Immediate;
      // Allows scrolling until the last row reaches the top of the grid area.
      DisplayLayout.ScrollBounds = ScrollBounds.ScrollToLastItem;

      // Set cell padding 
      // Note: Adjust MinRowHeight=DefaultRowHeight = in block above to accommodate new padding
      int cellPadding = GridConfiguration.CellPadding;
      // A negative configured padding is treated as unset and keeps the grid's own row heights.
      // Example: Font.Height 13 and padding 2 give a row height of 13 + 2 + 2*2 = 19.
      if (0 <= cellPadding)
      {
        DisplayLayout.Override.CellPadding = cellPadding;
        DisplayLayout.Override.MinRowHeight = Font.Height + 2 + (cellPadding * 2);
        DisplayLayout.Override.DefaultRowHeight = Font.Height + 2 + (cellPadding * 2);
      }

      // set header style
      string styleName = GridConfiguration.HeaderStyle;
      if (null != styleName)
      {
        try
        {
          // Enum.Parse is case-sensitive. A name that is not a HeaderStyle member throws
          // ArgumentException, which is logged and ignored, so the header style stays at its
          // default.
          DisplayLayout.Override.HeaderStyle = (HeaderStyle)Enum.Parse(typeof(HeaderStyle), styleName);
        }
        catch (ArgumentException ex)
        {
          // enum not defined or invalid type provided
          Trace.WriteLineIf(ts.TraceError, ex, CatError);
        }
        catch (Exception ex)
        {
          Trace.WriteLineIf(ts.TraceError, ex, CatError);
          // Any other failure is logged and rethrown to the caller of SetDefaultBehavior.
          throw;
        }
      }

      // Create ENTER key mappings
      KeyActionMappings.Add(new Infragistics.Win.UltraWinGrid.GridKeyActionMapping(Keys.Enter, UltraGridAction.ToggleEditMode, UltraGridState.InEdit, 0, 0, 0));
      // The first mapping applies only when the grid is not in edit state, so Enter starts
      // editing. The second requires edit state, so Enter ends it. Together, Enter toggles editing
      // on and off.
      KeyActionMappings.Add(new Infragistics.Win.UltraWinGrid.GridKeyActionMapping(Keys.Enter, UltraGridAction.ExitEditMode, 0, UltraGridState.InEdit, 0, 0));
    }

    public virtual Boolean CanPrint
    {
      get
      {
        // True when the root rows collection has at least one row.
        return 0 < Rows.Count;
      }
    }

    public Boolean Exporting
    {
      get { return m_exporting; }
      set { m_exporting = value; }
    }

    protected Infragistics.Win.UIElement ToolTipElement
    {
      get { return m_tooltipElement; }
      set { m_tooltipElement = value; }
    }

    /// <summary>
    /// Printing, print preview and page setup all hand this grid to PrintUtils.
    /// </summary>
    public virtual void Print(Boolean displayPrintDialog)
    {
      UIUtils.PrintUtils.PrintGrid(displayPrintDialog, this);
    }

    public virtual void DisplayPrintPreview()
    {
      UIUtils.PrintUtils.PrintPreviewGrid(this);
    }

    public virtual void PageSetup()
    {
      UIUtils.PrintUtils.PageSetup(this);
    }

    /// <summary>
    /// The base offers no deletion. OnKeyDown calls Delete only when a subclass makes this property
    /// true.
    /// </summary>
    public virtual Boolean CanDelete
    {
      get { return false; }
    }

    public virtual void Delete()
    {
    }

    public virtual Boolean CanCopy
    {
      get
      {
        // True when any cell or any row is selected.
        return 0 < this.Selected.Cells.Count || 0 < this.Selected.Rows.Count;
      }
    }

    public virtual void Copy()
    {
      DataObject dataObject = GridDataObject.CreateDataObjectFrom(this);
      // The true argument keeps the copied data on the clipboard after the application exits.
      Clipboard.SetDataObject(dataObject, true);
    }

    public virtual Boolean CanPaste
    {
      get
      {
        // Paste only for one selected cell
        if (1 != Selected.Cells.Count)
          return false;
        // The checks run in order, so the clipboard is read only when exactly one editable cell is
        // selected.
        if (!IsEditable(Selected.Cells[0]))
          return false;
        IDataObject clipboardData = Clipboard.GetDataObject();
        if (null == clipboardData)
          return false;
        // Only data copied from a grid through Copy is accepted. Plain text on the clipboard does
        // not enable paste.
        if (!clipboardData.GetDataPresent(typeof(GridDataObject)))
          return false;

        return true;
      }
    }

    public virtual void Paste()
    {
      // Repeats the CanPaste checks except the editability one, since Paste can be called without
      // CanPaste.
      if (1 != Selected.Cells.Count)
        return;
      UltraGridCell cell = Selected.Cells[0];

      IDataObject clipboardData = Clipboard.GetDataObject();
      if (null == clipboardData)
        return;
      GridDataObject gridData = (null != clipboardData) ? clipboardData.GetData(typeof(GridDataObject)) as GridDataObject : null;
      if (null == gridData)
        return;
      // Only single-value clipboard data is pasted. Multi-cell data and null values are dropped
      // without notice, as are values that CheckCellValue rejects.
      if (1 == gridData.Count)
      {
        object value = gridData[0].Value;
        if (null != value && CheckCellValue(cell, value))
        {
          cell.SetValue(value, false);
          cell.Refresh();
        }
      }
    }

    protected override void OnCellDataError(CellDataErrorEventArgs e)
    {
      base.OnCellDataError(e);
      // Invalid input reverts to the cell's previous value in every case.
      e.RestoreOriginalValue = true;
      if (null != ActiveCell)
      {
        // If a numeric field, show message box
        if (GridConfigBase.IsNumericType(ActiveCell.Column.DataType))
        {
          // For numeric columns, a message box replaces the grid's own error event. Columns of
          // other types with a value list get a different message, and all other columns keep the
          // default error event.
          e.RaiseErrorEvent = false;
          UIUtils.Utilities.ShowMessage(this, UIUtils.Properties.Resources.Msg_PleaseEnterValidNumber, null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        else if (null != ActiveCell.Column.ValueList)
        {
          e.RaiseErrorEvent = false;
          UIUtils.Utilities.ShowMessage(this, UIUtils.Properties.Resources.Msg_PleaseSelectAValue, null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }
    }

    protected override void OnBeforeEnterEditMode(System.ComponentModel.CancelEventArgs e)
    {
      base.OnBeforeEnterEditMode(e);
      // Cancels every attempt to edit a cell that IsEditable refuses, including edit mode started
      // by the grid itself.
      if (false == IsEditable(ActiveCell))
        e.Cancel = true;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      try
      {
        // Call the base handler last
        if (Keys.Delete == e.KeyCode && this.CanDelete)
          this.Delete();
        // Delete runs before the base handler, so the row is gone before the grid processes the
        // key.
        base.OnKeyDown(e);
      }
      catch (Exception ex)
      {
        Trace.WriteLineIf(ts.TraceError, ex, CatError);
        throw;
      }
    }

    protected override Boolean ProcessKeyEventArgs(ref Message m)
    {
      if (m.Msg == WM_IME_CHAR)
      {
        m_ime = true;
      }

      try
      {
        // The finally block clears m_ime even when the base handler throws.
        return base.ProcessKeyEventArgs(ref m);
      }
      finally
      {
        m_ime = false;
      }
    }

    protected override void OnKeyPress(KeyPressEventArgs e)
    {
      base.OnKeyPress(e);

      UltraGridCell cell = ActiveCell;

      if (null == cell)
        return;

      // Type-to-edit: a printable character pressed on a cell that is not being edited starts
      // editing, and the cell's text is replaced with that character.
      if (cell.IsInEditMode == false && cell.CanEnterEditMode)
      {
        if (Char.IsLetterOrDigit(e.KeyChar) || Char.IsPunctuation(e.KeyChar) || Char.IsSymbol(e.KeyChar))
          if (IsEditable(cell))
          {
            // If the editor does not end up in edit mode, the key press is left unhandled and
            // falls through.
            EnterEditMode(cell);
            EmbeddableEditorBase editor = (null != cell) ? cell.EditorResolved : null;
            if (null != editor && editor.IsInEditMode)
            {
              EditorWithCombo comboEditor = editor as EditorWithCombo;

              if (null != comboEditor)
              {
                // Combo editors take the character through their text box. The caret is moved to
                // the end only when nothing is selected.
                comboEditor.TextBox.Text = e.KeyChar.ToString();

                if (comboEditor.TextBox.SelectionLength == 0)
                  comboEditor.TextBox.SelectionStart = comboEditor.TextBox.TextLength;
              }
              else
              {
                try
                {
                  // Setting Value can throw FormatException, for example with a letter in a
                  // numeric editor. That case is logged and the key press is still marked handled.
                  editor.Value = e.KeyChar.ToString();
                  editor.SelectionStart = editor.TextLength;
                }
                catch (System.FormatException ex)
                {
                  Trace.WriteLineIf(ts.TraceError, ex, CatError);
                }
                catch (Exception ex)
                {
                  Trace.WriteLineIf(ts.TraceError, ex, CatError);
                  throw;
                }
              }

              // Marking the press handled stops the editor from inserting the same character a
              // second time.
              e.Handled = true;
              return;
            }
          }
          else
          {
            // An exclamation sound signals a printable key pressed on a cell that cannot be
            // edited.
            System.Media.SystemSounds.Exclamation.Play();
            return;
          }
      }
      else if (cell.IsInEditMode && m_ime)
      {
        // Characters from an input method are appended to the current text by hand. Example: text
        // "ab" plus 'c' becomes "abc", with the caret at the end.
        if (cell.EditorResolved is EditorWithText editor)
        {
          try
          {
            var s = editor.CurrentEditText;
            s += e.KeyChar;
            editor.Value = s;
            editor.SelectionStart = editor.TextLength;
          }
          catch (FormatException ex)
          {
            Trace.WriteLineIf(ts.TraceError, ex, CatError);
          }
          catch (Exception ex)
          {
            Trace.WriteLineIf(ts.TraceError, ex, CatError);
            throw;
          }

          e.Handled = true;
        }
      }
    }

    protected override void OnDoubleClick(EventArgs e)
    {
      base.OnDoubleClick(e);
      // Starts editing only when no drag is in progress and the selection is exactly one cell,
      // with no rows or columns selected.
      if (0 == (((UInt32)UltraGridState.Dragging) & (UInt32)CurrentState) && 1 == Selected.Cells.Count && Selected.Rows.Count == 0 && Selected.Columns.Count == 0)
      {
        if (IsEditable(Selected.Cells[0]))
          EnterEditMode(base.Selected.Cells[0]);
      }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      // Ensure focus set to the control
      Focus();

      // Mouse down handling
      if (MouseButtons.Left == e.Button && 0 == (((UInt32)UltraGridState.Dragging) & (UInt32)CurrentState))
      {
        // Handle mouse down for checkbox/color column column - i.e. clicking work if not selected 
        Point point = new Point(e.X, e.Y);
        // A left click on a checkbox toggles it even when its cell is not selected.
        UIElement uiElement = DisplayLayout.UIElement.ElementFromPoint(point);
        if (uiElement is CheckIndicatorUIElement)
        {
          UIElement parentElement = uiElement.GetAncestor(typeof(CellUIElement));
          if (null != parentElement)
          {
            CellUIElement cellUIElement = (CellUIElement)parentElement;
            UltraGridCell cell = cellUIElement.Cell;

            if (IsEditable(cell))
            {
              // True becomes false and false becomes true. A DBNull value becomes true, and other
              // value types are left unchanged.
              if (cell.Value is Boolean)
                cell.Value = !(Boolean)cell.Value;
              else if (cell.Value is DBNull)
                cell.Value = true;
            }
          }
        }
      }

      // A right click activates and selects the cell or row selector under the pointer, so that a
      // context menu acts on what was clicked. Cells are checked before row selectors.
      if (MouseButtons.Right == e.Button)
      {
        // Set the active element by the mouse position for right click menu selection
        UIElement element = DisplayLayout.UIElement.ElementFromPoint(new Point(e.X, e.Y));
        if (null != element)
        {
          UIElement parentElement = null;
          // First handle the cell element case
          if (null != (parentElement = element.GetAncestor(typeof(CellUIElement))))
          {
            ActiveCell = ((CellUIElement)parentElement).Cell;
            if (null != ActiveCell)
              ActiveCell.Selected = true;
          }
          // Next handle the row element case
          else if (null != (parentElement = element.GetAncestor(typeof(RowSelectorUIElement))))
          {
            ActiveRow = ((RowSelectorUIElement)parentElement).Row;
            if (null != ActiveRow)
              ActiveRow.Selected = true;
          }
        }
      }
    }

    protected override void OnBeforeCellUpdate(Infragistics.Win.UltraWinGrid.BeforeCellUpdateEventArgs e)
    {
      base.OnBeforeCellUpdate(e);
      // Rejected values cancel the update, so the stored value is unchanged.
      if (!CheckCellValue(e.Cell, e.NewValue))
        e.Cancel = true;
    }

    protected override void OnAfterCellListCloseUp(CellEventArgs e)
    {
      base.OnAfterCellListCloseUp(e);

      // The client-code needs to handle the OnValueChanged(e) event to catch the final
      // change if the cell matches any client code defined criteria. This code
      // can be overridden by subclasses to achieve further "editing-fluidity".
      UltraGridCell cell = ActiveCell;
      // Leaving edit mode as soon as the dropdown closes commits the chosen value immediately.
      if (null != cell && cell.IsInEditMode)
        this.PerformAction(UltraGridAction.ExitEditMode);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);

      // Hide the tooltip
      if (null != TooltipTool)
        TooltipTool.Hide();
      // Clearing the element makes the next hover over any header show its tip again.
      m_tooltipElement = null;
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      // Check for header/column tooltip mouse move
      UIElement uiElement = DisplayLayout.UIElement.ElementFromPoint(e.Location);
      // A null element, such as a pointer outside the layout, leaves the tooltip as it is.
      if (null != uiElement && false == ShowTooltip(uiElement))
      {
        // Hide the tooltip
        if (null != TooltipTool)
          TooltipTool.Hide();
        m_tooltipElement = null;
      }
    }

    protected virtual Boolean CheckCellValue(UltraGridCell cell, object newValue)
    {
      // Null and DBNull are always accepted.
      if (null == newValue)
        return true;
      if (newValue is DBNull)
        return true;

      // For validating dropdown and dropdown-list columns, only values in the list pass. If the
      // list is not a ValueList, the loop is skipped and the value is rejected.
      if (null != cell.Column.ValueList)
      {
        // Can only set ComboBox/DropDown/DropDownList
        if ((ColumnStyle.DropDownValidate == cell.Column.Style) ||
            (ColumnStyle.DropDownList == cell.Column.Style))
        {
          ValueList valList = cell.Column.ValueList as ValueList;
          if (null != valList)
          {
            for (int index = 0, total = valList.ValueListItems.Count; index < total; index++)
            {
              ValueListItem item = valList.ValueListItems[index];
              if (null != item)
              {
                // cell.ValueList - included for consitency, only testing DataValue not DisplayText (EditAndSelectText option?)
                if (newValue.Equals(item.DataValue))
                  return true;
                // Handle cases where value was serialized as string but still maintains same value
                if (null != item.DataValue && item.DataValue.GetType().IsEnum && item.DataValue.ToString().Equals(newValue))
                  return true;
              }
            }
          }
          return false;
        }
      }
      // Check that the new value is same type as the cell current value type
      return newValue.GetType() == cell.Column.DataType;
    }

    protected virtual Boolean EnterEditMode(UltraGridCell cell)
    {
      ColumnStyle columnStyle = cell.Column.Style;
      // Dropdown-style columns also open their list as they enter edit mode.
      if (ColumnStyle.DropDown == columnStyle || ColumnStyle.DropDownList == columnStyle || ColumnStyle.DropDownValidate == columnStyle)
        return this.PerformAction(UltraGridAction.EnterEditModeAndDropdown);
      return this.PerformAction(UltraGridAction.EnterEditMode);
    }

    protected virtual Boolean ShowTooltip(UIElement element)
    {
      // Accepts the header element itself or any element inside it. Anything else returns false,
      // which makes the caller hide the tip.
      HeaderUIElement columnUIElement = element as HeaderUIElement;
      if (null == columnUIElement)
        columnUIElement = (HeaderUIElement)element.GetAncestor(typeof(HeaderUIElement));
      if (null == columnUIElement)
        return false;

      string title = this.GetHeaderTooltipTitle(columnUIElement.Header);
      string text = this.GetHeaderTooltipText(columnUIElement.Header);
      // Either a title or text counts as tooltip content, but only the text is shown, and the
      // title is cleared on the tooltip.
      if ((null != title && 0 < title.Length) || (null != text && 0 < text.Length))
      {
        ToolTip toolTip = TooltipTool;

        // Returning early for the same header avoids hiding and re-showing the tip on every mouse
        // move within it.
        if (object.ReferenceEquals(ToolTipElement, columnUIElement))
          return true;

        ToolTipElement = columnUIElement;

        if (null != toolTip)
        {
          toolTip.Hide();
          toolTip.ToolTipTitle = null;
          toolTip.ToolTipImage = ToolTipImage.None;
          toolTip.ToolTipText = text;
          toolTip.CustomToolTipImage = null;
          toolTip.InitialDelay = GridControlBase.s_tooltipInitialDelay;
          // An AutoPopDelay of 0 is assigned here, rather than the s_tooltipAutoPopDelay constant.
          toolTip.AutoPopDelay = 0;
          toolTip.DisplayShadow = true;
          toolTip.DisplayStyle = ToolTipDisplayStyle.Standard;
          if (null != text && 0 < text.Length)
            toolTip.Show(Cursor.Position, 0, true, true, true, RectangleToScreen(columnUIElement.Rect), true, true);
        }
        return true;
      }
      return false;
    }

    protected virtual string GetHeaderTooltipTitle(HeaderBase header)
    {
      return header.Caption;
    }

    protected virtual string GetHeaderTooltipText(HeaderBase header)
    {
      // Handle column headers: test to see if we are tooltip enabled in configuration
      string retText = null;
      ColumnHeader colHeader = header as ColumnHeader;
      if (null != colHeader)
      {
        // Column tooltip text comes from configuration, looked up by band key and column key with
        // unknown results and instrument identifiers. Group and band headers skip this lookup.
        retText = GridConfiguration.GetColumnTooltipText(QuantitativeResults.ResultsIdentifier.Unknown, colHeader.Band.Key, colHeader.Column.Key, InstrumentType.Unknown);
      }

      // If no information available from configuration, use the caption (equivalent to colUi.HeaderTextUnclipped)
      if (null == retText)
        retText = header.Caption;

      return retText;
    }

    protected static int TooltipInitialDelay
    {
      get { return GridControlBase.s_tooltipInitialDelay; }
    }

    protected static int TooltipAutoPopDelay
    {
      get { return GridControlBase.s_tooltipAutoPopDelay; }
    }

    protected virtual Boolean CanShowBand(UltraGridBand band)
    {
      return true;
    }

    protected virtual Boolean CanShowColumn(UltraGridColumn column)
    {
      // Don't include IBindingList columns
      PropertyDescriptor propDesc = column?.PropertyDescriptor;
      // Excludes only columns whose declared property type is exactly IBindingList. A type that
      // merely implements it is not excluded.
      if (null != propDesc && propDesc.PropertyType == typeof(IBindingList))
        return false;
      return true;
    }

    // Band Name and Column Name as show in Grid, identifier used in Configuration Logical Names
    public String LastRawBandName
    {
      get { return m_lastRawBandName; }
      set { m_lastRawBandName = value; }
    }

    public String LastRawColumnName
    {
      get { return m_lastRawColumnName; }
      set { m_lastRawColumnName = value; }
    }

    /// <summary>
    /// Identity defaults. Subclasses can map grid band and column names to the logical names used
    /// in configuration.
    /// </summary>
    public virtual String GetLogicalBandName(String bandName, String columnName)
    {
      return bandName;
    }

    public virtual String GetLogicalColumnName(String bandName, String columnName)
    {
      return columnName;
    }

    public virtual String[] GetColumnNames(String bandName)
    {
      List<string> retColumns = new List<string>();
      // An unknown band yields an empty array. Otherwise keys are listed in the band's column
      // order, filtered by CanShowColumn.
      if (DisplayLayout.Bands.Exists(bandName))
      {
        foreach (UltraGridColumn column in DisplayLayout.Bands[bandName].Columns)
          if (this.CanShowColumn(column))
            retColumns.Add(column.Key);
      }
      return retColumns.ToArray();
    }

    public virtual Boolean IsColumnVisible(String bandName, String columnName)
    {
      // False when the band or column is missing, as well as when the column is hidden.
      if (this.DisplayLayout.Bands.Exists(bandName))
      {
        UltraGridBand gridBand = this.DisplayLayout.Bands[bandName];
        if (gridBand.Columns.Exists(columnName))
          return !gridBand.Columns[columnName].Hidden;
      }
      return false;
    }

    public virtual String GetColumnCaption(String bandName, String columnName)
    {
      // Null when the band or column is missing.
      if (this.DisplayLayout.Bands.Exists(bandName))
      {
        UltraGridBand gridBand = this.DisplayLayout.Bands[bandName];
        if (gridBand.Columns.Exists(columnName))
          return gridBand.Columns[columnName].Header.Caption;
      }
      return null;
    }

    public void Sort(String bandName, String columnName, Boolean ascending)
    {
      if (!this.DisplayLayout.Bands.Exists(bandName))
        return;
      UltraGridBand gridBand = this.DisplayLayout.Bands[bandName];
      if (!gridBand.Columns.Exists(columnName))
        return;
      // Clearing first makes the given column the only sort key of the band, replacing any
      // multi-column sort.
      gridBand.SortedColumns.Clear();
      UltraGridColumn column = gridBand.Columns[columnName];
      column.SortIndicator = ascending ? SortIndicator.Ascending : SortIndicator.Descending;
    }

    /// <summary>
    /// Empty hooks for subclasses that manage column display.
    /// </summary>
    public virtual void ShowColumnsDialog()
    {
    }

    public virtual void DisplayColumnChanging()
    {
    }

    public virtual void DisplayColumnChanged()
    {
    }

    public virtual void HideColumn(String bandName, String columnName)
    {
    }

    public virtual void ShowColumn(String bandName, String columnName, String columnAfter)
    {
    }

    public virtual void ResetColumns()
    {
    }

    public virtual void ResetSort()
    {
    }

    public virtual Boolean CanExpandAll
    {
      // False in single-band view or when there are no bands.
      get { return ViewStyle.SingleBand != DisplayLayout.ViewStyle && 0 < DisplayLayout.Bands.Count; }
    }

    public virtual void ExpandAll()
    {
      // The argument is the recursive flag: expanding reaches every descendant level, while
      // collapsing acts on the root rows, which hides their descendants.
      Rows.ExpandAll(true);
    }

    public virtual void CollapseAll()
    {
      Rows.CollapseAll(false);
    }

    /// <summary>
    /// Save and Load throw NotSupportedException unless a subclass overrides them. Callers should
    /// check this method first.
    /// </summary>
    public virtual Boolean SupportsSaveLoadColumnSettings()
    {
      return false;
    }

    public virtual void SaveColumnSettings(string file)
    {
      throw new NotSupportedException();
    }

    public virtual void LoadColumnSettings(string file)
    {
      throw new NotSupportedException();
    }

    public void AutoFitColumns()
    {
      // Only the band named by LastRawBandName is resized. The method does nothing when that name
      // is empty or not present.
      if (!String.IsNullOrEmpty(m_lastRawBandName) && DisplayLayout.Bands.Exists(m_lastRawBandName))
      {
        // BeginUpdate and EndUpdate batch the resizes into one repaint.
        BeginUpdate();
        UltraGridBand gridBand = DisplayLayout.Bands[m_lastRawBandName];
        foreach (UltraGridColumn column in gridBand.Columns)
        {
          // Skip hidden columns
          if (column.Hidden)
            continue;

          // Width is fitted to the rows currently visible, not the whole data set.
          column.PerformAutoResize(PerformAutoSizeType.VisibleRows, true);
        }
        EndUpdate();
      }
    }
  }
}
