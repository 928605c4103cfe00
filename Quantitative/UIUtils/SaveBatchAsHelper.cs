/*
 * Saves the loaded batch under a new file name. Do shows the batch dialog in save-as mode,
 * starting at the current batch directory, and rejects any other folder with a warning. It then
 * runs _SaveAs inside a marquee ProgressDialog. _SaveAs executes CmdSaveBatchTableAs with the
 * current batch id and the chosen folder and file, and keeps any exception in m_exception instead
 * of rethrowing it. After the dialog closes, Do raises that stored exception as UIException.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIScriptIF;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs2;


namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    public sealed class SaveBatchAsHelper : IDisposable
    {
        private const string CatError  = "[ERROR] SaveBatchAsHelper";
        private const string CatEnter  = "[ENTER] SaveBatchAsHelper";
        private const string CatFinish = "[FINISH] SaveBatchAsHelper";

        private IUIState  m_uiState;
        private string    m_batchFolder;
        private string    m_batchFile;
        /// <summary>
        /// Written by _SaveAs while the progress dialog is shown and read by Do afterwards; this
        /// field is how a failure gets out of the dialog.
        /// </summary>
        private Exception m_exception;

        /// <summary>
        /// Throws ArgumentNullException for a null state; otherwise returns false on cancel or a
        /// different folder, and true once the save command has run without an exception.
        /// </summary>
        public static bool Do(IUIState uiState)
        {
            if (uiState == null)
            {
                throw new ArgumentNullException("uiState");
            }

            using (SaveBatchAsHelper sb = new SaveBatchAsHelper(uiState))
            {
                return sb.Do();
            }
        }

        private SaveBatchAsHelper(IUIState uiState)
        {
            m_uiState = uiState;
        }

        ~SaveBatchAsHelper()
        {
        }
        #region IDispose

        public void Dispose()
        {
            GC.SuppressFinalize(this);

            m_uiState     = null;
            m_batchFolder = null;
            m_batchFile   = null;
            m_exception   = null;
        }

        #endregion

        #region private helpers

        private bool Do()
        {
            SecurityPermission sp = new SecurityPermission(SecurityPermissionFlag.UnmanagedCode);
            sp.Demand();

            using (BatchFileDialog bfds = new BatchFileDialog(BatchFileDialogMode.SaveAs))
            {
                bfds.InitialDir = m_uiState.BatchDirectory;

                if (!bfds.ShowDialog(m_uiState.MainFrame))
                {
                    // user cancelled
                    return false;
                }

                m_batchFolder = bfds.BatchFolder;
                m_batchFile   = bfds.BatchFile;
            }
            // verify
            {
                // Both paths are made absolute, stripped of trailing backslashes and compared
                // ignoring case; for example D:\Data\Run1\ and D:\data\run1 both become paths
                // without the trailing slash and match, so the save goes ahead.
                string chosenFolder = Path.GetFullPath(m_batchFolder);
                string currentFolder = Path.GetFullPath(m_uiState.BatchDirectory);

                chosenFolder = chosenFolder.TrimEnd(new char[] { '\\' });
                currentFolder = currentFolder.TrimEnd(new char[] { '\\' });

                // Only the file name may change: choosing any other folder shows a warning and
                // nothing is saved.
                if (String.Compare(chosenFolder, currentFolder, StringComparison.CurrentCultureIgnoreCase) != 0)
                {
                    m_uiState.ShowMessage(
                        Properties.Resources.Msg_PleaseSaveBatchInSameFolder,
                        null,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);

                    return false;
                }
            }

            using (ProgressDialog pd = new ProgressDialog())
            {
                pd.UseWaitCursor = true;
                pd.Text    = Properties.Resources.SaveBatch_Title;
                pd.Message = Properties.Resources.SaveBatch_Msg;
                pd.Marquee = true;

                // _SaveAs runs while the dialog is shown; the dialog is passed as sender and used
                // as the command owner.
                pd.DoWork += _SaveAs;

                pd.ShowDialog(m_uiState.MainFrame);
            }

            // rethrow the exception to the closest app wide handler
            if (m_exception != null)
            {
                // Raised after the using block, so the progress dialog is already disposed; the
                // original exception is kept as the inner exception.
                throw new UIException(m_exception.Message, m_exception);
            }
            return true;
        }

        private void _SaveAs(object sender, DoWorkEventArgs e)
        {
            Trace.WriteLineIf(Agilent.MassSpectrometry.DataAnalysis.Quantitative.ts.TraceEnterFinish, "SaveAs", CatEnter);

            try
            {
                Type cmdType = typeof(CmdSaveBatchTableAs);
                IWin32Window owner = sender as IWin32Window;

                m_uiState.ExecuteCommand(owner, cmdType,
                    new Object[] { m_uiState.CurrentBatchId, m_batchFolder, m_batchFile });
            }
            catch (Exception exception)
            {
                Trace.WriteLineIf(Agilent.MassSpectrometry.DataAnalysis.Quantitative.ts.TraceError, exception, CatError);
                // Stored rather than rethrown, so Do raises the failure once the dialog has
                // closed.
                m_exception = exception;
            }
            finally
            {
                Trace.WriteLineIf(Agilent.MassSpectrometry.DataAnalysis.Quantitative.ts.TraceEnterFinish, "SaveAs", CatFinish);
            }
        }

        #endregion
    }
}
