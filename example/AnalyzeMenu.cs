using System;
using System.Linq;
using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;

namespace QuantExample
{
    /// <summary>
    /// The Analyze menu: analyzes the open batch (integrate, calibrate, quantitate) or runs one of
    /// those steps, clears its results or its calibration, and then shows the batch again.
    /// </summary>
    public class AnalyzeMenu : ToolStripMenuItem
    {
        private readonly AppCommandContext m_context;
        private readonly Action m_refresh;

        /// <param name="context">The context holding the open batch.</param>
        /// <param name="refresh">Shows the batch again after a step (null: a message says it is done).</param>
        public AnalyzeMenu(AppCommandContext context, Action refresh) : base("&Analyze")
        {
            m_context = context;
            m_refresh = refresh;
            Add("&Analyze Batch", batch => batch.Analyze());
            DropDownItems.Add(new ToolStripSeparator());
            Add("&Integrate", batch => batch.Integrate());
            Add("&Calibrate", batch => batch.Calibrate(false));
            Add("&Quantitate", batch => batch.Quantitate());
            DropDownItems.Add(new ToolStripSeparator());
            Add("Clear &Results", batch => batch.ClearResults());
            Add("Clear Ca&libration", batch => batch.ClearCalibration());
            DropDownOpening += delegate
            {
                foreach (ToolStripItem item in DropDownItems)
                {
                    item.Enabled = m_context.BatchFiles.Count > 0;
                }
            };
        }

        private void Add(string text, Action<Batch> step)
        {
            DropDownItems.Add(text, null, (s, e) => Run(text.Replace("&", string.Empty), step));
        }

        private void Run(string name, Action<Batch> step)
        {
            Form owner = Owner == null ? null : Owner.FindForm();
            try
            {
                using (new ShowWaitCursor(owner))
                {
                    step(GetBatch());
                }
                if (m_refresh != null)
                {
                    m_refresh();
                }
                else
                {
                    MessageBox.Show(owner, name + " done.", Text.Replace("&", string.Empty));
                }
            }
            catch (Exception e)
            {
                if (m_refresh != null)
                {
                    m_refresh();
                }
                string message = e.InnerException == null ? e.Message : e.Message + Environment.NewLine + e.InnerException.Message;
                MessageBox.Show(owner, message, name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The batch open for analysis. A batch the open command could not open for analysis, or
        /// one opened since by other means, is opened now, so its reason shows here.
        /// </summary>
        private Batch GetBatch()
        {
            Batch batch = BatchAnalysisContext.CurrentBatch;
            if (batch == null || batch.DataSet != m_context.BatchDataSet)
            {
                BatchAnalysisContext.CloseBatch();
                batch = BatchAnalysisContext.OpenBatch(m_context, m_context.BatchFiles.Keys.First());
            }
            return batch;
        }
    }
}
