using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;

namespace QuantExample
{
    /// <summary>
    /// The menu item for report graphics (jobs 10-13): asks for an output folder and whether to
    /// write ion trace files, then runs <see cref="ReportGraphicsGeneratorProxy.Generate"/> on the
    /// open batch's file (as last saved) with a log (graphics.log in the output folder), a progress window and a
    /// Cancel button that signals the run's named event. A fixed-graphics file beside the batch
    /// (<c>&lt;batch&gt;.quantfixedgr.xml</c>) fixes the axis ranges.
    /// </summary>
    public static class ReportMenu
    {
        private const string Title = "Report Graphics";

        /// <summary>
        /// Adds the item to menu; batchPath gives the full path of the open batch file, or null
        /// when no batch is open.
        /// </summary>
        public static void AddTo(ToolStripMenuItem menu, Func<string> batchPath)
        {
            menu.DropDownItems.Add("&Report Graphics...", null, (sender, e) =>
            {
                // The run lets the window handle events at each step, so the item is off meanwhile.
                ToolStripItem item = (ToolStripItem)sender;
                item.Enabled = false;
                try
                {
                    Run(menu.Owner.FindForm(), batchPath());
                }
                finally
                {
                    item.Enabled = true;
                }
            });
        }

        private static void Run(Form owner, string batchPath)
        {
            if (string.IsNullOrEmpty(batchPath))
            {
                MessageBox.Show(owner, "Open a batch first.", Title);
                return;
            }
            string outputFolder;
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = "Folder for the report graphics";
                dialog.SelectedPath = Path.GetDirectoryName(batchPath);
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                {
                    return;
                }
                outputFolder = dialog.SelectedPath;
            }
            DialogResult ionTraces = MessageBox.Show(owner, "Write the ion trace files too?", Title, MessageBoxButtons.YesNoCancel);
            if (ionTraces == DialogResult.Cancel)
            {
                return;
            }

            string batchFolder = Path.GetDirectoryName(batchPath);
            string batchFile = Path.GetFileName(batchPath);
            string fixedGraphics = Path.Combine(batchFolder, Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(batchFile)) + "." +
                FileUtilities.FixedGraphicsFileExtension);
            string eventName = "QuantReportGraphicsCancel" + Guid.NewGuid().ToString("N");
            string message;
            // The run opens and closes the batch in a domain of its own, as the proxy expects, so
            // the program's open batch (and its analysis) stays as it is.
            AppDomain domain = AppDomain.CreateDomain(Title, null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                using (EventWaitHandle cancelEvent = new EventWaitHandle(false, EventResetMode.ManualReset, eventName))
                using (ProgressForm progress = new ProgressForm(cancelEvent))
                {
                    ReportGraphicsGeneratorProxy proxy = (ReportGraphicsGeneratorProxy)domain.CreateInstanceAndUnwrap(
                        typeof(ReportGraphicsGeneratorProxy).Assembly.FullName, typeof(ReportGraphicsGeneratorProxy).FullName);
                    Directory.CreateDirectory(outputFolder);
                    proxy.Log = new ReportGraphicsLog(outputFolder);
                    proxy.Progress = progress;
                    proxy.CancelEventName = eventName;
                    proxy.IonTraceFiles = ionTraces == DialogResult.Yes;
                    proxy.FixedGraphicsFile = File.Exists(fixedGraphics) ? fixedGraphics : null;
                    progress.Show(owner);
                    try
                    {
                        proxy.Generate(batchFolder, batchFile, outputFolder, FileUtilities.ReportResultFileName);
                        message = "The report graphics are in " + outputFolder + ".";
                    }
                    catch (Exception ex)
                    {
                        // The whole story is in graphics.log.
                        message = ex.Message;
                    }
                    finally
                    {
                        proxy.Dispose();
                        progress.Close();
                    }
                }
            }
            finally
            {
                AppDomain.Unload(domain);
            }
            MessageBox.Show(owner, message, Title);
        }

        /// <summary>
        /// Shows the progress of the run, which goes on in the window's thread: each step lets the
        /// window handle its events, so Cancel is seen and signals the run's event.
        /// </summary>
        private sealed class ProgressForm : Form, IReportGraphicsProgress
        {
            private readonly ProgressBar m_bar = new ProgressBar();
            private readonly Label m_message = new Label();

            public ProgressForm(EventWaitHandle cancelEvent)
            {
                Text = Title;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                ControlBox = false;
                ClientSize = new Size(420, 100);
                m_message.SetBounds(10, 10, 400, 20);
                m_bar.SetBounds(10, 35, 400, 20);
                Button cancel = new Button();
                cancel.Text = "Cancel";
                cancel.SetBounds(335, 65, 75, 25);
                cancel.Click += (sender, e) =>
                {
                    cancelEvent.Set();
                    m_message.Text = "Cancelling...";
                };
                Controls.AddRange(new Control[] { m_message, m_bar, cancel });
            }

            public void SetMaxSteps(int maximum)
            {
                m_bar.Maximum = Math.Max(1, maximum);
                Application.DoEvents();
            }

            public void Step()
            {
                m_bar.Value = Math.Min(m_bar.Maximum, m_bar.Value + 1);
                Application.DoEvents();
            }

            public void SetMessage(string message)
            {
                m_message.Text = message;
                Application.DoEvents();
            }
        }
    }
}
