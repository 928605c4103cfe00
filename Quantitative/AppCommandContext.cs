using System;
using System.Collections.Generic;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration.Reporting;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// What the commands work on: the open batch's data set, the registry of open batch files, the
    /// number formats, and the progress events of the analysis.
    /// </summary>
    public class AppCommandContext : IDisposable
    {
        private readonly Dictionary<short, BatchFile> m_batchFiles = new Dictionary<short, BatchFile>();
        private BatchDataSet m_batchDataSet;
        private INumericFormat m_numberFormat;

        public AppCommandContext()
        {
            BatchDataSet = new BatchDataSet();
        }

        public event EventHandler<AnalysisEventArgs> AnalysisStart;

        public event EventHandler<AnalysisEventArgs> AnalysisStep;

        public event EventHandler<AnalysisEventArgs> AnalysisEnd;

        public event EventHandler LargeDataSetChangeStart;

        public event EventHandler LargeDataSetChangeEnd;

        /// <summary>The open batch (an empty data set while none is open).</summary>
        public BatchDataSet BatchDataSet
        {
            get
            {
                return m_batchDataSet;
            }
            internal set
            {
                if (m_batchDataSet != null && m_batchDataSet != value)
                {
                    m_batchDataSet.Dispose();
                }
                m_batchDataSet = value;
                m_batchDataSet.BatchFiles = m_batchFiles;
                m_batchDataSet.NumberFormat = m_numberFormat;
            }
        }

        /// <summary>The same data set as <see cref="BatchDataSet"/>.</summary>
        public QuantitationDataSet QuantitationDataSet
        {
            get { return m_batchDataSet; }
        }

        /// <summary>The open batch files by batch ID.</summary>
        public Dictionary<short, BatchFile> BatchFiles
        {
            get { return m_batchFiles; }
        }

        /// <summary>
        /// The method being edited: a data set holding the method's sample row with its compounds,
        /// qualifiers and calibration levels; null while no method is edited.
        /// </summary>
        public QuantitationDataSet MethodDataSet { get; set; }

        /// <summary>The file the edited method was last saved to; null if none.</summary>
        public string MethodFilePathName { get; set; }

        /// <summary>Number formats; handed on to the data set.</summary>
        public INumericFormat NumberFormat
        {
            get
            {
                return m_numberFormat;
            }
            set
            {
                m_numberFormat = value;
                m_batchDataSet.NumberFormat = value;
            }
        }

        /// <summary>A navigator over the sample data of the open batch.</summary>
        public DataItemNavigator CreateDataItemNavigator()
        {
            return new DataItemNavigator(this);
        }

        public void OnAnalysisStart(AnalysisEventArgs e)
        {
            Raise(AnalysisStart, e);
        }

        public void OnAnalysisStep(AnalysisEventArgs e)
        {
            Raise(AnalysisStep, e);
        }

        public void OnAnalysisEnd(AnalysisEventArgs e)
        {
            Raise(AnalysisEnd, e);
        }

        public void OnLargeDataSetChangeStart(EventArgs e)
        {
            EventHandler handler = LargeDataSetChangeStart;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void OnLargeDataSetChangeEnd(EventArgs e)
        {
            EventHandler handler = LargeDataSetChangeEnd;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void Dispose()
        {
            m_batchFiles.Clear();
            m_batchDataSet.Dispose();
            if (MethodDataSet != null)
            {
                MethodDataSet.Dispose();
            }
        }

        private void Raise(EventHandler<AnalysisEventArgs> handler, AnalysisEventArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
