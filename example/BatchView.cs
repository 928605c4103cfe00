using System;
using System.Data;
using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;

namespace QuantExample
{
    /// <summary>
    /// The open batch: its samples above, the compounds of its samples below (the edited
    /// method's compounds while a method is edited), and the peaks the analysis found with their
    /// results at the bottom. The sample and compound grids are editable.
    /// </summary>
    public class BatchView : SplitContainer
    {
        private readonly BatchGrid m_sampleGrid = new BatchGrid();
        private readonly DataGridView m_compoundGrid = NewGrid();
        private readonly Label m_compoundLabel = NewLabel("Compounds");
        private readonly BindingSource m_samples = new BindingSource();
        private readonly BindingSource m_compounds = new BindingSource();
        private readonly DataGridView m_peakGrid = NewGrid();
        private readonly BindingSource m_peaks = new BindingSource();

        public BatchView()
        {
            Dock = DockStyle.Fill;
            Orientation = Orientation.Horizontal;
            m_sampleGrid.Name = "Samples";
            m_compoundGrid.Name = "Compounds";
            m_sampleGrid.DataSource = m_samples;
            m_compoundGrid.DataSource = m_compounds;
            Panel1.Controls.Add(m_sampleGrid);
            Panel1.Controls.Add(NewLabel("Samples"));
            m_peakGrid.Name = "Peaks";
            m_peakGrid.ReadOnly = true;
            m_peakGrid.DataSource = m_peaks;
            SplitContainer lower = new SplitContainer();
            lower.Dock = DockStyle.Fill;
            lower.Orientation = Orientation.Horizontal;
            lower.Panel1.Controls.Add(m_compoundGrid);
            lower.Panel1.Controls.Add(m_compoundLabel);
            lower.Panel2.Controls.Add(m_peakGrid);
            lower.Panel2.Controls.Add(NewLabel("Peaks (results)"));
            Panel2.Controls.Add(lower);
        }

        /// <summary>Shows the context's batch, or its edited method's compounds while one is edited.</summary>
        public void Bind(AppCommandContext context)
        {
            Unbind();
            m_samples.DataSource = context.BatchDataSet.Batch;
            bool method = context.MethodDataSet != null;
            m_compoundLabel.Text = method ? "Method compounds (editing)" : "Compounds";
            m_compounds.DataSource = method ? context.MethodDataSet.TargetCompound : context.BatchDataSet.TargetCompound;
            m_peaks.DataSource = context.BatchDataSet.Peak;
        }

        /// <summary>Lets go of the data sets, before a command replaces or changes them.</summary>
        public void Unbind()
        {
            EndEdit();
            m_peaks.DataSource = null;
            m_compounds.DataSource = null;
            m_samples.DataSource = null;
        }

        /// <summary>Commits the edit in progress to the data set.</summary>
        public void EndEdit()
        {
            if (!m_compoundGrid.EndEdit() && m_compoundGrid.IsCurrentCellInEditMode)
            {
                // An entry the grid cannot parse is refused as the samples grid refuses one.
                m_compoundGrid.CancelEdit();
                Utilities.ShowMessage(this, "Please enter a valid number.", null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            m_compounds.EndEdit();
            m_sampleGrid.EndEdit();
            m_samples.EndEdit();
        }

        private static DataGridView NewGrid()
        {
            DataGridView grid = new DataGridView();
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.DataError += OnDataError;
            return grid;
        }

        /// <summary>
        /// A number cell the user emptied holds no value (DBNull), as in the grid on Windows; Mono's
        /// grid fails to parse the empty text instead, and the cell only looks empty.
        /// </summary>
        private static void OnDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            DataGridViewCell cell = grid[e.ColumnIndex, e.RowIndex];
            if (cell.IsInEditMode && string.Empty.Equals(cell.EditedFormattedValue) && cell.OwningRow.DataBoundItem is DataRowView row)
            {
                grid.CancelEdit();
                row[cell.OwningColumn.DataPropertyName] = DBNull.Value;
            }
        }

        private static Label NewLabel(string text)
        {
            Label label = new Label();
            label.Text = text;
            label.Dock = DockStyle.Top;
            label.Height = 20;
            return label;
        }
    }
}
