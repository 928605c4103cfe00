/*
 * Shows audit trail entries from an ICompliance source in a grid, where the user can export,
 * print, preview or group them by name. On load the dialog locks the audit trail and binds the
 * returned data set to the grid through a binding source. On closing it leaves any cell edit,
 * drops the data set and unlocks, so the lock spans the dialog's visible lifetime. Context menu
 * clicks carry a string tag that ExecuteTool posts to the message loop and _ExecuteTool dispatches
 * on. Before the menu opens, the Group by name check mark is refreshed from the grid's view style,
 * and each grid filter event refreshes the visible row count in the status bar.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Infragistics.Win.UltraWinGrid;

using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Compliance;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Grid;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.Properties;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs
{
    using Resources = UIUtils.Properties.Resources; // Infragistics.Win.UltraWinGrid.Resources made it ambiguous
    using Utilities = UIUtils.Utilities; // the namespace Agilent.MassSpectrometry.Utilities would hide it
    /// <summary>
    /// Displays the audit trail.
    /// </summary>
    public class AuditTrailDialog :
        Form
    {
        /// <summary>
        /// Category passed to Trace.WriteLineIf when an export fails.
        /// </summary>
        private const string CatError = "[ERROR] AuditTrailDialog";     // Error category for tracing
        /// <summary>
        /// Set once in the constructor; used only to lock the audit trail in OnLoad and unlock it
        /// in OnClosing.
        /// </summary>
        private ICompliance m_compliance;
        /// <summary>
        /// Holds the locked data set; it is assigned in OnLoad and cleared in OnClosing.
        /// </summary>
        private AuditTrailDataSet m_dataset;
        /// <summary>
        /// Re-entrancy guard for UpdateStatusBar, so a filter event raised while the count is being
        /// read or written does not run the update again.
        /// </summary>
        private bool m_updatingStatusbar;

        /// <summary>
        /// Instantiates a new <see cref="AuditTrailDialog"/> object.
        /// </summary>
        /// <param name="compliance"><see cref="ICompliance"/> object to get audit trail data from.</param>
        public AuditTrailDialog(ICompliance compliance)
        {
            // Only stored here; nothing reads it until OnLoad.
            m_compliance = compliance;

            InitializeComponent();

            // Bands[0] is the "Entry" band built in InitializeComponent, so these keys must match
            // the column names given there; the captions come from localized resource strings.
            UltraGridBand band = m_grid.DisplayLayout.Bands[0];
            band.Columns["ID"].Header.Caption = Resources.AuditTrailColumn_ID;
            band.Columns["Name"].Header.Caption = Resources.AuditTrailColumn_Name;
            band.Columns["User"].Header.Caption = Resources.AuditTrailColumn_User;
            band.Columns["Time"].Header.Caption = Resources.AuditTrailColumn_Time;
            band.Columns["Action"].Header.Caption = Resources.AuditTrailColumn_Action;
            band.Columns["Reason"].Header.Caption = Resources.AuditTrailColumn_Reason;
            band.Columns["Comment"].Header.Caption = Resources.AuditTrailColumn_Comment;
            band.Columns["Succeeded"].Header.Caption = Resources.AuditTrailColumn_Succeeded;
            band.Columns["Message"].Header.Caption = Resources.AuditTrailColumn_Message;
            band.Columns["Exception"].Header.Caption = Resources.AuditTrailColumn_Exception;
            band.Columns["InSession"].Header.Caption = Resources.AuditTrailColumn_InSession;
        }

        /// <summary>
        /// Provides an opportunity to handle an event that is raised when the form is first displayed.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Lock the audit trail and get the latest data.

            m_dataset = m_compliance.LockAuditTrail();
            // The binding source's DataMember is "Entry", so the grid shows that table's rows from
            // the locked data set; until now its DataSource was only the data set type.
            m_entryBindingSource.DataSource = m_dataset;
        }

        /// <summary>
        /// Provides an opportunity to handle the closing event when the dialog is closing.
        /// </summary>
        /// <param name="e">An <see cref="CancelEventArgs"/> that contains the event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Exit edit mode if currently editing.

            if (0 != ((m_grid.CurrentState & UltraGridState.InEdit)))
                m_grid.PerformAction(UltraGridAction.ExitEditMode);

            // Release data set and unlock audit trail for other consumers.

            m_dataset = null;
            // The lock taken in OnLoad is released here, before base.OnClosing raises the Closing
            // event.
            m_compliance.UnlockAuditTrail();

            base.OnClosing(e);
        }

        #region Private members

        /// <summary>
        /// The tag is null when the clicked item has no string Tag; _ExecuteTool then matches no
        /// case and does nothing.
        /// </summary>
        private void ExecuteTool(string tag)
        {
            // Posts the work to the message queue, so the tool runs only after the ItemClicked
            // handler has returned, not inside it. The tag travels as the sender argument; the
            // EventArgs is passed too, as Mono (unlike .NET) does not supply it for a lone sender.
            BeginInvoke(new EventHandler(_ExecuteTool), tag, EventArgs.Empty);
        }

        private void _ExecuteTool(object sender, EventArgs e)
        {
            // Cases match the Tag strings set in InitializeComponent; any other value, including
            // null, is ignored.
            switch (sender as string)
            {
                case "Print":
                    PrintUtils.PrintGrid(true, m_grid);
                    break;
                case "PrintPreview":
                    PrintUtils.PrintPreviewGrid(m_grid);
                    break;
                case "Export":
                    ExportGrid();
                    break;
                case "GroupByName":

                    // Toggle group by mode.

                    if (ViewStyleBand.OutlookGroupBy == m_grid.DisplayLayout.ViewStyleBand)
                    {
                        // Turning grouping off: back to the plain vertical view, and the Name sort
                        // that formed the groups is removed.
                        m_grid.DisplayLayout.ViewStyleBand = ViewStyleBand.Vertical;

                        // Remove group by sort.

                        UltraGridBand band = m_grid.DisplayLayout.Bands["Entry"];
                        if (band.SortedColumns.Exists("Name"))
                        {
                            band.SortedColumns.Remove("Name");
                        }
                    }
                    else
                    {
                        m_grid.DisplayLayout.ViewStyleBand = ViewStyleBand.OutlookGroupBy;
                        // The group-by box stays hidden; the only grouping is the Name sort added
                        // below.
                        m_grid.DisplayLayout.GroupByBox.Hidden = true;

                        // Enable grouping by name.

                        UltraGridBand band = m_grid.DisplayLayout.Bands["Entry"];
                        // The existing sort direction is kept, e.g. a Name column sorted
                        // descending gives groups in descending name order; with no Name sort the
                        // groups are ascending.
                        bool groupsOrderDescending = false;
                        if (band.SortedColumns.Exists("Name"))
                        {
                            // Save group order and remove name sort.

                            groupsOrderDescending = SortIndicator.Descending == band.SortedColumns["Name"].SortIndicator;
                            // Removed so it can be added again as a group-by column.
                            band.SortedColumns.Remove("Name");
                        }
                        // The third argument marks Name as a group-by column, which makes the
                        // OutlookGroupBy view show one group per name.
                        band.SortedColumns.Add("Name", groupsOrderDescending, true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets the state (enabled/disabled, checked/unchecked) for a specified tool item.
        /// </summary>
        /// <param name="item">Tool item for which to set state.</param>
        private void SetToolState(ToolStripItem item)
        {
            // Only the GroupByName item has state; other items, including separators, are left as
            // they are.
            switch (item.Tag as string)
            {
                case "GroupByName":

                    // State of group by name is based on view state.

                    bool groupByName = ViewStyleBand.OutlookGroupBy == m_grid.DisplayLayout.ViewStyleBand;
                    // The item may be a menu item or a toolbar button, and each has its own
                    // Checked property; a separator matches neither cast.
                    ToolStripMenuItem toolStripMenuItem = item as ToolStripMenuItem;
                    ToolStripButton toolStripButton = item as ToolStripButton;

                    if (null != toolStripMenuItem)
                        toolStripMenuItem.Checked = groupByName;
                    if (null != toolStripButton)
                        toolStripButton.Checked = groupByName;

                    break;
            }
        }

        private void OnGridFilterRow(object sender, FilterRowEventArgs e)
        {
            // The count is recomputed on each filter event, so it follows the rows that remain
            // visible.
            UpdateStatusBar();
        }

        /// <summary>
        /// Updates the count in the status bar.
        /// </summary>
        private void UpdateStatusBar()
        {
            if (!m_updatingStatusbar)
            {
                try
                {
                    m_updatingStatusbar = true;

                    // VisibleRowCount counts only rows not hidden by the filters and is the single
                    // argument to the resource format string.
                    int count = m_grid.Rows.VisibleRowCount;
                    m_statusLabelCount.Text = string.Format(CultureInfo.CurrentUICulture,
                        Resources.AuditTrailStatus_Count, count);
                }
                finally
                {
                    // Clears the guard even when formatting throws, so later updates are not
                    // blocked.
                    m_updatingStatusbar = false;
                }
            }
        }

        #endregion

        #region Event handlers

        private void OnContextMenuOpening(object sender, CancelEventArgs e)
        {
            // Update tool items state.

            foreach (ToolStripItem item in m_contextMenuStrip.Items)
            {
                // Runs before the menu is shown, so the check mark reflects the current view
                // style.
                SetToolState(item);
            }
        }

        private void OnContextMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ExecuteTool(e.ClickedItem.Tag as string);
        }

        /// <summary>
        /// Exports grid contents to a user selected file.
        /// </summary>
        private void ExportGrid()
        {
            using (SaveFileDialog fileDialog = new SaveFileDialog())
            {
                // Set up the export file dialog window.

                StringBuilder sb = new StringBuilder();
                // The filter order sets FilterIndex, which is 1-based and drives the switch below:
                // 1 is xlsx, 2 csv, 3 tab-delimited txt, 4 xml.
                sb.AppendFormat(CultureInfo.CurrentUICulture, "{0} (*.xlsx)|*.xlsx|{1} (*.csv)|*.csv|{2} (*.txt)|*.txt|{3} (*.xml)|*.xml",
                    Resources.Label_ExcelFiles, Resources.Label_CSVFiles, Resources.Label_TabDelimitedFiles, Resources.Label_XMLFiles);

                fileDialog.Title = Resources.Title_Export;
                fileDialog.Filter = sb.ToString();

                // The last folder is used only if it still exists; otherwise the dialog keeps its
                // own default.
                string initialDir = UIConfiguration.LastFileFolder;
                if ((!string.IsNullOrEmpty(initialDir)) && Directory.Exists(initialDir))
                {
                    // Set initial directory only if it exists.

                    fileDialog.InitialDirectory = initialDir;
                }

                // Did the user choose to cancel?

                if (DialogResult.OK != fileDialog.ShowDialog(this))
                {
                    // Cancelling returns before the folder is remembered or any file is created.
                    return;
                }

                // Remember last used directory.

                UIConfiguration.LastFileFolder = Path.GetDirectoryName(fileDialog.FileName);

                // Create a disposable exporter and export grid.

                StreamWriter streamWriter = null;
                // Declared outside the try so the finally block can close whatever was opened.
                FileStream fileStream = null;
                try
                {
                    GridExporter exporter = null;
                    // Each index builds a different exporter; the text and XML cases open the file
                    // here, while the Excel exporter gets only the path.
                    switch (fileDialog.FilterIndex)
                    {
                        case 1:

                            // Make the Excel exporter responsible for creating the output stream.

                            exporter = new GridExcelExporter(fileDialog.FileName);
                            break;

                        case 2:

                            // FileMode.Create replaces an existing file of the same name.
                            fileStream = new FileStream(fileDialog.FileName, FileMode.Create, FileAccess.Write);
                            // Text is written in the system's default encoding.
                            streamWriter = new StreamWriter(fileStream, Encoding.Default);
                            // Case 2 uses a comma separator; case 3 below is the same except for a
                            // tab.
                            exporter = new GridTextExporter(streamWriter, ",");
                            break;

                        case 3:

                            fileStream = new FileStream(fileDialog.FileName, FileMode.Create, FileAccess.Write);
                            streamWriter = new StreamWriter(fileStream, Encoding.Default);
                            exporter = new GridTextExporter(streamWriter, "\t");
                            break;

                        case 4:

                            fileStream = new FileStream(fileDialog.FileName, FileMode.Create, FileAccess.Write);
                            // XML is written as indented UTF-8, with "AuditTrail" passed to the
                            // exporter as a name.
                            exporter = new GridXmlExporter(new XmlTextWriter(fileStream, Encoding.UTF8)
                            { Formatting = Formatting.Indented }, "AuditTrail");
                            break;

                        default:
                            // abort
                            return;
                    }

                    exporter.Export(m_grid);

                    exporter.Dispose();     // important: will close associated streams
                }
                catch (IOException ex)
                {
                    // I/O, access and security errors are traced and shown to the user, and the
                    // dialog stays open.
                    Trace.WriteLineIf(ts.TraceError, ex, CatError);
                    Utilities.ShowExceptionMessage(this, ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    Trace.WriteLineIf(ts.TraceError, ex, CatError);
                    Utilities.ShowExceptionMessage(this, ex);
                }
                catch (SecurityException ex)
                {
                    Trace.WriteLineIf(ts.TraceError, ex, CatError);
                    Utilities.ShowExceptionMessage(this, ex);
                }
                catch (Exception ex)
                {
                    Trace.WriteLineIf(ts.TraceError, ex, CatError);
                    // Any other exception is traced and rethrown with its original stack.
                    throw;
                }
                finally
                {
                    // Must be done in an IDisposable object; but we're not one.

                    if (null != streamWriter)
                    {
                        // A StreamWriter disposes the FileStream it was given, so the text cases
                        // need no separate stream disposal.
                        streamWriter.Flush();
                        streamWriter.Dispose();
                    }
                    else if (null != fileStream)
                    {
                        // The XML case: closes the file when the export failed before the
                        // exporter closed it.
                        fileStream.Dispose();
                    }
                }
            }
        }

        private void OnGridBeforeCustomRowFilterDialog(object sender, BeforeCustomRowFilterDialogEventArgs e)
        {
            // The help button is added to each custom filter dialog before it is shown; both the
            // button and F1 lead to the same topic.
            e.CustomRowFiltersDialog.HelpButton = true;
            e.CustomRowFiltersDialog.HelpButtonClicked += new CancelEventHandler(CustomRowFilterDialogHelpButtonClicked);
            e.CustomRowFiltersDialog.HelpRequested += new HelpEventHandler(CustomRowFilterDialogHelpRequested);
        }

        private static void CustomRowFilterDialogHelpButtonClicked(object sender, CancelEventArgs e)
        {
            // Both help routes share one method, so they always show the same content.
            ShowCustomRowFilterDialogHelp(sender);
        }

        private static void CustomRowFilterDialogHelpRequested(object sender, HelpEventArgs e)
        {
            ShowCustomRowFilterDialogHelp(sender);
        }

        /// <summary>
        /// Show help for the custom row filter dialog box.
        /// </summary>
        /// <param name="sender">Invoking control for help.</param>
        private static void ShowCustomRowFilterDialogHelp(object sender)
        {
            // If the sender is not a Control, a null control is passed to both help calls.
            Control control = sender as Control;
            // The help contents are shown first, then the custom row filter topic.
            Utilities.ShowHelpContents(control);
            Utilities.ShowHelpTopic(control, HelpTopicId.CustomRowFilterDialogBox);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds the binding source and context menu created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuditTrailDialog));
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Entry", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ID");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Name");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn3 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("User");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn4 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Time", -1, null, 0, Infragistics.Win.UltraWinGrid.SortIndicator.Ascending, false);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn5 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Action");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn6 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Reason");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn7 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Comment");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn8 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Succeeded");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn9 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Message");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn10 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Exception");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn11 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("InSession");
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            this.m_entryBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.m_grid = new AuditTrailGrid();
            this.m_contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.groupByNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printPreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.m_statusLabelCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.m_statusStrip = new System.Windows.Forms.StatusStrip();
            this.buttonClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_entryBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_grid)).BeginInit();
            this.m_contextMenuStrip.SuspendLayout();
            this.m_statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_entryBindingSource
            // 
            this.m_entryBindingSource.DataMember = "Entry";
            this.m_entryBindingSource.DataSource = typeof(Agilent.MassSpectrometry.DataAnalysis.Quantitative.Compliance.AuditTrailDataSet);
            // 
            // m_grid
            // 
            resources.ApplyResources(this.m_grid, "m_grid");
            this.m_grid.ContextMenuStrip = this.m_contextMenuStrip;
            this.m_grid.DataSource = this.m_entryBindingSource;
            ultraGridColumn1.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            ultraGridColumn1.Header.VisiblePosition = 0;
            ultraGridColumn1.Hidden = true;
            ultraGridColumn2.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            ultraGridColumn2.Header.VisiblePosition = 1;
            ultraGridColumn3.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            ultraGridColumn3.Header.VisiblePosition = 2;
            ultraGridColumn4.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn4, "ultraGridColumn4");
            ultraGridColumn4.Header.VisiblePosition = 3;
            ultraGridColumn4.Width = 143;
            ultraGridColumn5.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            ultraGridColumn5.Header.VisiblePosition = 4;
            ultraGridColumn5.Width = 156;
            ultraGridColumn6.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            ultraGridColumn6.Header.VisiblePosition = 5;
            ultraGridColumn6.Width = 150;
            ultraGridColumn7.Header.VisiblePosition = 6;
            ultraGridColumn7.Width = 156;
            ultraGridColumn8.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            ultraGridColumn8.Header.VisiblePosition = 7;
            ultraGridColumn9.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            ultraGridColumn9.Header.VisiblePosition = 8;
            ultraGridColumn10.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            ultraGridColumn10.Header.VisiblePosition = 9;
            ultraGridColumn10.Hidden = true;
            ultraGridColumn11.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            ultraGridColumn11.Header.VisiblePosition = 10;
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn1,
            ultraGridColumn2,
            ultraGridColumn3,
            ultraGridColumn4,
            ultraGridColumn5,
            ultraGridColumn6,
            ultraGridColumn7,
            ultraGridColumn8,
            ultraGridColumn9,
            ultraGridColumn10,
            ultraGridColumn11});
            resources.ApplyResources(ultraGridBand1, "ultraGridBand1");
            this.m_grid.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.m_grid.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.m_grid.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.WithinBand;
            this.m_grid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.m_grid.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.True;
            this.m_grid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.m_grid.DisplayLayout.Override.ColumnSizingArea = Infragistics.Win.UltraWinGrid.ColumnSizingArea.EntireColumn;
            appearance3.TextTrimming = Infragistics.Win.TextTrimming.Word;
            this.m_grid.DisplayLayout.Override.HeaderAppearance = appearance3;
            this.m_grid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.m_grid.DisplayLayout.Override.MaxSelectedRows = 1;
            this.m_grid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            this.m_grid.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.Single;
            this.m_grid.DisplayLayout.Override.SummaryDisplayArea = Infragistics.Win.UltraWinGrid.SummaryDisplayAreas.BottomFixed;
            this.m_grid.DisplayLayout.Override.WrapHeaderText = Infragistics.Win.DefaultableBoolean.True;
            this.m_grid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.m_grid.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.m_grid.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            this.m_grid.Exporting = false;
            this.m_grid.LastRawBandName = null;
            this.m_grid.LastRawColumnName = null;
            this.m_grid.Name = "m_grid";
            this.m_grid.BeforeCustomRowFilterDialog += new Infragistics.Win.UltraWinGrid.BeforeCustomRowFilterDialogEventHandler(this.OnGridBeforeCustomRowFilterDialog);
            this.m_grid.FilterRow += new Infragistics.Win.UltraWinGrid.FilterRowEventHandler(this.OnGridFilterRow);
            // 
            // m_contextMenuStrip
            // 
            this.m_contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exportToolStripMenuItem,
            this.toolStripMenuItem1,
            this.groupByNameToolStripMenuItem,
            this.toolStripMenuItem2,
            this.printToolStripMenuItem,
            this.printPreviewToolStripMenuItem});
            this.m_contextMenuStrip.Name = "m_contextMenuStrip";
            resources.ApplyResources(this.m_contextMenuStrip, "m_contextMenuStrip");
            this.m_contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuOpening);
            this.m_contextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.OnContextMenuItemClicked);
            // 
            // exportToolStripMenuItem
            // 
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            resources.ApplyResources(this.exportToolStripMenuItem, "exportToolStripMenuItem");
            this.exportToolStripMenuItem.Tag = "Export";
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            //
            // groupByNameToolStripMenuItem
            // 
            this.groupByNameToolStripMenuItem.Name = "groupByNameToolStripMenuItem";
            resources.ApplyResources(this.groupByNameToolStripMenuItem, "groupByNameToolStripMenuItem");
            this.groupByNameToolStripMenuItem.Tag = "GroupByName";
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // printToolStripMenuItem
            // 
            this.printToolStripMenuItem.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.Properties.Resources.PRINT;
            resources.ApplyResources(this.printToolStripMenuItem, "printToolStripMenuItem");
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            this.printToolStripMenuItem.Tag = "Print";
            // 
            // printPreviewToolStripMenuItem
            // 
            this.printPreviewToolStripMenuItem.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.Properties.Resources.PRINTPREVIEW;
            resources.ApplyResources(this.printPreviewToolStripMenuItem, "printPreviewToolStripMenuItem");
            this.printPreviewToolStripMenuItem.Name = "printPreviewToolStripMenuItem";
            this.printPreviewToolStripMenuItem.Tag = "PrintPreview";
            // 
            // m_toolStripStatusLabel
            // 
            this.m_toolStripStatusLabel.Name = "m_toolStripStatusLabel";
            resources.ApplyResources(this.m_toolStripStatusLabel, "m_toolStripStatusLabel");
            this.m_toolStripStatusLabel.Spring = true;
            // 
            // m_statusLabelCount
            // 
            this.m_statusLabelCount.Name = "m_statusLabelCount";
            resources.ApplyResources(this.m_statusLabelCount, "m_statusLabelCount");
            // 
            // m_statusStrip
            // 
            this.m_statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_toolStripStatusLabel,
            this.m_statusLabelCount});
            resources.ApplyResources(this.m_statusStrip, "m_statusStrip");
            this.m_statusStrip.Name = "m_statusStrip";
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // AuditTrailDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.m_grid);
            this.Controls.Add(this.m_statusStrip);
            this.MinimizeBox = false;
            this.Name = "AuditTrailDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.m_entryBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_grid)).EndInit();
            this.m_contextMenuStrip.ResumeLayout(false);
            this.m_statusStrip.ResumeLayout(false);
            this.m_statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Bound to the data set in OnLoad; its DataMember selects the Entry table.
        /// </summary>
        private BindingSource m_entryBindingSource;
        /// <summary>
        /// Every column but Comment is set to NoEdit, so Comment is the only cell that can be in
        /// edit mode when OnClosing leaves edit mode.
        /// </summary>
        private AuditTrailGrid m_grid;
        /// <summary>
        /// Attached to the grid; Opening updates item state and ItemClicked runs the tool named by
        /// the item's Tag.
        /// </summary>
        private ContextMenuStrip m_contextMenuStrip;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripMenuItem printToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        /// <summary>
        /// Its Checked state mirrors whether the grid is in OutlookGroupBy view.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem groupByNameToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem printPreviewToolStripMenuItem;
        /// <summary>
        /// Set to Spring, so it takes up the free space and pushes the count label to the right.
        /// </summary>
        private System.Windows.Forms.ToolStripStatusLabel m_toolStripStatusLabel;
        /// <summary>
        /// Written only by UpdateStatusBar.
        /// </summary>
        private System.Windows.Forms.ToolStripStatusLabel m_statusLabelCount;
        private System.Windows.Forms.StatusStrip m_statusStrip;
        /// <summary>
        /// Its DialogResult is Cancel and it is the form's CancelButton, so clicking it or pressing
        /// Esc closes the dialog.
        /// </summary>
        private System.Windows.Forms.Button buttonClose;


        #endregion
    }
}
