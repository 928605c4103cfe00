using System.Drawing;
using System.Windows.Forms;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Controls2
{
    /// <summary>
    /// A drop-down list of colours, each drawn as a swatch beside its name.
    /// </summary>
    public class ColorComboBox : ComboBox
    {
        public ColorComboBox()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// Fills the list with the given colours.
        /// </summary>
        public void Initialize(ColorComboBoxItem[] items)
        {
            Items.Clear();
            Items.AddRange(items);
        }

        /// <summary>
        /// The colour of the selected item; null when none is selected.
        /// </summary>
        public Color? SelectedColor
        {
            get
            {
                ColorComboBoxItem item = SelectedItem as ColorComboBoxItem;
                return item == null ? (Color?)null : item.Color;
            }
        }

        /// <summary>
        /// Selects the item of the colour with the same ARGB value, adding one when the list has none.
        /// </summary>
        public void SetSelectedColor(Color color)
        {
            foreach (ColorComboBoxItem item in Items)
            {
                if (item.Color.ToArgb() == color.ToArgb())
                {
                    SelectedItem = item;
                    return;
                }
            }
            SelectedIndex = Items.Add(new ColorComboBoxItem(color));
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                ColorComboBoxItem item = (ColorComboBoxItem)Items[e.Index];
                Rectangle swatch = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top + 2, 2 * e.Bounds.Height, e.Bounds.Height - 5);
                using (Brush brush = new SolidBrush(item.Color))
                {
                    e.Graphics.FillRectangle(brush, swatch);
                }
                e.Graphics.DrawRectangle(SystemPens.WindowText, swatch);
                TextRenderer.DrawText(e.Graphics, item.ToString(), e.Font,
                    new Point(swatch.Right + 4, e.Bounds.Top + 1), e.ForeColor);
            }
            e.DrawFocusRectangle();
        }
    }
}
