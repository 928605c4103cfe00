/*
 * Represents one sample of a batch during quantitative processing. It wraps the sample's batch
 * row, builds Compound objects from the row's target compound rows, and runs integration,
 * calibration and quantitation over them. Construction splits the compounds into ISTDs and
 * non-ISTD targets, links each target to its ISTD, and orders the targets so that those sharing an
 * ISTD are processed together. Each processing pass marks the sample dirty, replaces the
 * quantitation engine, and calls script hooks before and after. It then processes the compounds
 * one by one, logging and swallowing each compound's failure. Finally it rebuilds the aggregated
 * quantitation message and closes the sample data file, which DataAccess reopens on the next read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Text;
using Quantitation = Agilent.MassSpectrometry.DataAnalysis.Quantitative;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis
{
    /// <summary> Provides the processing framework for quantitative analysis of
    /// a batch sample.
    ///
    /// <para> For full-scan, SIM, and SRM sample types. </para>
    ///
    /// <para> Implements the IDisposable interface. </para>
    /// </summary>
    public class Sample : BatchAnalysisBase, IScriptableSample
    {
        private const string CatBase = "Sample";
        private const string CatInfo = "[INFO] " + CatBase;
        private const string CatError = "[ERROR] " + CatBase;
        private const string CatWarning = "[WARNING] " + CatBase;

        private Batch batch;
        private Quantitation.QuantitationDataSet.BatchRow sampleRow;
        private SampleType sampleType;
        /// <summary>
        /// All compounds keyed by compound id. The SortedList keeps GetCompounds and message
        /// aggregation in ascending id order.
        /// </summary>
        private SortedList<Int16, Compound> compounds;
        private SortedList<Int16, Compound> istdCompounds;
        /// <summary>
        /// Non-ISTD compounds in the order set by SortTargetCompoundsInQuantOrder. The processing
        /// passes iterate this list, not compounds.
        /// </summary>
        private List<Compound> targetCompounds;
        private IMSDataAccess dataAccess;
        private QuantitationEngine quantitationEngine;
        /// <summary>
        /// Calibration samples grouped by level name. Stays null until InitCalibrationSampleTable
        /// runs.
        /// </summary>
        private Dictionary<string, List<CalibrationSample>> calibrationSamples;
        /// <summary>
        /// Filled by TraceString on first read and never refreshed afterwards.
        /// </summary>
        private string sampleTraceString = null;
        /// <summary>
        /// Scratch list reused by UpdateQuantitationMessage and cleared on each call.
        /// </summary>
        private List<string> compoundQuantMessages = null;
        private ChromPeakDeconvolution deconvolution;

        static Sample()
        {
            // Resolved once, before the type is first used, and shared by every instance. A null
            // result leaves each sample calling its own empty hooks.
            sSampleScript = (IScriptableSample)Quantitation.ComponentManager.GetInterface(typeof(IScriptableSample));
        }

        internal Sample(Batch batch, Quantitation.QuantitationDataSet.BatchRow sampleRow)
            : this()
        {
            this.batch = batch;
            this.sampleRow = sampleRow;
            // Must exist before CreateCompounds wires compound events to
            // UpdateOnCompoundQuantitationChange, which clears and fills this list.
            compoundQuantMessages = new List<string>();
            CreateCompounds();
            TraceInfoMessage("Created");
        }

        public Sample(Batch batch, Int16 sampleId)
            : this()
        {
            this.batch = batch;
            compoundQuantMessages = new List<string>();
            // Throws ApplicationCommandException before any compound is built when the batch holds
            // no row for this sample id.
            sampleRow = Sample.FindSampleRow(batch.DataSet, batch, sampleId);
            this.CreateCompounds();
        }

        //
        // Implements IDiposable.
        //
        protected override void Dispose(bool disposing)
        {
            // Closes the data file before disposing the compounds. Nothing is released on the
            // finalizer path.
            if (disposing)
            {
                ReleaseDataAccess();

                foreach (Compound compound in compounds.Values)
                {
                    compound.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public override string TraceString
        {
            get
            {
                if (sampleTraceString == null)
                {
                    // Built lazily because GetTraceString reads SampleType, which is set only near
                    // the end of CreateCompounds.
                    sampleTraceString = GetTraceString();
                }
                return sampleTraceString;
            }
        }

        protected override string ErrorCategory
        {
            get { return CatError; }
        }

        protected override string WarningCategory
        {
            get { return CatWarning; }
        }

        protected override string InfoCategory
        {
            get { return CatInfo; }
        }

        // Sample Properties

        public Batch Batch
        {
            get { return batch; }
        }

        public override BatchDataSet DataSet
        {
            get { return batch.DataSet; }
        }

        public Int16 SampleID
        {
            get { return sampleRow.SampleID; }
        }

        public Quantitation.QuantitationDataSet.BatchRow SampleRow
        {
            get { return this.sampleRow; }
        }

        public SampleType SampleType
        {
            get { return sampleType; }
        }

        public QuantitationEngine QuantitationEngine
        {
            get
            {
                // Created on first read. CreateNewQuantEngine replaces it at the start of every
                // processing pass, so a caller holding an earlier engine keeps the older instance.
                if (quantitationEngine == null)
                {
                    quantitationEngine = new QuantitationEngine(this.Batch);
                }
                return quantitationEngine;
            }
        }

        public IMSDataAccess DataAccess
        {
            get
            {
                // Reopens whenever there is no handle or the handle reports closed, which is the
                // normal state after ReleaseDataAccess ends each pass.
                if ((dataAccess == null) || !dataAccess.IsOpen)
                {
                    try
                    {
                        string filePath = DataItemNavigator.GetFullSampleDataPath(DataSet, sampleRow);
                        dataAccess = MSDataAccess.OpenSampleData(
                            DataSet, this.Batch.BatchID, this.SampleID, filePath);

                        if (this.Batch.BatchAttributes.DynamicBackgroundSubtraction)
                        {
                            // Reading the property here returns the field just assigned as long as
                            // it reports open, so background subtraction applies to the freshly
                            // opened data.
                            DataAccess.DynamicBackgroundSubtract();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Nulling the field makes the next read try again rather than reuse a
                        // half-opened handle. The original exception is kept as the inner
                        // exception.
                        dataAccess = null;
                        TraceErrorMessage("Data access failed for sample path " +
                            this.SampleRow.DataFileName);
                        throw new ApplicationException(
                            String.Format(Properties.Resources.Msg_DataAccessFailed, this.SampleRow.DataFileName),
                            ex);
                    }
                }
                return dataAccess;
            }
        }

        public ChromPeakDeconvolution Deconvolution
        {
            get
            {
                if (deconvolution == null)
                {
                    // Built once over the data access that is open at that moment, then kept.
                    deconvolution = new ChromPeakDeconvolution(DataAccess);
                }
                return deconvolution;
            }
        }
       

        //
        // Sample Methods
        //

        /// <summary> Integrates all TargetCompounds of the Sample according to their Integration Parameters.
        /// <para> This method populates the results of integration. </para>
        ///
        /// <para> Typically, the results will be accessed from the Compound objects as compound.Peak, or compound.Ratio. </para>
        ///
        /// <para> if the clearResults flag is true, the results will be cleared, after which this method will only re-populate results, if any.
        /// <para>
        ///
        ///<para> This method updates the sample's QuantitationMessage and the Compound.QuantitationMessage.</para>
        ///
        /// <para> The Compound objects are accessed from the Sample's Compounds property. </para>
        /// </summary>
        public void Integrate(bool clearResults)
        {
            try
            {
                TraceInfoMessage("Sample integration requested");
                // A batch method validation failure is wrapped in the same
                // ApplicationCommandException as an integration failure.
                this.Batch.ValidateBatchMethod();
                TraceInfoMessage("Integrate");
                this.IntegrateImpl(clearResults);
            }
            catch (Exception ex)
            {
                TraceException("Failed to integrate", ex);
                throw new ApplicationCommandException(Properties.Resources.Msg_SampleIntegrationFailed, ex);
            }
        }

        internal void IntegrateImpl(bool clearResults)
        {
            try
            {
                TraceInfoMessage("IntegrateImpl");
                // Order is start hook, dirty state, fresh engine, then the compounds. The finally
                // block still rebuilds the message and closes the file if a hook or compound loop
                // throws.
                OnSampleIntegrationStarting_(sampleRow);
                State = ProcessingState.Dirty;
                CreateNewQuantEngine();
                foreach (Compound compound in targetCompounds)
                {
                    try
                    {
                        // One compound's failure is logged and skipped, so the remaining compounds
                        // still integrate and the sample-level call does not fail.
                        compound.IntegrateImpl(clearResults);
                    }
                    catch (Exception ex)
                    {
                        TraceException("Failed to integrate compound " +
                            compound.CompoundRow.CompoundName, ex);
                    }
                }
                TraceInfoMessage("Finished integrating");
                OnSampleIntegrated_(sampleRow);
            }
            finally
            {
                this.UpdateQuantitationMessage();
                ReleaseDataAccess();
            }
        }

        /// <summary> This method applies calibration across all TargetCompounds in the sample.
        /// <para>
        /// Calibration entails fitting the TargetCompound.Ratio from each CalibrationSample, to its relevant target ratio in the Calibration Table,
        /// and creating a calibration curve. If the average flag is true, the average caltable ratio is used
        /// instead of the individual ones.</para>
        ///
        /// <para>This method accesses the appropriate Compounds via the Sample's Compound property</para>
        /// </summary>
        public void Calibrate(bool average)
        {
            try
            {
                // Calibrate
                TraceInfoMessage("Calibrate");
                CalibrateImpl(average);
                // Changes are accepted only when CalibrateImpl returns normally. An exception
                // skips AcceptChanges and is wrapped instead.
                this.AcceptChanges();
            }
            catch (Exception ex)
            {
                TraceException("Failed to calibrate", ex);
                throw new ApplicationCommandException(Properties.Resources.Msg_SampleCalibrationFailed, ex);
            }
        }

        internal void CalibrateImpl(bool average)
        {
            try
            {
                TraceInfoMessage("CalibrateImpl: average = " + average);

                OnSampleCalibrationStarting_(sampleRow, average);
                State = ProcessingState.Dirty;
                CreateNewQuantEngine();
                foreach (Compound compound in targetCompounds)
                {
                    try
                    {
                        compound.Calibrate(null, null, average);
                    }
                    catch (Exception ex)
                    {
                        TraceException("Failed to calibrate compound " +
                            compound.CompoundRow.CompoundName, ex);
                    }
                    finally
                    {
                        // Runs whether or not Calibrate threw, so every target compound is
                        // invalidated after this pass.
                        compound.Invalidate();
                    }
                }
                TraceInfoMessage("Finished calibrating");
                OnSampleCalibrated_(sampleRow, average);
            }
            finally
            {
                this.UpdateQuantitationMessage();
                ReleaseDataAccess();
            }
        }

        /// <summary> The Quantify Method that invokes the quantitation phase of batch processing.
        /// <para> Quantification is made up of two steps: Calibration, followed by Quantitation.</para>
        ///
        /// <para>
        /// This method applies the calibration followed the quantitation across all TargetCompounds in the sample. </para>
        ///
        /// <para>
        /// Quantitation calculates the ratios of all the TargetCompounds, to their relative calibration curves.
        /// This results in the Compound.Report_Amount, as well as Sample.ISTDResponseRatio results.</para>
        /// </summary>
        public void Quantitate()
        {
            try
            {
                TraceInfoMessage("Sample quantitation requested");
                this.Batch.ValidateBatchMethod();
                TraceInfoMessage("Quantitate");
                // Runs before QuantitateImpl, so a single unready compound rejects the whole
                // sample instead of being skipped.
                VerifyReadyForQuantitation();
                this.QuantitateImpl();
                AcceptChanges();
            }
            catch (Exception ex)
            {
                TraceException("Failed to quantitate", ex);
                throw new ApplicationCommandException(Properties.Resources.Msg_SampleQuantitationFailed, ex);
            }
        }

        internal void QuantitateImpl()
        {
            try
            {
                TraceInfoMessage("QuantitateImpl");
                OnSampleQuantitationStarting_(sampleRow);
                State = ProcessingState.Dirty;
                CreateNewQuantEngine();
                foreach (Compound compound in targetCompounds)
                {
                    try
                    {
                        // After VerifyReadyForQuantitation every compound passes this test.
                        // Internal callers that reach QuantitateImpl directly get unready
                        // compounds silently skipped.
                        if (compound.IsReadyForQuantitation())
                        {
                            compound.QuantitateReferenceAndCompound(true);
                        }
                    }
                    catch (Exception ex)
                    {
                        TraceException("Failed to quantitate compound " +
                            compound.CompoundRow.CompoundName, ex);
                    }
                }
                TraceInfoMessage("Finished quantitating");
                OnSampleQuantitated_(sampleRow);
            }
            finally
            {
                this.UpdateQuantitationMessage();
                ReleaseDataAccess();
                // The timestamp and final state are set even when the pass throws. Success means
                // the rebuilt message is null; for example, a single compound error string gives
                // QuantitatedError.
                SampleRow.DADateTime = DateTime.Now;
                State = (SampleRow.IsQuantitationMessageNull()) ? ProcessingState.QuantitatedSuccess : ProcessingState.QuantitatedError;
            }
        }

        /// <summary> Returns a List of all Compouds of the Sample.</summary>
        public List<Compound> GetCompounds()
        {
            // Returns a copy in ascending compound id order, so callers can change the list
            // without affecting the sample.
            return new List<Compound>(this.compounds.Values);
        }

        public List<Compound> GetTargetCompounds()
        {
            // Narrows the non-ISTD list to CompoundType.Target, keeping quantitation order.
            List<Compound> targets =
                new List<Compound>();
            foreach (Compound compound in this.targetCompounds)
            {
                if (compound.CompoundType == CompoundType.Target)
                {
                    targets.Add(compound);
                }
            }
            return targets;
        }

        public List<Compound> GetNonISTDCompounds()
        {
            // Returns a copy of every non-ISTD compound, regardless of type, in quantitation
            // order.
            return new List<Compound>(this.targetCompounds);
        }

        public List<Compound> GetCompounds(CompoundType compoundType)
        {
            List<Compound> list = null;
            // ISTD requests come from the id-sorted ISTD list. Any other type is filtered from the
            // non-ISTD list, so ISTDs never appear in that branch.
            if (CompoundType.ISTD == compoundType)
            {
                list = new List<Compound>(this.istdCompounds.Values);
            }
            else
            {
                list = new List<Compound>();
                foreach (Compound compound in this.targetCompounds)
                {
                    if (compound.CompoundType == compoundType)
                    {
                        list.Add(compound);
                    }
                }
            }
            return list;
        }

        /// <summary> Determines whether the Sample holds a Compound with the given compoundId.</summary>
        public Boolean ContainsCompound(Int16 compoundId)
        {
            return this.compounds.ContainsKey(compoundId);
        }

        /// <summary> Gets a Compound by compoundId.</summary>
        public Compound GetCompound(Int16 compoundId)
        {
            // Throws for an unknown id, whereas FindCompound returns null for the same case.
            if (!this.ContainsCompound(compoundId))
            {
                string errMsg = string.Format(Properties.Resources.Msg_CompoundNotFound,
                    compoundId, this.SampleID, batch.BatchID);
                Trace.WriteLineIf(ts.TraceError, errMsg, CatError);
                throw new ApplicationCommandException(errMsg);
            }
            return this.compounds[compoundId];
        }

        /// <summary> Gets a Compound by compoundId.</summary>
        public Compound FindCompound(Int16 compoundId)
        {
            if (!this.compounds.ContainsKey(compoundId))
            {
                return null;
            }
            return this.compounds[compoundId];
        }

        public CalibrationSample[] GetCalibrationSamples(string levelName)
        {
            CalibrationSample[] samples;
            // A null or unknown level gives an empty array, not null. A non-null level requires
            // InitCalibrationSampleTable to have run. The array is a copy, so callers cannot alter
            // the table.
            if ((levelName != null)
                && this.calibrationSamples.ContainsKey(levelName))
            {
                samples = this.calibrationSamples[levelName].ToArray();
            }
            else
            {
                samples = new CalibrationSample[0];
            }
            
            return samples;
        }

        public static void SortByDateTime(List<Sample> samples)
        {
            if (samples != null)
            {
                // Sorts in place. List.Sort is not stable, so samples with equal acquisition times
                // may change their relative order.
                samples.Sort(new AcqDateTimeSampleComparer());
            }
        }

        #region Implementation

        protected override string GetTraceString()
        {
            StringBuilder builder = new StringBuilder(200);
            builder.Append(" Sample[ batchId = ");
            builder.Append(batch.BatchID);
            builder.Append(", sampleId = ");
            builder.Append(this.SampleID);
            builder.Append(", sampleType = ");
            builder.Append((this.SampleType).ToString());
            builder.Append(", sampleName = ");
            builder.Append(this.SampleRow.IsSampleNameNull() ? Unknown :
                this.SampleRow.SampleName);
            builder.Append(", dataFile = ");
            builder.Append(this.SampleRow.IsDataFileNameNull() ? Unknown :
                this.SampleRow.DataFileName);
            builder.Append(" ]");
            return builder.ToString();
        }

        protected SortedList<short, Compound> Compounds
        {
            get { return compounds; }
        }

        #region Implementation

        internal void InitCalibrationSampleTable(
            CalibrationSample[] calibrationBracket)
        {
            // Rebuilt from scratch on every call. For example, a bracket [A:L1, B:L2, C:L1] yields
            // L1 → [A, C] and L2 → [B], keeping bracket order within each level. A null level name
            // throws partway, leaving only the earlier samples grouped.
            calibrationSamples
                = new Dictionary<string, List<CalibrationSample>>();


            foreach (CalibrationSample calibrationSample in calibrationBracket)
            {
                string levelName = calibrationSample.LevelName;
                if (levelName == null)
                {
                    calibrationSample.TraceErrorMessage("Level name null");
                    string name = calibrationSample.SampleRow.IsSampleNameNull() ?
                        Unknown : calibrationSample.SampleRow.SampleName;
                    string errMsg = string.Format(Properties.Resources.Msg_LevelNameNullInCalSample, name);
                    throw new ApplicationCommandException(errMsg);
                }
                if (calibrationSamples.ContainsKey(levelName))
                {
                    calibrationSamples[levelName].Add(calibrationSample);
                }
                else
                {
                    List<CalibrationSample> samples = new List<CalibrationSample>();
                    samples.Add(calibrationSample);
                    calibrationSamples.Add(levelName, samples);
                }
            }
        }

        internal void ClearResults()
        {
            TraceInfoMessage("Clearing results");
            // Covers ISTDs as well as targets. The row message is cleared outright rather than
            // rebuilt from the compounds.
            State = ProcessingState.Dirty;
            foreach (Compound compound in this.compounds.Values)
            {
                compound.ClearResults();
            }
            ClearQuantitationMessage();
            TraceInfoMessage("Finished clearing results");
        }

        internal void ClearCalibration()
        {
            TraceInfoMessage("Clearing calibration");
            State = ProcessingState.Dirty;
            foreach (Compound compound in this.compounds.Values)
            {
                // Null level names and types are passed for every compound, which is the same call
                // shape the per-compound overload below forwards.
                compound.ClearCalibration(null, null);
            }
            ClearQuantitationMessage();
            TraceInfoMessage("Finished clearing calibration");
        }

        internal void ClearCalibration(Int16 compoundId, string[] levelNames, string[] levelTypes)
        {
            // Unknown compound ids are ignored silently. The message is then rebuilt from every
            // compound, not only this one.
            if (ContainsCompound(compoundId))
            {
                GetCompound(compoundId).ClearCalibration(levelNames, levelTypes);
                UpdateQuantitationMessage();
            }
        }

        internal void RemoveCalibration(Int16 compoundId, string[] levelNames, string[] levelTypes)
        {
            if (ContainsCompound(compoundId))
            {
                GetCompound(compoundId).RemoveCalibration(levelNames, levelTypes);
                UpdateQuantitationMessage();
            }
        }

        internal void InvalidateCompoundResults()
        {
            // The Compound.Report_Amount is computed after calibration is applied.
            // We thus invalidate it to query it Dynamically.
            foreach (Compound compound in this.compounds.Values)
            {
                compound.InvalidateCalibration();
            }
        }

        private void VerifyReadyForQuantitation()
        {
            // Relative ISTD mode is checked first and rejects quantitation even when every
            // compound is ready.
            if (this.Batch.BatchAttributes.RelativeISTD)
            {
                Trace.WriteLineIf(ts.TraceError, "True quantitation is incompatible with Relative ISTD mode", CatError);
                throw new ApplicationCommandException(Properties.Resources.Msg_NoRelativeISTDQuantitation);
            }
            if (!IsReadyForQuantitation())
            {
                Trace.WriteLineIf(ts.TraceError, "Sample not ready for quantitation", CatError);
                throw new ApplicationCommandException(Properties.Resources.Msg_NotReadyForQuantitation);
            }
        }

        internal bool IsReadyForQuantitation()
        {
            bool ready = true;
            // Stops at the first unready non-ISTD compound. With no targets, the sample counts as
            // ready.
            foreach (Compound target in this.targetCompounds)
            {
                if (!target.IsReadyForQuantitation())
                {
                    ready = false;
                    break;
                }
            }
            return ready;
        }

        protected void ClearQuantitationMessage()
        {
            SampleRow.QuantitationMessage = null;
        }
 
        internal void UpdateQuantitationMessage()
        {
            StringBuilder aggMessage = null;
            // Gathers messages from every compound, ISTDs included, in ascending id order. It then
            // sorts them by string, so the text does not depend on compound ids.
            compoundQuantMessages.Clear();
            foreach (Compound compound in this.compounds.Values)
            {
                string message = compound.GetQuantErrorMessage();
                if (message != null)
                {
                    compoundQuantMessages.Add(message);
                }
            }
            if (compoundQuantMessages.Count > 0)
            {
                if (compoundQuantMessages.Count > 1)
                {
                    compoundQuantMessages.Sort();
                }
                aggMessage = new StringBuilder();
                foreach (string message in compoundQuantMessages)
                {
                    // Each message ends with a line break; for example, "b" and "a" become "a",
                    // newline, "b", newline. With no messages null is written, which
                    // QuantitateImpl reads as success.
                    aggMessage.AppendLine(message);
                }
            }
            this.SampleRow.QuantitationMessage =
                (aggMessage != null) ? aggMessage.ToString() : null;
        }

        private void ReleaseDataAccess()
        {
            // Closes the handle and drops the reference; the next DataAccess read reopens the file.
            if (dataAccess != null)
            {
                dataAccess.CloseSampleData();
                dataAccess = null;
            }
        }

        #endregion

        #region Helpers

        private static Quantitation.QuantitationDataSet.BatchRow FindSampleRow(
            QuantitationDataSet quantDataSet, Batch batch, Int16 sampleId)
        {
            Quantitation.QuantitationDataSet.BatchRow sampleRow =
                quantDataSet.Batch.FindByBatchIDSampleID(batch.BatchID, sampleId);
            if (sampleRow == null)
            {
                string errMsg = string.Format(Properties.Resources.Msg_SampleNotFound, sampleId, batch.BatchID);
                Trace.WriteLineIf(ts.TraceError, errMsg, CatError);
                throw new ApplicationCommandException(errMsg);
            }
            return sampleRow;
        }

        private void CreateCompounds()
        {
            Quantitation.QuantitationDataSet.TargetCompoundRow[] compRows =
                this.sampleRow.GetTargetCompoundRows();
            compounds =
                new SortedList<Int16, Compound>(compRows.Length);
            targetCompounds = new List<Compound>(compRows.Length);
            istdCompounds = new SortedList<Int16, Compound>(compRows.Length);
            foreach (Quantitation.QuantitationDataSet.TargetCompoundRow row in compRows)
            {
                Int16 compoundId = row.CompoundID;
                // A repeated compound id keeps the Compound from the first row. Later rows with
                // the same id are dropped.
                if (!compounds.ContainsKey(compoundId))
                {
                    Compound compound = new Compound(this, row);
                    compounds.Add(compoundId, compound);
                    if (compound.IsISTD)
                    {
                        istdCompounds.Add(compoundId, compound);
                    }
                    else
                    {
                        targetCompounds.Add(compound);
                    }
                    // Both events go to the same handler, so integration and quantitation changes
                    // alike rebuild the sample message.
                    compound.QuantitationChanged += new CompoundQuantitationEventHandler(this.UpdateOnCompoundQuantitationChange);
                    compound.CompoundIntegrated += new CompoundQuantitationEventHandler(this.UpdateOnCompoundQuantitationChange);
                }
            }
            // Enum.Parse is case-sensitive here and throws ArgumentException when the row text
            // names no SampleType member.
            sampleType = (SampleType)Enum.Parse
                (typeof(SampleType), this.sampleRow.SampleType);
            // Capacity was sized to the row count. Trimming drops the slack left by duplicate ids
            // and by the ISTD/target split.
            compounds.TrimExcess();
            targetCompounds.TrimExcess();
            istdCompounds.TrimExcess();
            foreach (Compound compound in targetCompounds)
            {
                Quantitation.QuantitationDataSet.TargetCompoundRow compRow = compound.CompoundRow;
                if (Compound.HasISTD(compRow))
                {
                    // A target naming an ISTD that is absent from this sample aborts construction
                    // with ApplicationCommandException.
                    if (istdCompounds.ContainsKey(compRow.ISTDCompoundID))
                    {
                        compound.SetISTD(istdCompounds[compRow.ISTDCompoundID]);
                    }
                    else
                    {
                        string errMsg = string.Format(Properties.Resources.Msg_ISTDNotFound, compound.TraceString, compRow.ISTDCompoundID);
                        Trace.WriteLineIf(ts.TraceError, errMsg, CatError);
                        throw new ApplicationCommandException(errMsg);
                    }
                }
            }
            // Runs only after every target has been given its ISTD. The dependents lists built
            // here feed SortTargetCompoundsInQuantOrder.
            foreach (Compound compound in istdCompounds.Values)
            {
                compound.InitDependentList();
            }
            SortTargetCompoundsInQuantOrder();
        }

        private void SortTargetCompoundsInQuantOrder()
        {
            // Each ISTD's dependents come first, in ISTD id order, followed by targets that have
            // no ISTD. For example, ISTD 1 with [T5, T3], ISTD 2 with [T4], and unlinked T6 give
            // [T5, T3, T4, T6].
            List<Compound> sortedTargets = new List<Compound>(targetCompounds.Count);

            foreach (Compound istd in istdCompounds.Values)
            {
                List<Compound> dependents = istd.Dependents;
                sortedTargets.AddRange(dependents);
                foreach (Compound dependent in dependents)
                {
                    targetCompounds.Remove(dependent);
                }
            }
            sortedTargets.AddRange(targetCompounds);
            targetCompounds = sortedTargets;
        }

        internal void CreateNewQuantEngine()
        {
            // Gives each pass its own engine, replacing any instance the QuantitationEngine
            // property created earlier.
            this.quantitationEngine = new QuantitationEngine(this.Batch);
        }

        private void UpdateOnCompoundQuantitationChange(object sender, EventArgs args)
        {
            // CalibrationSample subscribes a separate private handler, so this one still runs for
            // calibration samples too.
            TraceInfoMessage("Quantitation changed");
            this.UpdateQuantitationMessage();
        }

        #endregion

        internal class AcqDateTimeSampleComparer : IComparer<Sample>
        {
            public int Compare(Sample x, Sample y)
            {
                // Used only when an acquisition time is missing: a sample without one sorts after
                // one with a time, and two without are equal.
                Quantitation.QuantitationDataSet.BatchRow xSampleRow = x.sampleRow;
                Quantitation.QuantitationDataSet.BatchRow ySampleRow = y.sampleRow;
                // False sorts before true. For example, x with a time and y without gives -1,
                // placing x first.
                int result = xSampleRow.IsAcqDateTimeNull().CompareTo(ySampleRow.IsAcqDateTimeNull());
                if (!xSampleRow.IsAcqDateTimeNull() && !ySampleRow.IsAcqDateTimeNull())
                {
                    // When both times exist they decide the order, replacing the zero from the
                    // null comparison.
                    result = xSampleRow.AcqDateTime.CompareTo(ySampleRow.AcqDateTime);
                }
                return result;
            }
        }

        #endregion

        #region Scriptabibility Support

        private static readonly IScriptableSample sSampleScript;    // Shared/default script.
        private IScriptableSample scriptableSample;                 // Instance specific script.

        /// <summary>
        /// Both other constructors chain here before any field is assigned, so the hook target is
        /// fixed before compounds exist.
        /// </summary>
        private Sample()
        {
            // If a default sample-level script exists, then associate it with this instance.
            // Otherwise, use no script.
            scriptableSample = (sSampleScript != null) ? sSampleScript : this;
        }

        /// <summary>
        /// Each wrapper forwards to the shared script when one exists, and otherwise to this
        /// sample's empty public handlers below.
        /// </summary>
        private void OnSampleIntegrationStarting_(Quantitation.QuantitationDataSet.BatchRow sampleRow)
        {
            scriptableSample._OnSampleIntegrationStarting(sampleRow);
        }

        private void OnSampleIntegrated_(Quantitation.QuantitationDataSet.BatchRow sampleRow)
        {
            scriptableSample._OnSampleIntegrated(sampleRow);
        }

        private void OnSampleCalibrationStarting_(Quantitation.QuantitationDataSet.BatchRow sampleRow, bool average)
        {
            scriptableSample._OnSampleCalibrationStarting(sampleRow, average);
        }

        private void OnSampleCalibrated_(Quantitation.QuantitationDataSet.BatchRow sampleRow, bool average)
        {
            scriptableSample._OnSampleCalibrated(sampleRow, average);
        }

        private void OnSampleQuantitationStarting_(Quantitation.QuantitationDataSet.BatchRow sampleRow)
        {
            scriptableSample._OnSampleQuantitationStarting(sampleRow);
        }

        private void OnSampleQuantitated_(Quantitation.QuantitationDataSet.BatchRow sampleRow)
        {
            scriptableSample._OnSampleQuantitated(sampleRow);
        }

        /// <summary>
        /// Empty defaults that satisfy IScriptableSample. They run only when no shared script was
        /// found.
        /// </summary>
        public void _OnSampleIntegrationStarting(Quantitation.QuantitationDataSet.BatchRow sampleRow) { }
        public void _OnSampleIntegrated(Quantitation.QuantitationDataSet.BatchRow sampleRow) { }
        public void _OnSampleCalibrationStarting(Quantitation.QuantitationDataSet.BatchRow sampleRow, bool average) { }
        public void _OnSampleCalibrated(Quantitation.QuantitationDataSet.BatchRow sampleRow, bool average) { }
        public void _OnSampleQuantitationStarting(Quantitation.QuantitationDataSet.BatchRow sampleRow) { }
        public void _OnSampleQuantitated(Quantitation.QuantitationDataSet.BatchRow sampleRow) { }

        #endregion Scriptabibility Support
    }
}
