using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Spectral deconvolution around the chromatographic peaks of one open sample: the components
    /// of the ions in a peak's window, and the purity of the compound's own component.
    /// </summary>
    public class ChromPeakDeconvolution
    {
        private readonly IMSDataAccess m_dataAccess;
        private SampleDataFile m_file;

        public ChromPeakDeconvolution(IMSDataAccess dataAccess)
        {
            m_dataAccess = dataAccess;
        }

        /// <summary>
        /// The components found between the peak's start and end; targetComponent becomes the one
        /// holding the compound's m/z nearest the peak's apex (null when there is none).
        /// </summary>
        public List<Component> GetSpectralComponents(IChromPeak peak, QuantitationDataSet.TargetCompoundRow compoundRow, ref Component targetComponent)
        {
            return ComponentFinder.FindComponents(File, peak, compoundRow.MZ, out targetComponent);
        }

        /// <summary>Percent of the signal at the target component's apex that belongs to that component.</summary>
        public double ComputePeakPurity(IChromPeak peak, QuantitationDataSet.TargetCompoundRow compoundRow,
            List<Component> components, Component targetComponent)
        {
            return ComponentFinder.ComputePurity(File, peak, targetComponent);
        }

        private SampleDataFile File
        {
            get
            {
                if (m_file == null)
                {
                    m_file = SampleDataFile.Open(m_dataAccess.SampleDataPath);
                }
                return m_file;
            }
        }
    }
}
