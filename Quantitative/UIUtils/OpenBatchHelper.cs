/*
 * Opens a batch for the UI. Do first offers to save a dirty current batch through
 * SaveCloseBatchHelper.AskSave. It then shows the batch file dialog when no folder or file was
 * supplied, and runs _DoWork inside a marquee ProgressDialog. _DoWork closes any loaded batch,
 * runs the compliance pre-command for audit-trail batches, converts unconverted samples while
 * showing per-sample text, then executes CmdOpenBatchTable with the folder, file and read-only
 * flag. A cancelled prompt or dialog ends the sequence with false, and an exception reported by
 * the dialog is rethrown as UIException.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Diagnostics;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIScriptIF;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs2;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.IndexedData;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Compliance;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    /// <summary>
    /// Summary description for OpenBatch.
    /// </summary>
    public sealed class OpenBatchHelper : IDisposable
    {
        /// <summary>
        /// Category strings passed as the third argument to Trace.WriteLineIf, tagging entry, exit,
        /// error and verbose lines written by this helper.
        /// </summary>
        private const string CatEnter = "[ENTER] OpenBatchHelper";
        private const string CatFinish = "[FINISH] OpenBatchHelper";
        private const string CatError = "[ERROR] OpenBatchHelper";
        private const string CatVerbose = "[VERBOSE] OpenBatchHelper";

        private IUIState m_uiState;
        private string   m_batchFolder;
        private string   m_batchFile;
        /// <summary>
        /// Set only from the dialog's read-only choice; when folder and file are passed in to Do,
        /// the dialog is skipped and this stays false, so the batch opens writable.
        /// </summary>
        private bool     m_readOnly;

        public static bool Do(IUIState uiState)
        {
            return Do(uiState, null, null);
        }
        
        /// <summary>
        /// Folder and file may be null or empty; if either is, the user picks the batch through the
        /// dialog. Returns false when the user cancels the save prompt or the dialog, and true once
        /// the open command has run.
        /// </summary>
        public static bool Do(IUIState uiState, string batchFolder, string batchFile)
        {
            if (uiState == null)
            {
                throw new ArgumentNullException("uiState");
            }

            // The fields are set after construction because the constructor takes only the UI
            // state; Dispose clears them when the using block ends.
            using (OpenBatchHelper ob = new OpenBatchHelper(uiState))
            {
                ob.m_batchFolder = batchFolder;
                ob.m_batchFile   = batchFile;

                return ob._Do();
            }
        }

        private OpenBatchHelper(IUIState uiState)
        {
            m_uiState = uiState;
        }

        #region IDispose

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            m_uiState   = null;
            m_batchFolder = null;
            m_batchFile   = null;
        }

        #endregion

        #region private helpers

        private bool _Do()
        {
            // A dirty batch is resolved first: AskSave returns false only when the user answers
            // Cancel to its Yes/No/Cancel prompt, and a Yes saves the batch before it is replaced.
            if (m_uiState.IsBatchDirty &&
                !SaveCloseBatchHelper.AskSave(m_uiState))
            {
                // user canceled
                return false;
            }

            // Both parts are needed to open a batch, so if either is missing the dialog supplies
            // both and overwrites whatever was passed.
            if ((String.IsNullOrEmpty(m_batchFolder) ||
                 String.IsNullOrEmpty(m_batchFile)))
            {
                if (!ShowOpenDialog())
                {
                    // user canceled
                    return false;
                }
            }

            return _OpenBatch();
        }

        private bool ShowOpenDialog()
        {
            // Demands unmanaged-code permission from every caller on the stack before the dialog
            // is created; a caller without it gets a SecurityException.
            SecurityPermission sp = new SecurityPermission(SecurityPermissionFlag.UnmanagedCode);
            sp.Demand();

            using (BatchFileDialog bds = new BatchFileDialog(BatchFileDialogMode.Open))
            {
                // start off in the last batch folder
                string initialDir = FileUtilities.GetFolder(UIConfiguration.LastBatchFolder);

                // If neither the last folder nor the shared customer home yields a path,
                // InitialDir is left unset and the dialog starts in its own default folder.
                if (String.IsNullOrEmpty(initialDir))
                {
                    // customer home if last batch folder is null or doesn't exist
                    initialDir = FileUtilities.SharedCustomerHome;
                }

                if (!String.IsNullOrEmpty(initialDir))
                {
                    bds.InitialDir = initialDir;
                }

                // Lets the user ask for read-only opening; the choice is read back into m_readOnly
                // after the dialog closes.
                bds.AllowReadonly = true;

                if (!bds.ShowDialog(m_uiState.MainFrame))
                {
                    // user cancelled
                    return false;
                }

                m_batchFolder = bds.BatchFolder;
                m_batchFile = bds.BatchFile;
                m_readOnly = bds.Readonly;

                // Remembered so the next open dialog starts in this folder.
                UIConfiguration.LastBatchFolder = m_batchFolder;

            }
            return true;
        }
        private bool _OpenBatch()
        {
            using (ProgressDialog pd = new ProgressDialog())
            {
                pd.UseWaitCursor = true;
                pd.Text = Properties.Resources.OpenBatch_Title;
                pd.Message = Properties.Resources.OpenBatch_Msg;
                pd.Marquee = true;

                // _DoWork runs the close, convert and open steps while the dialog is shown; the
                // dialog arrives as sender and becomes the owner window for the commands and the
                // compliance step.
                pd.DoWork += _DoWork;

                pd.ShowDialog(m_uiState.MainFrame);

                // rethrow exception
                if (pd.Exception != null)
                {
                    // A failure captured by the dialog is wrapped in UIException with the original
                    // kept as the inner exception; without a failure the method returns true.
                    throw new UIException(pd.Exception.Message, pd.Exception);
                }
            }
            return true;
        }

        private void _DoWork(object sender, DoWorkEventArgs e)
        {
            Trace.WriteLineIf(Agilent.MassSpectrometry.DataAnalysis.Quantitative.ts.TraceEnterFinish, "_OpenBatch", CatEnter);

            try
            {
                Type cmdType = null;
                IWin32Window owner = sender as IWin32Window;

                // close current batch first
                if (m_uiState.HasBatch)
                {
                    cmdType = typeof(CmdCloseBatchTable);
                    m_uiState.ExecuteCommand(owner, cmdType, new Object[] { m_uiState.CurrentBatchId });
                }

                cmdType = typeof(CmdOpenBatchTable);

                // For batches with an audit trail, the compliance pre-command for the open action
                // runs before conversion and opening, keyed by the open command's type name.
                if (ComplianceUtils.IsBatchAuditTrail(m_batchFolder, m_batchFile))
                {
                    m_uiState.PerformCompliancePreCommand(owner, cmdType.Name, Properties.Resources.Action_OpenBatch);
                }

                // The owner is cast back to ProgressDialog so ConvertSamples can report progress
                // on it; a false result skips the open command.
                if (!ConvertSamples(owner as ProgressDialog))
                {
                    return;
                }

                m_uiState.ExecuteCommand(owner, cmdType,
                    new Object[] { m_batchFolder, m_batchFile, m_readOnly });
            }
            catch (Exception exception)
            {
                // Logged, then rethrown with a bare throw, which keeps the original stack trace.
                Trace.WriteLineIf(Agilent.MassSpectrometry.DataAnalysis.Quantitative.ts.TraceError, exception, CatError);
                throw;
            }
            finally
            {
                Trace.WriteLineIf(Agilent.MassSpectrometry.DataAnalysis.Quantitative.ts.TraceEnterFinish, "_OpenBatch", CatFinish);
            }
        }

        // return false if user cancel the converting
        private bool ConvertSamples(ProgressDialog dlg)
        {
            Trace.WriteLineIf(Agilent.MassSpectrometry.DataAnalysis.Quantitative.ts.TraceEnterFinish, "ConvertSamples", CatEnter);

            // if files is already migrated, no need to call converter.
            bool needConvert = (IndexedDataConverter.GetUnconvertedSampleCount(m_batchFolder) > 0);
            // With no unconverted samples in the batch folder there is nothing to migrate, so the
            // converter is not created and the dialog message is left alone.
            if (!needConvert)
            {
                return true;
            }

            // The current message is saved so the finally block can restore it after the
            // per-sample texts.
            string originalText = dlg.Message;

            IndexedDataConverter converter = new IndexedDataConverter(m_batchFolder, false);

            // total counts the samples in the folder, while index counts conversion-start events;
            // for example, when the third of 10 samples starts, index becomes 3 and the message is
            // formatted with 3 and 10.
            int total = converter.CountSamples(m_batchFolder);

            int index = 0;


            SampleConversionStartingEventHandler sampleConversionStartingHandler =
                delegate(object sender, ConversionEventArgs e)
                {
                    Trace.WriteLineIf(Agilent.MassSpectrometry.DataAnalysis.Quantitative.ts.TraceVerbose, "Converting sample: " + e.DataPath, CatVerbose);

                    // Incremented before formatting, so the first sample reports 1, not 0.
                    ++index;

                    string msg = string.Format(
                        System.Globalization.CultureInfo.CurrentUICulture,
                        Properties.Resources.Msg_ConvertingSamples,
                        e.DataPath,
                        index,
                        total);

                    // The text travels as the progress user state; the pceh handler copies it into
                    // dlg.Message.
                    dlg.ReportProgress(0, msg);
                };

            ProgressChangedEventHandler pceh = delegate(object sender, ProgressChangedEventArgs pce)
            {
                dlg.Message = pce.UserState as string;
            };

            try
            {
                // Both handlers are attached only for the duration of Convert and detached in
                // finally, so neither the dialog nor the converter keeps references to them after
                // this call, even if Convert throws.
                dlg.ProgressChanged += pceh;
                converter.SampleConversionStarting += sampleConversionStartingHandler;
                converter.Convert();
            }
            finally
            {
                // The original open message is reported before pceh is detached, so the handler
                // still copies it back into the dialog while the batch opens.
                dlg.ReportProgress(0, originalText);
                dlg.ProgressChanged -= pceh;
                converter.SampleConversionStarting -= sampleConversionStartingHandler;
            }

            return true;
        }

        #endregion
    }

}
