/*
 * Represents one qualifier ion of a compound and links it to its target-qualifier row in the batch
 * dataset. It supplies the qualifier-specific steps that the base measured-ion flow calls:
 * extracting the chromatogram, choosing the integrator, restoring, clearing and checking manual
 * integration, and writing peak attributes and quantitation messages back to the dataset. The
 * matching peak-qualifier row is not cached. It is looked up again on every access by the
 * compound's primary hit peak ID, so the results follow whichever peak the compound ion selection
 * picked. Lifecycle hooks go to a registered script component if there is one, otherwise to empty
 * handlers on the instance itself.
 */
using System;
using System.Diagnostics;
using System.Data;
using System.Text;
using System.Globalization;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis
{
    /// <summary>
    /// This class represents a qualifier ion. For each qualifier ion there is a
    /// corresponding row in QUALITATIVE_TARGET_QUALIFIER table, and also (after
    /// integration) a corresponding row in QUALITATIVE_PEAK_QUALIFIER table.
    /// </summary>
    public class QualifierIon : MeasuredIon, IScriptableQualifierIon
    {
        #region Scriptable Members

        /// <summary>
        /// Fetched once for the whole type from the component manager. When it is null, each
        /// instance acts as its own handler through the empty public methods below.
        /// </summary>
        static private IScriptableQualifierIon sQualifierScript = (IScriptableQualifierIon)ComponentManager.GetInterface(typeof(IScriptableQualifierIon));
        IScriptableQualifierIon scriptableQualifier;

        private void CustomInit()
        {
            // Every constructor must call this. If it is skipped, scriptableQualifier stays null
            // and each of the On..._ overrides below would throw a NullReferenceException.
            this.scriptableQualifier = (sQualifierScript != null) ? sQualifierScript : this;
        }

        /// <summary>
        /// These empty handlers are the default targets when no script component is registered, so
        /// the hooks then do nothing.
        /// </summary>
        public void _OnFindPeaksStarting(QuantitationDataSet.TargetQualifierRow qualifierRow)
        {
        }

        public void _OnFindPeaksCompleted(QuantitationDataSet.TargetQualifierRow qualifierRow, IPeakList peakList)
        {
        }

        public void _OnManualIntegrationStarting(QuantitationDataSet.TargetQualifierRow qualifierRow, IPeakList peakList, double xStart, double xEnd, double yStart, double yEnd)
        {
        }

        public void _OnManualIntegrationCompleted(QuantitationDataSet.TargetQualifierRow qualifierRow, IPeakList peakList)
        {
        }

        protected override void OnFindPeaksStarting_()
        {
            // The qualifier row is passed along so that a single shared script handler can tell
            // which qualifier raised the hook.
            this.scriptableQualifier._OnFindPeaksStarting(TargetQualifierRow);
        }

        protected override void OnFindPeaksCompleted_(IPeakList peakList)
        {
            this.scriptableQualifier._OnFindPeaksCompleted(TargetQualifierRow, peakList);
        }

        protected override void OnManualIntegrationStarting_(IPeakList peakList, double xStart, double xEnd, double yStart, double yEnd)
        {
            this.scriptableQualifier._OnManualIntegrationStarting(TargetQualifierRow, peakList, xStart, xEnd, yStart, yEnd);
        }

        protected override void OnManualIntegrationCompleted_(IPeakList peakList)
        {
            this.scriptableQualifier._OnManualIntegrationCompleted(TargetQualifierRow, peakList);
        }

        #endregion // Scriptable Members

        private QuantitationDataSet.TargetQualifierRow targetQualifierRow;

        internal QualifierIon(Compound compound, QuantitationDataSet.TargetQualifierRow targetQualifierRow)
            : base(compound)
        {
            this.targetQualifierRow = targetQualifierRow;
            // This must run after targetQualifierRow is assigned, because it reads
            // PeakQualifierRow, which needs the qualifier ID from that row.
            InitManualIntegration();
            CustomInit();
            TraceInfoMessage("Created");
        }

        /// <summary>
        /// This QualifierIon constructor creates a qualifier ion according to
        /// the parameters.
        /// </summary>
        /// <param name="compound">The compound that this qualifier ion belongs to.</param>
        /// <param name="qualifierId">A qualifier ID.</param>
        public QualifierIon(Compound compound, short qualifierId)
            : base(compound)
        {
            // This constructor does not restore manual integration.
            QuantitationDataSet batchDataSet = compound.Sample.Batch.DataSet;
            // Throws ApplicationException when no row matches, so an instance never holds a null
            // qualifier row.
            this.targetQualifierRow = FindQualifierRow(batchDataSet, compound, qualifierId);
            CustomInit();

            TraceInfoMessage("Created");
        }

        /// <summary>
        /// Manually select a qualifier peak. For each integrated qualifier ion,
        /// among all the integrated peaks, which peak is integrated will
        /// be decided by the compound ion selection.
        /// </summary>
        /// <param name="peakId">The peak ID of the compound selected.</param>
        public void SelectPeak(short peakId)
        {
            // The keys come from the qualifier row plus the caller's peakId. The peak does not
            // have to be the compound's primary hit.
            QuantitationDataSet.PeakQualifierRow pqRow = DataSet.PeakQualifier.FindByBatchIDSampleIDCompoundIDQualifierIDPeakID(targetQualifierRow.BatchID, targetQualifierRow.SampleID, targetQualifierRow.CompoundID, targetQualifierRow.QualifierID, peakId);
            if (pqRow != null)
            {
                // The stored start and end times and baselines of the chosen peak become the
                // manual integration boundaries.
                UpdateOnManualPeakSelection(pqRow.IntegrationStartTime, pqRow.BaselineStart, pqRow.IntegrationEndTime, pqRow.BaselineEnd);
            }
            else
            {
                throw new ApplicationException(String.Format(CultureInfo.CurrentUICulture,
                                                             Resources.Msg_SelectedQualifierPeakNotFound, peakId, TraceString));
            }
        }

        public short QualifierID
        {
            get
            {
                return targetQualifierRow.QualifierID;
            }
        }

        /// <summary>
        /// Expose for scripting.
        /// </summary>
        public QuantitationDataSet.TargetQualifierRow TargetQualifierRow
        {
            get
            {
                return targetQualifierRow;
            }
        }

        public QuantitationDataSet.PeakQualifierRow PeakQualifierRow
        {
            get
            {
                // Stays null when the compound has no primary hit peak ID or when no
                // peak-qualifier row exists for that peak.
                QuantitationDataSet.PeakQualifierRow pqRow = null;
                QuantitationDataSet.TargetCompoundRow compoundRow = Compound.CompoundRow;
                if (!compoundRow.IsPrimaryHitPeakIDNull())
                {
                    // The batch, sample and compound keys are taken from the compound row, and
                    // only the qualifier ID from this ion.
                    pqRow = DataSet.PeakQualifier.FindByBatchIDSampleIDCompoundIDQualifierIDPeakID(compoundRow.BatchID, compoundRow.SampleID, compoundRow.CompoundID, targetQualifierRow.QualifierID, compoundRow.PrimaryHitPeakID);
                    if (pqRow != null)
                    {
                        TraceInfoMessage("Found Peak Qualifier Row:");
                    }
                    else
                    {
                        TraceInfoMessage("Peak Qualifier Row Not Found:");
                    }
                }
                return pqRow;
            }
        }

        public override double Response
        {
            get
            {
                // The response remains 0.0 when there is no peak row or when the compound's
                // QuantitateByHeight flag is null.
                double response = 0.0;
                QuantitationDataSet.PeakQualifierRow pqRow = this.PeakQualifierRow;
                if (pqRow != null)
                {
                    QuantitationDataSet.TargetCompoundRow compoundRow = Compound.CompoundRow;
                    if (!compoundRow.IsQuantitateByHeightNull())
                    {
                        // A true flag selects peak height, and a false flag selects peak area.
                        response = compoundRow.QuantitateByHeight ? pqRow.Height : pqRow.Area;
                    }
                }
                if (ts.TraceInfo)
                {
                    Trace.WriteLine(TraceString + " response=" + response);
                }
                return response;
            }
        }

        #region Protected Methods

        protected override String GetTraceString()
        {
            QuantitationDataSet.TargetCompoundRow compoundRow = Compound.CompoundRow;
            // Produces text such as ": QualifierIon[ batchId = 1, sampleId = 2, compoundId = 3,
            // qualifierId = 4, MZ = 91.05 ]". The capacity of 200 is only a sizing hint.
            StringBuilder sb = new StringBuilder(200);
            sb.Append(": QualifierIon[ batchId = ");
            sb.Append(compoundRow.BatchID);
            sb.Append(", sampleId = ");
            sb.Append(compoundRow.SampleID);
            sb.Append(", compoundId = ");
            sb.Append(compoundRow.CompoundID);
            sb.Append(", qualifierId = ");
            sb.Append(QualifierID);

            sb.Append(", MZ = ");
            // Invariant culture keeps the decimal point the same whatever the locale, and a null
            // MZ is shown as "Null".
            sb.Append(targetQualifierRow.IsMZNull() ? "Null" : targetQualifierRow.MZ.ToString(CultureInfo.InvariantCulture));
            sb.Append(" ]");
            return sb.ToString();
        }

        protected override IChromatogram GetChromatogram()
        {
            double rtShift = GetRetentionTimeShift();
            // With no shift, the chromatogram is extracted directly without touching the compound
            // row.
            if (rtShift == 0.0)
            {
                return Compound.Sample.DataAccess.GetQualifierChromatogram(targetQualifierRow, false);
            }
            else
            {
                QuantitationDataSet.TargetCompoundRow compoundRow = Compound.CompoundRow;
                double rt = compoundRow.RetentionTime;
                try
                {
                    // GetQualifierChromatogram takes only the qualifier row, so the shift is
                    // written into the compound's retention time for the duration of the call. For
                    // example, RT 5.0 with a shift of 0.2 extracts at 5.2.
                    compoundRow.RetentionTime = rt + rtShift;
                    return Compound.Sample.DataAccess.GetQualifierChromatogram(targetQualifierRow, false);
                }
                finally
                {
                    // The finally block puts the original retention time back (5.0 in the
                    // example), even when extraction throws.
                    compoundRow.RetentionTime = rt;
                }
            }
        }

        protected override IIntegrator GetIntegrator()
        {
            // The integrator is chosen from the qualifier row, not from the compound.
            return IntegratorFactory.GetIntegrator(targetQualifierRow);
        }

        protected override void InitManualIntegration()
        {
            QuantitationDataSet.PeakQualifierRow pqRow = PeakQualifierRow;
            // Manual boundaries are restored only when the primary-hit peak row holds a complete
            // manual integration.
            if (IsValidManuallyIntegratedPeak(pqRow))
            {
                InitManualIntegration(pqRow.IntegrationStartTime, pqRow.BaselineStart, pqRow.IntegrationEndTime, pqRow.BaselineEnd);
            }
        }

        protected override void ClearManualIntegrationImpl()
        {
            QuantitationDataSet.PeakQualifierRow pqRow = PeakQualifierRow;
            // Deletes the primary-hit peak row and does nothing when there is none.
            if (pqRow != null)
                DataSet.PeakQualifier.RemovePeakQualifierRow(pqRow);
        }

        public static bool IsValidManuallyIntegratedPeak(QuantitationDataSet.PeakQualifierRow peakQualifierRow)
        {
            // True only when the row exists, ManuallyIntegrated is set and true, and all four
            // boundary columns are non-null.
            return peakQualifierRow != null && !peakQualifierRow.IsManuallyIntegratedNull() && peakQualifierRow.ManuallyIntegrated
                   && !peakQualifierRow.IsIntegrationStartTimeNull() && !peakQualifierRow.IsIntegrationEndTimeNull()
                   && !peakQualifierRow.IsBaselineStartNull() && !peakQualifierRow.IsBaselineEndNull();
        }

        internal override void UpdatePeakAttributes()
        {
            QuantitationDataSet.PeakQualifierRow pqRow = PeakQualifierRow;
            if (pqRow != null)
            {
                // Copies the ion's current manual-integration state into the peak row.
                pqRow.ManuallyIntegrated = this.ManuallyIntegrated;

                QuantitationDataSet.TargetCompoundRow compoundRow = Compound.CompoundRow;
                QuantifierIon quantifier = Compound.Quantifier;
                // While the quantifier is dirty, the ratio is left as it was instead of being
                // computed from a stale quantifier response.
                if (!quantifier.IsDirty())
                {
                    double quantResponse = quantifier.UncorrectedResponse;
                    if (quantResponse > 0)
                    {
                        double qualResponse = compoundRow.QuantitateByHeight ? pqRow.Height : pqRow.Area;
                        // The ratio is a percentage. A qualifier area of 2500 against a quantifier
                        // response of 10000 gives 25.0. QuantitateByHeight is read here without a
                        // null check.
                        pqRow.QualifierResponseRatio = 100.0 * qualResponse / quantResponse;
                    }
                    else
                    {
                        // A quantifier response of zero or less stores DBNull instead of dividing
                        // by it.
                        pqRow["QualifierResponseRatio"] = DBNull.Value;
                    }
                }

                // If area/height is zero, set S2N to +Infinity not NaN, so will pass ScreeningFlag checks.
                ResolveZeroSignalToNoiseRatio(pqRow);
            }
        }

        private void ResolveZeroSignalToNoiseRatio(QuantitationDataSet.PeakQualifierRow peakRow)
        {
            // A null signal-to-noise value is left untouched, and only an exact zero is replaced.
            if (!peakRow.IsSignalToNoiseRatioNull() && peakRow.SignalToNoiseRatio == 0.0)
            {
                peakRow.SignalToNoiseRatio = Double.PositiveInfinity;
            }
        }

        protected override void SetQuantitationMessage(String msg)
        {
            // The message is stored on the target-qualifier row, not on the peak row.
            TargetQualifierRow.QuantitationMessage = msg;
        }

        protected override void ClearQuantitationMessage()
        {
            // The base message is cleared first, then the row's message is set to null.
            base.ClearQuantitationMessage();
            TargetQualifierRow.QuantitationMessage = null;
        }

        /// <summary>
        /// To maintain old semantics, we try to always generate a quantitation message
        /// if peak integration fails, regardless of what a script that handles the
        /// PeakNotFoundException does.
        /// </summary>
        internal String UpdateQuantitationMessage()
        {
            String msg = IntegrationErrorMessage;
            // Example: with no integration error, errors not ignored, and no primary-hit peak row,
            // the "qualifier not found" message is produced.
            if (msg == null && !IgnoreIntegrationErrors()&& PeakQualifierRow == null)
            {
                msg = Resources.Msg_QualifierNotFound;
            }

            // If the error is ignored with scripting callback (IScriptable.OnQuantitationPeakNotFoundException) then reset
            // the message.
            if (msg != null && this.Compound.IgnorePeakNotFoundException(new RecoverableQuantitationException(msg)))
            {
                msg = null;
            }
            // A null message clears the row's message. The same value is returned to the caller.
            SetQuantitationMessage(msg);
            return msg;
        }

        private static QuantitationDataSet.TargetQualifierRow FindQualifierRow(
            QuantitationDataSet quantDataSet, Compound compound, short qualifierId)
        {
            QuantitationDataSet.TargetCompoundRow compoundRow = compound.CompoundRow;
            // Looked up with the compound row's batch, sample and compound IDs together with the
            // requested qualifier ID.
            QuantitationDataSet.TargetQualifierRow targetQualifierRow = quantDataSet.TargetQualifier.FindByBatchIDSampleIDCompoundIDQualifierID(compoundRow.BatchID, compoundRow.SampleID, compoundRow.CompoundID, qualifierId);
            if (targetQualifierRow == null)
            {
                throw new ApplicationException(String.Format(CultureInfo.CurrentUICulture,
                                                             "Cannot find targetQualifierId={0}, compoundId={1}, sampleId={2}, batchId={3}", qualifierId, compoundRow.CompoundID, compoundRow.SampleID, compoundRow.BatchID));
            }
            return targetQualifierRow;
        }

        protected override void VerifyManuallyIntegratedPeak()
        {
            // The midpoint of the manual range stands for the peak. For example, XStart 4.8 and
            // XEnd 5.2 give 5.0.
            double rt = (XStart + XEnd) / 2.0;

            bool found = false;
            QuantitationDataSet.TargetCompoundRow compoundRow = Compound.CompoundRow;
            if (!compoundRow.IsPrimaryHitPeakIDNull())
            {
                short primaryHitPeakId = compoundRow.PrimaryHitPeakID;

                foreach (QuantitationDataSet.PeakQualifierRow pqRow in TargetQualifierRow.GetPeakQualifierRows())
                {
                    // A match needs the primary hit peak ID and integration bounds that include
                    // the midpoint, with both ends counted inclusively.
                    if (pqRow.PeakID == primaryHitPeakId && pqRow.IntegrationStartTime <= rt && pqRow.IntegrationEndTime >= rt)
                    {
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                // Thrown both when the compound has no primary hit and when no qualifier peak
                // covers the midpoint.
                throw new RecoverableQuantitationException(Resources.Msg_QualifierNotFound);
            }
        }

        #endregion // Protected Methods

    }
}
