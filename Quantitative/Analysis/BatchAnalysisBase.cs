using System;
using System.Diagnostics;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis
{
    /// <summary>
    /// Base of the objects of an open batch (batch, sample, compound, calibration, ion): the data
    /// set they work on, their processing state, tracing and disposal.
    /// </summary>
    public abstract class BatchAnalysisBase : IDisposable
    {
        /// <summary>Shown in trace strings where a name is missing.</summary>
        protected const string Unknown = "Unknown";

        private ProcessingState state = ProcessingState.Initialized;

        /// <summary>The batch data set the object reads and writes.</summary>
        public abstract BatchDataSet DataSet { get; }

        protected abstract string ErrorCategory { get; }

        protected abstract string WarningCategory { get; }

        protected abstract string InfoCategory { get; }

        protected abstract string GetTraceString();

        /// <summary>Identifies the object in trace output.</summary>
        public virtual string TraceString
        {
            get { return GetTraceString(); }
        }

        /// <summary>Where the object stands in processing.</summary>
        public ProcessingState State
        {
            get { return state; }
            protected internal set { state = value; }
        }

        /// <summary>True until the object has been processed since its last change.</summary>
        internal bool IsDirty()
        {
            return state != ProcessingState.Processed;
        }

        /// <summary>Commits every pending change of the data set.</summary>
        protected void AcceptChanges()
        {
            DataSet.AcceptChanges();
        }

        /// <summary>Rolls back every change of the data set since the last commit.</summary>
        protected void RejectChanges()
        {
            DataSet.RejectChanges();
        }

        internal void TraceInfoMessage(string message)
        {
            if (ts.TraceInfo)
            {
                Trace.WriteLine(message + TraceString, InfoCategory);
            }
        }

        internal void TraceWarningMessage(string message)
        {
            if (ts.TraceWarning)
            {
                Trace.WriteLine(message + TraceString, WarningCategory);
            }
        }

        internal void TraceErrorMessage(string message)
        {
            if (ts.TraceError)
            {
                Trace.WriteLine(message + TraceString, ErrorCategory);
            }
        }

        internal void TraceException(string message, Exception ex)
        {
            if (ts.TraceError)
            {
                Trace.WriteLine(message + TraceString + Environment.NewLine + ex, ErrorCategory);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
