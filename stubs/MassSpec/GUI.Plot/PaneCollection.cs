// Stands in for the outside plot control library: the grid of panes of a plot control.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.GUI.Plot
{
    /// <summary>
    /// The panes of a <see cref="PlotControl"/>, laid out as a grid of RowCount x ColumnCount.
    /// </summary>
    public class PaneCollection : IEnumerable<Pane>
    {
        private Pane[,] m_panes;

        internal PaneCollection()
        {
            SetSize(1, 1);
        }

        public int RowCount
        {
            get { return m_panes.GetLength(0); }
        }

        public int ColumnCount
        {
            get { return m_panes.GetLength(1); }
        }

        public Pane this[int row, int column]
        {
            get { return m_panes[row, column]; }
        }

        /// <summary>
        /// Makes the grid rows x columns; panes that still fit are kept, new places get empty panes.
        /// </summary>
        public void SetSize(int rows, int columns)
        {
            if (rows < 1 || columns < 1)
                throw new ArgumentOutOfRangeException(rows < 1 ? "rows" : "columns");
            Pane[,] panes = new Pane[rows, columns];
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    bool kept = m_panes != null && r < RowCount && c < ColumnCount;
                    panes[r, c] = kept ? m_panes[r, c] : new Pane();
                }
            }
            m_panes = panes;
        }

        public IEnumerator<Pane> GetEnumerator()
        {
            foreach (Pane pane in m_panes)
                yield return pane;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
