using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using QuantExample;
using Xunit;

namespace Quantitative.Tests
{
    [Collection("Forms")]
    public class DialogsMenuTests
    {
        [Fact]
        public void DialogsMenu_OpensEachDialogOnTheExampleBatch()
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                form.UIState.ExecuteCommand(null, typeof(CmdOpenBatchTable), DataAccessTests.ExampleBatchFolder, "Example.batch.xml", true);
                ToolStripMenuItem menu = (ToolStripMenuItem)form.MainMenuStrip.Items[form.MainMenuStrip.Items.Count - 1];
                menu.ShowDropDown();
                int shown = 0;
                foreach (ToolStripItem item in menu.DropDownItems)
                {
                    // System information runs in a domain of its own; help has no viewer on Mono.
                    if (item is ToolStripSeparator || item.Text.Contains("System") || item.Text.Contains("Help") || item.Text.Contains("Throw"))
                    {
                        continue;
                    }
                    Assert.True(item.Enabled, item.Text);
                    if (!item.Text.Contains("Plot"))
                    {
                        FormDriver.OnNextDialog(dialog =>
                        {
                            shown++;
                            dialog.Close();
                        });
                    }
                    item.PerformClick();
                }
                Form plot = Application.OpenForms[Application.OpenForms.Count - 1];
                Assert.IsType<PlotWindow>(plot);
                plot.Close();
                Assert.Equal(10, shown);
            }
        }
    }
}
