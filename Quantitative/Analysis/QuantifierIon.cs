/*
 * Turns a compound's primary chromatographic peak into results: response, calculated and final
 * concentration, accuracy, signal-to-noise and a reference library match score. The static
 * constructor asks ComponentManager once for external implementations of the scripting and
 * custom-expression interfaces; CustomInit falls back to this instance, whose interface methods
 * are empty, so every hook call goes through a non-null target. The primary peak is always looked
 * up again through DataSet.FindPrimaryPeak using the compound row's PrimaryHitPeakID, so PeakRow
 * can be null or can change between calls. UpdatePeakAttributes runs the per-peak calculations in
 * a fixed order on that row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.CoreDataTypes;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis
{
   public class QuantifierIon : MeasuredIon, IScriptableQuantifierIon, ICustomExpressions
   {
      /// <summary>
      /// Shared by all instances; set once in the static constructor and null when ComponentManager
      /// supplies no implementation.
      /// </summary>
      private static ICustomExpressions sCustomExpressions;
      /// <summary>
      /// Per-instance target for the concentration and accuracy hooks: either the shared external
      /// implementation or this instance.
      /// </summary>
      private ICustomExpressions customExpressions;

      /// <summary>
      /// Shared by all instances like sCustomExpressions; null when no scripting component is
      /// supplied.
      /// </summary>
      private static IScriptableQuantifierIon sQuantifierScript;
      /// <summary>
      /// Per-instance target for the find-peaks and manual-integration hooks, chosen in CustomInit.
      /// </summary>
      private IScriptableQuantifierIon scriptableQuantifier;

      /// <summary>
      /// Runs once per process before the type is first used; both lookups may yield null, which
      /// CustomInit handles.
      /// </summary>
      static QuantifierIon()
      {
         sCustomExpressions = (ICustomExpressions)ComponentManager.GetInterface(typeof(ICustomExpressions));
         sQuantifierScript = (IScriptableQuantifierIon)ComponentManager.GetInterface(typeof(IScriptableQuantifierIon));
      }

      /// <summary>
      /// Choosing this as the fallback means the hook wrappers below never need a null check, and
      /// the default behaviour is this class's empty interface methods.
      /// </summary>
      private void CustomInit()
      {
         customExpressions = sCustomExpressions != null ? sCustomExpressions : this;
         scriptableQuantifier = sQuantifierScript != null ? sQuantifierScript : this;
      }

      #region ICustomExpressions Members

      /// <summary>
      /// The empty interface methods are the default hooks and leave the peak row unchanged.
      /// </summary>
      public void _UpdateFinalConcentration(QuantitationDataSet.PeakRow peakRow)
      {
      }

      public void _UpdateAccuracy(QuantitationDataSet.PeakRow peakRow)
      {
      }

      public void _OnFindPeaksStarting(QuantitationDataSet.TargetCompoundRow compoundRow)
      {
      }

      public void _OnFindPeaksCompleted(QuantitationDataSet.TargetCompoundRow compoundRow, IPeakList peakList)
      {
      }

      public void _OnManualIntegrationStarting(QuantitationDataSet.TargetCompoundRow compoundRow, IPeakList peakList, double xStart, double xEnd, double yStart, double yEnd)
      {
      }

      public void _OnManualIntegrationCompleted(QuantitationDataSet.TargetCompoundRow compoundRow, IPeakList peakList)
      {
      }

      #endregion

      /// <summary>
      /// Runs after the built-in final-concentration calculation, so an external implementation
      /// sees and may overwrite the computed value.
      /// </summary>
      private void UpdateFinalConcentration_(QuantitationDataSet.PeakRow peakRow)
      {
         customExpressions._UpdateFinalConcentration(peakRow);
      }

      /// <summary>
      /// Runs after the built-in accuracy calculation, with the same overwrite opportunity.
      /// </summary>
      private void UpdateAccuracy_(QuantitationDataSet.PeakRow peakRow)
      {
         customExpressions._UpdateAccuracy(peakRow);
      }

      /// <summary>
      /// Forwards the base-class hook to the scripting target, passing this compound's row; the
      /// overrides below do the same for their hooks.
      /// </summary>
      protected override void OnFindPeaksStarting_()
      {
         scriptableQuantifier._OnFindPeaksStarting(this.Compound.CompoundRow);
      }

      protected override void OnFindPeaksCompleted_(IPeakList peakList)
      {
         scriptableQuantifier._OnFindPeaksCompleted(this.Compound.CompoundRow, peakList);
      }

      protected override void OnManualIntegrationStarting_(IPeakList peakList, double xStart, double xEnd, double yStart, double yEnd)
      {
         scriptableQuantifier._OnManualIntegrationStarting(this.Compound.CompoundRow, peakList, xStart, xEnd, yStart, yEnd);
      }

      protected override void OnManualIntegrationCompleted_(IPeakList peakList)
      {
         scriptableQuantifier._OnManualIntegrationCompleted(this.Compound.CompoundRow, peakList);
      }

      /// <summary>
      /// InitManualIntegration restores any stored manual integration from the existing primary
      /// peak row before the hook targets are chosen by CustomInit.
      /// </summary>
      public QuantifierIon(Compound compound) : base(compound)
      {
         InitManualIntegration();
         CustomInit();
         TraceInfoMessage("Created");
      }

      /// <summary>
      /// Select a peak by its peakId as the primary peak for quantitation
      /// </summary>
      public void SelectPeak(Int16 peakId)
      {
         // The peak is located by the full four-part key of batch, sample, compound and peak ID; a
         // missing row leads to the exception below rather than a silent no-op.
         QuantitationDataSet.TargetCompoundRow compoundRow = this.Compound.CompoundRow;
         QuantitationDataSet.PeakRow peakRow = DataSet.Peak.FindByBatchIDSampleIDCompoundIDPeakID(
            compoundRow.BatchID, compoundRow.SampleID, compoundRow.CompoundID, peakId);
         if (peakRow != null)
         {
            // PrimaryHitPeakID is written under the row's lock object, so other writers that use
            // the same lock do not interleave with this change.
            lock (compoundRow.PrimaryHitPeakIDLockObj)
            {
               compoundRow.PrimaryHitPeakID = peakId;
            }
            // The selected peak's own integration and baseline bounds are reapplied as a manual
            // selection, so results follow the newly chosen peak.
            UpdateOnManualPeakSelection(peakRow.IntegrationStartTime, peakRow.BaselineStart, peakRow.IntegrationEndTime, peakRow.BaselineEnd);
            return;
         }
         throw new ApplicationException(string.Format(CultureInfo.CurrentUICulture, Resources.Msg_SelectedPeakNotFound,
            peakId, this.Compound.TraceString));
      }

      /// <summary>
      /// Not cached: each access searches the data set again and returns null when the compound has
      /// no primary peak.
      /// </summary>
      public QuantitationDataSet.PeakRow PeakRow
      {
         get
         {
            return DataSet.FindPrimaryPeak(this.Compound.CompoundRow);
         }
      }

      public override double Response
      {
         get
         {
            // Stays 0.0 when there is no primary peak or when QuantitateByHeight is null.
            double response = 0.0;
            QuantitationDataSet.PeakRow peakRow = PeakRow;
            if (peakRow != null)
            {
               QuantitationDataSet.TargetCompoundRow compoundRow = this.Compound.CompoundRow;
               if (!compoundRow.IsQuantitateByHeightNull())
               {
                  // Height when quantitating by height, otherwise TargetResponse; for example,
                  // height 1200 and target response 5400 give 1200 or 5400 respectively.
                  if (compoundRow.QuantitateByHeight)
                     response = peakRow.Height;
                  else
                     response = peakRow.TargetResponse;
               }
            }
            if (ts.TraceInfo)
               Trace.WriteLine(TraceString + " response=" + response);
            return response;
         }
      }

      /// <summary>
      /// Same rules as Response, except that the area branch uses Area plus AreaCorrectionResponse
      /// instead of TargetResponse. For example, area 1000 with correction 50 gives 1050. No trace
      /// output is written here.
      /// </summary>
      public double UncorrectedResponse
      {
         get
         {
            double response = 0.0;
            QuantitationDataSet.PeakRow peakRow = PeakRow;
            if (peakRow != null)
            {
               QuantitationDataSet.TargetCompoundRow compoundRow = this.Compound.CompoundRow;
               if (!compoundRow.IsQuantitateByHeightNull())
               {
                  if (compoundRow.QuantitateByHeight)
                     response = peakRow.Height;
                  else
                     response = peakRow.Area + peakRow.AreaCorrectionResponse;
               }
            }
            return response;
         }
      }

      /// <summary>
      /// If this QuantifierIon has a peak, it is removed. The baseline start and baseline end are set
      /// such that the results for this QuantifierIon will have zero concentration.
      /// </summary>
      public void ZeroOutPeak()
      {
         if (ts.TraceInfo)
            Trace.WriteLine("Removing primary peak " + TraceString);

         // Does nothing when there is no primary peak or it has no retention time; it throws only
         // when peaks are found but none contains that time.
         bool found = false;
         QuantitationDataSet.PeakRow peakRow = PeakRow;
         if (peakRow != null && !peakRow.IsRetentionTimeNull())
         {
            double retentionTime = peakRow.RetentionTime;
            IPeakList peakList = FindPeaks();
            // Peaks are found again, and the first one whose start-to-end range contains the
            // retention time is used. For example, retention time 5.2 matches a peak spanning 5.0
            // to 5.5.
            foreach (IChromPeak chromPeak in (IEnumerable<IPeak>)peakList)
            {
               if (chromPeak.StartX <= retentionTime && retentionTime <= chromPeak.EndX)
               {
                  found = true;
                  // Start and end are both the apex point, giving a zero-width manual integration.
                  ManualIntegrate(chromPeak.CenterX, chromPeak.Height, chromPeak.CenterX, chromPeak.Height);
                  // Fetched again after ManualIntegrate instead of reusing the earlier reference,
                  // so the values below are written to the row that is primary after the
                  // integration.
                  peakRow = PeakRow;
                  // Baseline bounds take the found peak's extent while both concentrations are
                  // forced to zero, matching the summary's promise of a zero-concentration result.
                  peakRow.BaselineStart = chromPeak.StartX;
                  peakRow.BaselineEnd = chromPeak.EndX;
                  peakRow.CalculatedConcentration = 0.0;
                  peakRow.FinalConcentration = 0.0;
                  break;
               }
            }
            if (!found)
               throw new ApplicationException(string.Format(Resources.Msg_NoPrimaryPeakToZeroOut, retentionTime));
         }
      }

      protected override string GetTraceString()
      {
         QuantitationDataSet.TargetCompoundRow compoundRow = this.Compound.CompoundRow;
         StringBuilder sb = new StringBuilder(200);
         sb.Append(": QuantifierIon[ batchId = ");
         sb.Append(compoundRow.BatchID);
         sb.Append(", sampleId = ");
         sb.Append(compoundRow.SampleID);
         sb.Append(", compoundId = ");
         sb.Append(compoundRow.CompoundID);
         sb.Append(", MZ = ");
         // MZ is written in invariant culture, so the trace text does not depend on locale; a null
         // MZ appears as the word Null.
         sb.Append(compoundRow.IsMZNull() ? "Null" : compoundRow.MZ.ToString(CultureInfo.InvariantCulture));
         sb.Append(" ]");
         return sb.ToString();
      }

      protected override IChromatogram GetChromatogram()
      {
         QuantitationDataSet.TargetCompoundRow compoundRow = this.Compound.CompoundRow;
         // With no shift the row is used as is; the row does not need to be changed.
         double shift = GetRetentionTimeShift();
         if (shift == 0.0)
            return this.Compound.Sample.DataAccess.GetCompoundChromatogram(compoundRow, false);

         double retentionTime = compoundRow.RetentionTime;
         try
         {
            // GetCompoundChromatogram takes the whole row, so the shifted retention time is put
            // into the row temporarily. For example, retention time 4.0 with shift 0.1 extracts at
            // 4.1.
            compoundRow.RetentionTime = retentionTime + shift;
            return this.Compound.Sample.DataAccess.GetCompoundChromatogram(compoundRow, false);
         }
         finally
         {
            // Restores the stored retention time even when extraction throws, so the shift never
            // persists in the data set.
            compoundRow.RetentionTime = retentionTime;
         }
      }

      internal override void UpdatePeakAttributes()
      {
         QuantitationDataSet.PeakRow peakRow = PeakRow;
         if (peakRow != null)
         {
            // TargetResponse is updated first, and the stored ManuallyIntegrated flag follows the
            // ion's current state before the dependent calculations run.
            UpdateTargetResponse(peakRow);
            peakRow.ManuallyIntegrated = ManuallyIntegrated;
            ResolveZeroSignalToNoiseRatio(peakRow);
            // Accuracy and final concentration read CalculatedConcentration, which must already be
            // set by earlier quantitation.
            UpdateAccuracy(peakRow);
            UpdateFinalConcentration(peakRow);
            UpdatePeakPurity(peakRow);
            string refLibrary = BatchAnalysisContext.CurrentBatch.BatchAttributes.RefLibraryPathFileName;
            // Library scoring runs only when a reference library path is configured, which avoids
            // reading a spectrum for every peak otherwise.
            if (!string.IsNullOrEmpty(refLibrary))
               UpdateReferenceLibraryMatchScore(peakRow);
         }
      }

      private void UpdateTargetResponse(QuantitationDataSet.PeakRow peakRow)
      {
         // Only height-based quantitation changes TargetResponse; for area-based compounds the
         // existing value is kept.
         if (peakRow.TargetCompoundRowParent.IsQuantitateByHeightNull() || !peakRow.TargetCompoundRowParent.QuantitateByHeight)
            return;
         if (!peakRow.IsHeightNull())
            peakRow.TargetResponse = peakRow.Height;
      }

      internal void QuantitateUsingStandardAddition()
      {
         QuantitationDataSet.PeakRow peakRow = PeakRow;
         // Requires a primary peak with a target response and a calibration fit that supports
         // standard addition; otherwise CalculatedConcentration is left untouched.
         if (peakRow != null && !peakRow.IsTargetResponseNull())
         {
            CalibrationCurveFit curveFit = this.Compound.Calibration.CalCurveFit;
            if (curveFit.CanDoStandardAddition)
            {
               double concentration = curveFit.GetConcentrationFromStandardAddition();
               if (this.Compound.HasISTD())
               {
                  Compound istd = this.Compound.GetISTD();
                  // With an internal standard the fit result is scaled by the ISTD's
                  // concentration. For example, 2.5 from the fit and ISTD concentration 10 give
                  // 25.
                  concentration *= istd.CompoundRow.ISTDConcentration;
               }
               peakRow.CalculatedConcentration = concentration;
            }
         }
      }

      private void UpdateAccuracy(QuantitationDataSet.PeakRow peakRow)
      {
         // Accuracy is computed only for non-ISTD compounds in calibration or QC samples that have
         // a calculated concentration.
         if (!this.Compound.IsISTD && !peakRow.IsCalculatedConcentrationNull())
         {
            SampleType sampleType = this.Compound.Sample.SampleType;
            if (SampleType.Calibration == sampleType || SampleType.QC == sampleType)
            {
               QuantitationDataSet.TargetCompoundRow compoundRow = peakRow.TargetCompoundRowParent;
               // A null or zero expected concentration skips the division. For example, calculated
               // 9.5 and expected 10 give an accuracy of 95.
               if (!compoundRow.IsExpectedConcentrationNull() && compoundRow.ExpectedConcentration != 0.0)
                  peakRow.Accuracy = 100.0 * peakRow.CalculatedConcentration / compoundRow.ExpectedConcentration;
            }
         }
         // The hook runs even when the built-in calculation was skipped.
         UpdateAccuracy_(peakRow);
      }

      internal void UpdateFinalConcentration(QuantitationDataSet.PeakRow peakRow)
      {
         // ISTD compounds and peaks without a calculated concentration keep their existing
         // FinalConcentration.
         if (!this.Compound.IsISTD && !peakRow.IsCalculatedConcentrationNull())
         {
            QuantitationDataSet.TargetCompoundRow compoundRow = peakRow.TargetCompoundRowParent;
            BatchAttributes batchAttributes = this.Compound.Sample.Batch.BatchAttributes;
            CompoundType compoundType = this.Compound.CompoundType;
            // The multiplier applies only to target or surrogate compounds whose matching batch
            // flag is on. For example, calculated 5 with multiplier 2 gives 10; any other compound
            // type copies 5 unchanged.
            if ((compoundType == CompoundType.Target && batchAttributes.ApplyMultiplierTarget) ||
                (CompoundType.Surrogate == compoundType && batchAttributes.ApplyMultiplierSurrogate))
               peakRow.FinalConcentration = peakRow.CalculatedConcentration * compoundRow.Multiplier;
            else
               peakRow.FinalConcentration = peakRow.CalculatedConcentration;
         }
         UpdateFinalConcentration_(peakRow);
      }

      private void ResolveZeroSignalToNoiseRatio(QuantitationDataSet.PeakRow peakRow)
      {
         // A stored ratio of exactly zero becomes positive infinity; null and non-zero ratios are
         // left as they are.
         if (!peakRow.IsSignalToNoiseRatioNull() && peakRow.SignalToNoiseRatio == 0.0)
            peakRow.SignalToNoiseRatio = double.PositiveInfinity;
      }

      private void UpdateReferenceLibraryMatchScore(QuantitationDataSet.PeakRow peakRow)
      {
         QuantitationDataSet.TargetCompoundRow compoundRow = peakRow.TargetCompoundRowParent;
         IMSDataAccess dataAccess = BatchAnalysisContext.CurrentBatch.GetSample(compoundRow.SampleID).DataAccess;
         ISpectrum spectrum = dataAccess.GetCompoundSpectrum(compoundRow);
         double[] mzValues, abundanceValues;
         GetSpectrumInArray(spectrum, out mzValues, out abundanceValues);
         LibrarySearchMassAccuracy massAccuracy = GetSearchMassAccuracy(compoundRow);
         // Search parameters are read from a settings file of that name each time a score is
         // computed.
         LibrarySearchParams searchParams = new LibrarySearchParams("LibrarySearchParams.xml");
         SpectrumSearchFilter filter = null;
         // The filter is built only when both scan type and ion polarity are known; otherwise the
         // search receives a null filter.
         if (!compoundRow.IsScanTypeNull() && !compoundRow.IsIonPolarityNull())
            MakeSpectrumFilter(compoundRow, searchParams, out filter);

         string refLibrary = BatchAnalysisContext.CurrentBatch.BatchAttributes.RefLibraryPathFileName;
         // A configured path that does not exist stops the update with an exception rather than
         // skipping the score.
         if (refLibrary != null && !File.Exists(refLibrary))
            throw new ApplicationCommandException(string.Format(Resources.Msg_ReferenceLibraryNotExist, refLibrary));

         if (refLibrary != null)
         {
            MSLibraryFormat format = LibraryManager.InferLibraryFormat(refLibrary);
            DotProductSearch search = new DotProductSearch(refLibrary, format, searchParams);
            // The CAS number is tried first, and the compound name is used only when the CAS
            // search returns -1 and a name exists.
            if (!compoundRow.IsCASNumberNull() && string.Empty != compoundRow.CASNumber)
            {
               peakRow.ReferenceLibraryMatchScore = search.ComputeMatchScore_ByCASNumber(mzValues, abundanceValues, compoundRow.CASNumber, filter, massAccuracy);
               if (-1.0 == peakRow.ReferenceLibraryMatchScore && !compoundRow.IsCompoundNameNull())
                  peakRow.ReferenceLibraryMatchScore = search.ComputeMatchScore_ByCompoundName(mzValues, abundanceValues, compoundRow.CompoundName, filter, massAccuracy);
            }
            else if (!compoundRow.IsCompoundNameNull())
            {
               peakRow.ReferenceLibraryMatchScore = search.ComputeMatchScore_ByCompoundName(mzValues, abundanceValues, compoundRow.CompoundName, filter, massAccuracy);
            }
            // A final score of -1 marks no match and is stored as DBNull so the column reads as
            // null.
            if (-1.0 == peakRow.ReferenceLibraryMatchScore)
               peakRow["ReferenceLibraryMatchScore"] = DBNull.Value;
         }
      }

      /// <summary>
      /// Quantitation messages sent to this override are discarded.
      /// </summary>
      protected override void SetQuantitationMessage(String msg)
      {
      }

      protected override IIntegrator GetIntegrator()
      {
         // The integrator is selected from the compound row's settings.
         return IntegratorFactory.GetIntegrator(this.Compound.CompoundRow);
      }

      protected override void InitManualIntegration()
      {
         QuantitationDataSet.PeakRow peakRow = PeakRow;
         // Stored integration bounds are restored only when the row is marked manually integrated
         // and all four bounds are present.
         if (IsValidManuallyIntegratedPeak(peakRow))
            InitManualIntegration(peakRow.IntegrationStartTime, peakRow.BaselineStart, peakRow.IntegrationEndTime, peakRow.BaselineEnd);
      }

      protected override void ClearManualIntegrationImpl()
      {
         // Clearing manual integration removes the primary peak row from the peak table entirely.
         DataSet.Peak.RemovePeakRow(PeakRow);
      }

      private static bool IsValidManuallyIntegratedPeak(QuantitationDataSet.PeakRow peakRow)
      {
         return peakRow != null &&
                !peakRow.IsManuallyIntegratedNull() && peakRow.ManuallyIntegrated &&
                !peakRow.IsIntegrationStartTimeNull() && !peakRow.IsIntegrationEndTimeNull() &&
                !peakRow.IsBaselineStartNull() && !peakRow.IsBaselineEndNull();
      }

      protected override void VerifyManuallyIntegratedPeak()
      {
         // When XStart is not less than XEnd no check is made and nothing is thrown.
         if (XStart < XEnd)
         {
            // The midpoint of the manual range must fall inside the primary peak's integration
            // range. For example, XStart 2 and XEnd 3 give 2.5, which is accepted for a peak
            // spanning 2.2 to 2.9.
            double center = (XStart + XEnd) / 2.0;
            bool found = false;
            QuantitationDataSet.TargetCompoundRow compoundRow = this.Compound.CompoundRow;
            // A null PrimaryHitPeakID leaves found false, so the exception below is thrown.
            if (!compoundRow.IsPrimaryHitPeakIDNull())
            {
               short primaryPeakId = compoundRow.PrimaryHitPeakID;
               foreach (QuantitationDataSet.PeakRow peakRow in compoundRow.GetPeakRowsByFK_TargetCompound_Peak())
               {
                  if (peakRow.PeakID == primaryPeakId && peakRow.IntegrationStartTime <= center && peakRow.IntegrationEndTime >= center)
                  {
                     found = true;
                     break;
                  }
               }
            }
            if (!found)
            {
               // The message comes from the integrator error first, then the compound's
               // quantitation error, then a generic resource text.
               string message = IntegrationErrorMessage;
               if (message == null)
                  message = this.Compound.GetQuantErrorMessage();
               if (message == null)
                  message = Resources.Msg_UnknownManualIntegrationError;
               throw new ApplicationException(message);
            }
         }
      }

      private LibrarySearchMassAccuracy GetSearchMassAccuracy(QuantitationDataSet.TargetCompoundRow compoundRow)
      {
         string samplePath = BatchAnalysisContext.CurrentBatch.GetSample(compoundRow.SampleID).DataAccess.SampleDataPath;
         // The instrument type string is upper-cased before the search, so any casing of TOF
         // selects high-resolution matching.
         bool isTof = ArcherUtil.ReadInstrumentType(samplePath).ToUpper().Contains("TOF");
         return isTof ? LibrarySearchMassAccuracy.HighResolution : LibrarySearchMassAccuracy.UnitResolution;
      }

      /// <summary>
      /// The filter is both returned and assigned through the out parameter; the caller uses the
      /// out value.
      /// </summary>
      private SpectrumSearchFilter MakeSpectrumFilter(QuantitationDataSet.TargetCompoundRow compoundRow,LibrarySearchParams searchParams,out SpectrumSearchFilter filter)
      {
         filter = new SpectrumSearchFilter();
         // The scan-type and polarity strings are parsed into enums; Enum.Parse throws when the
         // polarity text names no IonPolarity member.
         MSScanType scanType = Enums.ToMSScanType(Enums.ParseScanType(compoundRow.ScanType));
         filter.ScanMode = scanType;
         filter.Polarity = (IonPolarity)Enum.Parse(typeof(IonPolarity), compoundRow.IonPolarity);
         if (SpectrumSearchFilter.GetMSLevel(scanType) == MSLevel.MSMS)
         {
            if (!compoundRow.IsSelectedMZNull() && !compoundRow.IsMZExtractionWindowFilterLeftNull() &&
                !compoundRow.IsMZExtractionWindowFilterRightNull() && !compoundRow.IsMZExtractionWindowUnitsNull())
            {
               // Units are compared to enum names. For example, selected m/z 500 with 10 ppm on
               // each side gives 499.995 to 500.005, 1 percent gives 495 to 505, and 0.5 AMU gives
               // 499.5 to 500.5. Unrecognised units leave the range unset.
               if (MZDeltaUnits.Ppm.ToString() == compoundRow.MZExtractionWindowUnits)
               {
                  filter.SelectedMzRange = new MinMaxRange(
                     compoundRow.SelectedMZ * (1.0 - compoundRow.MZExtractionWindowFilterLeft / 1e6),
                     compoundRow.SelectedMZ * (1.0 + compoundRow.MZExtractionWindowFilterRight / 1e6));
               }
               else if (MZDeltaUnits.Percent.ToString() == compoundRow.MZExtractionWindowUnits)
               {
                  filter.SelectedMzRange = new MinMaxRange(
                     compoundRow.SelectedMZ * (1.0 - compoundRow.MZExtractionWindowFilterLeft / 100.0),
                     compoundRow.SelectedMZ * (1.0 + compoundRow.MZExtractionWindowFilterRight / 100.0));
               }
               else if (MZDeltaUnits.AMU.ToString() == compoundRow.MZExtractionWindowUnits)
               {
                  filter.SelectedMzRange = new MinMaxRange(
                     compoundRow.SelectedMZ - compoundRow.MZExtractionWindowFilterLeft,
                     compoundRow.SelectedMZ + compoundRow.MZExtractionWindowFilterRight);
               }
            }
            // The collision energy range is symmetric around the stored energy. For example, 20
            // with delta 5 gives 15 to 25.
            if (!compoundRow.IsCollisionEnergyDeltaNull() && !compoundRow.IsCollisionEnergyNull())
            {
               filter.CollisionEnergyRange = new MinMaxRange(
                  compoundRow.CollisionEnergy - compoundRow.CollisionEnergyDelta,
                  compoundRow.CollisionEnergy + compoundRow.CollisionEnergyDelta);
            }
         }
         // Retention time is added to the filter only when the search parameters use a
         // retention-time match factor.
         if (!compoundRow.IsRetentionTimeNull() && searchParams.RTMatchFactorType != RTMatchFactorType.None)
            filter.RetentionTime = compoundRow.RetentionTime;
         return filter;
      }

      private static void GetSpectrumInArray(ISpectrum spectrum, out double[] mzValuesTarget, out double[] abundanceValuesTargetDouble)
      {
         mzValuesTarget = null;
         float[] abundances = null;
         // QuantXYData gives its arrays directly; any other spectrum is read through its XYStore
         // as an IFXArrayStore.
         QuantXYData xyData = spectrum as QuantXYData;
         if (xyData != null)
         {
            mzValuesTarget = xyData.GetXArray(false);
            abundances = xyData.GetYArray(false);
         }
         else
         {
            IFXArrayStore store = spectrum.XYStore as IFXArrayStore;
            mzValuesTarget = store.GetXArray();
            abundances = store.GetYArray();
         }
         // Abundances are widened from float to double for the search API, while m/z values are
         // passed through as returned.
         abundanceValuesTargetDouble = new double[abundances.Length];
         for (int i = 0; i < abundances.Length; i++)
            abundanceValuesTargetDouble[i] = Convert.ToDouble(abundances[i]);
      }
   }
}
