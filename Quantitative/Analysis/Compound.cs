/*
 * Models one target compound in one sample of a batch and drives its integration, calibration and
 * quantitation. It wraps a TargetCompoundRow and builds a QuantifierIon, a QualifierIon for each
 * qualifier row and a CompoundCalibration. It links to its internal standard (ISTD) compound or,
 * when it is itself an ISTD, to the target compounds that depend on it. Work on a compound always
 * processes the ISTD first and then the compound through the sample's QuantitationEngine, then
 * derives the response ratio and gathers error text into the row's QuantitationMessage. Stage
 * hooks go through an IScriptableCompound looked up once per type, falling back to the compound's
 * own empty defaults. Manual integration changes on any ion re-run processing of the compound and
 * its dependents.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Text;
    using System.Threading;

    using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
    using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties;

    using TargetCompoundRow = Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.TargetCompoundRow;
    using TargetQualifierRow = Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.TargetQualifierRow;
    using BatchRow = Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.BatchRow;
    using PeakRow = Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.PeakRow;
    using PeakQualifierRow = Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.PeakQualifierRow;
    using CalibrationRow = Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.CalibrationRow;
    using BatchDataSet = Agilent.MassSpectrometry.DataAnalysis.Quantitative.BatchDataSet;
    
    /// <summary>
    /// Implements IScriptableCompound itself, so its public underscore methods serve as the default
    /// hook behaviour whenever no other implementation is registered.
    /// </summary>
    public class Compound : BatchAnalysisBase, IScriptableCompound
    {
        #region internal fields
        /// <summary>
        /// Trace category prefixes returned by ErrorCategory, WarningCategory and InfoCategory for
        /// this class's trace output.
        /// </summary>
        private const string CatBase = "Compound";
        private const string CatInfo = "[INFO] " + CatBase;
        private const string CatError = "[ERROR] " + CatBase;
        private const string CatWarning = "[WARNING] " + CatBase;

        private Sample sample;
        private TargetCompoundRow compoundRow;
        private QuantifierIon quantIon;
        private QualifierIon[] qualifierIons;
        private CompoundCalibration calibration;
        /// <summary>
        /// Null when no internal standard is linked; SetISTD assigns it only while it is still
        /// null, so the first ISTD set is kept.
        /// </summary>
        private Compound istdCompound;
        private CompoundType compoundType;
        /// <summary>
        /// Starts as an empty array so HasDependents and the dependent loops work before
        /// InitDependentList fills it, which happens only for ISTD compounds.
        /// </summary>
        private Compound[] dependentTargetCompounds;
        /// <summary>
        /// Holds the first formatted error of the current run; CacheErrorMessage never overwrites a
        /// non-null value, and ClearErrors resets it.
        /// </summary>
        private string quantErrorMsg;
        private CompoundQuantitationEventHandler compoundIntegrated;
        private CompoundQuantitationEventHandler compoundQuantitated;
        private CompoundQuantitationEventHandler compoundQuantitationFailed;
        private CompoundQuantitationEventHandler quantitationChanged;

        #endregion

        #region instance members
        static Compound()
        {
            // Runs once per type; if no IScriptableCompound is registered, the cast yields null
            // and each instance falls back to itself in the private constructor.
            sCompoundScript = ComponentManager.GetInterface(typeof(IScriptableCompound)) as IScriptableCompound;
        }
        private Compound()
        {
            // Both other constructors chain here, so scriptableCompound is chosen before
            // Initialize subscribes to ion events that may lead to hook calls.
            scriptableCompound = sCompoundScript != null ? sCompoundScript : this;
        }

        /// <summary>
        /// Default no-op hook; a registered IScriptableCompound replaces the behaviour of this and
        /// the other empty underscore methods below.
        /// </summary>
        public void _OnCompoundIntegrationStarting(TargetCompoundRow compoundRow)
        {
            // called before starting the quantitation of the compound; called during compound integration
        }
        public void _OnCompoundIntegrated(TargetCompoundRow compoundRow)
        {
            // called after integration has finished; called during compound integration
        }
        public void _OnCompoundCalibrationStarting(TargetCompoundRow compoundRow, bool average)
        {
            // called prior to updating the calibration;
        }
        public void _OnCompoundCalibrated(TargetCompoundRow compoundRow, bool average)
        {
            // called after the new calibration has been updated, but prior to quantifying samples
        }
        public void _OnCompoundQuantitationStarting(TargetCompoundRow compoundRow)
        {
            // called before starting the quantitation of the compound; called during compound quantitation
        }
        public void _OnCompoundQuantitated(TargetCompoundRow compoundRow)
        {
            // called after quantitation has finished; called during compound quantitation
        }
        public void _OnCompoundQuantitationFailed(TargetCompoundRow compoundRow)
        {
            // called after quantitation has finished with an exception (maybe ignored if IgnoreQuantitationErrors_ is true)
        }
        /// <summary>
        /// Default rule deciding whether an error is left out of the compound's message. Errors are
        /// ignored for QC samples, and for blank samples unless the compound itself is of QC type,
        /// but only when no ion is manually integrated and the curve fit status is null, Fit or
        /// NotEnoughDataPoints. For example, a blank sample with an Analyte compound whose status
        /// is Outlier still reports its error. The manual-integration test reads the
        /// IsManuallyIntegrated property of this instance.
        /// </summary>
        public Boolean _IgnoreQuantitationErrors(TargetCompoundRow compoundRow, Boolean manuallyIntegrated)
        {
            var ignoreErrors = false;
            var sampleType = Sample.SampleType;
            var shouldIgnore = (SampleType.Blank == sampleType && CompoundType.QC != CompoundType) || 
                                SampleType.QC == sampleType;
            if (shouldIgnore)
            {
                ignoreErrors = !IsManuallyIntegrated && (CompoundRow.IsCurveFitStatusNull() ||
                    CurveFitStatus.Fit.ToString() == CompoundRow.CurveFitStatus ||
                    CurveFitStatus.NotEnoughDataPoints.ToString() == CompoundRow.CurveFitStatus);
            }
            return ignoreErrors;
        }
        public Boolean _IgnorePeakNotFoundException(TargetCompoundRow compoundRow, ApplicationException e, Boolean manuallyIntegrated)
        {
            var ignoreException = false;
            // All five conditions must hold: the batch allows missing peaks, the sample is of type
            // Sample, the compound is an Analyte, no ion is manually integrated, and the exception
            // is a RecoverableQuantitationException.
            if (Sample.Batch.BatchAttributes.IgnorePeaksNotFound && SampleType.Sample == Sample.SampleType &&
                CompoundType.Analyte == CompoundType && !this.IsManuallyIntegrated && e is RecoverableQuantitationException)
            {
                ignoreException = true;
            }
            return ignoreException;
        }

        /// <summary>
        /// These private wrappers send every hook call through scriptableCompound, so the rest of
        /// the class never calls the default hooks directly.
        /// </summary>
        private void OnCompoundIntegrationStarting_(TargetCompoundRow compoundRow)
        {
            scriptableCompound._OnCompoundIntegrationStarting(compoundRow);
        }
        private void OnCompoundIntegrated_(TargetCompoundRow compoundRow)
        {
            scriptableCompound._OnCompoundIntegrated(compoundRow);
        }
        private void OnCompoundCalibrationStarting_(TargetCompoundRow compoundRow, Boolean average)
        {
            scriptableCompound._OnCompoundCalibrationStarting(compoundRow, average);
        }
        private void OnCompoundCalibrated_(TargetCompoundRow compoundRow, Boolean average)
        {
            scriptableCompound._OnCompoundCalibrated(compoundRow, average);
        }
        private void OnCompoundQuantitationStarting_(TargetCompoundRow compoundRow)
        {
            scriptableCompound._OnCompoundQuantitationStarting(compoundRow);
        }
        private void OnCompoundQuantitated_(TargetCompoundRow compoundRow)
        {
            scriptableCompound._OnCompoundQuantitated(compoundRow);
        }
        private void OnCompoundQuantitationFailed_(TargetCompoundRow compoundRow)
        {
            scriptableCompound._OnCompoundQuantitationFailed(compoundRow);
        }
        private Boolean IgnoreQuantitationErrors_(TargetCompoundRow compoundRow, Boolean manuallyIntegrated)
        {
            return scriptableCompound._IgnoreQuantitationErrors(compoundRow, manuallyIntegrated);
        }
        private Boolean IgnorePeakNotFoundException_(TargetCompoundRow compoundRow, ApplicationException e, Boolean manuallyIntegrated)
        {
            return scriptableCompound._IgnorePeakNotFoundException(compoundRow, e, manuallyIntegrated);
        }

        internal Compound(Sample sample, TargetCompoundRow compoundRow) : this()
        {
            // sample is assigned before Initialize, which reads Sample.SampleRow in
            // ComputeMultiplier.
            this.sample = sample;
            this.compoundRow = compoundRow;
            this.dependentTargetCompounds = new Compound[0];
            this.Initialize();
            this.TraceInfoMessage("Created");
        }
        public Compound(Sample sample, Int16 compoundId) : this()
        {
            // Must precede the row lookup, because the DataSet property reads
            // sample.Batch.DataSet.
            this.sample = sample;
            compoundRow = DataSet.GetCompoundRow(sample.SampleRow, compoundId);
            this.dependentTargetCompounds = new Compound[0];
            this.Initialize();
            this.TraceInfoMessage("Created");
        }

        protected override void Dispose(Boolean disposing)
        {
            // Releases only the ion and calibration objects built in Initialize; the linked ISTD
            // and dependent compounds are not disposed here.
            if (disposing)
            {
                if (quantIon != null)
                {
                    quantIon.Dispose();
                    quantIon = null;
                }
                if (qualifierIons != null)
                {
                    foreach (QualifierIon q in qualifierIons)
                    {
                        q.Dispose();
                    }
                    qualifierIons = null;
                }
                if (calibration != null)
                {
                    calibration.Dispose();
                    calibration = null;
                }
            }
            base.Dispose(disposing);
        }

        protected override String ErrorCategory
        {
            get { return CatError; }
        }
        protected override String WarningCategory
        {
            get { return CatWarning; }
        }
        protected override String InfoCategory
        {
            get { return CatInfo; }
        }
        public override BatchDataSet DataSet
        {
            // Resolved through the sample on each call, so it follows whatever data set the batch
            // currently holds.
            get { return sample.Batch.DataSet; }
        }
        public Int16 CompoundID
        {
            get { return compoundRow.CompoundID; }
        }
        public CompoundType CompoundType
        {
            get { return compoundType; }
        }
        public TargetCompoundRow CompoundRow
        {
            get { return compoundRow; }
        }
        public Sample Sample
        {
            get { return sample; }
        }
        public CompoundCalibration Calibration
        {
            get { return calibration; }
        }
        public Boolean IsISTD
        {
            get { return IsISTDCompoundRow(compoundRow); }
        }
        public Boolean HasTimeReference
        {
            // This property only applies to the compound, not to the ISTD
            get { return HasISTD() && !istdCompound.compoundRow.IsTimeReferenceFlagNull() && istdCompound.compoundRow.TimeReferenceFlag; }
        }
        public Boolean HasDependents
        {
            get { return dependentTargetCompounds.Length > 0; }
        }
        public List<Compound> Dependents
        {
            // Returns a new list each call, so changing it does not alter the dependent array.
            get { return new List<Compound>(dependentTargetCompounds); }
        }
        public QuantifierIon Quantifier
        {
            get { return quantIon; }
        }
        public QualifierIon[] Qualifiers
        {
            get { return qualifierIons; }
        }
        public Boolean IsManuallyIntegrated
        {
            // True if the quantifier or any qualifier is manually integrated. The loop does not
            // break, but once the flag is true the inner check stops it from being overwritten. It
            // needs the ions created by Initialize, so it cannot be used after Dispose has nulled
            // them.
            get
            {
                Boolean manuallyIntegrated = quantIon.ManuallyIntegrated;
                if (!manuallyIntegrated)
                {
                    foreach (QualifierIon q in qualifierIons)
                    {
                        if (!manuallyIntegrated)
                        {
                            manuallyIntegrated = q.ManuallyIntegrated;
                        }
                    }
                }
                return manuallyIntegrated;
            }
        }
        public Boolean IsAreaCorrectionEnabled
        {
            // Enabled only when both the correction m/z and the factor are set and the factor is
            // not zero; a factor of 0 turns correction off even with an m/z present.
            get { return
                !compoundRow.IsAreaCorrectionMZNull() &&
                !compoundRow.IsAreaCorrectionFactorNull() &&
                !(0 == compoundRow.AreaCorrectionFactor);
            }
        }
        public Boolean IsCompoundOrDependentsAreaCorrected
        {
            // Checks this compound first, then its ISTD, then, only when this is an ISTD, each
            // dependent target; it returns true at the first enabled one found.
            get
            {
                if (IsAreaCorrectionEnabled)
                {
                    return true;
                }

                if (HasISTD() && istdCompound.IsAreaCorrectionEnabled)
                {
                    return true;
                }

                if (IsISTD)
                {
                    foreach (Compound cmpd in dependentTargetCompounds)
                    {
                        if (cmpd.IsAreaCorrectionEnabled)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        public void Integrate(Boolean startFromScratch)
        {
            // Validates the batch method before any integration; any failure is cached as the
            // compound's message and rethrown wrapped in ApplicationCommandException with the
            // original as the inner exception.
            try
            {
                TraceInfoMessage("Compound integration requested");
                Sample.Batch.ValidateBatchMethod();
                TraceInfoMessage("Integrate");
                IntegrateImpl(startFromScratch);
            }
            catch(Exception e)
            {
                CacheErrorMessage(e.Message);
                TraceException("Compound integration failed", e);
                throw new ApplicationCommandException(Resources.Msg_CompoundIntegrationFailed, e);
            }
        }
        public void Calibrate(Int16[] calSampleIds, Double? levelConcentration, Boolean average)
        {
            TraceInfoMessage("Calibrate");
            try
            {
                // The starting hook runs before the calibration objects are created, so a script
                // sees the compound before any calibration setup.
                OnCompoundCalibrationStarting_(compoundRow, average);

                // Creates the calibration on demand and also gives the ISTD one if it lacks it, so
                // that UpdateCalibrationTable can use both.
                if (Calibration == null)
                {
                    // create calibration objects
                    calibration = new CompoundCalibration(this);
                    var istdCompound = this.GetISTD();
                    if (istdCompound != null && istdCompound.Calibration == null)
                    {
                        istdCompound.calibration = new CompoundCalibration(istdCompound);
                    }
                }

                // update calibration status
                Calibration.UpdateCalibrationTable(calSampleIds, levelConcentration, average);

                OnCompoundCalibrated_(compoundRow, average);

                TraceInfoMessage("Finished calibrating");
            }
            catch(ApplicationException e)
            {
                CacheErrorMessage(e.Message);
                TraceException("Compound calibration failed", e);
                throw new ApplicationCommandException(Resources.Msg_CompoundCalibrationFailed, e);
            }
            finally
            {
                // Runs on success and failure alike, so the row message and the batch calibration
                // timestamp are refreshed even when calibration throws.
                UpdateQuantitationMessage();
                this.Sample.Batch.BatchAttributes.CalibrationLastUpdatedTimeStamp = DateTime.Now;
            }
        }
        public void Quantitate()
        {
            // The order is validate the method, check readiness, quantitate the ISTD then the
            // compound with concentrations, then AcceptChanges to commit the new row values.
            try
            {
                TraceInfoMessage("Compound quantitation requested");
                Sample.Batch.ValidateBatchMethod();
                TraceInfoMessage("Quantitate");
                // Throws in Relative ISTD mode or when the calibration reference has no points, so
                // no engine work starts in either case.
                VerifyReadyForQuantitation();
                QuantitateReferenceAndCompound(true /* computeConcentration */);
                AcceptChanges();
            }
            catch(Exception e)
            {
                CacheErrorMessage(e.Message);
                TraceException("Compound quantitation failed", e);
                throw new ApplicationCommandException(Resources.Msg_CompoundQuantitationFailed, e);
            }
            finally
            {
                // The compound message is rebuilt first so the sample-level message can include
                // it, and the processing timestamp is set even on failure.
                UpdateQuantitationMessage();
                this.sample.UpdateQuantitationMessage();
                this.sample.SampleRow.DADateTime = DateTime.Now;
            }
        }

        public QualifierIon GetQualifier(Int16 qualifierId)
        {
            QualifierIon qualifier = null;
            // Linear search by QualifierID; the first match wins, and a missing ID raises an
            // ApplicationException that names the compound via TraceString.
            foreach (QualifierIon q in qualifierIons)
            {
                if (q.QualifierID == qualifierId)
                {
                    qualifier = q;
                    break;
                }
            }
            if (null == qualifier)
            {
                throw new ApplicationException(string.Format(CultureInfo.CurrentUICulture, "Cannot find qualifier Id = {0} in compound {1}", qualifierId, TraceString));
            }

            return qualifier;
        }
        public Compound GetISTD()
        {
            // Return null if there is no internal standard compound associated with this target compound or this is an ISTD compound
            return istdCompound;
        }
        public Boolean HasISTD()
        {
            // Reflects only the linked object, not the row's ISTD fields; the static HasISTD
            // overload checks the row instead.
            return null != istdCompound;
        }

        /*
         * Internal compound methods
         */
        internal void IntegrateImpl(Boolean startFromScratch)
        {
            // Integration-only pass: it calls the engine with computeConcentration false. With
            // startFromScratch, results of the compound and its ISTD are cleared first so both are
            // re-integrated. Failures are cached and rethrown as a new ApplicationException that
            // carries only the message.
            try
            {
                TraceInfoMessage("IntegrateImpl");
                OnCompoundIntegrationStarting_(compoundRow);
                if (startFromScratch)
                {
                    ClearResults();
                    if (HasISTD())
                    {
                        istdCompound.ClearResults();
                    }
                }
                QuantitateReferenceAndCompound(false /* computeConcentration */);
            }
            catch(Exception e)
            {
                CacheErrorMessage(e.Message);
                TraceException("IntegrateImpl failed", e);
                throw new ApplicationException(e.Message);
            }
            finally
            {
                UpdateQuantitationMessage();
                OnCompoundIntegrated_(compoundRow);
                if (startFromScratch)
                {
                    OnCompoundIntegrated();
                }
                HandleRelativeISTD_SemiQuant();
            }
        }

        internal void QuantitateReferenceAndCompound(Boolean computeConcentration)
        {
            // Clears the previous run's error text before the ISTD is processed, so messages
            // reflect only this run.
            ClearErrors();
            try
            {
                // The ISTD goes first because the compound's ISTD concentration and response ratio
                // are computed from the ISTD's results.
                if (istdCompound != null)
                {
                    TraceInfoMessage("Quantitate ISTD");
                    try
                    {
                        istdCompound.QuantitateImpl(computeConcentration);
                    }
                    catch (Exception)
                    {
                        // When the ISTD fails, the compound raises its own failure event and has
                        // its stored results wiped, so no result computed against a stale ISTD
                        // remains.
                        this.OnCompoundQuantitationFailed();
                        ClearResults(compoundRow);
                        throw;
                    }
                }
                TraceInfoMessage("Quantitate compound");
                QuantitateImpl(computeConcentration);
                // Runs only after both quantitations succeed, since it divides by the ISTD's
                // quantifier response.
                UpdateResponseRatio();
            }
            finally
            {
                // When concentrations were requested but no curve fit status reached the row, a
                // solved fit from the calibration is still written, so R2, formula and status are
                // recorded even if quantitation threw.
                if (computeConcentration && compoundRow.IsCurveFitStatusNull())
                {
                    // Error scenario, a cal curve may have been set, but values not yet updated---we still want to record this fit
                    var curveFit = Calibration.CalCurveFit;
                    if (curveFit != null && curveFit.IsSolved)
                    {
                        compoundRow.CurveFitR2 = curveFit.R2;
                        compoundRow.CurveFitFormula = curveFit.FitEquation;
                        compoundRow.CurveFitStatus = curveFit.Status.ToString();
                    }
                }
            }
        }
        internal void QuantitateImpl(Boolean computeConcentration)
        {
            // Skips compounds that are not dirty, so calling it again on a processed compound does
            // nothing; Invalidate or InvalidateThis must run first to force reprocessing.
            if (IsDirty())
            {
                try
                {
                    TraceInfoMessage("QuantitateImpl");
                    OnCompoundQuantitationStarting_(compoundRow);
                    ClearErrors();
                    // Refreshes the copied ISTD concentration before the engine runs, since the
                    // engine reads it from the compound row.
                    ApplyISTDMultiplier();
                    Sample.QuantitationEngine.Quantitate(this, computeConcentration);
                    // May set the compound back to dirty and cache an error; qualifier messages
                    // are then merged in, and peak attributes updated, before the state decision
                    // below.
                    CheckForQuantitationErrors();
                    CheckQualifierMessages();
                    UpdatePeakAttributes();
                    // State becomes Processed only when concentrations were computed and no error
                    // was cached; integration-only runs leave the state unchanged.
                    if (computeConcentration && null == quantErrorMsg)
                    {
                        State = ProcessingState.Processed;
                        TraceInfoMessage("QuantitateImpl successful");
                    }
                    OnCompoundQuantitated();
                }
                catch(ApplicationException e)
                {
                    // A peak-not-found error that the ignore rule accepts counts as success: the
                    // compound is marked processed when computing concentrations and the
                    // quantitated event fires.
                    if (IgnorePeakNotFoundException(e))
                    {
                        if (computeConcentration)
                        {
                            State = ProcessingState.Processed;
                            TraceInfoMessage("QuantitateImpl successful; ignored exception: " + e.Message);
                        }
                        OnCompoundQuantitated();
                    }
                    else
                    {
                        // Any other ApplicationException is recorded along with qualifier
                        // messages, reported through the failure event and hook, and rethrown
                        // unchanged.
                        CacheErrorMessage(e.Message);
                        CheckQualifierMessages();
                        TraceException("QuantitationImpl failed", e);
                        OnCompoundQuantitationFailed();
                        throw;
                    }
                }
                finally
                {
                    UpdateQuantitationMessage();
                }
            }
            else
            {
                TraceInfoMessage("Skipping analyzed compound");
            }
        }

        private void VerifyReadyForQuantitation()
        {
            // Relative ISTD mode is checked first, so in that mode a missing calibration is never
            // reported.
            if (this.Sample.Batch.BatchAttributes.RelativeISTD)
            {
                Trace.WriteLineIf(ts.TraceError, "True quantitation is incompatible with Relative ISTD mode", CatError);
                throw new ApplicationCommandException(Resources.Msg_NoRelativeISTDQuantitation);
            }
            else if (!IsReadyForQuantitation())
            {
                Trace.WriteLineIf(ts.TraceError, "Compound not ready for quantitation", CatError);
                throw new ApplicationCommandException(Resources.Msg_NotReadyForQuantitation);

            }
        }

        internal Boolean IsReadyForQuantitation()
        {
            // Readiness is judged on the batch's calibration reference compound for this one, not
            // on this instance's own calibration.
            Compound calReferenceCompound = Sample.Batch.GetCalibrationReferenceCompound(this);
            Boolean ready = calReferenceCompound.Calibration.HasCalibrationPoints();
            if (HasISTD())
            {
                // With an ISTD, the reference compound's ISTD must also have calibration points;
                // both must hold for the result to be true.
                ready &= calReferenceCompound.istdCompound.Calibration.HasCalibrationPoints();
            }

            return ready;
        }

        private void CheckForQuantitationErrors()
        {
            string errorMsg = null;
            // A missing primary peak takes precedence; curve fit status is only checked when a
            // primary peak exists, and never for ISTDs.
            if (compoundRow.IsPrimaryHitPeakIDNull())
            {
                errorMsg = Resources.Msg_NoPrimaryPeakFound;
            }
            else if (!IsISTD && !CompoundRow.IsCurveFitStatusNull() &&
                CompoundRow.CurveFitStatus != CurveFitStatus.Fit.ToString())
            {
                errorMsg = GetCurveFitErrorMessage(CompoundRow.CurveFitStatus);
            }
            if (errorMsg != null)
            {
                // Marks only this compound dirty so the next QuantitateImpl reprocesses it, then
                // records and traces the message.
                InvalidateThis();
                CacheErrorMessage(errorMsg);
                TraceInfoMessage(errorMsg);
            }
        }
        private string GetCurveFitErrorMessage(string curveFitStatusString)
        {
            // An unparseable status string becomes Unknown. Fit, and any value without a case
            // below, yields null, so the caller treats it as no error.
            var curveFitStatus = CurveFitStatus.Fit;
            try
            {
                curveFitStatus = (CurveFitStatus)(Enum.Parse(typeof(CurveFitStatus), curveFitStatusString));
            }
            catch (Exception)
            {
               TraceWarningMessage("Invalid CurveFitStatus = " + curveFitStatusString);
               curveFitStatus = CurveFitStatus.Unknown;
            }
              
            string msg = null;
            switch (curveFitStatus)
            {
                case CurveFitStatus.NoGoodCurveFit:
                    // some fit equation couldn't even be computed
                    msg = Resources.Msg_CurveFitNotConverged;
                    break;
                case CurveFitStatus.NotEnoughDataPoints:
                    // curve fit could not be computed due to insufficient calibration levels
                    msg = Resources.Msg_NotEnoughDataPoints;
                    break;
                case CurveFitStatus.Outlier:
                    // curve fit could be computed, but compound concentration is outside the curves legal range
                    if (HasISTD())
                    {
                        msg = Resources.Msg_RelativeResponseOutOfRange;
                    }
                    else
                    {
                        msg = Resources.Msg_ResponseOutOfRange;
                    }
                    break;
                case CurveFitStatus.Unknown:
                    // unknown curve fit error
                    msg = Resources.Msg_UnknownCurveFitError;
                    break;
            }
            return msg;
        }
        private void CacheErrorMessage(String msg)
        {
            // Keeps only the first message of a run and skips it entirely when the ignore rule
            // applies. The text is prefixed with the compound name, so a compound named C1 with
            // the message No peak stores "C1: No peak".
            if (null == quantErrorMsg)
            {
                if (!IgnoreQuantitationErrors())
                    quantErrorMsg = this.FormatCompoundMessage(msg);
            }
        }

        private Boolean IgnoreQuantitationErrors()
        {
            return IgnoreQuantitationErrors_(this.CompoundRow, this.IsManuallyIntegrated);
        }
        internal Boolean IgnorePeakNotFoundException(ApplicationException e)
        {
            return IgnorePeakNotFoundException_(this.CompoundRow, e, this.IsManuallyIntegrated);
        }
        internal String GetQuantErrorMessage()
        {
            return quantErrorMsg;
        }
        private void ClearErrors()
        {
            quantErrorMsg = null;
            // Both the cached text and the row column are cleared, the row write under the data
            // set lock.
            lock (DataSet.LockObject)
            {
                CompoundRow.QuantitationMessage = null;
            }
        }
        private void CheckQualifierMessages()
        {
            StringBuilder sb = null;
            string fmt = null;
            string msg;
            // Every qualifier's UpdateQuantitationMessage is called, even those that return null,
            // so each qualifier updates its own message.
            foreach (QualifierIon qi in qualifierIons)
            {
                msg = qi.UpdateQuantitationMessage();
                if (msg != null)
                {
                    // The builder is created at the first qualifier message; any earlier compound
                    // error is placed on its first line, and the mass number format is fetched
                    // once.
                    if (null == sb)
                    {
                        sb = new StringBuilder(1024);
                        if (null != quantErrorMsg)
                        {
                            sb.AppendLine(quantErrorMsg);
                        }
                        fmt = DataSet.NumberFormat.GetFormat(NumericColumnCategory.Mass);
                    }
                    // One line per failing qualifier, naming its m/z in the data set's mass format
                    // and prefixed with the compound name.
                    sb.AppendLine(FormatCompoundMessage(
                        String.Format(CultureInfo.CurrentUICulture, Resources.Msg_QualifierIntegrationError, qi.TargetQualifierRow.MZ.ToString(fmt, CultureInfo.CurrentUICulture), msg)));
                }
            }

            if (sb != null)
            {
                // remove any trailing whitespaces/line-breaks
                quantErrorMsg = sb.ToString().TrimEnd();
            }
        }
        private string FormatCompoundMessage(string msg)
        {
            return compoundRow.CompoundName + ": " + msg;
        }
        private void UpdateQuantitationMessage()
        {
            // The row message is this compound's text followed on a new line by the ISTD's, or the
            // ISTD's alone, or this compound's own, which may be null.
            lock (DataSet.LockObject)
            {
                if (this.HasISTD() && null != istdCompound.quantErrorMsg)
                {
                    if (quantErrorMsg != null)
                        CompoundRow.QuantitationMessage = quantErrorMsg + Environment.NewLine + this.istdCompound.quantErrorMsg;
                    else
                        CompoundRow.QuantitationMessage = this.istdCompound.quantErrorMsg;
                }
                else
                    CompoundRow.QuantitationMessage = quantErrorMsg;
            }
        }

        // Return true if ready to compute a calibration curvefit (compound OR istd)
        internal Boolean ReadyForCalCurveFit()
        {
           
            // An ISTD is ready unless it is manually integrated or any dependent target is not
            // ready. The cmpd != this check skips a self-reference so the recursion cannot loop on
            // itself.
            if (IsISTD)
            {
                // Special case for ISTD
                // Allowed to do a curve-fit from ISTD alone if it is the only ISTD
                // and there are no compounds (ISTD may have been copied from another row)
                // and no manual integrations
                if (IsManuallyIntegrated)
                {
                    return false;
                }
                foreach (Compound cmpd in dependentTargetCompounds)
                {
                    if ((cmpd != this) && (!cmpd.ReadyForCalCurveFit()))
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                Boolean result = false;
                var curveFit = Calibration.CalCurveFit;
                // A target needs a solved fit, no manual integration and a non-zero response on
                // every ion. If it has an ISTD, the ISTD also needs non-zero responses and
                // matching calibration levels.
                if (curveFit != null && curveFit.IsSolved && !IsManuallyIntegrated)
                {
                    // Compound has solved cal fit and has not been manually integrated
                    if (GotResponsesForAllIons(this))
                    {
                        // Compound has responses on quant/qual ions
                        result = true;
                        if (HasISTD())
                        {
                            if (!GotResponsesForAllIons(istdCompound))
                            {
                                // But the ISTD does not have full set of ion responses, so ready flag is set to false
                                result = false; 
                            }
                            else
                            {
                                // Compound and ISTD both have full set of ion responses
                                // In addition, all relevant calibration levels must be of the same type as the compound
                                // For instance, if the compound has "calibration level = standard addition" at level1,  
                                // then the istd must also have "calibration level = standard addition" at level1
                                var compoundRow = calibration.CalReferenceCompound.CompoundRow;
                                var istdRow = calibration.CalReferenceCompound.GetISTD().CompoundRow;
                                var compoundLevels = compoundRow.GetCalibrationRows();
                                var istdLevels = istdRow.GetCalibrationRows();
                                // Zero levels, or a different level count on the ISTD, means not
                                // ready.
                                if (compoundLevels.Length == 0 || (compoundLevels.Length != istdLevels.Length))
                                {
                                    result = false;
                                }
                                else
                                {
                                    var unknownType = CalibrationType.Unknown.ToString();
                                    // Levels are paired by array position. A compound level of
                                    // type Unknown matches any ISTD type. For example, compound
                                    // types [StandardAddition, Calibration] against ISTD types
                                    // [StandardAddition, StandardAddition] fail at index 1.
                                    for (int i = 0; i < compoundLevels.Length; i++)
                                    {
                                        var calLevelType = compoundLevels[i].CalibrationType;
                                        if ((calLevelType != istdLevels[i].CalibrationType) && (calLevelType != unknownType))
                                        {
                                            result = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return result;
            }
        }
        internal static bool GotResponsesForAllIons(Compound compound)
        {
            // Uses exact comparison with 0.0. A compound with no qualifier ions needs only a
            // non-zero quantifier response.
            Boolean result = (compound.quantIon.Response != 0.0);
            if (result)
            {
                foreach (QualifierIon qi in compound.qualifierIons)
                {
                    if (qi.Response == 0.0)
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        internal void HandleRelativeISTD_SemiQuant()
        {
            // Runs only for a compound with a linked ISTD in Relative ISTD mode, and only when a
            // quantifier peak exists and the ISTD response is non-zero.
            if (HasISTD() && this.Sample.Batch.BatchAttributes.RelativeISTD)
            {
                // In Relative ISTD Semi-quant mode, compute approx compound concentration and store this value in the FinalConcentration field
                // This will provide an easy way for calibration scripts and module to present a best available value for the target

                var row = compoundRow.BatchRowParent;
                PeakRow quantPeakRow = Quantifier.PeakRow;
                if (null != quantPeakRow && istdCompound.Quantifier.Response != 0)
                {
                    var istdResponse = istdCompound.Quantifier.Response;
                    // Concentration = (target response / ISTD response) × corrected ISTD
                    // concentration × multiplier, with the multiplier defaulting to 1. For
                    // example, 2000 / 1000 × 5 × 1 gives 10.
                    var relativeRatio = quantPeakRow.TargetResponse / istdResponse;
                    var istdConcentration = CompoundCalibration.GetCorrectedISTDConcentration(this, istdCompound.CompoundRow.ISTDConcentration);
                    var multiplier = (compoundRow.IsRelativeISTDMultiplierNull()) ? 1.0 : compoundRow.RelativeISTDMultiplier;
                    quantPeakRow.CalculatedConcentration = relativeRatio * istdConcentration * multiplier;

                    // Final concentration is derived from the new calculated value, then the
                    // quantitated event and hook fire so listeners see it.
                    Quantifier.UpdateFinalConcentration(quantPeakRow);
                    OnCompoundQuantitated();
                }
            }
        }

        internal void Invalidate()
        {
            // mark compound and its istd as dirty
            State = ProcessingState.Dirty;
            if (istdCompound != null)
            {
                istdCompound.State = ProcessingState.Dirty;
            }
        }
        private void InvalidateThis()
        {
            State = ProcessingState.Dirty;
        }
        internal void InvalidateCalibration()
        {
            // The calibration is invalidated first, then the compound and its ISTD, so the next
            // run recomputes the curve.
            calibration.Invalidate();
            Invalidate();
        }
        internal void QuantitateCompoundAndDependents(Boolean restoreCachedResultOnError)
        {
            TraceInfoMessage("Quantitating compound and dependents:");
            // Readiness is decided before invalidation and applied to every compound processed
            // below, including dependents.
            Boolean computeConcentration = IsReadyForQuantitation();
            Invalidate();
            try
            {
                // Large-change notifications are paired: the End call in the finally block always
                // follows this Start.
                BatchAnalysisContext.NotifyLargeDataSetChangeStart();

                if (null != istdCompound)
                {
                    // Committing pending changes first lets a later RejectChanges undo only the
                    // results of this run.
                    AcceptChanges();
                    istdCompound.QuantitateImpl(computeConcentration);
                    QuantitateImpl(computeConcentration);
                    AcceptChanges();
                }
                else if (this.IsISTD)
                {
                    QuantitateImpl(computeConcentration);
                    AcceptChanges();
                    // Each dependent is reprocessed against the new ISTD results. A dependent's
                    // failure is swallowed here, after an optional rollback, so the remaining
                    // dependents still run.
                    foreach (Compound compound in this.dependentTargetCompounds)
                    {
                        // recompute concentration with the new ISTD value
                        compound.InvalidateThis();
                        try
                        {
                            compound.QuantitateImpl(computeConcentration);
                            AcceptChanges();
                        }
                        catch (Exception)
                        {
                            if (restoreCachedResultOnError)
                            {
                                RejectChanges();
                            }
                        }
                    }
                }
                else
                {
                    QuantitateImpl(computeConcentration);
                    AcceptChanges();
                }
            }
            catch (Exception)
            {
                // A failure outside the dependent loop is optionally rolled back and always
                // rethrown.
                if (restoreCachedResultOnError)
                {
                    RejectChanges();
                }
                throw;
            }
            finally
            {
                BatchAnalysisContext.NotifyLargeDataSetChangeEnd();
                TraceInfoMessage("Finished quantitating compound and dependents");
            }
        }
        internal void IntegrateCompoundAndDependents(Boolean restoreCachedResultOnError)
        {
            // Unlike QuantitateCompoundAndDependents, errors from dependents are not caught
            // individually; the first failure stops the loop and propagates.
            TraceInfoMessage("Integrating compound and dependents:");
            Invalidate();
            try
            {
                BatchAnalysisContext.NotifyLargeDataSetChangeStart();

                if (null != istdCompound)
                {
                    // Commits earlier edits so that a rollback on error only reverts this
                    // integration.
                    AcceptChanges();
                    istdCompound.IntegrateImpl(true);
                    IntegrateImpl(true);
                }
                else if (IsISTD)
                {
                    IntegrateImpl(true);
                    AcceptChanges();
                    foreach (Compound compound in dependentTargetCompounds)
                    {
                        compound.InvalidateThis();
                        compound.IntegrateImpl(true);
                    }
                }
                else
                {
                    IntegrateImpl(true);
                }
            }
            catch (Exception)
            {
                if (restoreCachedResultOnError)
                {
                    RejectChanges();
                }
                throw;
            }
            finally
            {
                // release cached data tables
                AcceptChanges();
                BatchAnalysisContext.NotifyLargeDataSetChangeEnd();
                TraceInfoMessage("Finished integrating compound and dependents");
            }
        }
        internal void ClearCalibration(String[] levelNames, String[] levelTypes)
        {
            // Results are cleared before the calibration levels are changed, so no concentration
            // remains computed from the old levels.
            this.ClearResults();
            Calibration.ClearCalibration(levelNames, levelTypes);
        }
        internal void RemoveCalibration(String[] levelNames, String[] levelTypes)
        {
            // The ISTD's levels are removed first, through its own RemoveCalibration, so compound
            // and ISTD keep matching levels.
            if (HasISTD())
            {
                GetISTD().RemoveCalibration(levelNames, levelTypes);
            }
            this.ClearResults();
            Calibration.RemoveCalibration(levelNames, levelTypes);
        }
        internal void ClearResults()
        {
            // Resets errors, marks this compound and its ISTD dirty and invalidates the
            // calibration before clearing ion and row results, so the next run recomputes
            // everything.
            TraceInfoMessage("Clearing results");
            ClearErrors();
            Invalidate();
            calibration.Invalidate();
            foreach (QualifierIon qi in Qualifiers)
            {
                qi.ClearResults();
            }
            Quantifier.ClearResults();
            ClearResults(this.compoundRow);
            TraceInfoMessage("Finished clearing results");
        }

        // Shared between Compound and Batch
        internal static void ClearResults(TargetCompoundRow compoundRow)
        {
            // Locks the data set of BatchAnalysisContext.CurrentBatch, not one reached through the
            // row, and both clearing steps run under that lock.
            lock (BatchAnalysisContext.CurrentBatch.DataSet.LockObject)
            {
                ClearQuantitationResults(compoundRow);
                BatchDataSet.ClearResultsInCompoundRow(compoundRow);
            }
        }
        internal static void ClearQuantitationResults(TargetCompoundRow compoundRow)
        {
            // Peak qualifier rows are removed before their parent peak row, so child rows are gone
            // before the parent.
            PeakRow[] peakRows = compoundRow.GetPeakRowsByFK_TargetCompound_Peak();
            foreach (PeakRow peakRow in peakRows)
            {
                PeakQualifierRow[] peakQualifierRows = peakRow.GetPeakQualifierRows();
                foreach (PeakQualifierRow peakQualifierRow in peakQualifierRows)
                {
                    peakQualifierRow.Table.Rows.Remove(peakQualifierRow);
                }

                peakRow.Table.Rows.Remove(peakRow);
            }

            // The R2 column is set to DBNull through the indexer; PrimaryHitPeakID is cleared
            // under its own lock object.
            compoundRow["CurveFitR2"] = System.DBNull.Value;
            compoundRow.OutlierMinimumCurveFitR2 = null;
            compoundRow.OutlierResponseCheckBelowLimit = null;
            compoundRow.CurveFitStatus = null;
            compoundRow.CurveFitFormula = null;
            lock(compoundRow.PrimaryHitPeakIDLockObj)
            {
                compoundRow["PrimaryHitPeakID"] = System.DBNull.Value;
            }
        }
        internal static void ClearCurveFitResults(TargetCompoundRow compoundRow)
        {
            // Keeps the peak rows and only blanks their concentrations and the fit columns; unlike
            // ClearQuantitationResults it leaves OutlierResponseCheckBelowLimit and
            // PrimaryHitPeakID in place.
            PeakRow[] peakRows = compoundRow.GetPeakRowsByFK_TargetCompound_Peak();
            foreach (PeakRow peakRow in peakRows)
            {
                peakRow["CalculatedConcentration"] = System.DBNull.Value;
                peakRow["FinalConcentration"] = System.DBNull.Value;
            }

            compoundRow["CurveFitR2"] = System.DBNull.Value;
            compoundRow.OutlierMinimumCurveFitR2 = null;
            compoundRow.CurveFitStatus = null;
            compoundRow.CurveFitFormula = null;
        }

        public event CompoundQuantitationEventHandler CompoundIntegrated
        {
            // Lock-free add: it combines with the current delegate and swaps it in with
            // CompareExchange, retrying when another thread changed the field between the read and
            // the swap.
            add
            {
                CompoundQuantitationEventHandler initialValue;
                CompoundQuantitationEventHandler comparandValue;
                do
                {
                    initialValue = compoundIntegrated;
                    var newValue = (CompoundQuantitationEventHandler)Delegate.Combine(initialValue, value);
                    comparandValue = Interlocked.CompareExchange(ref compoundIntegrated, newValue, initialValue);
                } while (initialValue != comparandValue);
            }
            // Same compare-and-swap retry loop as add, using Delegate.Remove.
            remove
            {
                CompoundQuantitationEventHandler initialValue;
                CompoundQuantitationEventHandler comparandValue;
                do
                {
                    initialValue = compoundIntegrated;
                    var newValue = (CompoundQuantitationEventHandler)Delegate.Remove(initialValue, value);
                    comparandValue = Interlocked.CompareExchange(ref compoundIntegrated, newValue, initialValue);
                } while (initialValue != comparandValue);
            }
        }

        public event CompoundQuantitationEventHandler CompoundQuantitated
        {
            add
            {
                CompoundQuantitationEventHandler initialValue;
                CompoundQuantitationEventHandler comparandValue;
                do
                {
                    initialValue = compoundQuantitated;
                    var newValue = (CompoundQuantitationEventHandler)Delegate.Combine(initialValue, value);
                    comparandValue = Interlocked.CompareExchange(ref compoundQuantitated, newValue, initialValue);
                } while (initialValue != comparandValue);
            }
            remove
            {
                CompoundQuantitationEventHandler initialValue;
                CompoundQuantitationEventHandler comparandValue;
                do
                {
                    initialValue = compoundQuantitated;
                    var newValue = (CompoundQuantitationEventHandler)Delegate.Remove(initialValue, value);
                    comparandValue = Interlocked.CompareExchange(ref compoundQuantitated, newValue, initialValue);
                } while (initialValue != comparandValue);
            }
        }

        public event CompoundQuantitationEventHandler CompoundQuantitationFailed
        {
            add
            {
                CompoundQuantitationEventHandler initialValue;
                CompoundQuantitationEventHandler comparandValue;
                do
                {
                    initialValue = compoundQuantitationFailed;
                    var newValue = (CompoundQuantitationEventHandler)Delegate.Combine(initialValue, value);
                    comparandValue = Interlocked.CompareExchange(ref compoundQuantitationFailed, newValue, initialValue);
                } while (initialValue != comparandValue);
            }
            remove
            {
                CompoundQuantitationEventHandler initialValue;
                CompoundQuantitationEventHandler comparandValue;
                do
                {
                    initialValue = compoundQuantitationFailed;
                    var newValue = (CompoundQuantitationEventHandler)Delegate.Remove(initialValue, value);
                    comparandValue = Interlocked.CompareExchange(ref compoundQuantitationFailed, newValue, initialValue);
                } while (initialValue != comparandValue);
            }
        }

        public event CompoundQuantitationEventHandler QuantitationChanged
        {
            add
            {
                CompoundQuantitationEventHandler initialValue;
                CompoundQuantitationEventHandler comparandValue;
                do
                {
                    initialValue = quantitationChanged;
                    var newValue = (CompoundQuantitationEventHandler)Delegate.Combine(initialValue, value);
                    comparandValue = Interlocked.CompareExchange(ref quantitationChanged, newValue, initialValue);
                } while (initialValue != comparandValue);
            }
            remove
            {
                CompoundQuantitationEventHandler initialValue;
                CompoundQuantitationEventHandler comparandValue;
                do
                {
                    initialValue = quantitationChanged;
                    var newValue = (CompoundQuantitationEventHandler)Delegate.Remove(initialValue, value);
                    comparandValue = Interlocked.CompareExchange(ref quantitationChanged, newValue, initialValue);
                } while (initialValue != comparandValue);
            }
        }

        protected void OnQuantitationChanged()
        {
            // Raised by the manual-integration handlers after their work, whether it succeeded or
            // not.
            if (quantitationChanged != null)
            {
                quantitationChanged(this, EventArgs.Empty);
            }
        }
        protected void OnCompoundQuantitationFailed()
        {
            // The event goes to subscribers first, then to the scripting failure hook.
            if (compoundQuantitationFailed != null)
            {
                compoundQuantitationFailed(this, EventArgs.Empty);
            }
            OnCompoundQuantitationFailed_(compoundRow);
        }
        protected void OnCompoundQuantitated()
        {
            if (compoundQuantitated != null)
            {
                compoundQuantitated(this, EventArgs.Empty);
            }
            OnCompoundQuantitated_(compoundRow);
        }
        protected void OnCompoundIntegrated()
        {
            // Unlike the quantitated and failed helpers, this calls no scripting hook;
            // IntegrateImpl calls the integrated hook itself.
            if (compoundIntegrated != null)
            {
                compoundIntegrated(this, EventArgs.Empty);
            }
        }

        // a 'compound' row has an internal std if the ISTDFlag is false and the istd compound id field is not null
        // If ISTDFlag is true, then the row represents an ISTD
        internal static Boolean HasISTD(TargetCompoundRow compoundRow)
        {
            // Row-level test: an ISTD compound ID must be present and ISTDFlag must be present and
            // false, so a row with a null flag counts as neither target-with-ISTD nor ISTD.
            return !compoundRow.IsISTDCompoundIDNull()
                && !compoundRow.IsISTDFlagNull() && !compoundRow.ISTDFlag;
        }
        internal static Boolean IsISTDCompoundRow(TargetCompoundRow compoundRow)
        {
            return !compoundRow.IsISTDFlagNull() && compoundRow.ISTDFlag;
        }

        internal void SetISTD(Compound istdCompound)
        {
            // The first ISTD set is kept; later calls still refresh the restored message and the
            // ISTD concentration.
            if (null == this.istdCompound)
                this.istdCompound = istdCompound;

            // Requires the ISTD link, which is why trimming the message restored from the row
            // waits until here rather than Initialize.
            InitQuantErrorMessage();

            ApplyISTDMultiplier();
        }
        private void Initialize()
        {
            // Enum.Parse throws if the row's CompoundType string is not a CompoundType name.
            this.compoundType = (CompoundType)Enum.Parse(typeof(CompoundType), compoundRow.CompoundType);
            // Restores any message saved in the row; it may be the composite text that
            // UpdateQuantitationMessage wrote.
            this.quantErrorMsg = compoundRow.IsQuantitationMessageNull() ? null : compoundRow.QuantitationMessage;
            this.quantIon = new QuantifierIon(this);
            this.quantIon.ManualIntegrationChanged += new ManualIntegrationEventHandler(QuantifierManualIntegrationChangedEventHandler);
            this.quantIon.ManualIntegrationCleared += new ManualIntegrationEventHandler(QuantifierManualIntegrationClearedEventHandler);
            // It is possible for the genuine ISTDs not to have qualifier ions
            var qualifierRows = compoundRow.GetTargetQualifierRows();
            // The array is sized to the row count and may be empty, since the comment above allows
            // ISTDs without qualifiers.
            this.qualifierIons = new QualifierIon[qualifierRows.Length];
            Int16 index = 0;
            QualifierIon qualifier;
            foreach(TargetQualifierRow qualifierRow in qualifierRows)
            {
                qualifier = new QualifierIon(this, qualifierRow);
                this.qualifierIons[index++] = qualifier;
                // Each ion's manual-integration events are wired to this compound so it
                // reprocesses itself and its dependents when a peak is edited.
                qualifier.ManualIntegrationChanged += new ManualIntegrationEventHandler(QualifierManualIntegrationChangedEventHandler);
                qualifier.ManualIntegrationCleared += new ManualIntegrationEventHandler(QualifierManualIntegrationClearedEventHandler);
            }
            calibration = new CompoundCalibration(this);
            this.ComputeMultiplier();
        }

        internal void ReassignCalibration()
        {
            // Replaces the calibration object with a fresh one built for this compound.
            calibration = new CompoundCalibration(this);
        }

        private void InitQuantErrorMessage()
        {
            if (null != quantErrorMsg)
            {
                // A saved message may hold this compound's text plus the ISTD's on further lines;
                // only the first line is kept.
                if (quantErrorMsg.Contains(Environment.NewLine))
                {
                    quantErrorMsg = quantErrorMsg.Remove(quantErrorMsg.IndexOf(Environment.NewLine)).TrimEnd();
                }
                // If the ISTD's own message starts with that line, the line came from the ISTD
                // alone and is dropped. For example, a saved "X" with ISTD message "X" becomes
                // null.
                if ((istdCompound != null) && (istdCompound.quantErrorMsg != null) && istdCompound.quantErrorMsg.StartsWith(quantErrorMsg))
                {
                    quantErrorMsg = null;
                }
            }
        }

        internal void InitDependentList()
        {
            // Only ISTDs collect dependents: targets in the same batch and sample whose row is not
            // an ISTD and points at this compound's ID.
            if (this.IsISTD)
            {
                List<Compound> deps = new List<Compound>();
                TargetCompoundRow[] targetCompoundRows = (TargetCompoundRow[]) DataSet.TargetCompound.Select("BatchID=" + CompoundRow.BatchID + " AND SampleID=" + CompoundRow.SampleID + " AND ISTDFlag=FALSE AND ISTDCompoundID=" + this.CompoundID);
                foreach (TargetCompoundRow cr in targetCompoundRows)
                {
                    // Resolved through the sample so the list holds the sample's own Compound
                    // instances.
                    deps.Add(this.Sample.GetCompound(cr.CompoundID));
                }
                this.dependentTargetCompounds = deps.ToArray();
            }
        }
        internal void ComputeAndApplyMultiplier()
        {
            // The multiplier is recomputed first, then the primary peak's final concentration is
            // updated with it, then the ISTD concentration is refreshed.
            ComputeMultiplier();
            PeakRow primaryPeakRow = DataSet.FindPrimaryPeak(compoundRow);
            if (primaryPeakRow != null)
            {
                Quantifier.UpdateFinalConcentration(primaryPeakRow);
            }
            ApplyISTDMultiplier();
        }
        internal void ComputeMultiplier()
        {
            // Multiplier = dilution × total sample amount / sample amount, each factor applying
            // only when its columns are set. For example, dilution 2, total 10, amount 5 gives 4.
            // A sample amount of 0 yields Infinity, or NaN with a total of 0, under double
            // division.
            Double mult = 1.0;
            BatchRow bRow = Sample.SampleRow;
            if (!bRow.IsDilutionNull())
            {
                mult = bRow.Dilution;
            }
            if (!bRow.IsSampleAmountNull() && !bRow.IsTotalSampleAmountNull())
            {
                mult *= bRow.TotalSampleAmount / bRow.SampleAmount;
            }
            compoundRow.Multiplier = mult;
        }

        internal void ApplyISTDMultiplier()
        {
            // Clearing first leaves a target without an ISTD with a null ISTD concentration; ISTD
            // rows keep their own value.
            if (!IsISTD)
                compoundRow["ISTDConcentration"] = DBNull.Value;

            if (HasISTD())
            {
                // Reads the ISTD row's concentration and stores the version corrected by
                // CompoundCalibration for this compound.
                var istdConcentration = GetISTD().compoundRow.ISTDConcentration;
                compoundRow.ISTDConcentration = CompoundCalibration.GetCorrectedISTDConcentration(this, istdConcentration);
            }
        }

        protected override String GetTraceString()
        {
            StringBuilder sb = new StringBuilder(200);
            // The prefix tells ISTDs from targets in trace output; a missing name prints the
            // Unknown text.
            if (IsISTD)
            {
                sb.Append(": ISTDCompound[ batchId = ");
            }
            else
            {
                sb.Append(": Compound[ batchId = ");
            }
            sb.Append(compoundRow.BatchID);
            sb.Append(", sampleId = ");
            sb.Append(compoundRow.SampleID);
            sb.Append(", compoundId = ");
            sb.Append(CompoundID);
            sb.Append(", compoundType = ");
            sb.Append(CompoundType.ToString());
            sb.Append(", compoundName = ");
            sb.Append(compoundRow.IsCompoundNameNull() ? Unknown : compoundRow.CompoundName);
            sb.Append(" ]");
            return sb.ToString();
        }
        internal void UpdatePeakAttributes()
        {
            // The quantifier is updated first, then each qualifier in array order.
            Quantifier.UpdatePeakAttributes(); 
            foreach (QualifierIon qualifier in Qualifiers)
            {
                qualifier.UpdatePeakAttributes();
            }
        }
        private void UpdateResponseRatio()
        {
            if (null != istdCompound)
            {
                PeakRow peakRow = quantIon.PeakRow;
                // Needs peaks on both the compound's and the ISTD's quantifier; with a zero ISTD
                // response the peak row is left unchanged.
                if (null != peakRow && null != istdCompound.quantIon.PeakRow)
                {
                    Double istdResponse = istdCompound.quantIon.Response;
                    Double response = quantIon.Response;
                    if (istdResponse != 0)
                    {
                        // For example, a response of 3000 against an ISTD response of 1500 gives a
                        // ratio of 2.
                        Double responseRatio = response / istdResponse;
                        peakRow.ResponseRatio = responseRatio;
                        // Isotopic dilution is applied only when both the Rx and Ry columns are
                        // set; otherwise the plain ratio is copied to ISTDResponseRatio.
                        if (!this.CompoundRow.IsRxUnlabeledIsotopicDilutionNull() && !CompoundRow.IsRyLabeledIsotopicDilutionNull())
                        {
                            peakRow.ISTDResponseRatio = CalibrationCurveFit.ApplyIsotopicDilution(responseRatio, this.CompoundRow);
                        }
                        // Always set ISTDResponseRatio, even when ds file version does not have isotopic dilution params
                        else
                        {
                            peakRow.ISTDResponseRatio = responseRatio;
                        }
                    }

                }
            }
        }

        internal void UpdateBlankResponseOffset()
        {
            // for each blank that has peaks for both the cmpd and istd, compute the response for each blank and average it
            // the blank response is used as an adjustment in the cal curvefit

            // only run this if curve fit origin is BlankResponse
            if ((IsISTD || CurveFitOrigin.BlankResponse.ToString() != this.compoundRow.CurveFitOrigin))
            {
                return;
            }
             
            Batch batch = this.Sample.Batch;
            List<Sample> blanks = batch.GetSamples(SampleType.Blank);
            Double aggSum = 0;
            int aggCount = 0;
            // Averages over blank samples with a primary peak response for this compound ID. With
            // an ISTD, the ratio to the ISTD's response is used, and blanks whose ISTD has no peak
            // or a zero response are skipped.
            foreach (Sample sample in blanks)
            {
                Compound cmpd = sample.FindCompound(this.CompoundID);
                if ((cmpd != null) && (!cmpd.IsISTD))
                {
                    PeakRow cmpdPeakRow = batch.DataSet.FindPrimaryPeak(cmpd.CompoundRow);
                    if ((cmpdPeakRow != null) && !cmpdPeakRow.IsTargetResponseNull())
                    { 
                        Double cmpdResponse = cmpdPeakRow.TargetResponse;
                        if (cmpd.HasISTD())
                        {
                            PeakRow istdPeakRow = batch.DataSet.FindPrimaryPeak(cmpd.istdCompound.CompoundRow);
                            if (istdPeakRow != null && !istdPeakRow.IsTargetResponseNull() && istdPeakRow.TargetResponse != 0)
                            { 
                                cmpdResponse = cmpdResponse / istdPeakRow.TargetResponse;
                                aggSum += cmpdResponse;
                                aggCount++;
                            }
                        }
                        else
                        {
                            aggSum += cmpdResponse;
                            aggCount++;
                        }

                    }
                }
            }

            // With no usable blanks the offset is 0. For example, ratios 0.2 and 0.4 give 0.3.
            Double avgBlankResp = (aggCount > 0) ? (aggSum / aggCount) : 0.0;

            // store this against the target compound row for each sample of this compound
            foreach (Sample sample in batch.GetSamples())
            {
                    Compound cmpd = sample.FindCompound(this.CompoundID);
                    if ((cmpd != null) && (!cmpd.IsISTD)) 
                    {
                        cmpd.CompoundRow.BlankResponseOffset = avgBlankResp; 
                    }
            }  
        }

        private void QuantifierManualIntegrationChangedEventHandler(object sender, EventArgs args)
        {
            // A changed manual quantifier peak re-integrates in Relative ISTD mode, since true
            // quantitation is refused there, and otherwise re-quantitates; failures are rolled
            // back.
            var quantifier = sender as QuantifierIon;
            if (quantifier != null)
            {
                try
                {
                    if (this.Sample.Batch.BatchAttributes.RelativeISTD)
                    {
                        IntegrateCompoundAndDependents(true /* restoreCachedResultOnError */);
                    }
                    else
                    {
                        QuantitateCompoundAndDependents(true /* restoreCachedResultOnError */);
                    }
                }
                finally
                {
                    // Listeners are told in every case; an exception still propagates to the ion
                    // that raised the event.
                    OnQuantitationChanged();
                }
            }
        }
        private void QualifierManualIntegrationChangedEventHandler(object sender, EventArgs args)
        {
            // Same reprocessing as the quantifier handler, triggered by a qualifier's manual
            // integration change, with rollback on failure.
            var qualifier = sender as QualifierIon;
            if (qualifier != null)
            {
                try
                {
                    if (this.Sample.Batch.BatchAttributes.RelativeISTD)
                    {
                        IntegrateCompoundAndDependents(true /* restoreCachedResultOnError */);
                    }
                    else
                    {
                        QuantitateCompoundAndDependents(true /* restoreCachedResultOnError */);
                    }
                }
                finally
                {
                    OnQuantitationChanged();
                }
            }
        }

        private void QuantifierManualIntegrationClearedEventHandler(object sender, EventArgs args)
        {
            // After a manual integration is cleared, processing runs without rollback, so a
            // failure keeps whatever results it produced.
            var quantifier = sender as QuantifierIon;
            if (quantifier != null)
            {
                try
                {
                    if (this.Sample.Batch.BatchAttributes.RelativeISTD)
                    {
                        IntegrateCompoundAndDependents(false /* restoreCachedResultOnError */);
                    }
                    else
                    {
                        QuantitateCompoundAndDependents(false /* restoreCachedResultOnError */);
                    }
                }
                finally
                {
                    OnQuantitationChanged();
                }
            }
        }
        private void QualifierManualIntegrationClearedEventHandler(object sender, EventArgs args)
        {
            // Qualifier counterpart of the cleared handler, also without rollback on failure.
            var qualifier = sender as QualifierIon;
            if (qualifier != null)
            {
                try
                {
                    if (this.Sample.Batch.BatchAttributes.RelativeISTD)
                    {
                        IntegrateCompoundAndDependents(false /* restoreCachedResultOnError */);
                    }
                    else
                    {
                        QuantitateCompoundAndDependents(false /* restoreCachedResultOnError */);
                    }
                }
                finally
                {
                    OnQuantitationChanged();
                }
            }
        }
        #endregion
        #region static members

        /// <summary>
        /// Shared hook implementation found by the static constructor; null when none is
        /// registered.
        /// </summary>
        private static IScriptableCompound sCompoundScript;
        /// <summary>
        /// Per-instance hook target: the shared implementation, or this instance itself.
        /// </summary>
        private IScriptableCompound scriptableCompound;
        #endregion
    }
}
