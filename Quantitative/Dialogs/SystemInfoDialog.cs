/*
 * Shows a modal grid of the modules loaded in the current process and the assemblies of the
 * loader's app domain, with file version and assembly attribute details, and can export that grid
 * to a tab-separated text file. ShowSystemInfo creates the dialog inside a new app domain,
 * attaches a SystemInfoLoader built in the calling domain, shows the dialog, and unloads the
 * domain afterwards. When the dialog is shown, and again whenever F5 is pressed, it asks the
 * loader to refill its item list. The loader clears the list, adds one item per process module,
 * pairing each module with the assembly whose location matches its path, and then adds one item
 * per unmatched assembly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs
{
    /// <summary>
    /// The system information dialog.</summary>
    public partial class SystemInfoDialog : Form
    {
        /// <summary>
        /// The base name of trace categories for this class.</summary>
        const string CatBase = "SystemInfoDialog";

        /// <summary>
        /// The name of the trace category for errors.</summary>
        const string CatError = "[ERROR] " + CatBase;

        /// <summary>
        /// The name of the trace category for enter.</summary>
        const string CatEnter = "[ENTER] " + CatBase;

        /// <summary>
        /// The name of the trace category for end.</summary>
        const string CatFinish = "[FINISH] " + CatBase;

        /// <summary>
        /// Show the system information dialog.</summary>
        /// <param name='parent'>the parent window</param>
        public static void ShowSystemInfo(IWin32Window parent)
        {
            // WI #085573, just create it in a separate app domain.
            AppDomain ad = null;
            // Stays null if the created object cannot be cast to SystemInfoDialog; in that case
            // nothing is shown, but the domain is still unloaded.
            SystemInfoDialog dlg = null;
            try
            {
                using (new ShowWaitCursor())
                {
                    // The domain is created under the wait cursor because creating the domain and
                    // loading this assembly into it can take noticeable time.
                    ad = AppDomain.CreateDomain("System Info");
                    // The form is instantiated inside the new domain, so dlg is a proxy, and every
                    // call made on it below crosses the domain boundary.
                    dlg = ad.CreateInstanceAndUnwrap(typeof(SystemInfoDialog).Assembly.FullName, typeof(SystemInfoDialog).FullName) as SystemInfoDialog;
                }

                if (null != dlg)
                {
                    // The loader is a MarshalByRefObject created in this domain, so its methods
                    // run here even when the dialog calls them from the other domain.
                    using (SystemInfoLoader loader = new SystemInfoLoader(dlg))
                    {
                        // Loader must be set before ShowDialog, because OnShown calls it
                        // immediately.
                        dlg.Loader = loader;
                        // Blocks until the dialog closes; the first load happens from OnShown
                        // during this call.
                        dlg.ShowDialog(parent);
                        // The dialog's domain handles what closing left queued (on Mono, taking
                        // its window off the screen) before the domain is unloaded.
                        ad.DoCallBack(Application.DoEvents);
                    }
                }
            }
            catch (Exception x)
            {
                // The failure is traced and rethrown unchanged, and the finally block still
                // unloads the domain.
                Trace.WriteLineIf(ts.TraceError, x, CatError);
                throw;
            }
            finally
            {
                if (null != ad)
                {
                    // Runs on every path, including a failed creation or an exception from the
                    // dialog, so the domain never outlives this call.
                    AppDomain.Unload(ad);
                }
            }
        }

        /// <summary>
        /// This object is used to synchronize access to the item collection.</summary>
        object m_lock = new object();

        /// <summary>
        /// The collection of system info items loader.</summary>
        SystemInfoLoader m_loader;

        /// <summary>
        /// Required designer variable that contains all the visual controls in this dialog.</summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The grid does not auto-generate columns; each declared column binds to an item property
        /// through its DataPropertyName.
        /// </summary>
        private System.Windows.Forms.Button m_buttonOk;
        private System.Windows.Forms.DataGridView m_gridView;
        private SystemInfoItemCollection m_items;
        private System.Windows.Forms.Button m_buttonExport;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn fileVersionDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn productNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn productVersionDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn companyNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn fileDescriptionDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn Language;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private System.Windows.Forms.DataGridViewTextBoxColumn commentsDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn internalNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn legalCopyrightDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn legalTrademarksDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn IsPathced;
        private System.Windows.Forms.DataGridViewCheckBoxColumn IsDebug;
        private System.Windows.Forms.DataGridViewCheckBoxColumn IsSpecialBuild;
        private System.Windows.Forms.DataGridViewCheckBoxColumn IsPrivateBuild;
        private System.Windows.Forms.DataGridViewTextBoxColumn privateBuildDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn specialBuildDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn AssemblyTitle;
        private System.Windows.Forms.DataGridViewTextBoxColumn AssemblyConfiguration;
        private System.Windows.Forms.DataGridViewTextBoxColumn AssemblyCulture;
        private System.Windows.Forms.DataGridViewTextBoxColumn Guid;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ComVisible;

        /// <summary>
        /// Initializes a new instance of the SystemInfoDialog class.</summary>
        public SystemInfoDialog()
        {
            // Builds the 23 bound, read-only grid columns and the item collection that serves as
            // the grid's DataSource.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.</summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Setting components to null means a second Dispose(true) skips the container.
            if (disposing && (components != null))
            {
                components.Dispose();
                components = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The collection of system info items loader.</summary>
        internal SystemInfoLoader Loader
        {
            get { return m_loader; }
            set { m_loader = value; }
        }

        /// <summary>
        /// This method is called after the dialog has been shown.</summary>
        /// <param name="e">event arguments that describe this event</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // StartLoad runs synchronously, so this returns only after every item has been added
            // or the load has failed.
            m_loader.StartLoad();
        }

        /// <summary>
        /// This method is called when the dialog is closing.</summary>
        /// <param name="e">event arguments that describe this event</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        /// <summary>
        /// Clear all items.</summary>
        internal void Clear()
        {
            // Uses the same lock as AddItem, so a clear can never interleave with an add.
            lock (m_lock)
            {
                m_items.Clear();
            }
        }

        /// <summary>
        /// Add an item to the collection.</summary>
        /// <param name='item'>the item to be added</param>
        internal void AddItem(SystemInfoItem item)
        {
            lock (m_lock)
            {
                m_items.Add(item);
            }
        }

        /// <summary>
        /// Handle the key down event.</summary>
        /// <param name='e'>the event arguments</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // KeyPreview is set in InitializeComponent, so the form sees F5 even when the grid has
            // focus; a reload clears the list and rebuilds it from scratch.
            if (Keys.F5 == e.KeyCode)
            {
                m_loader.StartLoad();
            }
        }

        /// <summary>
        /// Handle the OK button being clicked.
        /// Returns DialogResult.OK for dialog boxes.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnButtonOk(object sender, EventArgs e)
        {
            // Setting DialogResult closes the modal form and makes ShowDialog return OK.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Handle the export button being clicked.
        /// Write the grid contents to a tab separated text file.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnButtonExportClick(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
                dlg.DefaultExt = "txt";
                // Cancelling the file dialog leaves without writing anything.
                if (DialogResult.OK != dlg.ShowDialog(this))
                {
                    return;
                }

                try
                {
                    // The StreamWriter creates the chosen file, or overwrites it if it already
                    // exists.
                    using (StreamWriter writer = new StreamWriter(dlg.FileName))
                    {
                        // write column names.
                        int ic;
                        // The header line holds one header text per column, separated by tabs with
                        // no leading tab; the 23 columns give 22 tabs.
                        for (ic = 0; ic < m_gridView.Columns.Count; ic++)
                        {
                            if (0 < ic) { writer.Write('\t'); }

                            writer.Write(m_gridView.Columns[ic].HeaderText);
                        }
                        writer.WriteLine();

                        // write cell values.
                        DataGridViewRowCollection rowCollection = m_gridView.Rows;
                        // Because AllowUserToAddRows is false, Rows contains no placeholder for a
                        // new row, so every row written here is real data.
                        int count = rowCollection.Count;
                        for (int i = 0; i < count; i++)
                        {
                            DataGridViewRow row = rowCollection[i];

                            // write a row.
                            for (ic = 0; ic < m_gridView.Columns.Count; ic++)
                            {
                                if (0 < ic) { writer.Write('\t'); }

                                object value = row.Cells[ic].Value;
                                // A null cell still gets its tab separator, which keeps the fields
                                // aligned under their headers.
                                if (null != value)
                                {
                                    writer.Write(value.ToString());
                                }
                            }
                            writer.WriteLine();
                        }
                    }
                }
                catch (Exception x)
                {
                    // Write failures are traced and then rethrown to the caller of the click
                    // handler.
                    Trace.WriteLineIf(ts.TraceError, x, CatError);
                    throw;
                }
            }
        }

        /// <summary>
        /// Required method for Designer support.</summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemInfoDialog));
            this.m_buttonOk = new System.Windows.Forms.Button();
            this.m_buttonExport = new System.Windows.Forms.Button();
            this.m_gridView = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fileVersionDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.productNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.productVersionDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.companyNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fileDescriptionDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Language = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.commentsDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.internalNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.legalCopyrightDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.legalTrademarksDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IsPathced = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.IsDebug = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.IsSpecialBuild = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.IsPrivateBuild = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.privateBuildDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.specialBuildDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AssemblyTitle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AssemblyConfiguration = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AssemblyCulture = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Guid = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ComVisible = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.m_items = new SystemInfoItemCollection(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_gridView)).BeginInit();
            this.SuspendLayout();
            //
            // m_buttonOk
            //
            resources.ApplyResources(this.m_buttonOk, "m_buttonOk");
            this.m_buttonOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_buttonOk.Name = "m_buttonOk";
            this.m_buttonOk.Click += new System.EventHandler(this.OnButtonOk);
            //
            // m_buttonExport
            //
            resources.ApplyResources(this.m_buttonExport, "m_buttonExport");
            this.m_buttonExport.Name = "m_buttonExport";
            this.m_buttonExport.UseVisualStyleBackColor = true;
            this.m_buttonExport.Click += new System.EventHandler(this.OnButtonExportClick);
            //
            // m_gridView
            //
            this.m_gridView.AllowUserToAddRows = false;
            this.m_gridView.AllowUserToDeleteRows = false;
            this.m_gridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.m_gridView, "m_gridView");
            this.m_gridView.AutoGenerateColumns = false;
            this.m_gridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
            this.m_gridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                this.dataGridViewTextBoxColumn3,
                this.fileVersionDataGridViewTextBoxColumn,
                this.productNameDataGridViewTextBoxColumn,
                this.productVersionDataGridViewTextBoxColumn,
                this.companyNameDataGridViewTextBoxColumn,
                this.fileDescriptionDataGridViewTextBoxColumn,
                this.Language,
                this.dataGridViewTextBoxColumn6,
                this.commentsDataGridViewTextBoxColumn,
                this.internalNameDataGridViewTextBoxColumn,
                this.legalCopyrightDataGridViewTextBoxColumn,
                this.legalTrademarksDataGridViewTextBoxColumn,
                this.IsPathced,
                this.IsDebug,
                this.IsSpecialBuild,
                this.IsPrivateBuild,
                this.privateBuildDataGridViewTextBoxColumn,
                this.specialBuildDataGridViewTextBoxColumn,
                this.AssemblyTitle,
                this.AssemblyConfiguration,
                this.AssemblyCulture,
                this.Guid,
                this.ComVisible});
            this.m_gridView.DataSource = this.m_items;
            this.m_gridView.Name = "m_gridView";
            this.m_gridView.RowHeadersVisible = false;
            //
            // dataGridViewTextBoxColumn3
            //
            this.dataGridViewTextBoxColumn3.DataPropertyName = "Name";
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            //
            // fileVersionDataGridViewTextBoxColumn
            //
            this.fileVersionDataGridViewTextBoxColumn.DataPropertyName = "FileVersion";
            resources.ApplyResources(this.fileVersionDataGridViewTextBoxColumn, "fileVersionDataGridViewTextBoxColumn");
            this.fileVersionDataGridViewTextBoxColumn.Name = "fileVersionDataGridViewTextBoxColumn";
            this.fileVersionDataGridViewTextBoxColumn.ReadOnly = true;
            //
            // productNameDataGridViewTextBoxColumn
            //
            this.productNameDataGridViewTextBoxColumn.DataPropertyName = "ProductName";
            resources.ApplyResources(this.productNameDataGridViewTextBoxColumn, "productNameDataGridViewTextBoxColumn");
            this.productNameDataGridViewTextBoxColumn.Name = "productNameDataGridViewTextBoxColumn";
            this.productNameDataGridViewTextBoxColumn.ReadOnly = true;
            //
            // productVersionDataGridViewTextBoxColumn
            //
            this.productVersionDataGridViewTextBoxColumn.DataPropertyName = "ProductVersion";
            resources.ApplyResources(this.productVersionDataGridViewTextBoxColumn, "productVersionDataGridViewTextBoxColumn");
            this.productVersionDataGridViewTextBoxColumn.Name = "productVersionDataGridViewTextBoxColumn";
            this.productVersionDataGridViewTextBoxColumn.ReadOnly = true;
            //
            // companyNameDataGridViewTextBoxColumn
            //
            this.companyNameDataGridViewTextBoxColumn.DataPropertyName = "CompanyName";
            resources.ApplyResources(this.companyNameDataGridViewTextBoxColumn, "companyNameDataGridViewTextBoxColumn");
            this.companyNameDataGridViewTextBoxColumn.Name = "companyNameDataGridViewTextBoxColumn";
            this.companyNameDataGridViewTextBoxColumn.ReadOnly = true;
            //
            // fileDescriptionDataGridViewTextBoxColumn
            //
            this.fileDescriptionDataGridViewTextBoxColumn.DataPropertyName = "FileDescription";
            resources.ApplyResources(this.fileDescriptionDataGridViewTextBoxColumn, "fileDescriptionDataGridViewTextBoxColumn");
            this.fileDescriptionDataGridViewTextBoxColumn.Name = "fileDescriptionDataGridViewTextBoxColumn";
            this.fileDescriptionDataGridViewTextBoxColumn.ReadOnly = true;
            //
            // Language
            //
            this.Language.DataPropertyName = "Language";
            resources.ApplyResources(this.Language, "Language");
            this.Language.Name = "Language";
            this.Language.ReadOnly = true;
            //
            // dataGridViewTextBoxColumn6
            //
            this.dataGridViewTextBoxColumn6.DataPropertyName = "Location";
            resources.ApplyResources(this.dataGridViewTextBoxColumn6, "dataGridViewTextBoxColumn6");
            this.dataGridViewTextBoxColumn6.Name = "dataGridViewTextBoxColumn6";
            this.dataGridViewTextBoxColumn6.ReadOnly = true;
            //
            // commentsDataGridViewTextBoxColumn
            //
            this.commentsDataGridViewTextBoxColumn.DataPropertyName = "Comments";
            resources.ApplyResources(this.commentsDataGridViewTextBoxColumn, "commentsDataGridViewTextBoxColumn");
            this.commentsDataGridViewTextBoxColumn.Name = "commentsDataGridViewTextBoxColumn";
            this.commentsDataGridViewTextBoxColumn.ReadOnly = true;
            //
            // internalNameDataGridViewTextBoxColumn
            //
            this.internalNameDataGridViewTextBoxColumn.DataPropertyName = "InternalName";
            resources.ApplyResources(this.internalNameDataGridViewTextBoxColumn, "internalNameDataGridViewTextBoxColumn");
            this.internalNameDataGridViewTextBoxColumn.Name = "internalNameDataGridViewTextBoxColumn";
            this.internalNameDataGridViewTextBoxColumn.ReadOnly = true;
            //
            // legalCopyrightDataGridViewTextBoxColumn
            //
            this.legalCopyrightDataGridViewTextBoxColumn.DataPropertyName = "LegalCopyright";
            resources.ApplyResources(this.legalCopyrightDataGridViewTextBoxColumn, "legalCopyrightDataGridViewTextBoxColumn");
            this.legalCopyrightDataGridViewTextBoxColumn.Name = "legalCopyrightDataGridViewTextBoxColumn";
            this.legalCopyrightDataGridViewTextBoxColumn.ReadOnly = true;
            //
            // legalTrademarksDataGridViewTextBoxColumn
            //
            this.legalTrademarksDataGridViewTextBoxColumn.DataPropertyName = "LegalTrademarks";
            resources.ApplyResources(this.legalTrademarksDataGridViewTextBoxColumn, "legalTrademarksDataGridViewTextBoxColumn");
            this.legalTrademarksDataGridViewTextBoxColumn.Name = "legalTrademarksDataGridViewTextBoxColumn";
            this.legalTrademarksDataGridViewTextBoxColumn.ReadOnly = true;
            //
            // IsPathced
            //
            this.IsPathced.DataPropertyName = "IsPatched";
            resources.ApplyResources(this.IsPathced, "IsPathced");
            this.IsPathced.Name = "IsPathced";
            this.IsPathced.ReadOnly = true;
            this.IsPathced.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            //
            // IsDebug
            //
            this.IsDebug.DataPropertyName = "IsDebug";
            resources.ApplyResources(this.IsDebug, "IsDebug");
            this.IsDebug.Name = "IsDebug";
            this.IsDebug.ReadOnly = true;
            this.IsDebug.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            //
            // IsSpecialBuild
            //
            this.IsSpecialBuild.DataPropertyName = "IsSpecialBuild";
            resources.ApplyResources(this.IsSpecialBuild, "IsSpecialBuild");
            this.IsSpecialBuild.Name = "IsSpecialBuild";
            this.IsSpecialBuild.ReadOnly = true;
            this.IsSpecialBuild.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            //
            // IsPrivateBuild
            //
            this.IsPrivateBuild.DataPropertyName = "IsPrivateBuild";
            resources.ApplyResources(this.IsPrivateBuild, "IsPrivateBuild");
            this.IsPrivateBuild.Name = "IsPrivateBuild";
            this.IsPrivateBuild.ReadOnly = true;
            this.IsPrivateBuild.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            //
            // privateBuildDataGridViewTextBoxColumn
            //
            this.privateBuildDataGridViewTextBoxColumn.DataPropertyName = "PrivateBuild";
            resources.ApplyResources(this.privateBuildDataGridViewTextBoxColumn, "privateBuildDataGridViewTextBoxColumn");
            this.privateBuildDataGridViewTextBoxColumn.Name = "privateBuildDataGridViewTextBoxColumn";
            this.privateBuildDataGridViewTextBoxColumn.ReadOnly = true;
            //
            // specialBuildDataGridViewTextBoxColumn
            //
            this.specialBuildDataGridViewTextBoxColumn.DataPropertyName = "SpecialBuild";
            resources.ApplyResources(this.specialBuildDataGridViewTextBoxColumn, "specialBuildDataGridViewTextBoxColumn");
            this.specialBuildDataGridViewTextBoxColumn.Name = "specialBuildDataGridViewTextBoxColumn";
            this.specialBuildDataGridViewTextBoxColumn.ReadOnly = true;
            //
            // AssemblyTitle
            //
            this.AssemblyTitle.DataPropertyName = "AssemblyTitle";
            resources.ApplyResources(this.AssemblyTitle, "AssemblyTitle");
            this.AssemblyTitle.Name = "AssemblyTitle";
            this.AssemblyTitle.ReadOnly = true;
            //
            // AssemblyConfiguration
            //
            this.AssemblyConfiguration.DataPropertyName = "AssemblyConfiguration";
            resources.ApplyResources(this.AssemblyConfiguration, "AssemblyConfiguration");
            this.AssemblyConfiguration.Name = "AssemblyConfiguration";
            this.AssemblyConfiguration.ReadOnly = true;
            //
            // AssemblyCulture
            //
            this.AssemblyCulture.DataPropertyName = "AssemblyCulture";
            resources.ApplyResources(this.AssemblyCulture, "AssemblyCulture");
            this.AssemblyCulture.Name = "AssemblyCulture";
            this.AssemblyCulture.ReadOnly = true;
            //
            // Guid
            //
            this.Guid.DataPropertyName = "Guid";
            resources.ApplyResources(this.Guid, "Guid");
            this.Guid.Name = "Guid";
            this.Guid.ReadOnly = true;
            //
            // ComVisible
            //
            this.ComVisible.DataPropertyName = "ComVisible";
            resources.ApplyResources(this.ComVisible, "ComVisible");
            this.ComVisible.Name = "ComVisible";
            this.ComVisible.ReadOnly = true;
            //
            // m_items
            //
            this.m_items.AllowEdit = true;
            this.m_items.AllowNew = true;
            this.m_items.AllowRemove = true;
            this.m_items.RaiseListChangedEvents = true;
            this.m_items.SynchronizeInvoke = this;
            //
            // SystemInfoDialog
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_buttonExport);
            this.Controls.Add(this.m_buttonOk);
            this.Controls.Add(this.m_gridView);
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "SystemInfoDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            ((System.ComponentModel.ISupportInitialize)(this.m_gridView)).EndInit();
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Provides help to fetch infos.</summary>
    internal class SystemInfoLoader : MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the SystemInfoLoader class.</summary>
        /// <param name='dialog'>the system info dialog box</param>
        internal SystemInfoLoader(SystemInfoDialog dialog)
        {
            // All items are added through this dialog reference, which, from ShowSystemInfo, is a
            // proxy to the form in the other domain.
            m_dialog = dialog;
        }

        /// <summary>
        /// Dispose this object.</summary>
        void IDisposable.Dispose()
        {
        }

        /// <summary>
        /// Start the loading.</summary>
        internal void StartLoad()
        {
            // Runs on the calling thread; no background work is started.
            _StartLoad();
        }

        /// <summary>
        /// Start loading.</summary>
        private void _StartLoad()
        {
            try
            {
                // first clear everything.
                m_dialog.Clear();

                // Invariant lowercasing makes path keys match regardless of letter case and of the
                // current culture.
                CultureInfo cul = CultureInfo.InvariantCulture;

                // collect all assemblies.
                Dictionary<string, System.Reflection.Assembly> assemDict = new Dictionary<string, System.Reflection.Assembly>();

                // get all assemblies from the app domain.
                System.Reflection.Assembly[] assems = System.AppDomain.CurrentDomain.GetAssemblies();
                foreach (System.Reflection.Assembly assem in assems)
                {
                    // A dynamic assembly (e.g. an XmlSerializer's) has no file and its Location throws.
                    if (assem.IsDynamic) continue;
                    // Assemblies with no location are keyed by FullName, so they can never match a
                    // module path and always end up in the remaining-assemblies pass. If two
                    // assemblies give the same key, Add throws and the catch traces it and ends the
                    // load with only the items added so far.
                    if (String.IsNullOrEmpty(assem.Location))
                    {
                        assemDict.Add(assem.FullName, assem);
                    }
                    else
                    {
                        assemDict.Add(assem.Location.ToLower(cul), assem);
                    }
                }

                // get process modules
                Process process = Process.GetCurrentProcess();

                // try to fill the version and assembly info collections.
                foreach (ProcessModule module in process.Modules)
                {
                    // For example, the module path "C:\App\Foo.dll" becomes "c:\app\foo.dll",
                    // which matches an assembly stored under the same path written as
                    // "C:\APP\Foo.dll".
                    string key = module.FileName.ToLower(cul);
                    Assembly assembly = assemDict.ContainsKey(key) ? assemDict[key] : null;

                    // add an item to the collection.
                    SystemInfoItem item = new SystemInfoItem(module.FileVersionInfo, assembly);
                    // Modules with no matching assembly, such as native DLLs, still get an item,
                    // with a null assembly.
                    m_dialog.AddItem(item);

                    if (null != assembly)
                    {
                        // Removing the matched assembly ensures the loop below adds only
                        // assemblies that no module accounted for.
                        assemDict.Remove(key);
                    }
                }
                // All module data has been read at this point, so the process object can be
                // released before the remaining assemblies are added.
                process.Dispose();

                // add the remaining assemblies.
                foreach (Assembly assembly in assemDict.Values)
                {
                    // add an item to the collection.
                    SystemInfoItem item = new SystemInfoItem(null, assembly);
                    assembly.GetCustomAttributes(false);
                    // These items carry assembly information only, with null version info, because
                    // no process module matched them.
                    m_dialog.AddItem(item);
                }

            }
            catch (Exception x)
            {
                // Exceptions are traced and then swallowed, so the dialog stays open and keeps
                // whatever items were added before the failure.
                Trace.WriteLineIf(ts.TraceError, x, "[ERROR] SystemInfoLoader");
            }
        }

        /// <summary>
        /// The system info dialog box.</summary>
        SystemInfoDialog m_dialog;
    }
}
