/*
 * Lets workflow helpers run without any windows. Each command type is built from the shared
 * AppCommandContext followed by the caller's arguments, then executed at once, and its class name
 * is logged in Commands. Message boxes are recorded in Messages and answered from the Answers
 * queue, and method validation returns whatever MethodMessages holds. The batch and dirty
 * properties read straight from the context, and disposing this object disposes the context, so
 * one using block owns both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Agilent.MassSpectrometry.CommandModel;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIScriptIF;

namespace Quantitative.Tests
{
    /// <summary>
    /// A host for the workflow helpers: executes the commands on its context, answers the message
    /// boxes from a queue, and hands out the method messages it is given.
    /// </summary>
    internal sealed class TestUIState : IUIState, IEditMethodState, IMethodErrorListPane, IDisposable
    {
        public readonly AppCommandContext Context = new AppCommandContext();
        /// <summary>
        /// Each message box that offers more than OK takes the next answer in order. A test must
        /// enqueue one answer for every such prompt it expects, or Dequeue throws
        /// InvalidOperationException on the empty queue.
        /// </summary>
        public readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
        public readonly List<string> Messages = new List<string>();
        public readonly List<string> Commands = new List<string>();
        public IMethodValidationMessage[] MethodMessages = new IMethodValidationMessage[0];

        public IWin32Window MainFrame { get { return null; } }

        public bool HasBatch { get { return Context.BatchFiles.Count > 0; } }

        public bool IsBatchDirty { get { return HasBatch && Context.BatchDataSet.HasChanges(); } }

        /// <summary>
        /// Takes the first key of BatchFiles, so it throws InvalidOperationException when no batch
        /// is open.
        /// </summary>
        public short CurrentBatchId { get { return Context.BatchFiles.Keys.First(); } }

        public string BatchDirectory { get { return Path.GetDirectoryName(Context.BatchFiles[CurrentBatchId].BatchFilePath); } }

        public IEditMethodState EditMethodState { get { return this; } }

        public IMethodErrorListPane MethodErrorListPane { get { return this; } }

        public bool IsDirty { get { return Context.MethodDataSet != null && Context.MethodDataSet.HasChanges(); } }

        public string MethodFilePathName { get { return Context.MethodFilePathName; } }

        public bool Visible { get; set; }

        public object ExecuteCommand(IWin32Window owner, Type commandType, params object[] args)
        {
            Commands.Add(commandType.Name);
            // The context goes first because Activator picks the command's constructor from the
            // whole argument list. With no extra args, the command is constructed from the context
            // alone.
            object[] all = new object[] { Context }.Concat(args).ToArray();
            return ((CommandBase)Activator.CreateInstance(commandType, all)).Execute();
        }

        public object ExecuteCommandWithProgressDialog(Type commandType, params object[] args)
        {
            return ExecuteCommand(null, commandType, args);
        }

        public DialogResult ShowMessage(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Messages.Add(message);
            // OK-only boxes are answered OK without touching the queue.
            return buttons == MessageBoxButtons.OK ? DialogResult.OK : Answers.Dequeue();
        }

        public void PerformCompliancePreCommand(IWin32Window owner, string commandName, string actionText)
        {
            Commands.Add("PreCommand " + commandName);
        }

        public IMethodValidationMessage[] ValidateMethod()
        {
            return MethodMessages;
        }

        /// <summary>
        /// Explicit and empty: only the parameterless ValidateMethod hands out messages.
        /// </summary>
        void IMethodErrorListPane.ValidateMethod(bool validate)
        {
        }

        public void Dispose()
        {
            Context.Dispose();
        }

        /// <summary>
        /// A validation message whose severity a test sets directly, as in MethodMessages = new[] {
        /// new Message { IsError = true } }.
        /// </summary>
        internal sealed class Message : IMethodValidationMessage
        {
            public bool IsError { get; set; }

            public bool IsWarning { get; set; }
        }
    }
}
