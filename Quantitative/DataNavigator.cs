using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// The sample a view shows, within the open batch of a <see cref="PresentationState"/>, and
    /// access to that sample's data.
    /// </summary>
    public class DataNavigator : IDisposable
    {
        private PresentationState m_state;
        private DataItemNavigator m_navigator;
        private QuantitationDataSet.BatchRow m_sampleRow;

        public DataNavigator(PresentationState state)
        {
            m_state = state;
            m_navigator = state.Context.CreateDataItemNavigator();
        }

        public PresentationState State
        {
            get { return m_state; }
        }

        /// <summary>The Batch row of the current sample; null before one is chosen.</summary>
        public QuantitationDataSet.BatchRow SampleRow
        {
            get { return m_sampleRow; }
        }

        /// <summary>
        /// Makes the sample with this ID in the open batch the current one and opens its data;
        /// fails with <see cref="ApplicationCommandException"/> when there is none.
        /// </summary>
        public void NavigateSample(short sampleId)
        {
            m_sampleRow = null;
            foreach (QuantitationDataSet.BatchRow row in m_state.Context.QuantitationDataSet.Batch)
            {
                if (row.SampleID == sampleId)
                {
                    m_navigator.MoveSample(row.BatchID, sampleId);
                    m_sampleRow = row;
                    return;
                }
            }
            throw new ApplicationCommandException("The batch has no sample " + sampleId + ".");
        }

        /// <summary>The total ion chromatogram of the current sample.</summary>
        public IChromatogram GetTIC()
        {
            return m_navigator.GetTIC();
        }

        public void Dispose()
        {
            m_navigator = null;
            m_sampleRow = null;
            m_state = null;
        }
    }
}
