// Managed stand-in for the native custom dialogs DLL: the plain form its dialogs are built on,
// rows of label, control and an optional extra control, with a row of buttons.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CustomDialogs
{
    /// <summary>
    /// A fixed dialog laid out in rows. Controls and buttons are named after their label, so a
    /// test can find them in <see cref="Application.OpenForms"/>.
    /// </summary>
    internal class DialogForm : Form
    {
        private readonly TableLayoutPanel m_table;
        private readonly FlowLayoutPanel m_buttons;

        public DialogForm(string title)
        {
            Text = title ?? string.Empty;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Padding = new Padding(8);
            m_table = new TableLayoutPanel();
            m_table.ColumnCount = 3;
            m_table.AutoSize = true;
            m_buttons = new FlowLayoutPanel();
            m_buttons.FlowDirection = FlowDirection.RightToLeft;
            m_buttons.AutoSize = true;
            Controls.Add(m_table);
            Controls.Add(m_buttons);
        }

        /// <summary>
        /// Called when the dialog closes with OK or Yes; false keeps it open.
        /// </summary>
        public Func<bool> Accept { get; set; }

        public T AddRow<T>(string label, T control, Control extra = null) where T : Control
        {
            Label text = new Label();
            text.Text = label;
            text.AutoSize = true;
            text.Anchor = AnchorStyles.Left;
            control.Name = label.TrimEnd(':');
            control.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            if (control is TextBox || control is ComboBox)
            {
                control.Width = 320;
            }
            int row = m_table.RowCount++;
            m_table.Controls.Add(text, 0, row);
            m_table.Controls.Add(control, 1, row);
            if (null != extra)
            {
                m_table.Controls.Add(extra, 2, row);
            }
            return control;
        }

        public Button AddButton(string text, DialogResult result)
        {
            Button button = new Button();
            button.Text = text;
            button.Name = text.Replace("&", string.Empty).TrimEnd('.');
            button.DialogResult = result;
            m_buttons.Controls.Add(button);
            if (DialogResult.OK == result)
            {
                AcceptButton = button;
            }
            else if (DialogResult.Cancel == result)
            {
                CancelButton = button;
            }
            return button;
        }

        /// <summary>
        /// Shows the dialog modal to the window of the given handle, if it is one of ours.
        /// </summary>
        public DialogResult ShowDialog(IntPtr owner)
        {
            Control parent = IntPtr.Zero == owner ? null : Control.FromHandle(owner);
            return null == parent ? ShowDialog() : ShowDialog(parent);
        }

        /// <summary>
        /// Makes a path typed relative to the initial folder absolute.
        /// </summary>
        public static string Resolve(string path, string initialDir)
        {
            path = path.Trim();
            return Path.IsPathRooted(path) || string.IsNullOrEmpty(initialDir) ? path : Path.Combine(initialDir, path);
        }

        /// <summary>Sizes the dialog to its rows and buttons (Mono does not size an AutoSize form).</summary>
        protected override void OnLoad(EventArgs e)
        {
            Fit();
            m_table.SizeChanged += delegate { Fit(); };
            base.OnLoad(e);
        }

        protected override void OnShown(EventArgs e)
        {
            Fit();
            base.OnShown(e);
        }

        private void Fit()
        {
            Size rows = m_table.Size;
            Size buttons = m_buttons.GetPreferredSize(Size.Empty);
            int width = Math.Max(rows.Width, buttons.Width);
            m_table.Location = new Point(Padding.Left, Padding.Top);
            m_buttons.SetBounds(Padding.Left + width - buttons.Width, Padding.Top + rows.Height, buttons.Width, buttons.Height);
            ClientSize = new Size(width + Padding.Horizontal, rows.Height + buttons.Height + Padding.Vertical);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if ((DialogResult.OK == DialogResult || DialogResult.Yes == DialogResult)
                && null != Accept && !Accept())
            {
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }
    }
}
