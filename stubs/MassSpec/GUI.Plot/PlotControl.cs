// Stands in for the outside plot control library: the plot control, a grid of panes drawn with
// System.Drawing on screen, into pictures and onto printed pages.
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.MassSpectrometry.GUI.Plot
{
    /// <summary>
    /// A control that shows a grid of <see cref="Pane"/>s. Fill the panes through
    /// <see cref="Panes"/>, then call Invalidate to show them, or draw them anywhere with
    /// <see cref="DrawPageTo"/>.
    /// </summary>
    public class PlotControl : Control
    {
        private readonly PaneCollection m_panes = new PaneCollection();

        public PlotControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
            DefaultPlotAreaBackColor = Color.White;
            PaneBorderColor = Color.Black;
        }

        public PaneCollection Panes
        {
            get { return m_panes; }
        }

        /// <summary>Fill of each pane's plot area; transparent leaves it unpainted.</summary>
        public Color DefaultPlotAreaBackColor { get; set; }

        /// <summary>Colour of the frame around each pane's plot area.</summary>
        public Color PaneBorderColor { get; set; }

        /// <summary>The area of the control the panes are laid out in.</summary>
        public Rectangle DrawingRectangle
        {
            get { return ClientRectangle; }
        }

        /// <summary>
        /// Draws into rect either the one pane at (row, column), when singlePane is true, or the
        /// whole grid of panes, split evenly, when it is false.
        /// </summary>
        public void DrawPageTo(Graphics g, Rectangle rect, int row, int column, bool singlePane)
        {
            if (singlePane)
            {
                DrawPane(g, m_panes[row, column], rect);
                return;
            }
            int rows = m_panes.RowCount;
            int columns = m_panes.ColumnCount;
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    int left = rect.X + rect.Width * c / columns;
                    int top = rect.Y + rect.Height * r / rows;
                    Rectangle cell = Rectangle.FromLTRB(left, top, rect.X + rect.Width * (c + 1) / columns,
                                                        rect.Y + rect.Height * (r + 1) / rows);
                    DrawPane(g, m_panes[r, c], cell);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawPageTo(e.Graphics, DrawingRectangle, 0, 0, false);
        }

        private void DrawPane(Graphics g, Pane pane, Rectangle rect)
        {
            pane.Draw(g, rect, Font, ForeColor, DefaultPlotAreaBackColor, PaneBorderColor);
        }
    }
}
