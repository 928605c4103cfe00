using System;
using System.Diagnostics;
using System.Data;

using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties;


namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis
{
    public partial class QuantitationEngine
    {
        private Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantEngine quantEngine;
        private Agilent.MassSpectrometry.DataAnalysis.Quantitative.BatchDataSet batchDataSet;
        private Batch batch;
        private uint correlationWindow = 5000; // 5 seconds

         
        internal QuantitationEngine(Batch batch)
        {
            this.batch = batch;
            batchDataSet = batch.DataSet;
            quantEngine = new Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantEngine(batchDataSet);
        }
         
        public void Quantitate(Compound compound, bool bComputeConcentration)
        {
            if (bComputeConcentration)
            {
                // A manually integrated peak with zero area gets concentration 0 directly, without
                // a curve fit.
                if (compound.Quantifier.ManuallyIntegrated)
                {
                    Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.PeakRow peakRow = compound.Quantifier.PeakRow;
                    if (peakRow != null && peakRow.Area == 0)
                    {
                        peakRow.CalculatedConcentration = 0;
                        return;
                    }
                }


                // In standard addition mode a non-ISTD compound never reaches the normal curve fit
                // path; when area correction is on, nothing at all is computed here.
                if (compound.Sample.Batch.BatchAttributes.StandardAddition && !compound.IsISTD)
                {
                    if (!compound.IsAreaCorrectionEnabled)
                    {
                        QuantitateUsingStandardAddition(compound);
                    }
                    return;
                }

                // When the curve fit is already usable, the concentration is computed from stored
                // responses without running the quant engine again. ISTDs get no concentration on
                // this path.
                if (compound.ReadyForCalCurveFit() && !compound.IsCompoundOrDependentsAreaCorrected)
                {
                    if (!compound.IsISTD)
                    {
                        ComputeConcentration(compound);
                    }
                    return;
                }
            }

            RunQuantEngineOnCompound(compound, bComputeConcentration);
        }



        private void QuantitateUsingStandardAddition(Compound compound)
        {
            // It would be nice to compute the curve fit sample responses when
            // quantitating standard addition in batch table mode
            // instead of run quant then compute curve fit.
            // But computing curve fit sample responses with curve fit spreadsheet
            // uses the selected peak's response saved in the peak table
            // which isn't available until after run quant.

            if (compound.Quantifier.ManuallyIntegrated)
            {
                // A manually integrated peak first needs run quant so that its response is saved
                // to the peak table before the standard addition computation reads it.
                RunQuantEngineOnCompound(compound, false);
            }

            bool gotCalibrationResponses = false;
            CalibrationCurveFit calibrationInfo = compound.Calibration.CalCurveFit;
            if (calibrationInfo != null)
            {
                if (calibrationInfo.IsSolved && Compound.GotResponsesForAllIons(compound))
                {
                    gotCalibrationResponses = true;

                    // If the ISTD is missing an ion response, the response ratio can't be formed,
                    // so nothing is computed.
                    if (compound.HasISTD())
                    {
                        // Fix for bug in H.01.01
                        // Don't compute the concentration ratio if the response is missing from the ISTD compound.
                        if (!Compound.GotResponsesForAllIons(compound.GetISTD()))
                        {
                            gotCalibrationResponses = false;
                        }
                    }
                }
            }
            
            if (gotCalibrationResponses)
            {
                // compound is a sample compound
                if (compound.Sample.SampleType == SampleType.Sample)
                {
                    compound.Quantifier.QuantitateUsingStandardAddition();
                }
                else
                {
                    // compound is a quality control compound       
                    ComputeConcentration(compound);
                }
            }
        }



        /// <summary>
        /// If the specified compound has an internal standard, 
        /// (re)run quant on the internal standard as well as the compound.
        /// 
        /// Use the ISTD Concentrator box so the ISTD compound is available for quant,
        /// or else run the ISTD compound again after quant'ing the compound
        /// then use the ISTD Concentrator box again for use by the compound.
        /// </summary>
        private void RunQuantEngineOnCompound(Compound compound, bool bComputeConcentration)
        {
            if (compound.HasISTD())
            {
                Compound istd = compound.GetISTD();
                // The ISTD is quantitated again only if it isn't the ISTD the engine currently
                // holds.
                if (istd.CompoundID != quantEngine.CurrentIstdID)
                {
                    RunQuantEngine(istd, bComputeConcentration);
                }
            }

            RunQuantEngine(compound, bComputeConcentration);
        }

        
        private void ComputeConcentration(Compound compound)
        {
            compound.UpdateBlankResponseOffset();

            QuantitationDataSet.TargetCompoundRow compoundRow = compound.CompoundRow;
            Compound.ClearCurveFitResults(compoundRow);

            CalibrationCurveFit calibrationInfo = compound.Calibration.CalCurveFit;

            if (calibrationInfo.IsSolved)
            {
                bool hasIstd = compound.HasISTD();
                double response = compound.Quantifier.Response;
                if (hasIstd)
                {
                    double istdResp = compound.GetISTD().Quantifier.Response;
                    // With an ISTD the curve is fitted on response ratios, so the x value it
                    // returns is a concentration ratio. For example, a ratio x of 0.5 with an
                    // ISTDConcentration of 20 gives 10.
                    response /= istdResp;
                    if (compoundRow.IsRxUnlabeledIsotopicDilutionNull() == false && compoundRow.IsRyLabeledIsotopicDilutionNull() == false)
                    {
                        // Isotopic dilution is applied only when both Rx and Ry are set on the
                        // compound row.
                        response = CalibrationCurveFit.ApplyIsotopicDilution(response, compoundRow);
                    }
                }

                double xValue = calibrationInfo.GetCurveFitXValue(response);
                // MaxValue and MinValue mark a response off the curve; they are left unscaled so
                // that PostProcessCurveFitResults can still detect them.
                if (hasIstd &&  xValue!= double.MaxValue && xValue != double.MinValue)
                {
                    // caclulated concentration is really concentration ratio (n/a for standard addition).
                    // convert it to actual concentration.
                    compound.Quantifier.PeakRow.ISTDConcentrationRatio = xValue;
                    xValue *= compoundRow.ISTDConcentration;
                }

                compound.Quantifier.PeakRow.CalculatedConcentration = xValue;
            }
            
            // This runs even when the fit is unsolved, so the status is recorded and any stale
            // concentrations are cleared.
            PostProcessCurveFitResults(compoundRow, calibrationInfo.Status, calibrationInfo.FitEquation, calibrationInfo.R2);
        }


        
        private void RunQuantEngine(Compound compound, bool bComputeConcentration)
        {
            bool quantDone = false;
            // Everything below runs under the data set's lock, so the temporary batch row and
            // compound copies are never seen half-built by another quantitation on the same data
            // set.
            lock (this.batchDataSet.LockObject)
            {
            QuantitationDataSet.TargetCompoundRow compoundRow = compound.CompoundRow;
            if (bComputeConcentration)
            {
                compound.UpdateBlankResponseOffset();
            }

            BatchAnalysisContext.NotifyLargeDataSetChangeStart();
            Compound.ClearQuantitationResults(compoundRow);

                // The working copies go under a batch row keyed BatchID -1 and SampleID -1, so
                // they never collide with a real sample row; DeleteWorkingCopies removes that row
                // again in the finally block.
                QuantitationDataSet.BatchRow dummySampleRow = CreateDummySample();
                QuantitationDataSet.TargetCompoundRow newCompoundRow = null;
                QuantitationDataSet.TargetCompoundRow newIstdCompoundRow = null;
                try
                {

                /*
                * If this is the default mode for all compounds - do once for all compounds
                * else - do seperately for a spcecific compound
                * For now we always do it seperately for a specific compound
                */
                Sample calRefSample = compound.Sample.Batch.GetCalibrationReferenceSample(compound.Sample);
                // The copy takes the calibration rows of the calibration reference sample, so the
                // engine fits the curve that applies to this sample rather than to whatever this
                // sample's own row carries.
                newCompoundRow = CopyCompound(compoundRow, calRefSample.SampleRow);
                
                if (compound.HasISTD())
                {
                    QuantitationDataSet.TargetCompoundRow istdCompoundRow = compound.GetISTD().CompoundRow;
                    newIstdCompoundRow = CopyCompound(istdCompoundRow, calRefSample.SampleRow);
                    // The ISTD copy gets the ISTD's existing peak results, so the compound's
                    // response ratio can be formed without integrating the ISTD again.
                    CopyResults(newIstdCompoundRow, istdCompoundRow);
                    // The copied compound has to point at the copied ISTD; left on the original
                    // ID, the engine would look for the ISTD under the real sample.
                    newCompoundRow.ISTDCompoundID = newIstdCompoundRow.CompoundID;
                }

                if (bComputeConcentration)
                {
                    // This runs only when concentrations are wanted, and it deletes calibration
                    // rows from the copies only, so the real calibration table is untouched.
                    FilterCalibrationRows(newCompoundRow, newIstdCompoundRow);
                }

                // Every AddPeaks call below has to fall between StartSet and EndSet.
                quantEngine.StartSet(false);

                IPeakList peakList = compound.Quantifier.FindPeaks();
                short userSelectedPeak = compound.Quantifier.UserSelectedPeakIndex;

                AddPeaks(peakList, compoundRow, userSelectedPeak);

                string format = compound.DataSet.NumberFormat.GetFormat(NumericColumnCategory.Time);
                foreach (QualifierIon q in compound.Qualifiers)
                {
                    IPeakList qPeakList = null;
                    try
                    {
                        qPeakList = q.FindPeaks();
                    }
                    catch (ApplicationException)
                    {
                        qPeakList = new ChromPeakList<ChromPeak>();
                    }
                    string integrationError = q.IntegrationErrorMessage;
                    if (integrationError != null)
                    {
	                    string errorMsg = string.Format(Resources.Msg_QualifierIntegrationError, q.TargetQualifierRow.MZ.ToString(format), integrationError);
  	                    Trace.WriteLineIf (ts.TraceWarning, errorMsg);
                    }

                    userSelectedPeak = q.UserSelectedPeakIndex;

                    AddQualifierPeaks(qPeakList, q.TargetQualifierRow, userSelectedPeak);
                }


                if (compound.IsAreaCorrectionEnabled)
                {
                    AddAreaCorrection(compound, compoundRow);
                }

                double correlationWindowMinutes = compound.Sample.Batch.BatchAttributes.CorrelationWindow;
                // The batch attribute is in minutes and the engine wants milliseconds; for example
                // 0.05 minutes gives 3000 ms. If the value is zero, the last window set on this
                // instance stays in use, starting at 5000.
                uint correlationWindowMilliSecs = (uint)(correlationWindowMinutes * 60000);
                if (correlationWindowMilliSecs > 0)
                {
                    this.correlationWindow = correlationWindowMilliSecs;
                }

                quantEngine.EndSet(false, correlationWindow);

                DataTable quantResults = new DataTable();

                // A null TimeReferenceFlag is set to false on both copies before CpdAnalyze runs.
                if (newCompoundRow.IsTimeReferenceFlagNull())
                {
                     newCompoundRow.TimeReferenceFlag = false;
                }
                if (newIstdCompoundRow != null && newIstdCompoundRow.IsTimeReferenceFlagNull())
                {
                    newIstdCompoundRow.TimeReferenceFlag = false;
                }
                
                SetCurveFitType(compound, compoundRow);

                bool isotopeRatio = !compoundRow.IsRxUnlabeledIsotopicDilutionNull() && !compoundRow.IsRyLabeledIsotopicDilutionNull();
                quantEngine.CpdAnalyze(batchDataSet, quantResults, newCompoundRow.CompoundID, isotopeRatio, bComputeConcentration);
                // The finally block uses quantDone to tell a completed analysis from one that
                // threw before or inside the engine.
                quantDone = true;

                lock (compoundRow.PrimaryHitPeakIDLockObj)
                {
                // A peak found on the working copy means the results will be copied back, so the
                // primary hit is set to 0. With no peaks it is cleared to DBNull.
                if (0 < newCompoundRow.GetPeakRowsByFK_TargetCompound_Peak().Length)
                {
                    compoundRow.PrimaryHitPeakID = 0;
                }
                else
                {
                    compoundRow[compoundRow.PrimaryHitPeakIDColumn] = DBNull.Value;
                    const string msg = "Quant Engine found no peaks satisfying the selection criteria";
                    Trace.WriteLineIf(ts.TraceWarning, msg + compound.TraceString);
                }
                } // End of lock
                    
                // Results are copied back to the real compound row before the copies are deleted
                // in the finally block.
                CopyResults(compoundRow, newCompoundRow);
                }
                finally
                {
                    // quantDone is false if exception in quant engine
                    if (bComputeConcentration && quantDone)
                    {                   
                        // Curve fit status, formula and R2 are written only after CpdAnalyze has
                        // completed, because they come from the engine's last run.
                        PostProcessCurveFitResults(compoundRow, quantEngine.GetCurveFitStatus, quantEngine.Formula, quantEngine.Rho * quantEngine.Rho);
                    }

                    // This runs on failure too, so no dummy batch row or compound copy is left
                    // behind in the data set.
                    DeleteWorkingCopies(dummySampleRow, newCompoundRow, newIstdCompoundRow);

                    if (!quantDone)
                    {
                        // After a failure every pending change in the data set is accepted.
                        this.batchDataSet.AcceptChanges();
                    }

                    BatchAnalysisContext.NotifyLargeDataSetChangeEnd();
                 }

            } // End of lock
        }

        private QuantitationDataSet.BatchRow CreateDummySample()
        {
            QuantitationDataSet.BatchRow dummySampleRow = this.batchDataSet.Batch.NewBatchRow();
            // The -1 keys are the same ones CopyCompound passes to CopyCompoundRow for the working
            // copies.
            dummySampleRow.BatchID = -1;
            dummySampleRow.SampleID = -1;
            this.batchDataSet.Batch.AddBatchRow(dummySampleRow);
            // The edit is left open and is ended in DeleteWorkingCopies just before the row is
            // removed.
            dummySampleRow.BeginEdit();
            return dummySampleRow;
        }

        /// <summary>
        /// Copy compound row and use the calibration data row for the specified sample in the new 'dummy' batch
        /// </summary>
        private QuantitationDataSet.TargetCompoundRow CopyCompound(QuantitationDataSet.TargetCompoundRow compoundRow, QuantitationDataSet.BatchRow calRefSampleRow)
        {
            // Get the calibration reference sample of the specified sample
            QuantitationDataSet.TargetCompoundRow calRefCompoundRow = 
                this.batchDataSet.TargetCompound.FindByBatchIDSampleIDCompoundID(calRefSampleRow.BatchID, calRefSampleRow.SampleID, compoundRow.CompoundID);
            
            // Copy compound row and peak qualifier, target qualifier & calibration rows from
            // the calibration reference sample into the new copy
            return this.batchDataSet.CopyCompoundRow(compoundRow, calRefCompoundRow, -1, -1, compoundRow.CompoundID);
        }

        /// <summary>
        /// Delete calibration rows of different type.
        /// </summary>
        private void FilterCalibrationRows(QuantitationDataSet.TargetCompoundRow compoundRow, QuantitationDataSet.TargetCompoundRow istdCompoundRow)
        {
            if (istdCompoundRow == null)
            {
                FilterCalibrationRows(compoundRow);
                return;
            }

            QuantitationDataSet.CalibrationRow[] calRows = compoundRow.GetCalibrationRows();
            QuantitationDataSet.CalibrationRow[] istdCalRows = istdCompoundRow.GetCalibrationRows();
            // The compound's and ISTD's calibration rows are paired by index, so both lists have
            // to be the same length.
            if (calRows.Length != istdCalRows.Length)
            {
                throw new ApplicationException(Resources.Msg_CalibrationTableError);
            }
            
            // Delete calibration rows that have different type than that of level 1 (calibration)
            // Calibration rows are guaranteed to be sorted by type and then level
            string typeStr = Quantitative.CalibrationType.Calibration.ToString();
            int numCalRows = calRows.Length;
            for (int i = 0; i < calRows.Length; i++)
            {
                QuantitationDataSet.CalibrationRow calRow = calRows[i];
                QuantitationDataSet.CalibrationRow istdCalRow = istdCalRows[i];

                // Each pair is removed when either side isn't a calibration type, which keeps the two
                // lists paired with each other.
                if (calRow.CalibrationType != typeStr || istdCalRow.CalibrationType != typeStr)
                {
                    this.batchDataSet.Calibration.RemoveCalibrationRow(calRow);
                    this.batchDataSet.Calibration.RemoveCalibrationRow(istdCalRow);
                    --numCalRows;
                }
            }

            // If no calibration rows are left there is nothing to fit, so this throws. The
            // single-compound overload below does not check for this.
            if (numCalRows == 0)
            {
                throw new ApplicationException(
                    string.Format(Resources.Msg_NoCalPointsFound, compoundRow.CompoundName));
            }
        }

         private void FilterCalibrationRows(QuantitationDataSet.TargetCompoundRow compoundRow)
         {
            // Delete calibration rows that have different type than that of level 1 (calibration)
            // Calibration rows are guaranteed to be sorted by type and then level
            QuantitationDataSet.CalibrationRow[] calRows = compoundRow.GetCalibrationRows();
            string typeStr = Quantitative.CalibrationType.Calibration.ToString();
            for (int i = 0; i < calRows.Length; i++)
            {
                QuantitationDataSet.CalibrationRow calRow = calRows[i];

                if (calRow.CalibrationType != typeStr)
                {
                    this.batchDataSet.Calibration.RemoveCalibrationRow(calRow);
                }
            }
        }

        /// <summary>
        /// Add primary and secondary peaks
        /// </summary>
        private void AddPeaks(IPeakList peakList, QuantitationDataSet.TargetCompoundRow compoundRow, short userSelectedPeak)
        {
            
            // All target masses are filtered/summed masses.
            if (-1 == userSelectedPeak)
            {
                // When SelectedMZ is set it is passed together with MZ, and MZ alone is passed
                // otherwise.
                if (compoundRow.IsSelectedMZNull())
                {
                    quantEngine.AddPeaks(peakList, compoundRow.MZ);
                }
                else
                {
                    quantEngine.AddPeaks(peakList, compoundRow.SelectedMZ, compoundRow.MZ);
                }
            }
            else
            {
                if (compoundRow.IsSelectedMZNull())
                {
                    quantEngine.AddPeaks(peakList, compoundRow.MZ, (ushort)userSelectedPeak);
                }
                else
                {
                    quantEngine.AddPeaks(peakList, compoundRow.SelectedMZ, compoundRow.MZ, (ushort)userSelectedPeak);
                }
            }
        }

        /// <summary>
        /// Add primary and secondary qualifier peaks
        /// </summary>
        private void AddQualifierPeaks(IPeakList peakList, QuantitationDataSet.TargetQualifierRow qualifierRow, short userSelectedPeak)
        {
            // Extracted mass for all qualifiers is a filtered mass.
            if (-1 == userSelectedPeak)
            {
                if (qualifierRow.IsSelectedMZNull()) 
                {
                    quantEngine.AddPeaks(peakList, qualifierRow.MZ);
                }
                else
                {
                    quantEngine.AddPeaks(peakList, qualifierRow.SelectedMZ, qualifierRow.MZ);
                }
            }
            else
            {
                if (qualifierRow.IsSelectedMZNull()) 
                {
                    quantEngine.AddPeaks(peakList, qualifierRow.MZ, (ushort) userSelectedPeak);
                }
                else
                {
                    quantEngine.AddPeaks(peakList, qualifierRow.SelectedMZ, qualifierRow.MZ, (ushort) userSelectedPeak);
                }
            }
        }

        private void AddAreaCorrection(Compound compound, QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            IChromatogram chrom = GetAreaCorrectionChromatogram(compound, compoundRow);
            Quantitative.IIntegrator integrator = IntegratorFactory.GetIntegrator(compoundRow);
            IChromPeakList peakList = integrator.FindPeaks(chrom);
            
            quantEngine.AddPeaks(peakList, compoundRow.AreaCorrectionMZ);
        }

        /// <summary>
        /// Get area correction chromatogram possibly shifted in time
        /// for peak alignment
        /// </summary>
        private IChromatogram GetAreaCorrectionChromatogram(Compound compound, QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            // If no retention time adjustment, return chromatogram w/o shifting it.
            double timeShift = compound.Quantifier.GetRetentionTimeShift();
            // With no retention time shift, the chromatogram is read at the stored retention time.
            if (timeShift == 0)
            {
                return compound.Sample.DataAccess.GetAreaCorrectionChromatogram(compoundRow);
            }

            // Save the retention time.
            double saveRetentionTime = compoundRow.RetentionTime;
            try
            {
                // The retention time is shifted only for the duration of the read, and the finally
                // block always restores it on the real row.
                compoundRow.RetentionTime = saveRetentionTime + timeShift;
                return compound.Sample.DataAccess.GetAreaCorrectionChromatogram(compoundRow);
            }
            finally
            {
                compoundRow.RetentionTime = saveRetentionTime;
            }
        }
        
        private void SetCurveFitType(Compound compound, QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            // ISTDs have no curve of their own, so their fit settings are left alone.
            if (!compound.IsISTD)
            {
                // do not reset all compounds when processing a single compound
                // (the curve fit switch can change compounds other than this one).
                this.quantEngine.qdbms.SetCurveFitType(compoundRow.CompoundID, (CurveFitType)Enum.Parse(typeof(CurveFitType), compoundRow.CurveFit), true);
                this.quantEngine.qdbms.SetCurveOriginType(compoundRow.CompoundID, (CurveFitOrigin)Enum.Parse(typeof(CurveFitOrigin), compoundRow.CurveFitOrigin), true);
                this.quantEngine.qdbms.SetCurveWeightType(compoundRow.CompoundID, (CurveFitWeighting)Enum.Parse(typeof(CurveFitWeighting), compoundRow.CurveFitWeight), true);
            }
        }

        private void CopyResults(QuantitationDataSet.TargetCompoundRow toCompoundRow, QuantitationDataSet.TargetCompoundRow fromCompoundRow)
        {
            try
            {
                toCompoundRow.BeginEdit();

                foreach (QuantitationDataSet.PeakRow fromPeakRow in fromCompoundRow.GetPeakRowsByFK_TargetCompound_Peak())
                {
                    QuantitationDataSet.PeakRow newPeakRow = this.batchDataSet.Peak.NewPeakRow();
                    foreach (DataColumn col in fromPeakRow.Table.Columns)
                    {
                         // Columns are copied by name, so the source and target rows have to share
                         // the table schema.
                         newPeakRow[col.ColumnName] = fromPeakRow[col.ColumnName];
                    }

                    // The keys are replaced after the copy, so the copied row belongs to the
                    // target compound and not to the dummy sample.
                    newPeakRow.BatchID = toCompoundRow.BatchID;
                    newPeakRow.SampleID = toCompoundRow.SampleID;
                    newPeakRow.CompoundID = toCompoundRow.CompoundID;
                    this.batchDataSet.Peak.AddPeakRow(newPeakRow);

                    QuantitationDataSet.PeakQualifierRow[] fromPeakQualifierRows = fromPeakRow.GetPeakQualifierRows();
                    foreach (QuantitationDataSet.PeakQualifierRow fromPeakQualifierRow in fromPeakQualifierRows)
                    {
                        QuantitationDataSet.PeakQualifierRow newPeakQualifierRow = this.batchDataSet.PeakQualifier.NewPeakQualifierRow();
                        foreach (DataColumn col in fromPeakQualifierRow.Table.Columns)
                        {
                            newPeakQualifierRow[col.ColumnName] = fromPeakQualifierRow[col.ColumnName];
                        }

                        newPeakQualifierRow.BatchID = toCompoundRow.BatchID;
                        newPeakQualifierRow.SampleID = toCompoundRow.SampleID;
                        newPeakQualifierRow.CompoundID = toCompoundRow.CompoundID;
                        // Each qualifier row is attached to the newly added peak's PeakID, which
                        // may differ from the source peak's ID.
                        newPeakQualifierRow.PeakID = newPeakRow.PeakID;
                        this.batchDataSet.PeakQualifier.AddPeakQualifierRow(newPeakQualifierRow);
                    }
                }
            }
            finally
            {
                toCompoundRow.EndEdit();
            }
        }

        // Postprocess Curve fit status and r2 value.
        private void PostProcessCurveFitResults(QuantitationDataSet.TargetCompoundRow compoundRow, CurveFitStatus curveFitStatus, 
            string fitFormula, double r2)
        {
            /*
             * Internal standards do not have curve fit results in quant result table...
             * 
             * Except for reporting...
             */
            if (compoundRow.ISTDFlag)
            {
                ClearCompoundConcentration(compoundRow);
                compoundRow["CurveFitStatus"] = DBNull.Value;
                return;
            }

            // MaxValue indicates that concentration
            // is pos infinity - area ratio unknown response is bigger
            // than than the highest response of calibration standards
            if (curveFitStatus == CurveFitStatus.Ok)
            {
                compoundRow.CurveFitR2 = r2;
                compoundRow.CurveFitFormula = fitFormula;

                Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.PeakRow primaryPeakRow
                  = this.batchDataSet.FindPrimaryPeak(compoundRow);


                if (primaryPeakRow != null && !primaryPeakRow.IsCalculatedConcentrationNull())
                {
                    // MaxValue means the response lies above the highest calibration standard, so
                    // it is reported as Infinity.
                    if (Double.MaxValue == primaryPeakRow.CalculatedConcentration)
                    {
                        curveFitStatus = CurveFitStatus.Infinity;
                    }
                    else if (Double.MinValue == primaryPeakRow.CalculatedConcentration)
                    {
                        // MinValue counts as zero for blank samples and as Infinity for every
                        // other sample type.
                        if (!compoundRow.BatchRowParent.IsSampleTypeNull() && Quantitative.Enums.IsBlankSample(compoundRow.BatchRowParent.SampleType))
                        {
                            primaryPeakRow.CalculatedConcentration = 0;
                        }
                        else
                        {
                            curveFitStatus = CurveFitStatus.Infinity;
                        }
                    }
                    else if (primaryPeakRow.CalculatedConcentration < 0)
                    {
                        // A negative concentration is reported as zero.
                        primaryPeakRow.CalculatedConcentration = 0;
                    }
                }
            }

            compoundRow.CurveFitStatus = curveFitStatus.ToString();

            // Any status other than Ok clears both the calculated and final concentrations of
            // every peak.
            if (curveFitStatus != CurveFitStatus.Ok)
            {
                ClearCompoundConcentration(compoundRow);
                return;
            }

            PostProcessSecondaryPeakConcentrations(compoundRow);
        }

        /// <summary>
        /// After quant is done delete the temporary copies created
        /// to use for quant calculations.
        /// </summary>
        private void DeleteWorkingCopies(QuantitationDataSet.BatchRow dummySampleRow, QuantitationDataSet.TargetCompoundRow newCompoundRow, 
            QuantitationDataSet.TargetCompoundRow newIstdCompoundRow)
        {
            // Edit is ended when exception occurs. A copy is null when its copying failed.
            if (newCompoundRow != null)
                newCompoundRow.BeginEdit();
            if (newIstdCompoundRow != null)
            {
                newIstdCompoundRow.BeginEdit();
                CleanUpCompound(newIstdCompoundRow);
            }
            if (newCompoundRow != null)
                CleanUpCompound(newCompoundRow);
            dummySampleRow.EndEdit();

            this.batchDataSet.Batch.RemoveBatchRow(dummySampleRow);
        }

        private void CleanUpCompound(QuantitationDataSet.TargetCompoundRow newCompoundRow)
        {
            Compound.ClearResults(newCompoundRow);
            QuantitationDataSet.CalibrationRow[] calRows = newCompoundRow.GetCalibrationRows();
            QuantitationDataSet.TargetQualifierRow[] qualRows = newCompoundRow.GetTargetQualifierRows();
            
            // (2/17/2005)
            // Although only target qualifiers are used in the above quant calculations
            // both CalibrationRow and TargetQualifierRow are automatically created
            // for the newCompoundRow.
            //
            // (7/12/2005)
            // However, If calibration is stored into a file, this extra data hurts
            // so delete the TargetQualifierRow followed by the CalibrationRow.
            foreach (QuantitationDataSet.TargetQualifierRow qualRow in qualRows)
            {
                this.batchDataSet.TargetQualifier.RemoveTargetQualifierRow(qualRow);
            }

            foreach (QuantitationDataSet.CalibrationRow calRow in calRows)
            {
                this.batchDataSet.Calibration.RemoveCalibrationRow(calRow);
            }

            // The edit has to end before the row can be removed from the table.
            newCompoundRow.EndEdit();
            this.batchDataSet.TargetCompound.RemoveTargetCompoundRow(newCompoundRow);
        }

        private void ClearCompoundConcentration(QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            foreach (QuantitationDataSet.PeakRow peakRow in compoundRow.GetPeakRowsByFK_TargetCompound_Peak())
            {
                peakRow["CalculatedConcentration"] = DBNull.Value;
                // Fix for iteration #13: delete old Final concentrations when curvefit status is bad
                peakRow["FinalConcentration"] = DBNull.Value;
            }
        }

        // Fix for Iteration #13: delete old Final concentrations when curvefit status is bad.
        // Do this only for secondary peaks - primary concentration - if has value of +/- inf will be
        // dealt with downstream.
        private void PostProcessSecondaryPeakConcentrations(QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            foreach (QuantitationDataSet.PeakRow peakRow in compoundRow.GetPeakRowsByFK_TargetCompound_Peak())
            {
                // All secondary peaks must have calculated concentration if Quant results are valid
                if (peakRow.IsCalculatedConcentrationNull())
                {
                    continue;
                }

                // If no primary peak concentration is infinity, then secondary peak conc. must have value inf
                // In that case clear CalcConc and FinalConc of all secondary peaks' value
                if (Double.MaxValue == peakRow.CalculatedConcentration || Double.MinValue == peakRow.CalculatedConcentration)
                {
                    peakRow["CalculatedConcentration"] = DBNull.Value;
                    peakRow["FinalConcentration"] = DBNull.Value;
                }
            }
        }
    }
}
