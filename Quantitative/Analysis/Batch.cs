using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Data;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Scripting;
using System.Diagnostics;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantTargets;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis
{
    /// <summary>
    /// A Batch contains a single set of samples or data files to analyze.
    /// </summary>
    public class Batch : BatchAnalysisBase, IScriptableBatch
    {
        #region // Trace category constants

        private const string CatBase = "Batch";
        private const string CatInfo = "[INFO] " + CatBase;
        private const string CatError = "[ERROR] " + CatBase;
        private const string CatWarning = "[WARNING] " + CatBase;

        #endregion //Trace categories

        #region Fields

        private BatchDataSet batchDataSet;
        private short batchId;

        private BatchAttributes batchAttributes;
        private SortedList<short, Sample> samples;
        private SortedList<short, CalibrationSample> calibrationSamples;
        private SortedList<short, Sample> matrixSamples;
        private SortedList<short, Sample> targetSamples;

        private BracketingType bracketingType;
        private List<List<CalibrationSample>> calibrationBlocks;

        private Dictionary<short, Sample> calReferenceLookupTable;
        private List<Sample> calReferenceSamples;

        private bool cancelRequested;

        #endregion

        #region Constructor

        /// <summary>
        /// Construct a Batch
        /// </summary>
        /// <param name="batchDataSet">the batchdata File</param>
        /// <param name="batchId">batchId</param>
        internal Batch(BatchDataSet batchDataSet, short batchId) : this()
        {
            try
            {
                this.batchDataSet = batchDataSet;
                this.batchId = batchId;

                // The batch ID must be assigned before this lookup, which indexes BatchFiles by
                // BatchID.
                this.batchAttributes = this.batchDataSet.BatchFiles[this.BatchID].BatchAttributes;
                this.batchAttributes.ApplyToExtendedProperties(this.batchDataSet);
                this.bracketingType = this.batchAttributes.BracketingType;
                // The StandardAddition attribute promotes only Default bracketing; an explicit
                // bracketing type is kept.
                if (this.bracketingType == BracketingType.Default && this.batchAttributes.StandardAddition)
                    this.bracketingType = BracketingType.StandardAddition;
                // Samples must exist before bracketing, and bracketing before references, because
                // each step reads the result of the one before.
                CreateSamples();

                InitCalibrationBracketing();
                InitCalReferenceSamples();

                TraceInfoMessage("Created");
            }
            catch (System.Exception ex)
            {
                TraceException("Failed to load", ex);
                throw new ApplicationCommandException(Properties.Resources.Msg_FailedToLoadBatch, ex);
            }
        }

        #endregion Constructor

        #region Dispose

        /// <summary>
        /// Dispose resources.
        /// </summary>
        /// <param name="disposing">true to dispose resources</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // release our own resources
                ConnectEventHandlers(false);
                // Only calibration samples subscribed to CalibrationChanged, so only they are
                // unsubscribed.
                foreach (CalibrationSample sample in calibrationSamples.Values)
                    sample.CalibrationChanged -= new CalibrationChangedEventHandler(CalibrationChangedEventHandler);
                foreach (Sample sample in samples.Values)
                    sample.Dispose();

                MSDataAccess.CloseAllSamples();
            }

            base.Dispose(disposing);
        }

        #endregion Dispose

        #region Public properties

        /// <summary>
        /// Gets the error category.
        /// </summary>
        protected override string ErrorCategory
        {
            get { return Batch.CatError; }
        }

        /// <summary>
        /// Gets the warning category.
        /// </summary>
        protected override string WarningCategory
        {
            get { return Batch.CatWarning; }
        }

        /// <summary>
        /// Gets the information category.
        /// </summary>
        protected override string InfoCategory
        {
            get { return Batch.CatInfo; }
        }

        /// <summary>
        /// Gets the underlaying <see cref="QuantitationDataSet"/>.
        /// </summary>
        public override BatchDataSet DataSet
        {
            get { return this.batchDataSet; }
        }

        /// <summary>
        /// Holds the Batch ID. This ID is unique only within the chem station context 
        /// and not across projects.
        /// </summary>
        public Int16 BatchID
        {
            get { return this.batchId; }
        }

        /// <summary>
        /// Gets the count of samples of this batch.
        /// </summary>
        public int SampleCount
        {
            get { return samples.Count; }
        }

        /// <summary>
        /// Holds the Batch Attributes
        /// </summary>
        public BatchAttributes BatchAttributes
        {
            get { return this.batchAttributes; }
        }

        /// <summary>
        /// Gets or sets the bracketing used to compute concentrations
        /// </summary>
        public BracketingType BracketingType 
        { 
            get { return this.bracketingType; } 
            set { this.bracketingType = value; } 
        }

        

        #endregion


        #region Method Overrides

        /// <summary>
        /// Analyzes (integrates, calibrates, and quantitiates) all samples in this batch
        /// </summary>
        /// <exception cref="ApplicationCommandException">if batch analysis failed.</exception>
        public void Analyze()
        {
            try
            {
                this.TraceInfoMessage("Batch analysis requested");

                ValidateBatchMethod();

                // Analyze batch
                this.TraceInfoMessage("Starting batch analysis");
                // In Relative ISTD mode analysis stops after integration; there is no calibration
                // or quantitation.
                if (BatchAttributes.RelativeISTD == true)
                {
                    this.TraceInfoMessage("Relative ISTD mode");
                    IntegrateImpl();
                }
                else
                {
                    AnalyzeImpl();
                }
                // Committing data set changes happens only after a successful run; a failure skips
                // it.
                AcceptChanges();

                this.TraceInfoMessage("Batch analysis completed");
            }
            catch (System.Exception ex)
            {
                TraceException("Batch analysis failed", ex);
                throw new ApplicationCommandException(Properties.Resources.Msg_BatchAnalysisFailed, ex);
            }
        }

        /// <summary>
        /// Analyzes (integrates, calibrates, and quantitiates) all samples in this batch
        /// </summary>
        private void AnalyzeImpl()
        {
            // Event handlers are unhooked so that writes made during analysis do not re-enter the
            // change handlers below. The finally block always rehooks them, raises BatchAnalyzed
            // and clears any pending cancel, even after a cancel or a failure.
            try
            {
                NotifyAnalysisStart();
                ConnectEventHandlers(false);
                CleanUpTuneCheckSamples(false);
                State = ProcessingState.Dirty;

                // With the 3 * samples.Count total announced in NotifyAnalysisStart, steps come
                // from integration (one per sample), calibration (one per sample), then
                // quantitation of calibration, matrix and target samples (one per sample).
                // Example: 10 samples give 30 steps.
                short analysisStep = 0;
                foreach (Sample sample in samples.Values)
                {
                    sample.IntegrateImpl(false);
                    NotifyAnalysisStep(ref analysisStep, sample);
                    CheckForCancel();
                }
                // Full analysis never averages replicates at the same level.
                bool average = false;
                OptimizedCalibrationImpl(average, ref analysisStep);
                // Calibration samples are quantitated before matrix and target samples, in that
                // order.
                foreach (CalibrationSample sample in calibrationSamples.Values)
                {
                    sample.QuantitateImpl();
                    NotifyAnalysisStep(ref analysisStep, sample);
                    CheckForCancel();
                }
                foreach (Sample sample in matrixSamples.Values)
                {
                    sample.QuantitateImpl();
                    NotifyAnalysisStep(ref analysisStep, sample);
                    CheckForCancel();
                }
                foreach (Sample sample in targetSamples.Values)
                {
                    sample.QuantitateImpl();
                    NotifyAnalysisStep(ref analysisStep, sample);
                    CheckForCancel();
                }

                State = ProcessingState.Processed;
            }
            finally
            {
                ConnectEventHandlers(true);
                OnBatchAnalyzed();
                NotifyAnalysisEnd();
                cancelRequested = false;
            }
        }

        /// <summary>
        /// Clear all batch results.
        /// </summary>
        public void ClearResults()
        {
            try
            {
                this.TraceInfoMessage("Clearing batch analysis results");

                BeginClearResults();
                this.State = ProcessingState.Dirty;

                foreach (Sample sample in samples.Values)
                    sample.ClearResults();

                // Dummy rows sit outside samples, so they are cleared separately.
                CleanUpTuneCheckSamples(false);

                AcceptChanges();

                this.TraceInfoMessage("Finished clearing batch analysis results");
            }
            catch (Exception ex)
            {
                // Any failure rolls back every data set change made since the last AcceptChanges,
                // not just this operation's.
                RejectChanges();
                TraceException("Failed to clear batch results", ex);
                throw new ApplicationCommandException(Properties.Resources.Msg_FailedToClearResults, ex);
            }
            finally
            {
                EndClearResults();
            }
        }

        /// <summary>
        /// Clears all calibration.
        /// </summary>
        public void ClearCalibration()
        {
            try
            {
                this.TraceInfoMessage("Clearing batch calibration");

                BeginClearResults();
                this.State = ProcessingState.Dirty;

                foreach (Sample sample in samples.Values)
                    sample.ClearCalibration();
                CleanUpTuneCheckSamples(true);

                AcceptChanges();

                this.TraceInfoMessage("Finished clearing batch calibration");
            }
            catch (Exception ex)
            {
                RejectChanges();
                TraceException("Failed to clear batch calibration", ex);
                throw new ApplicationCommandException(Properties.Resources.Msg_FailedToClearCalibration, ex);
            }
            finally
            {
                EndClearResults();
            }
        }

        /// <summary>
        /// Clears calibration of the given compounds.
        /// </summary>
        /// <param name="compoundIds">An array of compoundIds whose calibration will be cleared.</param>
        /// <param name="levelNames">An array of level names to clear in the target compound(s)</param>
        /// <param name="levelTypes">An array of level types to clear in the target compounds(s)</param>
        public void ClearCalibration(short[] compoundIds, string[] levelNames, string[] levelTypes)
        {
            try
            {
                BeginClearResults();
                foreach (short compoundId in compoundIds)
                {
                    this.TraceInfoMessage("Clearing calibration for compoundId " + compoundId);
                    this.State = ProcessingState.Dirty;
                    foreach (Sample sample in samples.Values)
                        sample.ClearCalibration(compoundId, levelNames, levelTypes);
                    this.TraceInfoMessage("Finished clearing calibration for compoundId " + compoundId);
                }
                CleanUpTuneCheckSamples(true);

                AcceptChanges();
            }
            catch (Exception ex)
            {
                RejectChanges();
                TraceException("Failed to clear compound calibration", ex);
                throw new ApplicationCommandException(Properties.Resources.Msg_FailedToClearCalibration, ex);
            }
            finally
            {
                EndClearResults();
            }
        }

        /// <summary>
        /// Removes calibration from the given compounds and is not undoable, only performed during runtime.
        /// </summary>
        /// <param name="compoundIds">An array of compoundIds whose calibration will be cleared.</param>
        /// <param name="levelNames">An array of level names to remove from the target compound(s)</param>
        /// <param name="levelTypes">An array of level types to remove from the target compound(s)</param>
        /// <exception cref="ApplicationCommandException" >If the compound is used to calibrate or quantitate
        /// other compounds.</exception>
        public void RemoveCalibration(short[] compoundIds, string[] levelNames, string[] levelTypes)
        {
            try
            {
                BeginClearResults();
                foreach (short compoundId in compoundIds)
                {
                    this.TraceInfoMessage("Removing calibration for compoundId " + compoundId);
                    this.State = ProcessingState.Dirty;
                    foreach (Sample sample in samples.Values)
                    {
                        // The check runs per sample, before that sample's calibration is removed.
                        // A throw here rejects every change made since the last AcceptChanges.
                        ValidateISTDDependents(compoundIds, compoundId, sample);
                        sample.RemoveCalibration(compoundId, levelNames, levelTypes);
                    }
                    this.TraceInfoMessage("Finished removing calibration for compoundId " + compoundId);
                }
                CleanUpTuneCheckSamples(true);

                AcceptChanges();
            }
            catch (Exception ex)
            {
                RejectChanges();
                TraceException("Failed to remove compound calibration", ex);
                throw new ApplicationCommandException(Properties.Resources.Msg_FailedToRemoveCalibration, ex);
            }
            finally
            {
                EndClearResults();
            }
        }

        /// <summary>
        /// Throws if the ISTD of compoundId has any dependent that is neither compoundId nor among
        /// compoundIds. This is so one dependent is never left depending on a calibration that was
        /// changed under it. cpdName is looked up but not used.
        /// </summary>
        private static void ValidateISTDDependents(short[] compoundIds, short compoundId, Sample sample)
        {
            Compound targetCompound = sample.GetCompound(compoundId);
            if (targetCompound.HasISTD())
            {
                Compound istdCompound = targetCompound.GetISTD();
                foreach (Compound dependent in istdCompound.Dependents)
                {
                    short dependentId = dependent.CompoundID;
                    string cpdName = sample.GetCompound(dependentId).CompoundRow.CompoundName;
                    if (Array.IndexOf(compoundIds, dependentId) < 0 &&
                        dependentId != compoundId)
                    {
                        throw new ApplicationCommandException(Properties.Resources.Msg_ISTDDependentNotSelectedForRemoveCalibration);
                    }
                }
            }
        }

        /// <summary>
        /// Integrates (Peak Area) all samples of this batch
        /// </summary>
        /// <exception cref="ApplicationCommandException">if batch integration failed.</exception>
         public void Integrate()
        {
            try
            {
                this.TraceInfoMessage("Batch integration requested");

                ValidateBatchMethod();

                // Integrate batch
                this.TraceInfoMessage("Starting batch integration");
                IntegrateImpl();
                AcceptChanges();

                this.TraceInfoMessage("Batch integration completed");
            }
            catch (System.Exception ex)
            {
                this.TraceException("Failed to integrate", ex);
                throw new ApplicationCommandException(Properties.Resources.Msg_BatchIntegrationFailed, ex);
            }
        }

        private void IntegrateImpl()
        {
            try
            {
                NotifyQuantitationStart();
                ConnectEventHandlers(false);
                State = ProcessingState.Dirty;
                short analysisStep = 0;
                foreach (Sample sample in samples.Values)
                {
                    sample.IntegrateImpl(true);
                    NotifyAnalysisStep(ref analysisStep, sample);
                    CheckForCancel();
                }
            }
            finally
            {
                ConnectEventHandlers(true);
                OnBatchAnalyzed();
                NotifyAnalysisEnd();
                cancelRequested = false;
            }
        }

        /// <summary>
        /// Calibrate one or all levels in batch.
        /// </summary>
        /// <param name="average">true to average equal level replicates</param>
        /// <exception cref="ApplicationCommandException">if calibration failed.</exception>
        public void Calibrate(bool average)
        {
            try
            {
                this.TraceInfoMessage("Batch calibration requested");

                ValidateBatchMethod();

                TraceInfoMessage("Starting batch calibration; average = " + average);
                CalibrateImpl(average);
                AcceptChanges();
                this.TraceInfoMessage("Batch calibration completed");
            }
            catch (System.Exception ex)
            {
                TraceException("Batch calibration failed", ex);
                throw new ApplicationCommandException(Properties.Resources.Msg_BatchCalibrationFailed, ex);
            }
        }

        private void CalibrateImpl(bool average)
        {
            try
            {
                NotifyCalibrationStart();
                ConnectEventHandlers(false);
                State = ProcessingState.Dirty;

                short analysisStep = 0;
                OptimizedCalibrationImpl(average, ref analysisStep);
            }
            finally
            {
                ConnectEventHandlers(true);
                OnBatchAnalyzed();
                NotifyAnalysisEnd();
                cancelRequested = false;
            }
        }

        /// <summary>
        /// Reference samples must calibrate first; every other sample then pulls its calibration
        /// table aggregates from them. The step counter advances once per sample, reference or not,
        /// so progress totals samples.Count per calibration pass.
        /// </summary>
        private void OptimizedCalibrationImpl(bool average, ref short step)
        {
            foreach (Sample refsample in calReferenceSamples)
            {
                refsample.CalibrateImpl(average);
                NotifyAnalysisStep(ref step, refsample);
                CheckForCancel();
            }

            foreach (Sample sample in samples.Values)
            {
                // Reference samples were calibrated in the loop above, so only the others copy
                // aggregates here. Cancel is still checked for every sample.
                if (calReferenceSamples.Contains(sample) == false)
                {
                    foreach (Compound cpd in sample.GetCompounds())
                    {
                        CompoundCalibration.UpdateCalibrationTableAggregates(cpd);
                    }// foreach

                    NotifyAnalysisStep(ref step, sample);
                }// if

                CheckForCancel();
            }
        }

        /// <summary>
        /// Calibrates the given compounds in this batch using the given samples.
        /// </summary>
        /// <param name="compoundIds">Array of CompoundIDs, </br>
        /// must match 1:1 with levelConcentrations, if not null.</param>
        /// <param name="levelConcentrations">Array of Level Concentrations, or null to use existing level. <br/>
        /// must correspond 1:1 with compoundIds.</param>
        /// <param name="calSampleIds">Array of sampleIDs to use for calibration.</param>
        /// <param name="average">True to average same-level responses.</param>
        public void Calibrate(short[] compoundIds, double[] levelConcentrations, short[] calSampleIds, bool average)
        {
            try
            {
                this.TraceInfoMessage("Batch compound calibration requested");

                ValidateBatchMethod();

                NotifyCalibrationStart();
                short analysisStep = 0;

                TraceInfoMessage("Starting calibration of compounds; average = " + average);
                foreach (Sample refsample in calReferenceSamples)
                {
                    TraceInfoMessage("Starting calibration for sample " + refsample.SampleRow.DataFileName);
                    // levelConcentrations, when given, is indexed in step with compoundIds. A
                    // shorter array throws IndexOutOfRange. Compounds absent from a reference
                    // sample are skipped.
                    for (int i = 0; i < compoundIds.Length; i++)
                    {
                        if (refsample.ContainsCompound(compoundIds[i]))
                        {
                            ValidateISTDDependents(compoundIds, compoundIds[i], refsample);
                            if (ts.TraceInfo)
                                TraceInfoMessage("Calibrating compoundId " + compoundIds[i] + " in sample " + refsample.SampleRow.DataFileName);
                            if (levelConcentrations == null)
                            {
                                refsample.GetCompound(compoundIds[i]).Calibrate(calSampleIds, null, average);
                            }
                            else
                            {
                                refsample.GetCompound(compoundIds[i]).Calibrate(calSampleIds, levelConcentrations[i], average);
                            }
                        }// if
                    }// for

                    TraceInfoMessage("Finished calibration for sample " + refsample.SampleRow.DataFileName);
                    NotifyAnalysisStep(ref analysisStep, refsample);
                }// foreach

                // Unlike the full calibration pass, this loop does not check for cancel.
                foreach (Sample sample in samples.Values)
                {
                    if (calReferenceSamples.Contains(sample) == false)
                    {
                        TraceInfoMessage("Copying calibration aggregates for sample " + sample.SampleRow.DataFileName);
                        foreach (Compound cpd in sample.GetCompounds())
                        {
                            CompoundCalibration.UpdateCalibrationTableAggregates(cpd);
                        }// foreach

                        NotifyAnalysisStep(ref analysisStep, sample);
                    }// if
                }// foreach

                AcceptChanges();
                TraceInfoMessage("Calibration of compounds completed");
            }
            catch (Exception ex)
            {
                RejectChanges();
                TraceException("Failed to calibrate compounds", ex);
                throw new ApplicationCommandException(Properties.Resources.Msg_BatchCalibrationFailed, ex);
            }
            finally
            {
                NotifyAnalysisEnd();
            }
        }

        /// <summary>
        /// Quantitates a previously calibrated batch this batch
        /// </summary>
        /// <exception cref="ApplicationCommandException">if quantitation failed.</exception>
        public void Quantitate()
        {
            try
            {
                this.TraceInfoMessage("Batch quantitation requested");

                ValidateBatchMethod();
                // Quantitation is refused in Relative ISTD mode and when any sample is not ready.
                VerifyReadyForQuantitation();

                // Quantitate batch
                this.TraceInfoMessage("Starting batch quantitation");
                QuantitateImpl();
                AcceptChanges();

                this.TraceInfoMessage("Batch quantitation completed");
            }
            catch (System.Exception ex)
            {
                TraceException("Batch quantitation failed", ex);
                throw new ApplicationCommandException(Properties.Resources.Msg_BatchQuantitationFailed, ex);
            }
        }

        private void QuantitateImpl()
        {
            try
            {
                NotifyQuantitationStart();
                ConnectEventHandlers(false);
                State = ProcessingState.Dirty;

                short analysisStep = 0;
                foreach (Sample sample in this.samples.Values)
                {
                    sample.QuantitateImpl();
                    NotifyAnalysisStep(ref analysisStep, sample);
                    CheckForCancel();
                }

                State = ProcessingState.Processed;
            }
            finally
            {
                ConnectEventHandlers(true);
                OnBatchAnalyzed();
                NotifyAnalysisEnd();
                cancelRequested = false;
            }
        }

        /// <summary>
        /// Cancels all batch processing in another thread
        /// </summary>
        public void CancelBatchProcessing()
        {
            // This only sets a flag. The running loop sees it at its next CheckForCancel, so the
            // current sample finishes first.
            cancelRequested = true;
        }

        /// <summary>
        /// A call to throw an exception if the user requested cancel processing
        /// </summary>
        private void CheckForCancel()
        {
            // The flag is reset before throwing so the next run does not start out cancelled. The
            // batch is left Dirty because results are partial.
            if (cancelRequested)
            {
                cancelRequested = false;
                State = ProcessingState.Dirty;
                throw new ApplicationCommandCancelledException(Properties.Resources.Msg_CancelledByUser);
            }
        }

        /// <summary>
        /// Validate the quantitation method.
        /// </summary>
        public void ValidateBatchMethod()
        {
            TraceInfoMessage("Validating batch method");

            // Only Error messages stop processing; warnings pass through. The first error decides
            // the text: if the column belongs to the Batch table it is reported as a batch error,
            // otherwise as a method error.
            MethodValidationMessage[] messages = MethodValidator.ValidateMethod(batchDataSet, batchId);

            foreach (MethodValidationMessage message in messages)
            {
                if (message.MessageType == ValidationMessageType.Error)
                {
                    this.TraceErrorMessage("Batch method is invalid: " + message.Message);
                    string methodOrBatch = DataSet.Batch.Columns.Contains(message.ColumnName) ? Properties.Resources.Msg_BatchValidationError : Properties.Resources.Msg_MethodValidationError;
                    throw new ApplicationCommandException(string.Format(CultureInfo.CurrentUICulture, methodOrBatch, message.Message));
                }
            }

            TraceInfoMessage("Batch method validated");
        }

        private void VerifyReadyForQuantitation()
        {
            if (this.BatchAttributes.RelativeISTD)
            {
                if (ts.TraceError)
                    Trace.WriteLine("True quantitation is incompatible with Relative ISTD mode", CatError);
                throw new ApplicationCommandException(Properties.Resources.Msg_NoRelativeISTDQuantitation);
            }
            foreach (Sample sample in this.samples.Values)
            {
                if (!sample.IsReadyForQuantitation())
                {
                    if (ts.TraceError)
                        Trace.WriteLine("Batch not ready for quantitation", CatError);
                    throw new ApplicationCommandException(Properties.Resources.Msg_NotReadyForQuantitation);
                }
            }
        }

        #endregion Method Overrides

        /// <summary>
        /// Determines if a sample's sample type allows for analysis.
        /// </summary>
        /// <param name="sampleId">the ID of the sample to check.</param>
        public void CheckSampleTypeForAnalysis(short sampleId)
        {
            QuantitationDataSet.BatchRow sampleRow = this.DataSet.Batch.FindByBatchIDSampleID(batchId, sampleId);
            // Only Dummy rows are rejected. An unknown ID passes without error.
            if (sampleRow != null && SampleType.Dummy.ToString() == sampleRow.SampleType)
            {
                throw new ApplicationCommandException(String.Format(CultureInfo.CurrentUICulture, Properties.Resources.Msg_CannotAnalyzeSampleType, sampleRow.SampleType));
            }
        }

        /// <summary>
        /// Gets the sample from this batch for the given sampleId.
        /// </summary>
        /// <param name="sampleId">ID of the sample to retrieve.</param>
        /// <returns>The target or calibration sample.</returns>
        /// <exception cref="ApplicationCommandException">if no sample with sampleId in this batch.</exception>
        public Sample GetSample(Int16 sampleId)
        {
            if (samples.ContainsKey(sampleId) == false)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "Cannot find sample with sampleId={0}, batchId={1}",
                    sampleId, batchId);
                if (ts.TraceError)
                    Trace.WriteLine(message, Batch.CatError);
                message = string.Format(CultureInfo.CurrentUICulture, Properties.Resources.Msg_CannotFindSample,
                        sampleId, batchId);

                throw new ApplicationCommandException(message);
            }
            return this.samples[sampleId];
        }

        /// <summary>
        /// Retrieves the set of CalibrationSamples for the given targetSample
        /// </summary>
        /// <param name="targetSample">A TargetSample within this batch.</param>
        /// <returns>An array of CalibrationSamples</returns>
        public CalibrationSample[] GetCalibrationSamples(Sample targetSample)
        {
            // The result is never null. It is empty when the batch has no calibration samples or
            // targetSample is null.
            CalibrationSample[] bracket = null;
            if (calibrationSamples.Count > 0 && targetSample != null)
            {
                switch (this.bracketingType)
                {
                    case BracketingType.OverlappedCalibration:
                        bracket = GetOverlappedCalibrationBracket(targetSample);
                        break;
                    case BracketingType.StandardAddition:
                        bracket = GetStandardAdditionBracket(targetSample);
                        break;
                    default:
                        bracket = GetDefaultCalibrationBracket(targetSample);
                        break;
                }
            }
            else
                bracket = new CalibrationSample[0];

            return bracket;
        }

        /// <summary>
        /// Retrieves the set of CalibrationSamples that are dependents of the given calSample.
        /// </summary>
        /// <param name="calSample">A calibration sample within this batch or null;
        /// if calSample is null, then all samples are returned (which means there are no default or overlapped calibration)</param>
        /// <returns>An array of samples that have calSample as one of their calibration sources.</returns>
        public Sample[] GetDependentSamples(CalibrationSample calSample)
        {
            // Any non-null calSample makes every sample in the batch a dependent, so a calibration
            // change invalidates all results. A null calSample gives an empty array.
            Sample[] dependents = null;
            if (samples.Count > 0 && calSample != null)
            {
                List<Sample> dependentsList = new List<Sample>(samples.Count);
                foreach (Sample targetSample in samples.Values)
                    dependentsList.Add(targetSample);
                dependents = dependentsList.ToArray();
            }
            else
                dependents = new Sample[0];

            return dependents;
        }

        /// <summary>
        /// Gets the calibration reference sample for the given referring sample.
        /// </summary>
        /// <param name="referringSample">A sample in this batch.</param>
        /// <returns>The calibration sample in the batch that the given sample refers to.</returns>
        public Sample GetCalibrationReferenceSample(Sample referringSample)
        {
            // Throws KeyNotFoundException if the sample has no lookup entry, for example a skipped
            // Dummy sample.
            return calReferenceLookupTable[referringSample.SampleID];
        }

        /// <summary>
        /// Retrieves all samples.
        /// </summary>
        /// <returns>A list of samples.</returns>
        public List<Sample> GetSamples()
        {
            List<Sample> _samples = new List<Sample>();

            foreach (Sample sample in this.samples.Values)
                _samples.Add(sample);

            return _samples;
        }

        /// <summary>
        /// Retrieves the samples of the given type.
        /// </summary>
        /// <param name="sampleType">The SampleType filter.</param>
        /// <returns>A list of samples with the given filter.</returns>
        public List<Sample> GetSamples(SampleType sampleType)
        {
            List<Sample> _samples = new List<Sample>();

            foreach (Sample sample in this.samples.Values)
                if (sample.SampleType == sampleType)
                    _samples.Add(sample);

            return _samples;
        }

        /// <summary>
        /// Retrieves the samples of the given types.
        /// </summary>
        /// <param name="sampleTypes">The SampleType filters.</param>
        /// <returns>A list of samples with the given filters.</returns>
        public List<Sample> GetSamples(SampleType[] sampleTypes)
        {
            List<Sample> _samples = new List<Sample>();

            foreach (Sample sample in this.samples.Values)
            {
                bool found = false;
                for (int i = 0; i < sampleTypes.Length && !found; i++)
                {
                    found |= sample.SampleType == sampleTypes[i];
                }
                if (found)
                    _samples.Add(sample);
            }

            return _samples;
        }

        /// <summary>
        /// Retrieves the samples of types other than the ones specified.
        /// </summary>
        /// <param name="excludedSampleTypes">The SampleType filters to exclude.</param>
        /// <returns>A list of samples with the given filters.</returns>
        public List<Sample> GetSamplesExceptForTypes(SampleType[] excludedSampleTypes)
        {
            List<Sample> _samples = new List<Sample>();

            foreach (Sample sample in this.samples.Values)
            {
                bool found = true;
                for (int i = 0; i < excludedSampleTypes.Length && found != false; i++)
                {
                    found &= sample.SampleType != excludedSampleTypes[i];
                }
                if (found)
                    _samples.Add(sample);
            }

            return _samples;
        }

        /// <summary>
        /// Default bracketing uses every calibration sample that has a level name, whatever the
        /// target sample.
        /// </summary>
        private CalibrationSample[] GetDefaultCalibrationBracket(Sample targetSample)
        {
            List<CalibrationSample> bracket = new List<CalibrationSample>(this.calibrationSamples.Count);
            
            // uniform bracketing: gets all calibration samples in this batch
            foreach (CalibrationSample calSample in calibrationSamples.Values)
            {
                if(calSample.LevelName != null)
                    bracket.Add(calSample);
            }

            return bracket.ToArray();
        }

        /// <summary>
        /// prevCalBlock is the last block whose first sample was acquired at or before the target.
        /// nextCalBlock is the first block that starts after it. Either may be null at the ends of
        /// the run. Blocks are assumed to be in acquisition order, as InitCalibrationBlocks builds
        /// them.
        /// </summary>
        private CalibrationSample[] GetOverlappedCalibrationBracket(Sample targetSample)
        {
            List<CalibrationSample> bracket = new List<CalibrationSample>(this.calibrationSamples.Count);
            Sample.AcqDateTimeSampleComparer comparer = new Sample.AcqDateTimeSampleComparer();

            // current calibration model: two calibration blocks before and after the target sample
            List<CalibrationSample> prevCalBlock = null;
            foreach (List<CalibrationSample> block in calibrationBlocks)
            {
                if (comparer.Compare(block[0], targetSample) <= 0)
                    prevCalBlock = block;
            }

            List<CalibrationSample> nextCalBlock = null;
            foreach (List<CalibrationSample> block in calibrationBlocks)
            {
                if (comparer.Compare(block[0], targetSample) > 0)
                {
                    nextCalBlock = block;
                    break;
                }
            }

            AddCalibrationBlockToBracket(bracket, prevCalBlock);
            AddCalibrationBlockToBracket(bracket, nextCalBlock);
            return bracket.ToArray();
        }

        /// <summary>
        /// A calibration or QC sample uses the block whose acquisition span contains it. Any other
        /// sample uses the first block that starts after it. The block is dropped when another
        /// non-calibration, non-matrix sample lies between the target and that block.
        /// </summary>
        private CalibrationSample[] GetStandardAdditionBracket(Sample targetSample)
        {
            List<CalibrationSample> bracket = new List<CalibrationSample>(this.calibrationSamples.Count);
            Sample.AcqDateTimeSampleComparer comparer = new Sample.AcqDateTimeSampleComparer();

            List<CalibrationSample> prevCalBlock = null;
            foreach (List<CalibrationSample> block in calibrationBlocks)
            {
                // QC or calibration vial are matrix matched and can calibrate itself
                if (Enums.IsCalibrationOrQCSample(targetSample.SampleType))
                {
                    // check to see if targetSample is in an existing block; if so use that block (handles multilevel calibration)
                    if( (comparer.Compare(block[0], targetSample) > 0) ||
                        (comparer.Compare(block[block.Count-1], targetSample) < 0) )
                        continue;
                    else
                    {
                        prevCalBlock = block;
                        break;
                    }
                }
                // target samples use the block that comes before it in sequence
                // with each target sample getting its own block
                else if (comparer.Compare(block[0], targetSample) > 0)
                {
                    prevCalBlock = block;
                    break;
                }
            }

            // check to see if there is an empty/solvent vial before the calibration block
            // if so, don't bracket with this block because it might be a multi-level calibration
            if (prevCalBlock != null)
            {
                foreach (Sample sample in this.targetSamples.Values)
                {
                    // Example: target at t1, another target at t2, block starting at t3 with t1 <
                    // t2 < t3. The block belongs to the t2 sample, so t1 gets no bracket.
                    if (comparer.Compare(sample, targetSample) > 0 && comparer.Compare(sample, prevCalBlock[0]) < 0)
                    {
                        prevCalBlock = null;
                        break; // exit foreach (Sample sample...
                    }
                }
            }
            
            // find QC levels before targetSample
            AddCalibrationBlockToBracket(bracket, prevCalBlock);
            return bracket.ToArray();
        }

        /// <summary>
        /// Entries without a level name are left out, so unleveled calibration samples never enter
        /// a bracket.
        /// </summary>
        private void AddCalibrationBlockToBracket(List<CalibrationSample> bracket, List<CalibrationSample> block)
        {
            if (block != null)
            {
                foreach (Sample sample in block)
                {
                    // Blocks hold only calibration samples, so the cast always succeeds here; the
                    // null check is defensive.
                    CalibrationSample calSample = sample as CalibrationSample;
                    if (calSample != null && calSample.LevelName != null)
                        bracket.Add(calSample);
                }
            }
        }

        /// <summary>
        /// Retrieves all compounds of all samples.
        /// </summary>
        /// <returns>A sorted list of all compounds of all samples.</returns>
        public List<Compound> GetAllCompounds()
        {
            List<Compound> compoundList = new List<Compound>();
            foreach (Sample sample in this.samples.Values)
                compoundList.AddRange(sample.GetCompounds());
            return compoundList;
        }

        /// <summary>
        /// Given a list of TargetCompoundRows, gets all corresponding compounds.
        /// </summary>
        /// <param name="compoundRows">The list of compound rows.</param>
        /// <returns>The list of matching compounds.</returns>
        public List<Compound> GetCompounds(List<QuantitationDataSet.TargetCompoundRow> compoundRows)
        {
            List<Compound> compoundList = new List<Compound>();
            foreach (QuantitationDataSet.TargetCompoundRow compRow in compoundRows)
            {
                if (this.samples.ContainsKey(compRow.SampleID))
                {
                    Sample sample = samples[compRow.SampleID];
                    Compound compound = sample.FindCompound(compRow.CompoundID);
                    if (compound != null)
                        compoundList.Add(compound);
                }
            }
            return compoundList;
        }

        /// <summary>
        /// Get a list of all Compounds in all TargetSamples of this batch.
        /// </summary>
        /// <returns>A list of Compound.</returns>
        public List<Compound> GetTargetCompounds()
        {
            List<Compound> compoundList = new List<Compound>();
            foreach (Sample sample in this.targetSamples.Values)
                compoundList.AddRange(sample.GetTargetCompounds());
            return compoundList;
        }

        /// <summary>
        /// Get a list of all Compounds in all MatrixSamples of this batch.
        /// </summary>
        /// <returns>A list of Compound.</returns>
        public List<Compound> GetMatrixCompounds()
        {
            List<Compound> compoundList = new List<Compound>();
            foreach (Sample sample in this.matrixSamples.Values)
                compoundList.AddRange(sample.GetCompounds(CompoundType.NoLevelMatrix));
            return compoundList;
        }

        /// <summary>
        /// Get a list of all ISTD Compounds in all Samples of this batch.
        /// </summary>
        /// <returns>A list of Compound.</returns>
        public List<Compound> GetISTDCompounds()
        {
            List<Compound> compoundList = new List<Compound>();
            foreach (Sample sample in this.samples.Values)
                compoundList.AddRange(sample.GetCompounds(CompoundType.ISTD));
            return compoundList;
        }

        /// <summary>
        /// Get a list of all non-ISTD Compounds in all Samples of this batch.
        /// </summary>
        /// <returns>A list of Compound.</returns>
        public List<Compound> GetNonISTDCompounds()
        {
            List<Compound> compoundList = new List<Compound>();
            foreach (Sample sample in this.samples.Values)
                compoundList.AddRange(sample.GetNonISTDCompounds());
            return compoundList;
        }

        /// <summary>
        /// Get a list of all Compounds in all samples of this batch with the given SampleType.
        /// </summary>
        /// <param name="sampleType">A SampleType.</param>
        /// <returns>A list of Compound.</returns>
        public List<Compound> GetCompounds(SampleType sampleType)
        {
            List<Compound> compoundList = new List<Compound>();
            List<Sample> _samples = GetSamples(sampleType);
            foreach (Sample sample in _samples)
                compoundList.AddRange(sample.GetCompounds());
            return compoundList;
        }

        /// <summary>
        /// Get a list of all Compounds in all samples of this batch with the given SampleTypes.
        /// </summary>
        /// <param name="sampleTypes">An array of SampleTypes.</param>
        /// <returns>A list of Compound.</returns>
        public List<Compound> GetCompounds(SampleType[] sampleTypes)
        {
            List<Compound> compoundList = new List<Compound>();
            List<Sample> _samples = GetSamples(sampleTypes);
            foreach (Sample sample in _samples)
                compoundList.AddRange(sample.GetCompounds());
            return compoundList;
        }

        /// <summary>
        /// Get a list of all Compounds in all samples of this batch with the given SampleType.
        /// </summary>
        /// <param name="sampleType">A SampleType.</param>
        /// <param name="compoundType">A compound type filter.</param>
        /// <returns>A list of Compound.</returns>
        public List<Compound> GetCompounds(SampleType sampleType, CompoundType compoundType)
        {
            List<Compound> compoundList = new List<Compound>();
            foreach (Sample sample in samples.Values)
                if( sample.SampleType == sampleType)
                    compoundList.AddRange(sample.GetCompounds(compoundType));
            return compoundList;
        }

        /// <summary>
        /// Get a list of all Compounds in all samples of this batch except the given types.
        /// </summary>
        /// <param name="excludedSampleTypes">SampleType filter to exclude.</param>
        /// <returns>A list of Compound.</returns>
        public List<Compound> GetCompoundsExceptFromSampleTypes(SampleType[] excludedSampleTypes)
        {
            List<Compound> compoundList = new List<Compound>();
            List<Sample> _samples = GetSamplesExceptForTypes(excludedSampleTypes);
            foreach (Sample sample in _samples)
                compoundList.AddRange(sample.GetCompounds());
            return compoundList;
        }

        /// <summary>
        /// Get a list of all Compounds of specified type in all samples of this batch except the given sample types.
        /// </summary>
        /// <param name="compoundType">A compound type filter.</param>
        /// <param name="excludedSampleTypes">SampleType filter to exclude.</param>
        /// <returns>A list of Compound.</returns>
        public List<Compound> GetCompoundsExceptFromSampleTypes(CompoundType compoundType,
            SampleType[] excludedSampleTypes)
        {
            List<Compound> compoundList = new List<Compound>();
            List<Sample> _samples = GetSamplesExceptForTypes(excludedSampleTypes);
            foreach (Sample sample in _samples)
                compoundList.AddRange(sample.GetCompounds(compoundType));
            return compoundList;
        }

        /// <summary>
        /// Gets the reference compound used for calibration of the given compound.
        /// </summary>
        /// <param name="compound">The calibrated compound.</param>
        /// <returns>The compound from the reference calibration sample.</returns>
        public Compound GetCalibrationReferenceCompound(Compound compound)
        {
            Sample refSample = calReferenceLookupTable[compound.CompoundRow.SampleID];
            return refSample.GetCompound(compound.CompoundID);
        }


        /// <summary>
        /// Gets the corresponding matched compounds in the bracketing calibration samples. 
        /// </summary>
        /// <param name="targetSample">The target sample.</param>
        /// <param name="compoundId">The given compound within the target sample.</param>
        /// <returns>An array of corresponding compounds from the matched calibration samples.</returns>
        public Compound[] GetCompoundReferenceSet(Sample targetSample, short compoundId)
        {
            Sample[] _calSamples = GetCalibrationSamples(targetSample);
            List<Compound> _list = new List<Compound>(_calSamples.Length);
            // The target's own compound is appended unless the bracket already contains the
            // target. In that case, with standard addition, the latest target-list sample acquired
            // before the first bracket sample is appended instead, if there is one.
            bool targetSampleReferred = false;
            foreach (Sample sample in _calSamples)
            {
                _list.Add(sample.GetCompound(compoundId));
                if (sample == targetSample)
                    targetSampleReferred = true;
            }

            if (!targetSampleReferred)
                _list.Add(targetSample.GetCompound(compoundId));

            else if (batchAttributes.StandardAddition && _calSamples.Length > 0)
            {
                // this is the standard addition quantitation case;
                //  use the last blank/solvent/tune/ccs empty vial before
                //  the matched calibration block if it exists
                Sample.AcqDateTimeSampleComparer comparer = new Sample.AcqDateTimeSampleComparer();
                Sample nearestPrevEmptySample = null;
                foreach (Sample sample in this.targetSamples.Values)
                {
                    if (comparer.Compare(sample, _calSamples[0]) < 0)
                    {
                        if (nearestPrevEmptySample == null || comparer.Compare(sample, nearestPrevEmptySample) > 0)
                            nearestPrevEmptySample = sample;
                    }
                }
                if (nearestPrevEmptySample != null)
                    _list.Add(nearestPrevEmptySample.GetCompound(compoundId));
            }
            return _list.ToArray();
        }

        /// <summary>
        /// Determines if the sample indicated by the given BatchId and SampleId is skipped.
        /// </summary>
        /// <param name="rowId">Identifies the sample.</param>
        /// <returns>true if skipped.</returns>
        public static bool IsSampleSkipped(RowIdBase rowId)
        {
            // Only the current batch is consulted. Rows of any other batch, or when no batch is
            // current, report as not skipped.
            bool skipped = false;
            Batch currentBatch = BatchAnalysisContext.CurrentBatch;
            if (currentBatch != null && currentBatch.BatchID == rowId.BatchId)
            {
                skipped = currentBatch.IsSampleSkipped(rowId.SampleId);
            }
            return skipped;
        }

        /// <summary>
        /// Determines if the sample indicated by the given BatchId and SampleId is skipped.
        /// </summary>
        /// <returns>true if skipped.</returns>
        public bool IsSampleSkipped(short sampleId)
        {
            // Dummy samples are never added to samples, so they and unknown IDs count as skipped.
            return !this.samples.ContainsKey(sampleId);
        }

        /// <summary>
        /// BatchAnalyzed Event which fires when the batch is fully analyzed (Integration Started)
        /// </summary>
        public event BatchAnalyzedEventHandler BatchAnalyzed;

        /// <summary>
        /// Notification event that a sample has been deleted from this batch.
        /// </summary>
        public event SampleDeletedEventHandler SampleDeleted;

        /// <summary>
        /// Notification event that the set of compounds in a sample has changed.
        /// </summary>
        public event CompoundListChangedEventHandler CompoundListChanged;

        /// <summary>
        /// Notification event that a sample row is skipped due to compound lists in other samples.
        /// </summary>
        public event SampleRowSkippedEventHandler SampleRowSkipped;

        /// <summary>
        /// A call to raise the BatchAnalyzed Event, also when there are zero samples in the batch.
        /// </summary>
        protected void OnBatchAnalyzed()
        {
            // The timestamp is set before handlers run, even when there are zero samples or
            // analysis failed.
            this.BatchAttributes.AnalysisTimeStamp = DateTime.Now;
            if (this.BatchAnalyzed != null)
                this.BatchAnalyzed(this, EventArgs.Empty);
            OnBatchAnalyzed_();
        }

        /// <summary>
        /// A call to raise the SampleDeleted event.
        /// </summary>
        protected void OnSampleDeleted()
        {
            if (this.SampleDeleted != null)
                this.SampleDeleted(this, EventArgs.Empty);
        }

        /// <summary>
        /// A call to raise the CompoundListChanged event.
        /// </summary>
        /// <param name="sample">The sample where the change occurred/</param>
        protected void OnCompoundListChanged(Sample sample)
        {
            if (this.CompoundListChanged != null && sample != null)
                this.CompoundListChanged(sample, EventArgs.Empty);
        }

        /// <summary>
        /// A call to raise the SampleRowSkipped event.
        /// </summary>
        /// <param name="sampleRow">The DataRow being skipped.</param>
        protected void OnSampleRowSkipped(QuantitationDataSet.BatchRow sampleRow)
        {
            if (this.SampleRowSkipped != null)
                this.SampleRowSkipped(sampleRow, EventArgs.Empty);
        }

        #region Trace related methods

        /// <summary>
        /// Retrieves a string identifying this Batch for tracing purposes.
        /// </summary>
        /// <returns>trace string</returns>
        protected override string GetTraceString()
        {
            StringBuilder sb = new StringBuilder(200);
            sb.Append(" Batch[ ");
            sb.Append("batchId = ").Append(this.batchId);
            sb.Append(" ]");
            return sb.ToString();
        }

        #endregion Trace related methods

        #region Private Methods

        /// <summary>
        /// Call this to start clearing results.  This suspends MSDataSet events
        /// and calls BeginLoadData on all tables.  EndClearResults must be called
        /// to restore event and load data mode.
        /// </summary>
        protected void BeginClearResults()
        {
            // Must be paired with EndClearResults. Every caller pairs them in a finally block, so
            // handlers, column events and load-data mode are always restored.
            BatchAnalysisContext.NotifyLargeDataSetChangeStart();
            DataSet.ColumnEventsDisabled = true;
            ConnectEventHandlers(false);
            foreach (DataTable table in DataSet.Tables)
                table.BeginLoadData();
        }

        /// <summary>
        /// Called by Clear methods or other routines that cause massive deletions of child tables.
        /// </summary>
        protected void EndClearResults()
        {
            foreach (DataTable table in DataSet.Tables)
                table.EndLoadData();

            ConnectEventHandlers(true);
            DataSet.ColumnEventsDisabled = false;
            BatchAnalysisContext.NotifyLargeDataSetChangeEnd();
        }

        private void CreateSamples()
        {
            // The row filter is built from the numeric batch ID; it selects this batch's rows from
            // the shared Batch table.
            QuantitationDataSet.BatchRow[] sampleRows =
                ((QuantitationDataSet.BatchRow[])batchDataSet.Batch.Select("BatchID=" + this.batchId));
                
            this.samples = new SortedList<short, Sample>(sampleRows.Length);
            this.matrixSamples = new SortedList<short, Sample>();
            this.targetSamples = new SortedList<short, Sample>();
            this.calibrationSamples = new SortedList<short, CalibrationSample>();

            foreach (QuantitationDataSet.BatchRow sampleRow in sampleRows)
            {
                AddSampleImpl(sampleRow, false);
            }

            // These are only allocated here. InitCalibrationBracketing and InitCalReferenceSamples
            // fill them after construction.
            this.calReferenceLookupTable = new Dictionary<short, Sample>(this.samples.Count);
            this.calReferenceSamples = new List<Sample>(this.samples.Count);

            ConnectEventHandlers(true);
            MSDataAccess.ClearChromRangeCache();
        }

        private Sample AddSampleImpl(QuantitationDataSet.BatchRow sampleRow, bool notify)
        {
            Sample newSample = null;
            Int16 sampleId = sampleRow.SampleID;

            SampleType sampleType = SampleType.Unknown;
            try
            {
                // An unparseable sample type fails the whole batch load, wrapped with the
                // invalid-batch-file message.
                sampleType = (SampleType)Enum.Parse(typeof(SampleType), sampleRow.SampleType);
            }
            catch (Exception ex)
            {
                if (ts.TraceError)
                    Trace.WriteLine("Invalid sample type in sampleId" + sampleId, CatError);
                throw new System.ApplicationException(String.Format(CultureInfo.CurrentUICulture, Properties.Resources.Msg_InvalidBatchFile, ex.Message));
            }
            switch (sampleType)
            {
                case SampleType.Calibration:
                case SampleType.QC:
                case SampleType.QCCheck:
                    CalibrationSample calSample = new CalibrationSample(this, sampleRow);
                    calibrationSamples.Add(sampleId, calSample);
                    // Each sample is in samples and in exactly one of the type lists.
                    // SortedList.Add throws on a duplicate SampleID.
                    samples.Add(sampleId, calSample);
                    calSample.CalibrationChanged += new CalibrationChangedEventHandler(CalibrationChangedEventHandler);
                    newSample = calSample;
                    break;

                case SampleType.Matrix:
                case SampleType.BlankMatrix:
                case SampleType.MatrixSpike:
                    Sample matrixSample = new Sample(this, sampleRow);
                    matrixSamples.Add(sampleId, matrixSample);
                    samples.Add(sampleId, matrixSample);
                    newSample = matrixSample;
                    break;

                case SampleType.Dummy:
                    // Dummy rows are not tracked. They point to themselves as calibration
                    // reference and return null, and OnCompoundListChanged ignores null.
                    sampleRow["CalibrationReferenceSampleID"] = sampleRow.SampleID;
                    OnSampleRowSkipped(sampleRow);
                    break;

                default:
                    Sample targetSample = new Sample(this, sampleRow);
                    targetSamples.Add(sampleId, targetSample);
                    samples.Add(sampleId, targetSample);
                    newSample = targetSample;
                    break;
            }

            if (notify)
                OnCompoundListChanged(newSample);

            return newSample;
        }


        private void DeleteSampleImpl(QuantitationDataSet.BatchRow sampleRow)
        {
            short sampleId = sampleRow.SampleID;
            // GetSample throws for an unknown ID, so the ContainsKey test below never fails in
            // practice.
            Sample deletedSample = GetSample(sampleId);

            if (samples.ContainsKey(sampleId))
            {
                samples[sampleId].Dispose();
                samples.Remove(sampleId);

                if (targetSamples.ContainsKey(sampleId))
                {
                    targetSamples.Remove(sampleId);
                }
                else if (calibrationSamples.ContainsKey(sampleId))
                {
                    calibrationSamples[sampleId].CalibrationChanged -= new CalibrationChangedEventHandler(CalibrationChangedEventHandler);
                    calibrationSamples.Remove(sampleId);
                }
                else if (matrixSamples.ContainsKey(sampleId))
                {
                    matrixSamples.Remove(sampleId);
                }

                if (calReferenceLookupTable.ContainsKey(sampleId))
                    calReferenceLookupTable.Remove(sampleId);

                if (calReferenceSamples.Contains(deletedSample))
                    calReferenceSamples.Remove(deletedSample);
            }
        }

        private void InitCalibrationBracketing()
        {
            // Blocks are needed only for overlapped and standard-addition bracketing. Under
            // Default bracketing calibrationBlocks stays null and the bracket ignores it.
            if (this.bracketingType != BracketingType.Default)
                InitCalibrationBlocks();

            foreach (var sample in samples.Values)
            {
                CalibrationSample[] calSamples = GetCalibrationSamples(sample);
                sample.InitCalibrationSampleTable(calSamples);
            }
        }

        /// <summary>
        /// A block is a run of leveled calibration samples in acquisition order. Any
        /// non-calibration sample ends the run. Unleveled calibration samples neither join nor end
        /// a block. Example: C1 C2 T C3 gives [C1,C2] and [C3].
        /// </summary>
        private void InitCalibrationBlocks()
        {
            calibrationBlocks = new List<List<CalibrationSample>>();
            List<CalibrationSample> curBlock = null;

            // build a sorted list of samples
            List<Sample> samplesSortedByDateTime = new List<Sample> (this.samples.Values);
            Sample.SortByDateTime(samplesSortedByDateTime);
            foreach (Sample sample in samplesSortedByDateTime)
            {
                CalibrationSample calSample = sample as CalibrationSample;
                if (calSample != null)
                {
                    if (calSample.LevelName != null)
                    {
                        if (curBlock == null)
                        {
                            curBlock = new List<CalibrationSample>();
                            calibrationBlocks.Add(curBlock);
                        }
                        curBlock.Add(calSample);
                    }
                }
                else
                    curBlock = null; // target sample reset block
            }
        }

        /// <summary>
        /// Dummy rows are not Sample objects, so their compound results are cleared straight in the
        /// data rows.
        /// </summary>
        private void CleanUpTuneCheckSamples(bool clearCalibration)
        {
            QuantitationDataSet.BatchRow[] tuneCheckSamples = 
                (QuantitationDataSet.BatchRow[])this.DataSet.Batch.Select("SampleType='" + SampleType.Dummy.ToString() + "'");
            foreach (QuantitationDataSet.BatchRow sampleRow in tuneCheckSamples)
            {
                foreach(QuantitationDataSet.TargetCompoundRow cmpRow in sampleRow.GetTargetCompoundRows())
                {
                    Compound.ClearResults(cmpRow);
                    if(clearCalibration)
                        CompoundCalibration.ClearCalibration(cmpRow, null, null);
                }
                sampleRow.QuantitationMessage = null;
            }
        }

        private void NotifyAnalysisStart()
        {
            OnBatchAnalysisStarting_();

            //QLUE/Analyze initial reporting is 3 times the sample count 
            //due to pre-FC-phase 1 implementation which includes
            //integrate, quantitate, calibrate featuring all sample analysis;
            BatchAnalysisContext.NotifyAnalysisStart(3 * samples.Count);
        }

        /// <summary>
        /// Calibration and quantitation each report one step per sample.
        /// </summary>
        private void NotifyCalibrationStart()
        {
            BatchAnalysisContext.NotifyAnalysisStart(samples.Count);
        }

        private void NotifyQuantitationStart()
        {
            BatchAnalysisContext.NotifyAnalysisStart(samples.Count);
        }

        /// <summary>
        /// step is a short, so counts above 32767 wrap around.
        /// </summary>
        private void NotifyAnalysisStep(ref short step, Sample currentSample)
        {
            string sampleName = currentSample.SampleRow.IsSampleNameNull() ? "" : currentSample.SampleRow.SampleName;
            BatchAnalysisContext.NotifyAnalysisStep(step, sampleName);
            step++;
        }

        private void NotifyAnalysisEnd()
        {
            BatchAnalysisContext.NotifyAnalysisEnd();
        }

        /// <summary>
        /// Handlers are removed with new delegate instances. This works because delegate removal
        /// matches on target and method.
        /// </summary>
        private void ConnectEventHandlers(bool connect)
        {
            if (connect)
            {
                DataSet.Batch.SampleTypeChanged += new DataColumnChangeEventHandler(SampleTypeChangedEventHandler);
                this.DataSet.Batch.LevelNameChanged += new DataColumnChangeEventHandler(LevelNameChangedEventHandler);
                this.DataSet.Batch.RowDeleting += new DataRowChangeEventHandler(SampleRowDeletingEventHandler);

                this.DataSet.Batch.DilutionChanged += new DataColumnChangeEventHandler(MultiplierChangedEventHandler);
                this.DataSet.Batch.SampleAmountChanged += new DataColumnChangeEventHandler(MultiplierChangedEventHandler);
                this.DataSet.Batch.TotalSampleAmountChanged += new DataColumnChangeEventHandler(MultiplierChangedEventHandler);
                this.DataSet.Batch.ISTDDilutionChanged += new DataColumnChangeEventHandler(ISTDDilutionChangedEventHandler);

                this.DataSet.TargetCompound.CurveFitChanged += new DataColumnChangeEventHandler(CurveFitChangedEventHandler);
                this.DataSet.TargetCompound.CurveFitOriginChanged += new DataColumnChangeEventHandler(CurveFitChangedEventHandler);
                this.DataSet.TargetCompound.CurveFitWeightChanged += new DataColumnChangeEventHandler(CurveFitChangedEventHandler);
                this.DataSet.TargetCompound.IntegratorChanged += new DataColumnChangeEventHandler(IntegratorChangedEventHandler);
                this.DataSet.TargetCompound.IntegrationParametersChanged += new DataColumnChangeEventHandler(IntegratorChangedEventHandler);

                this.DataSet.Calibration.LevelEnableChanged += new DataColumnChangeEventHandler(LevelEnableChangedEventHandler);
            }
            else
            {
                this.DataSet.Batch.SampleTypeChanged -= new DataColumnChangeEventHandler(SampleTypeChangedEventHandler);
                this.DataSet.Batch.LevelNameChanged -= new DataColumnChangeEventHandler(LevelNameChangedEventHandler);
                this.DataSet.Batch.RowDeleting -= new DataRowChangeEventHandler(SampleRowDeletingEventHandler);

                this.DataSet.Batch.DilutionChanged -= new DataColumnChangeEventHandler(MultiplierChangedEventHandler);
                this.DataSet.Batch.SampleAmountChanged -= new DataColumnChangeEventHandler(MultiplierChangedEventHandler);
                this.DataSet.Batch.TotalSampleAmountChanged -= new DataColumnChangeEventHandler(MultiplierChangedEventHandler);
                this.DataSet.Batch.ISTDDilutionChanged -= new DataColumnChangeEventHandler(ISTDDilutionChangedEventHandler);

                this.DataSet.TargetCompound.CurveFitChanged -= new DataColumnChangeEventHandler(CurveFitChangedEventHandler);
                this.DataSet.TargetCompound.CurveFitOriginChanged -= new DataColumnChangeEventHandler(CurveFitChangedEventHandler);
                this.DataSet.TargetCompound.CurveFitWeightChanged -= new DataColumnChangeEventHandler(CurveFitChangedEventHandler);
                this.DataSet.TargetCompound.IntegratorChanged -= new DataColumnChangeEventHandler(IntegratorChangedEventHandler);
                this.DataSet.TargetCompound.IntegrationParametersChanged -= new DataColumnChangeEventHandler(IntegratorChangedEventHandler);

                this.DataSet.Calibration.LevelEnableChanged -= new DataColumnChangeEventHandler(LevelEnableChangedEventHandler);
            }
        }

        private void CalibrationChangedEventHandler(object sender, EventArgs args)
        {
            State = ProcessingState.Dirty;

            Sample[] dependents = GetDependentSamples(sender as CalibrationSample);
            foreach (Sample dependentSample in dependents)
                dependentSample.InvalidateCompoundResults();
        }

        private void SampleTypeChangedEventHandler(object sender, DataColumnChangeEventArgs args)
        {
            QuantitationDataSet.BatchRow sampleRow = args.Row as QuantitationDataSet.BatchRow;
            if (sampleRow != null)
            {
                Sample newSample = null;
                Int16 sampleId = sampleRow.SampleID;
                // A row with no previous sample and a non-null type is a new sample. It is added,
                // and leveled calibration changes rebuild brackets and invalidate all results.
                if (samples.ContainsKey(sampleId) == false && !sampleRow.IsSampleTypeNull())
                {
                    newSample = AddSampleImpl(sampleRow, true);
                    State = ProcessingState.Dirty;

                    if (Enums.IsCalibrationOrQCOrCCSample(sampleRow.SampleType))
                    {
                        if (!sampleRow.IsLevelNameNull())
                            InitCalibrationBracketing();
                        InvalidateAllCompoundResults();
                    }
                }
                else if (samples.ContainsKey(sampleId))
                {
                    Sample existingSample = samples[sampleId];

                    bool isSampleTypeNull = sampleRow.IsSampleTypeNull();

                    SampleType proposedSampleType = isSampleTypeNull
                        ? SampleType.Unknown
                        : (SampleType)Enum.Parse(typeof(SampleType), sampleRow.SampleType);

                    // A changed type, or a type set to null, is treated as delete plus re-add so
                    // the sample moves to the right list and class.
                    if (proposedSampleType != existingSample.SampleType || isSampleTypeNull)
                    {
                        bool wasReference = this.calReferenceSamples.Contains(existingSample);
                        DeleteSampleImpl(existingSample.SampleRow);
                        if (!isSampleTypeNull)
                            newSample = AddSampleImpl(sampleRow, true);

                        if (Enums.IsCalibrationOrQCOrCCSample(proposedSampleType) ||
                            Enums.IsCalibrationOrQCOrCCSample(existingSample.SampleType))
                        {
                            if (!sampleRow.IsLevelNameNull())
                                InitCalibrationBracketing();
                            InvalidateAllCompoundResults();
                        }
                        // The deleted sample was a reference, so references are rebuilt. Its
                        // compounds then get calibration reassigned where missing.
                        if (wasReference)
                        {
                            InitCalReferenceSamples();
                            AssignCalibrationTable(existingSample);
                        }
                    }
                }
                // The new sample is not yet part of any bracket or reference, so both are set
                // here. The reference ID is nulled first so SetReferenceSample writes it.
                if (newSample != null)
                {
                    // each new sample, whether imported/added from the context of a batch wizard, or via editing in document window, must be updated
                    // with calibration tables and cal samples sources 
                    // but at this point the batch does not yet contain the sample info info
                    newSample.InitCalibrationSampleTable(this.GetCalibrationSamples(newSample));
                    newSample.SampleRow["CalibrationReferenceSampleID"] = System.DBNull.Value;
                    AssignCalibrationReference(newSample);
                }
            }
        }
 
        private void LevelNameChangedEventHandler(object sender, DataColumnChangeEventArgs args)
        {
            QuantitationDataSet.BatchRow sampleRow = args.Row as QuantitationDataSet.BatchRow;
            if (sampleRow != null)
            {
                Sample newSample = null;
                Int16 sampleId = sampleRow.SampleID;
                if (calibrationSamples.ContainsKey(sampleId))
                {
                    CalibrationSample existingSample = calibrationSamples[sampleId];
                    // ProposedValue is read because the column still holds the old level name at
                    // this point. A level name change is rebuilt as delete plus add so the block
                    // and bracket structures pick it up.
                    string proposedLevelName = args.ProposedValue as string;
                    if (proposedLevelName != existingSample.LevelName && !sampleRow.IsSampleTypeNull())
                    {
                        bool wasReference = calReferenceSamples.Contains(existingSample);
                        DeleteSampleImpl(existingSample.SampleRow);
                        
                        newSample = AddSampleImpl(sampleRow, true);

                        if (Enums.IsCalibrationOrQCOrCCSample(sampleRow.SampleType))
                        {
                            if (proposedLevelName != null)
                                InitCalibrationBracketing();
                            InvalidateAllCompoundResults();
                        }
                        if (wasReference)
                        {
                            InitCalReferenceSamples();
                            AssignCalibrationTable(existingSample);
                        }
                    }
                }
                if (newSample != null)
                {
                    // each new sample, whether imported/added from the context of a batch wizard, or via editing in document window, must be updated
                    // with calibration tables and cal samples sources 
                    // but at this point the batch does not yet contain the sample info info
                    newSample.InitCalibrationSampleTable(this.GetCalibrationSamples(newSample));
                    newSample.SampleRow["CalibrationReferenceSampleID"] = System.DBNull.Value;
                    AssignCalibrationReference(newSample);
                }
            }
        }

        private void SampleRowDeletingEventHandler(object sender, DataRowChangeEventArgs args)
        {
            QuantitationDataSet.BatchRow sampleRow = args.Row as QuantitationDataSet.BatchRow;
            // Rows with both IDs equal to -1 are ignored.
            if (sampleRow != null && !(sampleRow.BatchID == -1 && sampleRow.SampleID == -1))
            {
                // skipped samples are no-ops
                if (!this.IsSampleSkipped(sampleRow.SampleID))
                {
                    State = ProcessingState.Dirty;
                    Sample deletedSample = GetSample(sampleRow.SampleID);
                    // Before a Default-mode reference is deleted, its calibration data moves to
                    // another sample, since it is lost once deletion completes.
                    if (this.BracketingType == BracketingType.Default && calReferenceSamples.Contains(deletedSample))
                        MoveReferenceSample(deletedSample);

                    DeleteSampleImpl(sampleRow);

                    if (!sampleRow.IsSampleTypeNull() && Enums.IsCalibrationOrQCOrCCSample(sampleRow.SampleType))
                    {
                        InitCalibrationBracketing();
                        InvalidateAllCompoundResults();
                    }
                    OnSampleDeleted();
                }
            }
        }

        private void MultiplierChangedEventHandler(object sender, DataColumnChangeEventArgs args)
        {
            QuantitationDataSet.BatchRow sampleRow = args.Row as QuantitationDataSet.BatchRow;
            if (sampleRow != null)
            {
                Sample targetSample = GetSample(sampleRow.SampleID);
                foreach (var cmp in targetSample.GetCompounds())
                {
                    cmp.ComputeAndApplyMultiplier();
                    cmp.HandleRelativeISTD_SemiQuant();
                }

                // Changes to a calibration sample's multiplier affect other samples only when the
                // multiplier applies to the ISTD.
                if (!sampleRow.IsSampleTypeNull() && Enums.IsCalibrationOrQCOrCCSample(sampleRow.SampleType)
                    && this.batchAttributes.ApplyMultiplierISTD)
                    InvalidateAllCompoundResults();
            }
        }

        private void ISTDDilutionChangedEventHandler(object sender, DataColumnChangeEventArgs args)
        {
            QuantitationDataSet.BatchRow sampleRow = args.Row as QuantitationDataSet.BatchRow;
            if (sampleRow != null && !sampleRow.IsSampleTypeNull())
            {
                if (Enums.IsCalibrationOrQCOrCCSample(sampleRow.SampleType))
                    InvalidateAllCompoundResults();
                else
                {
                    Sample targetSample = GetSample(sampleRow.SampleID);
                    foreach (var cmp in targetSample.GetCompounds())
                    {
                        cmp.ApplyISTDMultiplier();
                        cmp.Invalidate();
                    }
                }
            }
        }

        private void CurveFitChangedEventHandler(object sender, DataColumnChangeEventArgs args)
        {
            QuantitationDataSet.TargetCompoundRow cpdRow = args.Row as QuantitationDataSet.TargetCompoundRow;
            if (cpdRow != null)
            {
                Compound cpd = GetSample(cpdRow.SampleID).GetCompound(cpdRow.CompoundID);
                cpd.Calibration.DoCurveFit();
                cpd.Invalidate();
                State = ProcessingState.Dirty;
                // Editing a curve fit moves the batch back to Calibrated, since the quantitation
                // results are now stale.
                this.batchAttributes.BatchState = Agilent.MassSpectrometry.DataAnalysis.Quantitative.BatchState.Calibrated;
            }
        }

        private void LevelEnableChangedEventHandler(object sender, DataColumnChangeEventArgs args)
        {
            if (args.Column.ColumnName == "LevelEnable")
            {
                QuantitationDataSet.CalibrationRow levelRow = args.Row as QuantitationDataSet.CalibrationRow;
                if (levelRow != null)
                {
                    QuantitationDataSet.TargetCompoundRow cpdRow = levelRow.TargetCompoundRowParent;
                    // Level changes are applied on the compound of the calibration reference
                    // sample. If that sample or compound cannot be resolved, the change is
                    // silently skipped.
                    Int16 calRefSampleId = cpdRow.BatchRowParent.CalibrationReferenceSampleID;
                    try
                    {
                        Compound cpd = GetSample(calRefSampleId).GetCompound(cpdRow.CompoundID);
                        CompoundCalibration.UpdateCalibrationTableAggregates(cpd);
                        cpd.Calibration.UpdateLevelRSD();
                        cpd.Calibration.DoCurveFit();
                        InvalidateCompoundResults(cpdRow.CompoundID);
                    }
                    catch (Exception)
                    {
                        // just skip the compound levelEnable operation if the calibration source cannot be found
                    }
                }
            }
        }

        private void IntegratorChangedEventHandler(object sender, DataColumnChangeEventArgs args)
        {
            QuantitationDataSet.TargetCompoundRow cpdRow = args.Row as QuantitationDataSet.TargetCompoundRow;
            if (cpdRow != null)
            {
                Compound cpd = GetSample(cpdRow.SampleID).GetCompound(cpdRow.CompoundID);
                cpd.IntegrateCompoundAndDependents(true);
            }
        }

        private void InvalidateAllCompoundResults()
        {
            foreach (var sample in samples.Values)
                sample.InvalidateCompoundResults();
            State = ProcessingState.Dirty;
            this.batchAttributes.BatchState = Agilent.MassSpectrometry.DataAnalysis.Quantitative.BatchState.Calibrated;
        }

        private void InvalidateCompoundResults(Int16 compoundId)
        {
            Compound targetCompound;
            foreach (var sample in this.samples.Values)
            {
                // This assumes every sample has the compound. FindCompound returning null would
                // throw here.
                targetCompound = sample.FindCompound(compoundId);
                targetCompound.Invalidate();
            }
            State = ProcessingState.Dirty;
            this.batchAttributes.BatchState = Agilent.MassSpectrometry.DataAnalysis.Quantitative.BatchState.Calibrated;
        }

        /// <summary>
        /// Perform batch processing normalization before allowing edits on a method/sample compound lists.
        /// </summary>
        /// <param name="sampleId">The id of the sample that will be edited.</param>
        public void PrepareToEditMethodWithSample(Int16 sampleId)
        {
            if (this.IsSampleSkipped(sampleId))
                throw new ApplicationCommandException(Properties.Resources.Msg_CannotEditMethodOfSkippedSample);

            if (this.BracketingType == BracketingType.Default)
            {
                Sample targetSample = GetSample(sampleId);
                if (!calReferenceSamples.Contains(targetSample))
                {
                    // Under Default bracketing only the reference sample holds the calibration
                    // tables. Calibration is moved onto the sample about to be edited so the
                    // method edits land on the sample that owns the calibration. This assumes at
                    // least one reference exists; an empty list throws here.
                    Sample referenceSample = calReferenceSamples[0];
                    MoveReferenceSample(referenceSample, targetSample);
                }
            }
        }

 
        /// <summary>
        /// Rebuilds the reference set and lookup table from scratch. Under Default bracketing a
        /// single sample is the reference for all others: first a row whose
        /// CalibrationReferenceSampleID points to itself, then, if that fails validation, the first
        /// sample whose first compound has calibration rows. The finally block maps every sample
        /// still missing from the lookup table to itself, so after this call every sample in the
        /// batch has an entry.
        /// </summary>
        private void InitCalReferenceSamples()
        {
            calReferenceSamples.Clear();
            calReferenceLookupTable.Clear();

            try
            {
                if (bracketingType == BracketingType.Default)
                {
                    Sample referenceSample = null;

                    // look for designated calibration reference sables
                    foreach (Sample sample in samples.Values)
                    {
                        QuantitationDataSet.BatchRow sampleRow = sample.SampleRow;
                        if (sampleRow.IsCalibrationReferenceSampleIDNull() == false &&
                             sampleRow.CalibrationReferenceSampleID == sampleRow.SampleID)
                        {
                            referenceSample = sample;
                            calReferenceSamples.Add(referenceSample);
                            break;
                        }
                    }

                    // then see if those calibrations references are valid
                    if (referenceSample != null)
                    {
                        foreach (Sample sample in samples.Values)
                        {
                            if (sample.SampleRow.IsCalibrationReferenceSampleIDNull())
                                SetReferenceSample(sample, referenceSample);
                            else
                            {
                                if (!IsValidReferenceSample(sample.SampleRow, referenceSample.SampleRow))
                                {
                                    // Setting the local to null before Remove means Remove is
                                    // passed null, so the earlier reference stays in
                                    // calReferenceSamples. The fallback below clears both
                                    // collections, which is what actually discards it.
                                    referenceSample = null; // calref is invalid, try again by default
                                    calReferenceSamples.Remove(referenceSample);
                                    break;
                                }
                                else
                                {
                                    if (calReferenceLookupTable.ContainsKey(sample.SampleID))
                                        calReferenceLookupTable[sample.SampleID] = referenceSample;
                                    else
                                        calReferenceLookupTable.Add(sample.SampleID, referenceSample);
                                }
                            }
                        }
                    }

                    // fall back to using first cal sample as reference sample
                    if (referenceSample == null)
                    {
                        calReferenceSamples.Clear();
                        calReferenceLookupTable.Clear();

                        foreach (Sample sample in samples.Values)
                        {
                            QuantitationDataSet.TargetCompoundRow[] cpdRows = sample.SampleRow.GetTargetCompoundRows();
                            if (cpdRows.Length > 0 && cpdRows[0].GetCalibrationRows().Length > 0)
                            {
                                referenceSample = sample;
                                foreach (Sample refSample in samples.Values)
                                {
                                    // The reference ID is nulled first because SetReferenceSample
                                    // only writes the calibration reference into the row when that
                                    // column is null.
                                    refSample.SampleRow["CalibrationReferenceSampleID"] = System.DBNull.Value;
                                    SetReferenceSample(refSample, referenceSample);
                                }
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                // catch all default
                foreach (Sample sample in samples.Values)
                {
                    // This runs even if the search above throws. Samples left unmapped, which is
                    // all of them under non-Default bracketing, become their own reference.
                    if (!this.calReferenceLookupTable.ContainsKey(sample.SampleID))
                    {
                        sample.SampleRow["CalibrationReferenceSampleID"] = System.DBNull.Value;
                        SetReferenceSample(sample, sample);
                    }
                }
            }
        }


        /// <summary>
        /// A sample is valid only if its row names refSample. Outside Relative ISTD mode the
        /// reference must also carry calibration rows on its first compound. A reference with no
        /// compounds counts as valid.
        /// </summary>
        private bool IsValidReferenceSample(QuantitationDataSet.BatchRow sample, QuantitationDataSet.BatchRow refSample)
        {
            // for standard calibration, all it takes is the cal ref reference sample is designated
            bool isValid = sample.CalibrationReferenceSampleID == refSample.SampleID;
            if (isValid)
            {
                // if the reference sample does not include calibration data and is used for relative ISTD semi-quant,
                // then all other samples must be relative ISTD semi-quant
                QuantitationDataSet.TargetCompoundRow[] refCpdRows = refSample.GetTargetCompoundRows();
                if (refCpdRows.Length > 0 && !batchAttributes.RelativeISTD)
                {
                    // also the cal reference sample must include calibration data
                    isValid = refCpdRows[0].GetCalibrationRows().Length > 0;
                }
            }
            return isValid;
        }

        /// <summary>
        /// Replaces any existing lookup entry for the sample, keeps calReferenceSamples free of
        /// duplicates, and writes the reference into the data row only when the row has none yet.
        /// </summary>
        private void SetReferenceSample(Sample targetSample, Sample refSample)
        {
            Int16 targetSampleId = targetSample.SampleID;
            if (calReferenceLookupTable.ContainsKey(targetSampleId))
                calReferenceLookupTable.Remove(targetSampleId);
            calReferenceLookupTable.Add(targetSampleId, refSample);
            if (!calReferenceSamples.Contains(refSample))
                calReferenceSamples.Add(refSample);

            if (targetSample.SampleRow.IsCalibrationReferenceSampleIDNull())
                DataSet.SetupCalibrationReference(targetSample.SampleRow, refSample.SampleRow);
        }

        /// <summary>
        /// Hands the reference role to the first other sample in ID order. With only one sample the
        /// loop finds none and nothing moves.
        /// </summary>
        private void MoveReferenceSample(Sample fromSample)
        {
            foreach (Sample anyOtherSample in samples.Values)
                if (anyOtherSample != fromSample)
                {
                    MoveReferenceSample(fromSample, anyOtherSample);
                    break;
                }
        }

        /// <summary>
        /// Calibration data is moved before the lookup is rebuilt, so toSample already holds it
        /// when it becomes the reference. Every row's reference ID is nulled so SetReferenceSample
        /// rewrites it to toSample. fromSample is removed last because SetReferenceSample may have
        /// added it back while it was still in samples.
        /// </summary>
        private void MoveReferenceSample(Sample fromSample, Sample toSample)
        {
            // move calibration data
            DataSet.MoveCalibrationData(fromSample.SampleRow, toSample.SampleRow);

            // reset reference sample lookup table
            foreach (Sample sample in samples.Values)
            {
                // assign and override calibration reference sample ID to new cal sample
                sample.SampleRow["CalibrationReferenceSampleID"] = System.DBNull.Value;
                SetReferenceSample(sample, toSample);
            }

            calReferenceSamples.Remove(fromSample);
        }

        private void AssignCalibrationReference(Sample sample)
        {
            // Under Default bracketing a new sample shares the existing reference, or references
            // itself if there is none. Under other bracketing each sample references itself.
            if (this.BracketingType == BracketingType.Default)
            {
                if (calReferenceSamples.Count > 0)
                    SetReferenceSample(sample, calReferenceSamples[0]);
                else
                    SetReferenceSample(sample, sample);
            }
            else
                SetReferenceSample(sample, sample);
        }

        private void AssignCalibrationTable(Sample sample)
        {
            // Only compounds with no calibration are reassigned.
            foreach (Compound cmp in sample.GetCompounds())
            {
                if (cmp.Calibration == null)
                    cmp.ReassignCalibration();
            }
        }
        #endregion  private methods

        #region IScriptableBatch methods

        private static readonly IScriptableBatch sBatchScript = ComponentManager.GetInterface(typeof(IScriptableBatch)) as IScriptableBatch;
        private IScriptableBatch scriptableBatch;

        /// <summary>
        /// The scripting hooks go to a component registered for IScriptableBatch if one exists, and
        /// otherwise to the empty defaults on this class.
        /// </summary>
        private Batch()
        {
            this.scriptableBatch = (sBatchScript != null) ? sBatchScript : this;
        }

        /// <summary>
        /// Default implementation for Scriptable method.
        /// </summary>
        public void _OnBatchLoaded(QuantitationDataSet dataSet, Int16 batchId) { }

        /// <summary>
        /// Default implementation for Scriptable method.
        /// </summary>
        public void _OnBatchAnalysisStarting(QuantitationDataSet dataSet, Int16 batchId) { }

        /// <summary>
        /// Default implementation for Scriptable method.
        /// </summary>
        public void _OnBatchAnalyzed(QuantitationDataSet dataSet, Int16 batchId) { }

        internal void OnBatchLoaded_()
        {
            scriptableBatch._OnBatchLoaded(DataSet, this.BatchID);
        }

        private void OnBatchAnalysisStarting_()
        {
            scriptableBatch._OnBatchAnalysisStarting(DataSet, this.BatchID);
        }

        private void OnBatchAnalyzed_()
        {
            scriptableBatch._OnBatchAnalyzed(DataSet, this.BatchID);
        }

        #endregion //IScriptableBatch members
    }
}
