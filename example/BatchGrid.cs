using System;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Grid;
using Infragistics.Win.UltraWinGrid;

namespace QuantExample
{
    /// <summary>
    /// The open batch's samples (the Batch band) in a grid built on GridControlBase: captions and
    /// column layout from the grid configuration, sample columns editable, and a "Table" menu to
    /// copy, paste, print, preview, set up the page, export and hide or reset columns.
    /// </summary>
    public class BatchGrid : GridControlBase
    {
        /// <summary>The grid configuration section of this grid.</summary>
        public const string Section = "Batch";

        private static readonly string[] s_defaultColumns =
        {
            "SampleName", "DataFileName", "SampleType", "LevelName", "AcqDateTime", "Dilution",
            "SampleAmount", "TotalSampleAmount", "ISTDDilution", "QuantitationMessage"
        };

        private static readonly string[] s_editableColumns =
        {
            "SampleName", "SampleType", "LevelName", "Dilution", "SampleAmount", "TotalSampleAmount", "ISTDDilution"
        };

        private UltraGridBand m_band;
        private DataTable m_table;

        public BatchGrid()
        {
            Dock = DockStyle.Fill;
            SetDefaultBehavior();
            DisplayLayout.ViewStyle = ViewStyle.SingleBand;
        }

        /// <summary>
        /// The Batch table, or a BindingSource over it. When its band first shows, the band gets
        /// the column layout of the grid configuration.
        /// </summary>
        public new object DataSource
        {
            get
            {
                return base.DataSource;
            }
            set
            {
                base.DataSource = value;
                BindingSource source = value as BindingSource;
                if (null != source)
                {
                    source.DataSourceChanged += delegate { OnBound(); };
                }
                OnBound();
            }
        }

        /// <summary>
        /// The "Table" menu for the form's batch grid; the grid's column layout is saved to the
        /// grid configuration when the form closes.
        /// </summary>
        public static ToolStripMenuItem CreateMenu(Form form)
        {
            BatchGrid grid = Find(form.Controls);
            form.FormClosed += delegate { grid.SaveLayout(); };
            ToolStripMenuItem table = new ToolStripMenuItem("&Table");
            table.DropDownItems.Add(new ToolStripMenuItem("&Copy", null, delegate { if (grid.CanCopy) grid.Copy(); }, Keys.Control | Keys.C));
            table.DropDownItems.Add(new ToolStripMenuItem("&Paste", null, delegate { if (grid.CanPaste) grid.Paste(); }, Keys.Control | Keys.V));
            table.DropDownItems.Add(new ToolStripSeparator());
            table.DropDownItems.Add("&Hide Column", null, delegate { if (null != grid.ActiveCell) grid.ActiveCell.Column.Hidden = true; });
            table.DropDownItems.Add("&Reset Columns", null, delegate { grid.ResetColumns(); });
            table.DropDownItems.Add(new ToolStripSeparator());
            table.DropDownItems.Add("Print Pre&view...", null, delegate { if (grid.CanPrint) grid.DisplayPrintPreview(); });
            table.DropDownItems.Add("Page Set&up...", null, delegate { grid.PageSetup(); });
            table.DropDownItems.Add("P&rint...", null, delegate { if (grid.CanPrint) grid.Print(true); });
            table.DropDownItems.Add("&Export...", null, delegate { grid.ShowExportDialog(); });
            return table;
        }

        /// <summary>Saves the shown columns, in their order, to the grid configuration.</summary>
        public void SaveLayout()
        {
            if (null != m_band)
            {
                BandConfig config = new BandConfig(m_band.Key);
                config.ReadFromBand(m_band);
                config.SaveToConfigFile(Section);
            }
        }

        /// <summary>Writes the shown rows and columns to a .xlsx, .csv, .xml or (else) tab-separated text file.</summary>
        public void ExportTo(string fileName)
        {
            string extension = Path.GetExtension(fileName).ToLowerInvariant();
            bool text = ".xlsx" != extension && ".xml" != extension;
            using (StreamWriter writer = text ? new StreamWriter(fileName, false, Encoding.UTF8) : null)
            using (GridExporter exporter = text ? new GridTextExporter(writer, ".csv" == extension ? "," : "\t")
                : ".xml" == extension ? new GridXmlExporter(new XmlTextWriter(fileName, Encoding.UTF8) { Formatting = Formatting.Indented }, Section)
                : (GridExporter)new GridExcelExporter(fileName))
            {
                exporter.Export(this);
            }
        }

        public override void ResetColumns()
        {
            if (null != m_band)
            {
                ApplyLayout(false);
            }
        }

        protected override bool IsEditable(UltraGridCell cell)
        {
            return null != cell && 0 <= Array.IndexOf(s_editableColumns, cell.Column.Key);
        }

        /// <summary>
        /// The band gets the configured layout when it first shows (later tables keep the columns
        /// as the user left them); the columns are fitted to each new table.
        /// </summary>
        private void OnBound()
        {
            object source = DataSource;
            while (source is BindingSource)
            {
                source = ((BindingSource)source).DataSource;
            }
            DataTable table = source as DataTable;
            if (null == table || table == m_table)
            {
                return;
            }
            m_table = table;
            if (m_band != DisplayLayout.Bands[0])
            {
                m_band = DisplayLayout.Bands[0];
                ApplyLayout(true);
            }
            // The new rows are fitted once shown.
            if (IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(AutoFitColumns));
            }
        }

        private void ApplyLayout(bool readConfig)
        {
            BandConfig config = new BandConfig(m_band.Key);
            config.SetDefault(Section, m_table, readConfig, s_defaultColumns, InstrumentType.Unknown);
            foreach (ColumnConfig column in config.ColumnConfigs)
            {
                // Columns without a configured caption get their name split into words.
                if (column.Caption == column.Name)
                {
                    column.Caption = Regex.Replace(column.Name, "(?<=[a-z])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
                }
            }
            config.UpdateColumns(new GridConfigBase(Section, InstrumentType.Unknown), m_band);
            LastRawBandName = m_band.Key;
        }

        private static BatchGrid Find(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                BatchGrid grid = control as BatchGrid ?? Find(control.Controls);
                if (null != grid)
                {
                    return grid;
                }
            }
            return null;
        }

        private void ShowExportDialog()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = "Export";
                dialog.Filter = "Excel Files (*.xlsx)|*.xlsx|CSV Files (*.csv)|*.csv|Tab Delimited Files (*.txt)|*.txt|XML Files (*.xml)|*.xml";
                dialog.InitialDirectory = UIConfiguration.LastFileFolder;
                if (DialogResult.OK != dialog.ShowDialog(this))
                {
                    return;
                }
                UIConfiguration.LastFileFolder = Path.GetDirectoryName(dialog.FileName);
                try
                {
                    ExportTo(dialog.FileName);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    MessageBox.Show(this, ex.Message, dialog.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }
    }
}
