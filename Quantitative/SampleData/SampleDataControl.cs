using System.Windows.Forms;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.SampleData
{
    /// <summary>
    /// The view of a sample's data: its total ion chromatogram in a <see cref="SampleDataPlotControl"/>.
    /// </summary>
    public class SampleDataControl : UserControl
    {
        private readonly SampleDataPlotControl m_plotControl = new SampleDataPlotControl();

        public SampleDataControl()
        {
            m_plotControl.Dock = DockStyle.Fill;
            Controls.Add(m_plotControl);
        }

        public SampleDataPlotControl PlotControl
        {
            get { return m_plotControl; }
        }
    }
}
