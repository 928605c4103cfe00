using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Agilent.MassSpectrometry.CommandModel;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs2;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantTargets;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIScriptIF;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;

namespace QuantExample
{
    /// <summary>
    /// The host's side of the workflow helpers, over one <see cref="AppCommandContext"/>: the open
    /// batch, the edited method and the command bus. Commands may run on a progress dialog's
    /// worker; <see cref="BatchChanging"/> and <see cref="BatchChanged"/> are raised on the main
    /// window's thread around each, so views can let go of the data sets and bind them again.
    /// </summary>
    public class HostUIState : IUIState, IEditMethodState
    {
        private readonly Form m_mainFrame;
        private readonly AppCommandContext m_context;
        private readonly MethodErrorListPane m_errorListPane;

        public HostUIState(Form mainFrame, AppCommandContext context, MethodErrorListPane errorListPane)
        {
            m_mainFrame = mainFrame;
            m_context = context;
            m_errorListPane = errorListPane;
            errorListPane.UIState = this;
        }

        /// <summary>Raised before a command runs: views let go of the context's data sets.</summary>
        public event EventHandler BatchChanging;

        /// <summary>Raised after a command ran, even when it failed: views bind the data sets again.</summary>
        public event EventHandler BatchChanged;

        public AppCommandContext Context
        {
            get { return m_context; }
        }

        public IWin32Window MainFrame
        {
            get { return m_mainFrame; }
        }

        public bool HasBatch
        {
            get { return m_context.BatchFiles.Count > 0; }
        }

        public bool IsBatchDirty
        {
            get { return HasBatch && m_context.BatchDataSet.HasChanges(); }
        }

        public short CurrentBatchId
        {
            get { return m_context.BatchFiles.Keys.FirstOrDefault(); }
        }

        public string BatchDirectory
        {
            get { return HasBatch ? Path.GetDirectoryName(m_context.BatchFiles[CurrentBatchId].BatchFilePath) : null; }
        }

        public IEditMethodState EditMethodState
        {
            get { return this; }
        }

        public IMethodErrorListPane MethodErrorListPane
        {
            get { return m_errorListPane; }
        }

        /// <summary>Whether a method is being edited.</summary>
        public bool IsEditingMethod
        {
            get { return m_context.MethodDataSet != null; }
        }

        bool IEditMethodState.IsDirty
        {
            get { return IsEditingMethod && m_context.MethodDataSet.HasChanges(); }
        }

        string IEditMethodState.MethodFilePathName
        {
            get { return m_context.MethodFilePathName; }
        }

        /// <summary>Validates the edited method and lists the messages in the error list pane.</summary>
        IMethodValidationMessage[] IEditMethodState.ValidateMethod()
        {
            QuantitationDataSet method = m_context.MethodDataSet;
            ValidationMessage[] messages = new ValidationMessage[0];
            if (method != null && method.Batch.Count > 0)
            {
                messages = Array.ConvertAll(MethodValidator.ValidateMethod(method, method.Batch[0].BatchID),
                    m => new ValidationMessage(m));
            }
            m_errorListPane.ShowMessages(messages);
            return messages;
        }

        public object ExecuteCommand(IWin32Window owner, Type commandType, params object[] args)
        {
            object[] arguments = new object[] { m_context }.Concat(args ?? new object[0]).ToArray();
            OnMainThread(BatchChanging);
            try
            {
                return ((CommandBase)Activator.CreateInstance(commandType, arguments)).Execute();
            }
            finally
            {
                OnMainThread(BatchChanged);
            }
        }

        public object ExecuteCommandWithProgressDialog(Type commandType, params object[] args)
        {
            object result = null;
            using (ProgressDialog dialog = new ProgressDialog())
            {
                dialog.UseWaitCursor = true;
                dialog.Text = m_mainFrame.Text;
                dialog.Message = "Please wait...";
                dialog.Marquee = true;
                dialog.DoWork += (sender, e) => result = ExecuteCommand((IWin32Window)sender, commandType, args);
                dialog.ShowDialog(m_mainFrame);
                if (dialog.Exception != null)
                {
                    throw new UIException(dialog.Exception.Message, dialog.Exception);
                }
            }
            return result;
        }

        public DialogResult ShowMessage(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (m_mainFrame.InvokeRequired)
            {
                return (DialogResult)m_mainFrame.Invoke(new Func<DialogResult>(() => ShowMessage(message, title, buttons, icon)));
            }
            return MessageBox.Show(m_mainFrame, message, title ?? m_mainFrame.Text, buttons, icon);
        }

        /// <summary>
        /// Asks for the user and the reason of an audited command, through the configured
        /// compliance service (<see cref="ComplianceHost"/>); without one there is nothing to do.
        /// </summary>
        public void PerformCompliancePreCommand(IWin32Window owner, string commandName, string actionText)
        {
            ComplianceHost.PerformPreCommand(owner, commandName, actionText);
        }

        private void OnMainThread(EventHandler handler)
        {
            if (handler == null)
            {
                return;
            }
            if (m_mainFrame.InvokeRequired)
            {
                m_mainFrame.Invoke(handler, this, EventArgs.Empty);
            }
            else
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>A method validation message as the helpers and the error list pane see it.</summary>
        public sealed class ValidationMessage : IMethodValidationMessage
        {
            public ValidationMessage(MethodValidationMessage message)
            {
                IsError = message.MessageType == ValidationMessageType.Error;
                IsWarning = message.MessageType == ValidationMessageType.Warning;
                Text = message.Message;
            }

            public bool IsError { get; private set; }

            public bool IsWarning { get; private set; }

            public string Text { get; private set; }

            public override string ToString()
            {
                return (IsError ? "Error: " : IsWarning ? "Warning: " : string.Empty) + Text;
            }
        }
    }
}
