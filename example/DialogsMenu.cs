using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Compliance;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration.Reporting;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;

namespace QuantExample
{
    /// <summary>
    /// The Dialogs menu: the program's dialogs and UI utilities, on the open batch where they need
    /// one; the last item throws an exception no code handles.
    /// </summary>
    public class DialogsMenu : ToolStripMenuItem
    {
        private readonly MainForm m_form;
        private readonly ComponentPerceptionParams m_deconvolution = new ComponentPerceptionParams();
        private readonly LibrarySearchParams m_librarySearch = new LibrarySearchParams();
        private readonly CompoundIdentificationParams m_identification = new CompoundIdentificationParams();
        private readonly INumericFormat m_numberFormat = new NumericFormat(InstrumentType.Unknown);
        private Color? m_markerColor = Color.Red;
        private bool m_markerFill;
        private int? m_markerSize = 6;

        public DialogsMenu(MainForm form) : base("&Dialogs")
        {
            m_form = form;
            ComplianceHost.Track(form.UIState);

            Add("&Validate User...", ValidateUser);
            form.AddItem(this, "Batch &Attributes...", ShowBatchAttributes);
            form.AddItem(this, "&Select Samples...", SelectSamples);
            form.AddItem(this, "Average &Qualifier Ratios...", AverageQualifierRatios);
            Add("&Unknowns Analysis Parameters...", EditUnknownsParameters);
            Add("Selected m/z &Marker...", EditMarker);
            Add("System &Information...", () => Done(() => SystemInfoDialog.ShowSystemInfo(m_form)));
            Add("&Library...", () => PickFolders(new LibraryDialog()));
            Add("Sample &Folders...", () => PickFolders(new SampleDirectoriesDialog { AllowMultiSelect = true }));
            Add("&Export File...", PickExportFile);
            form.AddItem(this, "&Plot and Table...", ShowPlotWindow);
            form.AddItem(this, "&Compound Filters", ShowCompoundFilters);
            DropDownItems.Add(new ToolStripSeparator());
            Add("&Help Contents", () => Done(() => Utilities.ShowHelpContents(m_form)));
            Add("Help I&ndex", () => Done(() => Utilities.ShowHelpIndex(m_form)));
            Add("Help Sea&rch", () => Done(() => Utilities.ShowHelpSearch(m_form)));
            DropDownItems.Add(new ToolStripSeparator());
            DropDownItems.Add("&Throw an Unhandled Exception", null,
                delegate { throw new InvalidOperationException("An exception no code handles, thrown from the Dialogs menu."); });
            DropDownOpening += delegate { MainForm.EnableItems(this, form.UIState.HasBatch); };
        }

        private QuantitationDataSet.BatchRow[] Samples
        {
            get
            {
                return (QuantitationDataSet.BatchRow[])m_form.Context.BatchDataSet.Batch.Select(
                    "BatchID=" + m_form.UIState.CurrentBatchId, "SampleID");
            }
        }

        private void Add(string text, Func<bool> action)
        {
            DropDownItems.Add(text, null, (s, e) => m_form.Run(action));
        }

        private static bool Done(Action action)
        {
            action();
            return true;
        }

