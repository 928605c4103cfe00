using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;

namespace QuantExample
{
    /// <summary>
    /// The Method menu: edit the open batch's method, validate it, save it to a method file, apply
    /// it to all samples of the batch, close it and end the editing.
    /// </summary>
    public class MethodMenu : ToolStripMenuItem
    {
        private readonly MainForm m_form;
        private readonly ToolStripMenuItem m_edit;

        public MethodMenu(MainForm form) : base("&Method")
        {
            m_form = form;
            HostUIState ui = form.UIState;
            m_edit = new ToolStripMenuItem("&Edit", null, (s, e) => form.Run(StartEditing));
            DropDownItems.Add(m_edit);
            DropDownItems.Add(new ToolStripSeparator());
            form.AddItem(this, "&Validate", Validate);
            form.AddItem(this, "Save &As...", SaveAs);
            form.AddItem(this, "A&pply to All Samples...", () => SaveExitMethodHelper.AskSave(ui));
            form.AddItem(this, "&Close...", () => SaveExitMethodHelper.AskSaveClose(ui));
            form.AddItem(this, "E&xit Method Editing...", () => SaveExitMethodHelper.AskSaveExit(ui));
            DropDownOpening += delegate
            {
                m_edit.Enabled = ui.HasBatch && !ui.IsEditingMethod;
                MainForm.EnableItems(this, ui.IsEditingMethod);
            };
        }

        /// <summary>
        /// Starts editing the method of the open batch: a copy of its first sample's row with that
        /// sample's compounds, qualifiers and calibration levels.
        /// </summary>
        private bool StartEditing()
        {
            AppCommandContext context = m_form.Context;
            QuantitationDataSet method = new QuantitationDataSet();
            QuantitationDataSet.BatchRow[] samples = (QuantitationDataSet.BatchRow[])context.BatchDataSet.Batch.Select(
                "BatchID=" + m_form.UIState.CurrentBatchId, "SampleID");
            if (samples.Length > 0)
            {
                method.Batch.ImportRow(samples[0]);
                foreach (QuantitationDataSet.TargetCompoundRow compound in samples[0].GetTargetCompoundRows())
                {
                    method.TargetCompound.ImportRow(compound);
                    foreach (QuantitationDataSet.TargetQualifierRow qualifier in compound.GetTargetQualifierRows())
                    {
                        method.TargetQualifier.ImportRow(qualifier);
                    }
                    foreach (QuantitationDataSet.CalibrationRow level in compound.GetCalibrationRows())
                    {
                        method.Calibration.ImportRow(level);
                    }
                }
            }
            method.AcceptChanges();
            context.MethodDataSet = method;
            context.MethodFilePathName = null;
            return true;
        }

        /// <summary>Validates the edited method and shows its messages in the error list pane.</summary>
        private bool Validate()
        {
            bool valid = SaveExitMethodHelper.Validate(m_form.UIState, false);
            m_form.UIState.MethodErrorListPane.Visible = true;
            return valid;
        }

        /// <summary>Saves the edited method to a method file the user picks, after validating it.</summary>
        private bool SaveAs()
        {
            HostUIState ui = m_form.UIState;
            string path = SaveExitMethodHelper.AskMethodFilePath(ui);
            if (path == null || !SaveExitMethodHelper.Validate(ui, true))
            {
                return false;
            }
            ui.ExecuteCommand(null, typeof(CmdSaveMethodAs), path);
            return true;
        }
    }
}
