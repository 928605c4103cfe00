using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.IndexedData
{
    /// <summary>
    /// Names the sample data folder whose conversion is about to start.
    /// </summary>
    public class ConversionEventArgs : EventArgs
    {
        private string m_dataPath;

        public ConversionEventArgs(string dataPath)
        {
            m_dataPath = dataPath;
        }

        /// <summary>Full path of the sample data folder.</summary>
        public string DataPath
        {
            get { return m_dataPath; }
        }
    }
}