        private void Show(string message)
        {
            Utilities.ShowMessage(m_form, message, null, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private bool ValidateUser()
        {
            using (ValidateUserReasonDialog dialog = new ValidateUserReasonDialog())
            {
                dialog.Compliance = ComplianceFactory.Instance;
                dialog.ActionString = "Validate user";
                dialog.ValidateUserEnabled = ComplianceFactory.IsInstalled;
                dialog.ReasonEnabled = ComplianceFactory.IsInstalled;
                return DialogResult.OK == dialog.ShowDialog(m_form);
            }
        }

        private bool ShowBatchAttributes()
        {
            using (BatchAttributesDialog dialog = new BatchAttributesDialog())
            {
                dialog.Initialize(InstrumentType.Unknown, m_form.Context.BatchFiles[m_form.UIState.CurrentBatchId].BatchAttributes);
                return DialogResult.OK == dialog.ShowDialog(m_form);
            }
        }

        private bool SelectSamples()
        {
            using (SelectDataRowsDialog dialog = new SelectDataRowsDialog())
            {
                dialog.SetDataView(new DataView(m_form.Context.BatchDataSet.Batch, "BatchID=" + m_form.UIState.CurrentBatchId,
                    "SampleID", DataViewRowState.CurrentRows));
                dialog.AddColumn("SampleName", "Sample");
                dialog.AddColumn("SampleType", "Type");
                dialog.AddColumn("DataFileName", "Data File");
                dialog.MultiSelect = true;
                dialog.SelectRows("SampleType = 'Calibration'", true);
                if (DialogResult.OK != dialog.ShowDialog(m_form))
                {
                    return false;
                }
                Show("Picked: " + Join(dialog.GetSelectedRows(), "SampleName"));
                return true;
            }
        }

        private bool AverageQualifierRatios()
        {
            using (AverageQualifierRatiosDialog dialog = new AverageQualifierRatiosDialog())
            {
                QuantitationDataSet.BatchRow sample = Samples[0];
                dialog.SetDataView(new DataView(m_form.Context.BatchDataSet.TargetCompound,
                    string.Format(CultureInfo.InvariantCulture, "BatchID={0} AND SampleID={1}", sample.BatchID, sample.SampleID),
                    "CompoundID", DataViewRowState.CurrentRows));
                dialog.AddColumn("CompoundName", "Compound");
                dialog.AddColumn("MZ", "m/z", m_numberFormat.GetFormat(NumericColumnCategory.Mass));
                dialog.AddColumn("RetentionTime", "RT", m_numberFormat.GetFormat(NumericColumnCategory.Time));
                dialog.MultiSelect = true;
                if (DialogResult.OK != dialog.ShowDialog(m_form))
                {
                    return false;
                }
                Show(string.Format(CultureInfo.CurrentCulture, "Average the qualifier ratios of {0} over{1}{2}.",
                    Join(dialog.GetSelectedRows(), "CompoundName"), dialog.CalsChecked ? " calibrations" : string.Empty,
                    dialog.QCsChecked ? " QCs" : string.Empty));
                return true;
            }
        }

        private bool EditUnknownsParameters()
        {
            using (UnknownsAnalysisParametersDialog dialog = new UnknownsAnalysisParametersDialog())
            {
                dialog.ComponentPerceptionParams = m_deconvolution;
                dialog.LibrarySearchParams = m_librarySearch;
                dialog.CompoundIdentificationParams = m_identification;
                return DialogResult.OK == dialog.ShowDialog(m_form);
            }
        }

        private bool EditMarker()
        {
            using (SelectedMzMarkerDialog dialog = new SelectedMzMarkerDialog())
            {
                dialog.Color = m_markerColor;
                dialog.Fill = m_markerFill;
                dialog.Size = m_markerSize;
                if (DialogResult.OK != dialog.ShowDialog(m_form))
                {
                    return false;
                }
                m_markerColor = dialog.Color;
                m_markerFill = dialog.Fill;
                m_markerSize = dialog.Size;
                Show(string.Format(CultureInfo.CurrentCulture, "Marker: {0}, {1}, size {2}.",
                    m_markerColor, m_markerFill ? "filled" : "not filled", m_markerSize));
                return true;
            }
        }

        private bool PickFolders(DirectoriesDialog dialog)
        {
            if (m_form.UIState.HasBatch)
            {
                dialog.InitialDir = m_form.UIState.BatchDirectory;
            }
            if (!dialog.ShowDialog(m_form))
            {
                return false;
            }
            Show("Picked: " + dialog.Directories);
            return true;
        }

        private bool PickExportFile()
        {
            using (ExportFileDialog dialog = new ExportFileDialog())
            {
                dialog.Title = "Export";
                dialog.InitialDir = m_form.UIState.HasBatch ? m_form.UIState.BatchDirectory : null;
                dialog.Filter = "CSV files (*.csv)|*.csv|Text files (*.txt)|*.txt|All files (*.*)|*.*|";
                dialog.FilterIndex = 1;
                if (!dialog.ShowDialog(m_form))
                {
                    return false;
                }
                Show("Export to: " + dialog.FileName);
                return true;
            }
        }

        private bool ShowPlotWindow()
        {
            QuantitationDataSet.BatchRow sample = Samples[0];
            PlotWindow window = new PlotWindow(DataItemNavigator.GetFullSampleDataPath(m_form.Context.BatchDataSet, sample),
                new DataView(m_form.Context.BatchDataSet.Batch, "BatchID=" + sample.BatchID, "SampleID", DataViewRowState.CurrentRows));
            window.Show(m_form);
            return true;
        }

        /// <summary>The compounds of the first sample, grouped by their internal standard.</summary>
        private bool ShowCompoundFilters()
        {
            List<CompoundKey> keys = new List<CompoundKey>();
            List<ISTDFilterInfo> filters = new List<ISTDFilterInfo>();
            filters.Add(new ISTDFilterInfo(CompoundFilterType.FilterNoIstd, 0, null));
            foreach (QuantitationDataSet.TargetCompoundRow row in Samples[0].GetTargetCompoundRows())
            {
                keys.Add(new CompoundKey(row));
                if (!row.IsISTDFlagNull() && row.ISTDFlag)
                {
                    filters.Add(new ISTDFilterInfo(row));
                }
            }
            keys.Sort(CompoundKey.Compare);
            string time = m_numberFormat.GetFormat(NumericColumnCategory.Time);
            StringBuilder text = new StringBuilder();
            foreach (ISTDFilterInfo filter in filters)
            {
                text.AppendLine(filter.ToString() + ":");
                foreach (CompoundKey key in keys)
                {
                    if (filter.Matches(key))
                    {
                        text.AppendLine("    " + key.CompoundName + " at " + (key.RetentionTime.HasValue ? key.RetentionTime.Value.ToString(time) : "?"));
                    }
                }
            }
            Show(text.ToString());
            return true;
        }

        private static string Join(DataRow[] rows, string column)
        {
            return string.Join(", ", Array.ConvertAll(rows, r => Convert.ToString(r[column], CultureInfo.CurrentCulture)));
        }
    }
}
