using System;
using System.Windows.Forms;

namespace QuantExample
{
    /// <summary>
    /// The main window: a menu that reaches every job, and the open batch.
    /// </summary>
    public class MainForm : Form
    {
        private readonly MenuStrip menu = new MenuStrip();

        public MainForm()
        {
            Text = "Quantitative Analysis";
            Width = 1000;
            Height = 700;
            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("E&xit", null, (s, e) => Close());
            menu.Items.Add(file);
            MainMenuStrip = menu;
            Controls.Add(menu);
        }
    }
}
