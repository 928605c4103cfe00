/*
 * Saves and/or closes the current batch, optionally after asking the user. The four public entry
 * points differ only in three flags: AskSaveClose asks and then closes, AskSave only asks, Save
 * saves without asking, and Close closes without saving. Do returns true at once when no batch is
 * loaded and turns a Yes/No answer into the save flag. When anything remains to do, it runs
 * _SaveClose inside a marquee ProgressDialog, which saves before closing. Only a Cancel answer
 * yields false, and failures reported by the dialog are rethrown as UIException.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIScriptIF;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs2;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    public sealed class SaveCloseBatchHelper : IDisposable
    {
        private const string CatError  = "[ERROR] SaveCloseBatchHelper";
        private const string CatEnter  = "[ENTER] SaveCloseBatchHelper";
        private const string CatFinish = "[FINISH] SaveCloseBatchHelper";

        private IUIState m_uiState;
        /// <summary>
        /// Whether a dirty batch triggers the Yes/No/Cancel prompt; the answer replaces whatever
        /// m_saveBatch was given.
        /// </summary>
        private bool     m_askUserToSave;
        private bool     m_saveBatch;
        private bool     m_closeBatch;

        public static bool AskSaveClose(IUIState uiState)
        {
            return Do(uiState, true, false, true);
        }

        public static bool AskSave(IUIState uiState)
        {
            return Do(uiState, true, false, false);
        }

        public static bool Save(IUIState uiState)
        {
            return Do(uiState, false, true, false);
        }

        public static bool Close(IUIState uiState)
        {
            return Do(uiState, false, false, true);
        }

        #region Static Private Helpers

        private static bool Do(IUIState uiState, bool askUserToSave, bool saveBatch, bool closeBatch)
        {
            using (SaveCloseBatchHelper sscb = new SaveCloseBatchHelper(uiState, askUserToSave, saveBatch, closeBatch))
            {
                return sscb.Do();
            }
        }

        #endregion

        private SaveCloseBatchHelper(IUIState uiState, bool askUserToSave, bool saveBatch, bool closeBatch)
        {
            m_uiState = uiState;
            m_askUserToSave = askUserToSave;
            m_saveBatch = saveBatch;
            m_closeBatch = closeBatch;
        }

        ~SaveCloseBatchHelper()
        {
        }

        #region IDispose

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #endregion

        #region private helpers
        private bool Do()
        {
            if (!m_uiState.HasBatch)
            {
                return true;
            }

            // A clean batch skips the prompt and keeps the flags as given; for example, AskSave on
            // a clean batch has nothing to save or close, so it returns true below without a
            // dialog.
            if (m_askUserToSave && m_uiState.IsBatchDirty)
            {
                DialogResult result = m_uiState.ShowMessage(
                    Properties.Resources.SaveBatch_Prompt,
                    null,
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Warning);

                if (result == DialogResult.Cancel)
                {
                    // user canceled
                    return false;
                }

                // Yes saves and No discards; with AskSaveClose a No still closes the batch, only
                // without saving.
                m_saveBatch = (result == DialogResult.Yes);
            }

            // Nothing left to do, as when AskSave is answered No, ends here without showing a
            // progress dialog.
            if (!m_saveBatch && !m_closeBatch)
            {
                return true;
            }

            using (ProgressDialog pd = new ProgressDialog())
            {
                pd.UseWaitCursor = true;
                // The title and message name the save whenever saving, and the close only when
                // closing alone, even though both may run.
                pd.Text = (m_saveBatch)
                              ? Properties.Resources.SaveBatch_Title
                              : Properties.Resources.CloseBatch_Title;
                pd.Message = (m_saveBatch)
                                 ? Properties.Resources.SaveBatch_Msg
                                 : Properties.Resources.CloseBatch_Msg;
                pd.Marquee = true;

                // _SaveClose runs while the dialog is shown; the dialog arrives as sender and
                // becomes the command owner.
                pd.DoWork += _SaveClose;

                pd.ShowDialog(m_uiState.MainFrame);

                // rethrow exception
                if (pd.Exception != null)
                {
                    throw new UIException(pd.Exception.Message, pd.Exception);
                }
            }
            return true;
        }

        private void _SaveClose(object sender, DoWorkEventArgs e)
        {
            Trace.WriteLineIf(Agilent.MassSpectrometry.DataAnalysis.Quantitative.ts.TraceEnterFinish, "SaveClose", CatEnter);

            try
            {
                Type cmdType;

                IWin32Window owner = sender as IWin32Window;
                // Read once so the save and the close target the same batch id.
                short batchId = m_uiState.CurrentBatchId;

                // Save runs first; if it throws, the close is skipped and the exception
                // propagates.
                if (m_saveBatch)
                {
                    cmdType = typeof(CmdSaveBatchTable);
                    m_uiState.ExecuteCommand(owner, cmdType, new Object[] { batchId });
                }

                if (m_closeBatch)
                {
                    cmdType = typeof(CmdCloseBatchTable);
                    m_uiState.ExecuteCommand(owner, cmdType, new Object[] { batchId });
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLineIf(Agilent.MassSpectrometry.DataAnalysis.Quantitative.ts.TraceError, exception, CatError);
                throw;
            }
            finally
            {
                Trace.WriteLineIf(Agilent.MassSpectrometry.DataAnalysis.Quantitative.ts.TraceEnterFinish, "SaveClose", CatFinish);
            }
        }
        #endregion
    }

}
