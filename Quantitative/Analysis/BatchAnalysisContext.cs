/*
 * Keeps one active batch and the command context that opened it in static fields, and resolves
 * compound and qualifier row ids against that batch. OpenBatch must run first: it stores the
 * context, builds a Batch from the context's batch data set and runs its loaded hook, while
 * CloseBatch disposes the batch and clears it. Each lookup checks the row id, then checks that its
 * batch id matches the open batch. It then walks sample, compound and qualifier, and wraps any
 * failure in an ApplicationCommandException. The internal Notify methods forward analysis progress
 * and large data set changes to the stored context.
 */
using System;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties;
using System.Globalization;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis
{
    public static class BatchAnalysisContext
    {

        #region Trace

        /// <summary>
        /// Trace categories carry a level tag in front of the class name, so each trace line shows
        /// its severity and source.
        /// </summary>
        private const string CatBase          = "BatchAnalysis.BatchAnalysisContext";
        private const string CatInfo          = "[INFO] " + CatBase;
        private const string CatError         = "[ERROR] " + CatBase;
        private const string CatWarning       = "[WARNING] " + CatBase;

        #endregion

        #region Private Members

        /// <summary>
        /// Null until OpenBatch runs and again after CloseBatch.
        /// </summary>
        private static Batch theCurrentBatch;
        /// <summary>
        /// CloseBatch does not clear this, so the Notify methods keep using the last context;
        /// before any OpenBatch it is null and they would throw NullReferenceException.
        /// </summary>
        private static AppCommandContext theCommandContext;

        #endregion

        #region Public Methods
        
        public static Batch OpenBatch(AppCommandContext commandContext, short batchId)
        {
            theCommandContext = commandContext;
            theCurrentBatch = new Batch(commandContext.BatchDataSet, batchId);
            // The field is assigned before the hook runs, so code reached from the hook that calls
            // GetActiveBatch already sees the new batch.
            theCurrentBatch.OnBatchLoaded_();

            return theCurrentBatch;
        }
        
        /// <summary>
        /// Unlike CurrentBatch, this traces and throws ApplicationException when no batch is open.
        /// </summary>
        public static Batch GetActiveBatch()
        {
            if (theCurrentBatch == null)
            {
                if (ts.TraceError) System.Diagnostics.Trace.WriteLine("No active batch", CatError);
                throw new System.ApplicationException(Resources.Msg_NoActiveBatch);
            }
            return theCurrentBatch;
        }
        
        /// <summary>
        /// Returns null when no batch is open, with no trace or exception.
        /// </summary>
        public static Batch CurrentBatch
        {
            get
            {
                return theCurrentBatch;
            }
        }
        
        public static void CloseBatch()
        {
            // Dispose batch
            if (theCurrentBatch != null)
            {
                theCurrentBatch.Dispose();
            }

            // Cleared even when already null, so a repeated call does nothing further.
            theCurrentBatch = null;
        }

        public static Compound GetCompound(TargetCompoundRowId rowId)
        {
            string msg;
            // The null check must come before the next line reads rowId.BatchId.
            ValidateRowId(rowId);
            ValidateActiveBatch(rowId.BatchId);
            try
            {
                Sample sample = theCurrentBatch.GetSample(rowId.SampleId);
                return sample.GetCompound(rowId.CompoundId);
            }
            catch (Exception ex)
            {
                // The trace text uses invariant culture, while the message shown to users uses the
                // current UI culture. Any failure, such as a missing sample or compound, is
                // reported the same way, with the original exception kept as the inner one.
                msg = String.Format(CultureInfo.InvariantCulture, "Cannot find target compound for BatchId={0}, SampleId={1}, CompoundId={2}",
                    rowId.BatchId, rowId.SampleId, rowId.CompoundId);
                System.Diagnostics.Trace.WriteLineIf(ts.TraceError, msg, CatError);
                throw new ApplicationCommandException(String.Format(CultureInfo.CurrentUICulture,
                    Resources.Msg_CompoundNotFound, rowId.BatchId, rowId.SampleId, rowId.CompoundId), ex);
            }
        }

        public static QualifierIon GetQualifier(TargetQualifierRowId rowId)
        {
            ValidateRowId(rowId);
            ValidateActiveBatch(rowId.BatchId);
            try
            {
                Sample sample = theCurrentBatch.GetSample(rowId.SampleId);
                Compound compound = sample.GetCompound(rowId.CompoundId);
                // For SampleId 3, CompoundId 7 and QualifierId 2, this fetches sample 3, then its
                // compound 7, then that compound's qualifier 2; a failure at any level gives the
                // same message.
                return compound.GetQualifier(rowId.QualifierId);
            }
            catch (Exception ex)
            {
                string msg = String.Format(CultureInfo.InvariantCulture, 
                    "Cannot find target qualifier for BatchId={0}, SampleId={1}, CompoundId={2}, QualifierId={3}",
                     rowId.BatchId, rowId.SampleId, rowId.CompoundId, rowId.QualifierId);
                System.Diagnostics.Trace.WriteLineIf(ts.TraceError, msg, CatError);
                throw new ApplicationCommandException(String.Format(CultureInfo.CurrentUICulture,
                    Resources.Msg_TargetQualifierNotFound, rowId.BatchId, rowId.SampleId, rowId.CompoundId, rowId.QualifierId), ex);
            }
        }

        public static void ValidateRowId(RowIdBase rowId)
        {
            if (null == rowId)
            {
                System.Diagnostics.Trace.WriteLineIf(ts.TraceError, "Null RowId", CatError);
                throw new ApplicationCommandException(Resources.Msg_NullRowID);
            }
        }
        
        /// <summary>
        /// If the row's batch id is 5 while batch 4 is open, the mismatch message is formatted with
        /// 5 first and 4 second.
        /// </summary>
        public static void ValidateActiveBatch(short batchId)
        {
            if (null == theCurrentBatch)
            {
                throw new ApplicationCommandException(Resources.Msg_NoActiveBatch);
            }
            if (theCurrentBatch.BatchID != batchId)
            {
                throw new ApplicationCommandException(string.Format(CultureInfo.CurrentUICulture,
                    Resources.Msg_BatchIdMismatch, batchId, theCurrentBatch.BatchID));
            }
        }
        
        #endregion
        
        #region Internal methods

        /// <summary>
        /// Nofity AnalysisStart event
        /// </summary>
        /// <param name="totalSteps">Total number of analysis steps</param>
        internal static void NotifyAnalysisStart(int totalSteps)
        {
            // The step argument is -1 here, while NotifyAnalysisStep passes -1 for the total and
            // the real step second.
            theCommandContext.OnAnalysisStart(new AnalysisEventArgs(totalSteps, -1));
        }

        /// <summary>
        /// Notify AnalysisStep event
        /// </summary>
        /// <param name="step">current step</param>
        /// <param name="analysisTarget">analysis target</param>
        internal static void NotifyAnalysisStep(int step, string analysisTarget)
        {
            theCommandContext.OnAnalysisStep(new AnalysisEventArgs(-1, step, analysisTarget));
        }

        /// <summary>
        /// Notify AnalysisEnd event
        /// </summary>
        internal static void NotifyAnalysisEnd()
        {
            // Both counts are -1, since the end event carries neither.
            theCommandContext.OnAnalysisEnd(new AnalysisEventArgs(-1, -1));
        }

        /// <summary>
        /// Notify LargeDataSetChangeStart event
        /// </summary>
        internal static void NotifyLargeDataSetChangeStart()
        {
            // Start and end carry no data, so callers must pair them.
            theCommandContext.OnLargeDataSetChangeStart(EventArgs.Empty);
        }

        /// <summary>
        /// Notify LargeDataSetChangeEnd event
        /// </summary>
        internal static void NotifyLargeDataSetChangeEnd()
        {
            theCommandContext.OnLargeDataSetChangeEnd(EventArgs.Empty);
        }

        #endregion

    }
}
