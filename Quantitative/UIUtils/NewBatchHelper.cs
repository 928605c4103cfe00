/*
 * Creates a new batch through the UI. Do wraps a short-lived helper whose _Do first offers to save
 * unsaved changes, then shows a batch file dialog for the folder, file name and audit trail
 * choice, and stores them in fields. It then shows a progress dialog whose background work,
 * _CreateBatch, reads those fields to close any open batch and run the new batch command. An
 * exception reported by the progress dialog is rethrown to the caller wrapped in a UIException.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Compliance;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs2;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIScriptIF;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.Properties;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    /// <summary>
    /// NewBatchHelper
    /// </summary>
    public sealed class NewBatchHelper : IDisposable
    {
        #region Constants

        /// <summary>
        /// Trace categories that tag the error, enter and finish messages written by _CreateBatch.
        /// </summary>
        private const string CatError = "[ERROR] NewBatchHelper";
        private const string CatEnter = "[ENTER] NewBatchHelper";
        private const string CatFinish = "[FINISH] NewBatchHelper";
        private const string CatVerbose = "[VERBOSE] NewBatchHelper";

        #endregion Constants

        #region Fields

        private IUIState m_uiState;
        private string m_batchFolder;
        private string m_batchFile;
        /// <summary>
        /// Stays false unless the dialog offered the audit trail option; _CreateBatch passes it to
        /// the new batch command.
        /// </summary>
        private bool m_auditTrail;

        #endregion Fields

        #region ctor/Finalize/Dispose
        /// <summary>
        /// Do method.
        /// </summary>
        /// <param name="uiState"></param>
        /// <returns></returns>
        public static bool Do(IUIState uiState)
        {
            if (null == uiState)
            { // error.
                throw new ArgumentNullException("uiState");
            }
            // The using block runs Dispose, which clears the fields, even when _Do throws.
            using (NewBatchHelper self = new NewBatchHelper(uiState))
            {
                return self._Do();
            }
        }

        private NewBatchHelper(IUIState uiState)
        {
            m_uiState = uiState;
        }

        /// <summary>
        /// Finalize method.
        /// </summary>
        ~NewBatchHelper()
        {
            // Must call Dispose() or Finalizer will be called by GC manager at some
            // undetermined time.  Might be when our DLL is unloaded which could
            // cause it to throw an exception.
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        public void Dispose()
        {
            // Take this object off of the Finalization queue
            // so that the cleanup code is not called when 
            // the garbage collector runs
            GC.SuppressFinalize(this);

            m_uiState = null;
            m_batchFolder = null;
            m_batchFile = null;
        }

        #endregion ctor/Finalize/Dispose

        #region Helpers

        // Do.
        private bool _Do()
        {
            // When the batch has unsaved changes and AskSave returns false, nothing else happens
            // and Do returns false.
            if (m_uiState.IsBatchDirty
            && !SaveCloseBatchHelper.AskSave(m_uiState))
            {
                return false;
            }

            // Demand throws a SecurityException before any dialog is shown if callers lack
            // permission for unmanaged code.
            new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Demand();

            //  Use the dialog to select batch path and file name
            using (BatchFileDialog dlg = new BatchFileDialog(BatchFileDialogMode.New))
            {
                // The audit trail checkbox is offered only when compliance is installed; if
                // compliance always requires it, the box is checked and locked.
                if (Compliance.ComplianceFactory.IsInstalled)
                {
                    dlg.AllowAuditTrail = true;
                    ICompliance compliance = Compliance.ComplianceFactory.Instance;
                    if (null != compliance
                    && compliance.AlwaysAuditTrail)
                    {
                        dlg.AuditTrail = true;
                        dlg.AuditTrailCheckboxEnabled = false;
                    }
                }

                // Start in the last batch folder, falling back to the shared customer home; if
                // both give empty, the dialog keeps its own initial folder.
                string folder = FileUtilities.GetFolder(UIConfiguration.LastBatchFolder);
                if (string.IsNullOrEmpty(folder))
                {
                    folder = FileUtilities.GetFolder(FileUtilities.SharedCustomerHome);
                }
                if (!string.IsNullOrEmpty(folder))
                {
                    dlg.InitialDir = folder;
                }

                // On cancel, the fields and the remembered last folder stay unchanged.
                if (!dlg.ShowDialog(m_uiState.MainFrame))
                {
                    return false;
                }
                m_batchFolder = dlg.BatchFolder;
                m_batchFile = dlg.BatchFile;
                UIConfiguration.LastBatchFolder = m_batchFolder;

                // Reading AuditTrail only when it was allowed keeps m_auditTrail false otherwise.
                if (dlg.AllowAuditTrail)
                {
                    m_auditTrail = dlg.AuditTrail;
                }
            }

            // Finish
            using (ProgressDialog pd = new ProgressDialog())
            {
                pd.UseWaitCursor = true;
                pd.Text = Resources.NewBatch_Title;
                pd.Message = Resources.NewBatch_Msg;
                pd.Marquee = true;
                // _CreateBatch runs as the DoWork handler, so the folder, file and audit trail
                // fields must be set before ShowDialog.
                pd.DoWork += new DoWorkEventHandler(_CreateBatch);
                pd.ShowDialog(m_uiState.MainFrame);

                // Wrapping keeps the original exception as the inner exception.
                if (null != pd.Exception)
                {   // MH BZ 10031 Exception thrown when issuing command during demo mode
                    throw new UIException(pd.Exception.Message, pd.Exception);
                }
            }

            return true;
        } // _Do

        // Perform the work of creating a new batch.
        private void _CreateBatch(object sender, DoWorkEventArgs e)
        {
            System.Diagnostics.Trace.WriteLineIf(ts.TraceEnterFinish, "_CreateBatch", CatEnter);
            try
            {
                // The as cast gives null when the sender is not a window; the result is passed to
                // every command as its owner.
                IWin32Window view = sender as IWin32Window;
                Type cmdType;
                // An open batch is closed by its id before the new one is created.
                if (m_uiState.HasBatch)
                {
                    cmdType = typeof(CmdCloseBatchTable);
                    m_uiState.ExecuteCommand(view, cmdType, m_uiState.CurrentBatchId);
                }

                cmdType = typeof(CmdNewBatchTable);
                // The compliance pre-command must run before the new batch command, and only when
                // the audit trail was chosen.
                if (m_auditTrail)
                {
                    m_uiState.PerformCompliancePreCommand(view, cmdType.Name, Resources.Action_NewBatch);
                }

                m_uiState.ExecuteCommand(view, cmdType, m_batchFolder, m_batchFile, m_auditTrail);
            }
            catch (Exception ex)
            {
                // Logged, then rethrown unchanged so the failure reaches the progress dialog.
                System.Diagnostics.Trace.WriteLineIf(ts.TraceError, ex, CatError);
                throw;
            }
            finally
            {
                System.Diagnostics.Trace.WriteLineIf(ts.TraceEnterFinish, "_Createbatch", CatFinish);
            }
        } // _CreateBatch

        #endregion Helpers

    } // NewBatchHelper
} // namespace
