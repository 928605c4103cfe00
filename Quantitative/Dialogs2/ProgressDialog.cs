using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs2
{
    /// <summary>
    /// A modal dialog that runs <see cref="DoWork"/> on a worker thread, with the dialog as sender,
    /// shows a message and a progress bar, and closes when the work ends. An exception thrown by
    /// the work is kept in <see cref="Exception"/>.
    /// </summary>
    public class ProgressDialog : Form
    {
        private readonly Label m_label;
        private readonly ProgressBar m_progressBar;
        private volatile string m_message;
        private bool m_started;

        public ProgressDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 90);
            m_label = new Label();
            m_label.SetBounds(12, 12, 356, 36);
            m_progressBar = new ProgressBar();
            m_progressBar.SetBounds(12, 56, 356, 20);
            Controls.Add(m_label);
            Controls.Add(m_progressBar);
        }

        /// <summary>Runs on the worker thread; the sender is this dialog.</summary>
        public event DoWorkEventHandler DoWork;

        /// <summary>Raised on the dialog's thread for each <see cref="ReportProgress"/>.</summary>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>The text shown; may be read on the worker thread.</summary>
        public string Message
        {
            get
            {
                return m_message;
            }
            set
            {
                m_message = value;
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(delegate { m_label.Text = m_message; }));
                }
                else
                {
                    m_label.Text = value;
                }
            }
        }

        /// <summary>Whether the bar runs as a marquee rather than showing a percentage.</summary>
        public bool Marquee
        {
            get { return m_progressBar.Style == ProgressBarStyle.Marquee; }
            set { m_progressBar.Style = value ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous; }
        }

        /// <summary>The exception the work threw, or null.</summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Called by the work: raises <see cref="ProgressChanged"/> on the dialog's thread and sets
        /// the bar to the percentage (unless it runs as a marquee).
        /// </summary>
        public void ReportProgress(int percentProgress, object userState)
        {
            ProgressChangedEventArgs e = new ProgressChangedEventArgs(percentProgress, userState);
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate { OnProgressChanged(e); }));
            }
            else
            {
                OnProgressChanged(e);
            }
        }

        protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
        {
            if (!Marquee)
            {
                m_progressBar.Value = Math.Max(m_progressBar.Minimum, Math.Min(m_progressBar.Maximum, e.ProgressPercentage));
            }
            ProgressChangedEventHandler handler = ProgressChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (m_started)
            {
                return;
            }
            m_started = true;
            Thread worker = new Thread(Work);
            worker.IsBackground = true;
            worker.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            worker.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            worker.Start();
        }

        private void Work()
        {
            try
            {
                DoWorkEventHandler handler = DoWork;
                if (handler != null)
                {
                    handler(this, new DoWorkEventArgs(null));
                }
            }
            catch (Exception e)
            {
                Exception = e;
            }
            BeginInvoke(new MethodInvoker(Close));
        }
    }
}
