using System.Drawing;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Controls2
{
    /// <summary>
    /// A colour offered by a <see cref="ColorComboBox"/>, shown by its name.
    /// </summary>
    public class ColorComboBoxItem
    {
        private readonly Color m_color;

        public ColorComboBoxItem(Color color)
        {
            m_color = color;
        }

        public Color Color
        {
            get { return m_color; }
        }

        /// <summary>
        /// The standard colours: black, the primaries and secondaries, and a few darker shades.
        /// </summary>
        public static ColorComboBoxItem[] GetStandardColorItems()
        {
            Color[] colors =
            {
                Color.Black, Color.Gray, Color.Red, Color.DarkRed, Color.Orange, Color.Yellow,
                Color.Green, Color.DarkGreen, Color.Cyan, Color.Blue, Color.Navy, Color.Magenta,
                Color.Purple, Color.Brown
            };
            ColorComboBoxItem[] items = new ColorComboBoxItem[colors.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                items[i] = new ColorComboBoxItem(colors[i]);
            }
            return items;
        }

        public override string ToString()
        {
            return m_color.IsNamedColor ? m_color.Name : "#" + (m_color.ToArgb() & 0xFFFFFF).ToString("X6");
        }
    }
}
