using System;
using System.Windows.Forms;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIScriptIF
{
    /// <summary>
    /// What the program's main window hands to the batch and method workflow helpers: its window,
    /// the open batch, the method editor and a command bus that creates a command of the given type
    /// with the application's command context and the given arguments.
    /// </summary>
    public interface IUIState
    {
        /// <summary>The main window, owner of the dialogs.</summary>
        IWin32Window MainFrame { get; }

        /// <summary>Whether a batch is open.</summary>
        bool HasBatch { get; }

        /// <summary>Whether the open batch has changes not saved.</summary>
        bool IsBatchDirty { get; }

        /// <summary>The ID of the open batch.</summary>
        short CurrentBatchId { get; }

        /// <summary>The folder of the open batch's file.</summary>
        string BatchDirectory { get; }

        /// <summary>The method being edited.</summary>
        IEditMethodState EditMethodState { get; }

        /// <summary>The pane that lists the edited method's validation messages.</summary>
        IMethodErrorListPane MethodErrorListPane { get; }

        /// <summary>
        /// Creates the command of the given type with the command context and the arguments and
        /// executes it; returns its result. May be called on a worker thread, with the progress
        /// dialog as owner.
        /// </summary>
        object ExecuteCommand(IWin32Window owner, Type commandType, params object[] args);

        /// <summary>Executes the command as <see cref="ExecuteCommand"/> does, inside a progress dialog.</summary>
        object ExecuteCommandWithProgressDialog(Type commandType, params object[] args);

        /// <summary>Shows a message box over the main window; a null title gives the program's.</summary>
        DialogResult ShowMessage(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon);

        /// <summary>Runs the compliance step that comes before an audited command.</summary>
        void PerformCompliancePreCommand(IWin32Window owner, string commandName, string actionText);
    }
}
