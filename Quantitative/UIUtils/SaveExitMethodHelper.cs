/*
 * Finishes or leaves method editing, with optional saving. The entry points set four flags that Do
 * applies in a fixed order: ask the user, then validate and save, then clear the method, then end
 * method editing, and the first step returning false stops the rest. Saving applies the method to
 * every sample when a batch is loaded. With no batch it writes a method file, asking for a path
 * when none is set. Validate and AskMethodFilePath can also be called on their own, and command
 * failures are logged and rethrown.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIScriptIF;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs2;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    public sealed class SaveExitMethodHelper : IDisposable
    {
        private const string CatError = "[ERROR] SaveExitMethodHelper";

        private IUIState m_uiState;
        private bool m_askUserToSave;
        private bool m_save;
        private bool m_close;
        /// <summary>
        /// Every entry point passes save as false, so Save runs only after the user answers Yes in
        /// AskUser.
        /// </summary>
        private bool m_exit;

        #region Public Static Methods

        public static bool AskSave(IUIState uiState)
        {
            return Do(uiState, true, false, false, false);
        }

        /// <summary>
        /// Asks first, saves on Yes, then clears the method and ends editing.
        /// </summary>
        public static bool AskSaveExit(IUIState uiState)
        {
            return Do(uiState, true, false, true, true);
        }

        public static bool AskSaveClose(IUIState uiState)
        {
            return Do(uiState, true, false, true, false);
        }

        /// <summary>
        /// Clears the method and ends method editing without asking or saving.
        /// </summary>
        public static bool Exit(IUIState uiState)
        {
            return Do(uiState, false, false, true, true);
        }

        /// <summary>
        /// Runs validation only, with no save, close or exit; canContinueWithValidateError chooses
        /// between the lenient and strict prompts of the private Validate.
        /// </summary>
        public static bool Validate(IUIState uiState, bool canContinueWithValidateError)
        {
            using (SaveExitMethodHelper seh = new SaveExitMethodHelper(uiState, false, false, false, false))
            {
                return seh.Validate(canContinueWithValidateError);
            }
        }

        /// <summary>
        /// Returns the chosen file path, or null if the user cancels; GetMethodFilePath also calls
        /// it when the method has no file yet.
        /// </summary>
        public static string AskMethodFilePath(IUIState uiState)
        {
            if (uiState == null)
            {
                throw new ArgumentNullException("uiState");
            }

            string filePathName = null;

            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                string methodFolder = UIConfiguration.LastMethodFolder;
                // The remembered folder is used only if it still exists; otherwise the dialog
                // picks its own starting folder.
                if (!String.IsNullOrEmpty(methodFolder) && Directory.Exists(methodFolder))
                {
                    sfd.InitialDirectory = methodFolder;
                }

                sfd.Filter = FileUtilities.MethodFileFilter;
                sfd.DefaultExt = FileUtilities.MethodFileExtension;
                sfd.Title = Properties.Resources.SaveMethodAs_Title;
                // Lets extensions that contain dots be treated as a whole when filtering and
                // adding DefaultExt.
                sfd.SupportMultiDottedExtensions = true;

                if (DialogResult.OK != sfd.ShowDialog(uiState.MainFrame))
                {
                    // user cancel
                    return null;
                }

                filePathName = sfd.FileName;
                // Remembers the chosen file's folder for the next save dialog.
                UIConfiguration.LastMethodFolder = Path.GetDirectoryName(sfd.FileName);
            }

            return filePathName;
        }

        private static bool Do(IUIState uiState, bool askUserToSave, bool save, bool close, bool exit)
        {
            using (SaveExitMethodHelper seh = new SaveExitMethodHelper(uiState, askUserToSave, save, close, exit))
            {
                return seh.Do();
            }
        }

        #endregion

        private SaveExitMethodHelper(IUIState uiState, bool askUserToSave, bool save, bool close, bool exit)
        {
            m_uiState = uiState;
            m_askUserToSave = askUserToSave;
            m_save = save;
            m_close = close;
            m_exit = exit;
        }

        ~SaveExitMethodHelper()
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
            // AskUser returns false only on Cancel; a Yes sets m_save and a No leaves it false.
            if (m_askUserToSave && !AskUser())
            {
                return false;
            }

            if (m_save)
            {
                // With a batch open, errors block applying the method to the batch; with no batch,
                // the user may save a method file that has errors.
                if (!Validate(!m_uiState.HasBatch))
                {
                    return false;
                }

                // Save returns false when the user cancels the file dialog, which also stops close
                // and exit.
                if (!Save())
                {
                    return false;
                }
            }

            // With both close and exit set, the method is cleared before editing ends; a throw
            // from Close means Exit never runs.
            if (m_close)
            {
                if (!Close())
                {
                    return false;
                }
            }

            if (m_exit)
            {
                if (!Exit())
                {
                    return false;
                }
            }

            return true;
        }

        private bool AskUser()
        {
            // Prompts only when something could be lost: a loaded batch always prompts, even with
            // a clean method, while with no batch only a dirty method does; otherwise m_save keeps
            // its value.
            if (m_uiState.HasBatch || m_uiState.EditMethodState.IsDirty)
            {
                string msg;
                // The batch prompt wins when both conditions hold, matching Save, which applies
                // the method to the batch whenever one is loaded.
                if (m_uiState.HasBatch)
                {
                    msg = Properties.Resources.Prompt_ApplyBatch;
                }
                else
                {
                    msg = Properties.Resources.Prompt_SaveMethod;
                }

                DialogResult result = m_uiState.ShowMessage(
                    msg,
                    null,
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Warning);

                if (result == DialogResult.Cancel)
                {
                    // user canceled
                    return false;
                }

                // Yes saves; No leaves m_save false, and Do goes on to close or exit without
                // saving.
                m_save = (result == DialogResult.Yes);
            }

            return true;
        }

        private bool Validate(bool canContinueWithError)
        {
            IMethodValidationMessage[] errors;
            // The wait cursor is shown only while both validation calls run, and is gone before
            // any prompt appears.
            using (new ShowWaitCursor())
            {
                // clear error list
                m_uiState.MethodErrorListPane.ValidateMethod(false);

                // validate
                errors = m_uiState.EditMethodState.ValidateMethod();
            }

            //Determine if there are any errors or warning with the message returned.
            bool foundError = false;
            bool foundWarning = false;
            // A null result counts as no errors and no warnings; a single message may set both
            // flags.
            if (errors != null)
            {
                foreach (IMethodValidationMessage message in errors)
                {
                    if (message.IsError)
                    {
                        foundError = true;
                    }
                    if (message.IsWarning)
                    {
                        foundWarning = true;
                    }

                }
            }

            // show errors
            if (canContinueWithError)
            {
                // In the lenient mode, errors and warnings get the same Yes/No prompt, and any
                // answer but Yes stops the caller.
                DialogResult result;
                // acq monitor, sample table 
                // method can have warning
                // exit is ok. but other commands not allowed
                if (foundError || foundWarning)
                {
                    result = m_uiState.ShowMessage(Properties.Resources.Prompt_MethodValidationErrorsOrWarnings_Continue,
                        null, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                    if (result != DialogResult.Yes)
                    {
                        return false;
                    }
                }
            }
            else
            {
                // In the strict mode, errors cannot be overridden: the error pane is shown with a
                // message and false is returned, while warnings alone can be accepted with Yes.
                if (foundError)
                {
                    m_uiState.MethodErrorListPane.Visible = true;
                    m_uiState.ShowMessage(Properties.Resources.Msg_MethodValidationErrors,
                        null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }

                // ask user if warnings
                if (foundWarning)
                {
                    DialogResult result = m_uiState.ShowMessage(Properties.Resources.Prompt_MethodValidationWarnings_Continue,
                        null, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                    if (result != DialogResult.Yes)
                    {
                        return false;
                    }
                }
            }

            // no worries
            return true;
        }

        private bool Close()
        {
            try
            {
                // Passes no owner window and no arguments; after tracing, any failure propagates
                // unchanged to the caller of Do.
                m_uiState.ExecuteCommand(null, typeof(CmdMethodClear));
                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteLineIf(Agilent.MassSpectrometry.DataAnalysis.Quantitative.ts.TraceError, exception, CatError);
                throw;
            }
        }

        private bool Exit()
        {
            try
            {
                // Same pattern as Close: the method returns true on success, and failures are
                // logged and rethrown.
                m_uiState.ExecuteCommand(null, typeof(CmdEndMethodEditing));
                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteLineIf(Agilent.MassSpectrometry.DataAnalysis.Quantitative.ts.TraceError, exception, CatError);
                throw;
            }
        }

        private bool Save()
        {
            try
            {
                // With a batch loaded, the method is applied to all samples of the current batch
                // under a progress dialog, and no method file is written.
                if (m_uiState.HasBatch)
                {
                    m_uiState.ExecuteCommandWithProgressDialog(typeof(CmdApplyMethodToAllSamples),
                                                               new Object[] { m_uiState.CurrentBatchId });
                }
                else
                {
                    string methodFilePath = GetMethodFilePath();
                    // An empty path means the user cancelled the save dialog; returning false
                    // stops close and exit in Do.
                    if (String.IsNullOrEmpty(methodFilePath))
                    {
                        // user cancelled
                        return false;
                    }

                    m_uiState.ExecuteCommand(null, typeof(CmdSaveMethodAs), new Object[] { methodFilePath });
                }
                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteLineIf(Agilent.MassSpectrometry.DataAnalysis.Quantitative.ts.TraceError, exception, CatError);
                throw;
            }
        }
        
        /// <summary>
        /// methodfile might be not set
        /// </summary>
        private string GetMethodFilePath()
        {
            // A method already bound to a file is saved back to that path without asking; only an
            // unset path opens the dialog.
            string methodFile = m_uiState.EditMethodState.MethodFilePathName;
            if (String.IsNullOrEmpty(methodFile))
            {
                // open a dialog to ask user to comment and specify the file name
                methodFile = AskMethodFilePath(m_uiState);
            }

            return methodFile;
        }

        #endregion
    }

}
