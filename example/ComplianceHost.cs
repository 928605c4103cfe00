using System.IO;
using System.Windows.Forms;
using Agilent.MassSpectrometry.Compliance;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Compliance;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs;

namespace QuantExample
{
    /// <summary>
    /// The start's side of the configured compliance service: before an audited command it asks
    /// for the user and a reason, and the command is then recorded in the audit trail of the batch
    /// it leaves open, which the local compliance service keeps beside the batch file.
    /// </summary>
    public static class ComplianceHost
    {
        private static string s_auditedBatch;
        private static string[] s_pendingEntry;

        /// <summary>Follows the open batch of the host, after each command.</summary>
        public static void Track(HostUIState ui)
        {
            ui.BatchChanged += delegate { OnBatchChanged(ui); };
        }

        /// <summary>
        /// Asks for the user and the reason of an audited command (on the owner's thread); throws
        /// ApplicationCommandCancelledException when the user cancels or is not validated.
        /// </summary>
        public static void PerformPreCommand(IWin32Window owner, string commandName, string actionText)
        {
            ICompliance compliance = ComplianceFactory.Instance;
            Control control = owner as Control;
            if (compliance == null)
            {
                return;
            }
            if (control != null && control.InvokeRequired)
            {
                control.Invoke(new MethodInvoker(() => PerformPreCommand(owner, commandName, actionText)));
                return;
            }
            using (ValidateUserReasonDialog dialog = new ValidateUserReasonDialog())
            {
                dialog.Compliance = compliance;
                dialog.ActionString = actionText;
                // The dialog closes with OK also when it gave up after its last wrong password.
                if (DialogResult.OK != dialog.ShowDialog(owner)
                    || (compliance is LocalCompliance local && local.UserValidationExecuted))
                {
                    throw new ApplicationCommandCancelledException(actionText);
                }
            }
            s_pendingEntry = new string[] { commandName, actionText };
        }

        private static void OnBatchChanged(HostUIState ui)
        {
            LocalCompliance compliance = ComplianceFactory.Instance as LocalCompliance;
            if (compliance == null)
            {
                return;
            }
            BatchFile batch = ui.HasBatch ? ui.Context.BatchFiles[ui.CurrentBatchId] : null;
            string path = batch != null && batch.BatchAttributes.AuditTrail ? batch.BatchFilePath : null;
            if (path != s_auditedBatch)
            {
                s_auditedBatch = path;
                compliance.SetBatch(path == null ? null : Path.GetDirectoryName(path), Path.GetFileName(path));
            }
            if (path != null && s_pendingEntry != null)
            {
                compliance.AddEntry(s_pendingEntry[0], s_pendingEntry[1], true, null, null);
                s_pendingEntry = null;
            }
        }
    }
}
