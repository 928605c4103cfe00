using System;
using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;

namespace QuantExample
{
    /// <summary>
    /// The main window: a menu that reaches every job, and the open batch. A part adds its menu
    /// with one line in the constructor, e.g. <c>AddMenu(new ReportMenu(this))</c>, and works
    /// through <see cref="UIState"/> and <see cref="Context"/>.
    /// </summary>
    public class MainForm : Form
    {
        private const string Title = "Quantitative Analysis";
        private readonly MenuStrip m_menu = new MenuStrip();
        private readonly AppCommandContext m_context = new AppCommandContext();
        private readonly BatchView m_batchView = new BatchView();
        private readonly HostUIState m_uiState;

        public MainForm()
        {
            Text = Title;
            m_context.NumberFormat = new NumericFormat(InstrumentType.Unknown);
            Width = 1000;
            Height = 700;
            MethodErrorListPane errorListPane = new MethodErrorListPane();
            m_uiState = new HostUIState(this, m_context, errorListPane);
            m_uiState.BatchChanging += delegate { m_batchView.Unbind(); };
            m_uiState.BatchChanged += delegate { RefreshView(); };
            Controls.Add(m_batchView);
            Controls.Add(errorListPane);
            Controls.Add(m_menu);
            MainMenuStrip = m_menu;

            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("&New...", null, (s, e) => Run(() => NewBatchHelper.Do(m_uiState)));
            file.DropDownItems.Add("&Open...", null, (s, e) => Run(() => OpenBatchHelper.Do(m_uiState)));
            AddItem(file, "&Save", () => SaveCloseBatchHelper.Save(m_uiState));
            AddItem(file, "Save &As...", () => SaveBatchAsHelper.Do(m_uiState));
            AddItem(file, "&Close", () => SaveCloseBatchHelper.AskSaveClose(m_uiState));
            ReportMenu.AddTo(file, () => m_uiState.HasBatch ? m_context.BatchFiles[m_uiState.CurrentBatchId].BatchFilePath : null);
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add("E&xit", null, (s, e) => Close());
            file.DropDownOpening += delegate { EnableItems(file, m_uiState.HasBatch); };
            AddMenu(file);
            AddMenu(new MethodMenu(this));
            AddMenu(new AnalyzeMenu(m_context, RefreshView));
            AddMenu(BatchGrid.CreateMenu(this));
            AddMenu(new DialogsMenu(this));
            RefreshView();
        }

        /// <summary>The host's side of the workflow helpers.</summary>
        public HostUIState UIState
        {
            get { return m_uiState; }
        }

        /// <summary>The command context: the open batch and the edited method.</summary>
        public AppCommandContext Context
        {
            get { return m_context; }
        }

        /// <summary>Adds a menu to the main menu.</summary>
        public void AddMenu(ToolStripMenuItem menu)
        {
            m_menu.Items.Add(menu);
        }

        /// <summary>
        /// Runs a menu action: commits the edit in progress first, and shows the message of an
        /// exception it throws.
        /// </summary>
        public void Run(Func<bool> action)
        {
            m_batchView.EndEdit();
            try
            {
                action();
            }
            catch (Exception e)
            {
                Utilities.ShowExceptionMessage(this, e);
            }
            RefreshView();
        }

        /// <summary>Shows the context's batch and method again, and the batch file in the title.</summary>
        public void RefreshView()
        {
            m_batchView.Bind(m_context);
            Text = m_uiState.HasBatch ? Title + " - " + m_context.BatchFiles[m_uiState.CurrentBatchId].BatchFilePath : Title;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            m_batchView.EndEdit();
            bool close = false;
            Run(() => close = (!m_uiState.IsEditingMethod || SaveExitMethodHelper.AskSaveExit(m_uiState))
                && SaveCloseBatchHelper.AskSaveClose(m_uiState));
            e.Cancel = !close;
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_context.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds an item that runs the action through <see cref="Run"/>; <see cref="EnableItems"/>
        /// enables such items.
        /// </summary>
        public void AddItem(ToolStripMenuItem menu, string text, Func<bool> action)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, null, (s, e) => Run(action));
            item.Tag = true;
            menu.DropDownItems.Add(item);
        }

        /// <summary>Enables the items added by <see cref="AddItem"/> when the condition holds.</summary>
        public static void EnableItems(ToolStripMenuItem menu, bool enabled)
        {
            foreach (ToolStripItem item in menu.DropDownItems)
            {
                if (item.Tag is bool)
                {
                    item.Enabled = enabled;
                }
            }
        }
    }
}
