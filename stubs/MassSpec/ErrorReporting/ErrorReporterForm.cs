// Stand-in for the outside error reporting library: the window that shows an error report.
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Agilent.MassSpectrometry.ErrorReporting
{
    /// <summary>
    /// Shows an error report: the exception text and the attached files, with a Close button.
    /// </summary>
    public class ErrorReporterForm : Form
    {
        public ErrorReporterForm(ErrorReporter reporter)
        {
            Text = reporter.Title + " - Error";
            ClientSize = new Size(640, 420);
            StartPosition = FormStartPosition.CenterScreen;
            StringBuilder text = new StringBuilder();
            text.AppendLine(reporter.UserInfo);
            text.AppendLine();
            text.AppendLine(reporter.Exception == null ? string.Empty : reporter.Exception.ToString());
            foreach (string attachment in reporter.Attachments)
            {
                text.AppendLine();
                text.AppendLine("Attached: " + attachment);
            }
            TextBox textBox = new TextBox();
            textBox.Name = "Report";
            textBox.Multiline = true;
            textBox.ReadOnly = true;
            textBox.ScrollBars = ScrollBars.Both;
            textBox.WordWrap = false;
            textBox.Dock = DockStyle.Fill;
            textBox.Text = text.ToString().Replace("\r\n", "\n").Replace("\n", "\r\n");
            Button close = new Button();
            close.Name = "Close";
            close.Text = "Close";
            close.DialogResult = DialogResult.Cancel;
            close.Dock = DockStyle.Bottom;
            Controls.Add(textBox);
            Controls.Add(close);
            CancelButton = close;
        }
    }
}
