using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Controls2;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs;
using Xunit;

namespace Quantitative.Tests
{
    public class DialogTests
    {
        [Fact]
        public void SelectDataRows_ReturnsTheRowsPickedByCondition()
        {
            DataTable table = new DataTable("Sample");
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Level", typeof(double));
            table.Rows.Add("Cal 1", 1.0);
            table.Rows.Add("Cal 2", 5.0);
            table.Rows.Add("Cal 3", 10.0);
            using (SelectDataRowsDialog dialog = new SelectDataRowsDialog())
            {
                dialog.SetDataView(table.DefaultView);
                dialog.AddColumn("Name", "Sample");
                dialog.AddColumn("Level", "Level", "F1");
                dialog.MultiSelect = true;
                dialog.Show();
                dialog.SelectRows("Level > 2", true);
                FormDriver.Click(dialog, "m_buttonOk");
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                string[] names = System.Array.ConvertAll(dialog.GetSelectedRows(), r => (string)r["Name"]);
                System.Array.Sort(names);
                Assert.Equal(new[] { "Cal 2", "Cal 3" }, names);
            }
        }

        [Fact]
        public void SelectedMzMarker_ReturnsChosenColourFillAndSize()
        {
            using (SelectedMzMarkerDialog dialog = new SelectedMzMarkerDialog())
            {
                dialog.Show();
                ColorComboBox colors = FormDriver.Get<ColorComboBox>(dialog, "m_comboBoxColor");
                colors.SetSelectedColor(Color.Red);
                FormDriver.Get<CheckBox>(dialog, "m_checkBoxFill").Checked = true;
                FormDriver.Get<ComboBox>(dialog, "m_comboBoxSize").SelectedIndex = 2;
                FormDriver.Click(dialog, "m_buttonOk");
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                Assert.Equal(Color.Red.ToArgb(), dialog.Color.Value.ToArgb());
                Assert.True(dialog.Fill);
                Assert.Equal(8, dialog.Size);
            }
        }
    }
}
