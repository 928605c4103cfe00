using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using System.Globalization;
using TargetCompoundRow = Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.TargetCompoundRow;
using PeakRow = Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.PeakRow;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis
{
    /// <summary>
    /// A representation of the calibration data for a compound
    /// </summary>
    public class CompoundCalibration : BatchAnalysisBase
    {
        #region Trace constants
        private const string CatBase = "BatchAnalysis.CompoundCalibration";
        private const string CatInfo = "[INFO] BatchAnalysis.CompoundCalibration";
        private const string CatError = "[ERROR] BatchAnalysis.CompoundCalibration";
        private const string CatWarning = "[WARNING] BatchAnalysis.CompoundCalibration";
        #endregion  

        private Compound compound;
        private CalibrationCurveFit calCurveFit;
        private Dictionary<short, double> rrtTable;
        private int hasCalPoints = -1;

        internal CompoundCalibration(Compound compound)
        {
            this.compound = compound;
            this.rrtTable = new Dictionary<short, double>();

            TraceInfoMessage("Created");
        }


        #region Public properties

        /// <summary>
        /// The compound index
        /// </summary>
        public Compound Compound
        {
            get { return this.compound; }
        }

        /// <summary>
        /// The dataset the compound belongs to.
        /// </summary>
        public override BatchDataSet DataSet
        {
            get { return this.compound.DataSet; }
        }


        /// <summary>
        /// Curve fit status
        /// </summary>
        public CalibrationCurveFit CalCurveFit
        {
            get { return this.CalReferenceCompound.Calibration.calCurveFit; }
        }

        /// <summary>
        /// Reference to compound containing the calibration
        /// </summary>
        internal Compound CalReferenceCompound
        {
            get
            {
                Sample sample = this.compound.Sample;
                return sample.Batch.GetCalibrationReferenceCompound(this.compound);
            }
        }

        #endregion
        
        #region Public methods

        internal bool HasCalibrationPoints()
        {
            // hasCalPoints caches a tri-state: -1 not computed, 0 none, 1 at least one enabled
            // calibration row with response and concentration.
            if (-1 == this.hasCalPoints) //Need to calculate
            {
                this.hasCalPoints = HasCalibrationPointsImpl();
            }
            return this.hasCalPoints == 1;
        }

        private int HasCalibrationPointsImpl()
        {
            int hasPoints = 0;
            string levelType = CalibrationType.Calibration.ToString();
            foreach (QuantitationDataSet.CalibrationRow calRow in this.compound.CompoundRow.GetCalibrationRows())
            {
                if (!calRow.IsLevelResponseNull() && !calRow.IsLevelConcentrationNull() && !calRow.IsCalibrationTypeNull() && calRow.LevelEnable)
                    if (calRow.CalibrationType == levelType)
                    {
                        hasPoints = 1;
                        break;
                    }
            }
            return hasPoints;
        }

        /// <summary>
        /// Update the calibration table with all the calibration data from the batch.
        /// </summary>
        /// <param name="calSampleIds">List of sample IDs of calibration samples to update. If null, update all samples.</param>
        /// <param name="levelConcentration">If supplied and value is not null, set all calibration rows to this concentration value</param>
        /// <param name="average">true will apply averaging, false will ignore all replicates</param>
        internal void UpdateCalibrationTable(short[] calSampleIds, double? levelConcentration, bool average)
        {
            VerifyReadyForCalibration();
            bool isStandardAddition = this.compound.Sample.Batch.BatchAttributes.StandardAddition;
            // Standard addition and averaging always rebuild, because their rows depend on other
            // samples and on previous table content, not only on this object's dirty state.
            if(this.IsDirty() || average || isStandardAddition) 
            {
                // Reset before the rebuild so HasCalibrationPoints recomputes from the new rows.
                this.hasCalPoints = -1;
                // Disable DataGrid events while updating the calibration table
                try
                {
                    // Load mode and disabled column events are turned off in finally so a failed
                    // update never leaves the tables suspended.
                    this.DataSet.ColumnEventsDisabled = true;
                    this.DataSet.TargetCompound.BeginLoadData();
                    this.DataSet.Calibration.BeginLoadData();
                    UpdateCalibrationTableImpl(calSampleIds, levelConcentration, average);
                }
                finally
                {
                    this.DataSet.Calibration.EndLoadData();
                    this.DataSet.TargetCompound.EndLoadData();
                    this.DataSet.ColumnEventsDisabled = false;
                }
            }
            else
            {
                TraceInfoMessage("Skipping up-to-date");
            }
        }


        private void UpdateCalibrationTableImpl(short[] calSampleIds, double? levelConcentration, bool average)
        {
            TraceInfoMessage("Updating"); 
            
            Sample sample = Compound.Sample;
            Compound istdCompound = Compound.GetISTD();

            List<string> sortedLevelNames = null;
            Dictionary<string, QuantitationDataSet.CalibrationRow> calRowsByLevel = null;
            Dictionary<string, QuantitationDataSet.CalibrationRow> calRowsBySamplePath = null;
            QuantitationDataSet.CalibrationRow[] savedCalRows = null;
            QuantitationDataSet.CalibrationRow[] savedISTDCalRows = null;
            bool isStandardAddition = sample.Batch.BatchAttributes.StandardAddition;

            // For standard addition -- need to clean up before we gather calibration information
            // because we still need the original calibration levels to set-up the calibration table
            if (isStandardAddition)
            {
                // Old standard addition rows are removed before collecting information so the
                // saved copies and level names never include the previous zero point.
                CleanUpStandardAddition();
            }

            // Collect calibration information to set-up the calibration table
            CollectCalibrationInformation(out sortedLevelNames, out calRowsByLevel, out calRowsBySamplePath, out savedCalRows, out savedISTDCalRows);

            try
            {
                short levelId = 0;

                // Initialize the table with a copy of existing calibration data
                if (average == false && levelConcentration == null)
                {
                    // If not using averaged points or supplying a concentration value for table entries, we can delete the cal points
                    DeleteCalibration(false, calSampleIds);
                }
                else
                {
                    // Obtain an appropriate levelId
                    levelId = this.DataSet.FindUnusedCalibrationLevelID(compound.CompoundRow);
                }

                // Add the Standard Addition Zero Level
                if (isStandardAddition)
                {
                    HandleStandardAddition(sample, ref levelId);
                }

                // Update the table with current sample and calibration data
                if (calSampleIds == null)
                {
                    // Process all cal samples

                    // Note: Must loop through sorted levelNames to ensure that correct order
                    // is maintained when entering levels (for example 1,2,3,...,9,10 and not
                    // 1,2,10,3,4,5 ...
                    foreach (string levelName in sortedLevelNames)
                    {
                        TraceUpdateLevel(levelName);

                        // Get all cal samples that may match the cal level from all cal sets
                        CalibrationSample[] calibrationSamples = sample.GetCalibrationSamples(levelName);

                        // Try to locate the peak for each compound in the cal sample that matches the cal level
                        foreach (CalibrationSample calibrationSample in calibrationSamples)
                        {
                            TraceUsingCalibrationSample(calibrationSample);
                            Compound calibrationCompound = FindCalibrationCompound(Compound, calibrationSample);
                            if (calibrationCompound != null)
                            {
                                Compound calibrationIstdCompound = FindCalibrationCompound(istdCompound, calibrationSample);
                                CalibrateCompoundLevel(ref levelId, levelName, calRowsByLevel, calRowsBySamplePath, calibrationCompound, calibrationIstdCompound);
                            }
                        }
                    }
                }

                else
                {
                    // Only process the selected cal samples

                    foreach (short samId in calSampleIds)
                    {
                        // Each selected sample gets a fresh unused level ID, since the existing
                        // rows stay in the table.
                        levelId = DataSet.FindUnusedCalibrationLevelID(compound.CompoundRow);
                       
                        // Try to locate the peak for each selected calibration sample                      
                       
                        CalibrationSample calibrationSample = (CalibrationSample)compound.Sample.Batch.GetSample(samId);
                        Compound calibrationCompound = FindCalibrationCompound(Compound, calibrationSample);
                        Compound calibrationIstdCompound = FindCalibrationCompound(istdCompound, calibrationSample);
                        string calLevelName = calibrationSample.SampleRow.LevelName.ToString();
                        string calLevelType = calibrationSample.SampleRow.SampleType.ToString();

                        TraceUpdateLevel(calLevelName);
                        TraceUsingCalibrationSample(calibrationSample);

                        if (null != calibrationCompound)
                        {
                            // A sample whose level is unknown and with no supplied concentration
                            // is skipped without adding any row.
                            if (levelConcentration == null && calRowsByLevel.ContainsKey(calLevelName))
                            {
                                // Use an existing level concentration for the level 
                                double existingLevelConc = calRowsByLevel[calLevelName].LevelConcentration;
                                CalibrateCompoundLevel(ref levelId, calLevelName, calLevelType, existingLevelConc, calibrationCompound, calibrationIstdCompound);
                            }
                            else if (levelConcentration != null)
                            {
                                // Use the provided level concentration
                                CalibrateCompoundLevel(ref levelId, calLevelName, calLevelType, (double)levelConcentration, calibrationCompound, calibrationIstdCompound);
                            }
                        }
                    }
                }

                UpdateCalibrationTableAggregates(this.Compound);

                // The ISTD's average factor is refreshed after the new ISTD rows were added by the
                // level calibration.
                if (this.Compound.HasISTD())
                {
                    UpdateAverageResponseFactor(istdCompound.DataSet, istdCompound.CompoundRow);
                }

                // Update level RSD
                UpdateLevelRSD();

                // The state is set before HandleUnmatchedRows and the curve fit, so a throw there
                // still reaches the restore path while the table was marked processed.
                this.State = ProcessingState.Processed;
                this.compound.Invalidate();

                HandleUnmatchedRows(savedCalRows, savedISTDCalRows);

                // Do curve fit
                DoCurveFit();

                TraceInfoMessage("Finished updating");
            }
            catch (Exception)
            {
                TraceInfoMessage("UpdateCalibrationTable failed");
                RestoreCalibrationTable(this.compound, savedCalRows);
                if (this.compound.HasISTD())
                {
                    RestoreCalibrationTable(this.compound.GetISTD(), savedISTDCalRows);
                }
                TraceInfoMessage("Original calibration table restored");
                throw;
            }
            
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Does curve fit 
        /// </summary>
        internal void DoCurveFit()
        {
            if (!this.compound.IsISTD)
            {
                Sample sample = this.compound.Sample; 
                // Only the calibration reference sample fits the curve; the result is copied to
                // every compound in the reference set.
                if (sample.SampleRow.CalibrationReferenceSampleID == sample.SampleID)
                {
                    this.calCurveFit = new CalibrationCurveFit(this.compound.CompoundRow, this.compound.HasISTD());
                    this.calCurveFit.DoFit();
                    if (this.calCurveFit.IsSolved)
                    {
                        double r2 = this.calCurveFit.R2;
                        string status = this.calCurveFit.Status.ToString();
                        string equation = this.calCurveFit.FitEquation;

                        Compound[] compoundSet = sample.Batch.GetCompoundReferenceSet(sample, this.compound.CompoundID);

                        foreach (Compound compound in compoundSet)
                        {
                            TargetCompoundRow compoundRow = compound.CompoundRow;
                            compoundRow.CurveFitR2 = r2;
                            compoundRow.CurveFitFormula = equation;
                            compoundRow.CurveFitStatus = status;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Performs clean up for standard addition
        /// </summary>        
        internal void CleanUpStandardAddition()
        {            
            Sample sample = compound.Sample;    
            
            // Remove cal rows in calibration table for curve sample
            BatchDataSet batchDataSet = sample.Batch.DataSet;
            // The filter string is built from numeric IDs and a fixed enum name, so no quoting of
            // user text is involved.
            QuantitationDataSet.CalibrationRow[] currentCalRows = (QuantitationDataSet.CalibrationRow[])batchDataSet.Calibration.
                Select("SampleID=" + sample.SampleID + " AND CompoundID=" + compound.CompoundID + 
                " AND CalibrationType='" + CalibrationType.StandardAddition.ToString() + "'");
            foreach (QuantitationDataSet.CalibrationRow calRow in currentCalRows)
            {
                batchDataSet.Calibration.RemoveCalibrationRow(calRow);
            }
            
            // Remove cal rows in calibration table for ISTD curve sample
            Compound istdCompound = compound.GetISTD();
            if (null != istdCompound)
            {
                 currentCalRows = (QuantitationDataSet.CalibrationRow[])batchDataSet.Calibration.
                     Select("SampleID=" + sample.SampleID + " AND CompoundID=" + istdCompound.CompoundID +
                     " AND CalibrationType='" + CalibrationType.StandardAddition.ToString() + "'");
                foreach (QuantitationDataSet.CalibrationRow calRow in currentCalRows)
                {
                    batchDataSet.Calibration.RemoveCalibrationRow(calRow);
                }
            }
        }

        private void HandleStandardAddition(Sample sample, ref short levelId)
        {
            // Only the first standard addition sample found in the reference set supplies the zero
            // point.
            Compound[] otherCompounds = sample.Batch.GetCompoundReferenceSet(sample, this.compound.CompoundID);

            // Check for zero standard in the set of selected samples.
            // Add the zero std as the first data point for compound.
            foreach (Compound otherCompound in otherCompounds)
            {
                if (otherCompound.Sample.SampleType == SampleType.StandardAddition)
                {
                    AddZeroStandardAdditionPoint(sample, otherCompound, ref levelId);
                    break;
                }
            }
        }

           
        private static void AddZeroStandardAdditionPoint(Sample sample, Compound zeroStandardCompound, ref short levelId)
        {
            const short CalLevelStd0 = 0;

            // Get info from zero standard sample
            Sample zeroStandardSample = zeroStandardCompound.Sample;
            // A zero standard with no level name gets the fixed name "0_" so it still groups as
            // its own level.
            string levelName = zeroStandardSample.SampleRow.IsLevelNameNull() || zeroStandardSample.SampleRow.LevelName == string.Empty ?
                "0_" : zeroStandardSample.SampleRow.LevelName;

            Batch batch = sample.Batch;
            BatchDataSet batchDataSet = batch.DataSet;
            QuantitationDataSet.PeakRow quantPeakRow = zeroStandardCompound.Quantifier.PeakRow;
            string calibrationSTDPathName = zeroStandardCompound.Sample.DataAccess.SampleDataPath;

            bool foundTargetPeak = false;
            if (quantPeakRow != null && !quantPeakRow.IsTargetResponseNull())
            {
                foundTargetPeak = true;
            }

            // Save the acquisition date/time
            DateTime calibrationSTDAcquisitionDateTime = zeroStandardSample.SampleRow.AcqDateTime;
      
            // Handle calibration level for ISTD if using ISTD
            bool hasIstd = zeroStandardCompound.HasISTD();
            bool foundIstd = false;
            Compound zeroStandardIstdCompound = zeroStandardCompound.GetISTD();
            double istdResponse = 0.0;
            if (hasIstd)
            {
                istdResponse = zeroStandardIstdCompound.Quantifier.Response;
                // An ISTD response of exactly zero counts as a missing ISTD peak.
                foundIstd = (istdResponse != 0.0);
            }

            // Add the calibration level
            // The peaks are required to create the Calibration table even if standard zero
            if (foundTargetPeak == true && (foundIstd == true || hasIstd == false))
            {
                // Create the new Calibration level for standard addition
                QuantitationDataSet.CalibrationRow calibrationRow = batchDataSet.Calibration.NewCalibrationRow();
                calibrationRow.BatchID = batch.BatchID;
                calibrationRow.SampleID = sample.SampleID;
                calibrationRow.CompoundID = zeroStandardCompound.CompoundID;
                calibrationRow.LevelID = levelId;
                calibrationRow.CalibrationType = CalibrationType.StandardAddition.ToString();
                calibrationRow.LevelName = levelName;
                calibrationRow.LevelResponse = quantPeakRow.TargetResponse;
                // Standard addition places the unspiked sample at concentration zero as the first
                // point of the curve.
                calibrationRow.LevelConcentration = CalLevelStd0;  // concentration value is zero for standard addition
                calibrationRow.LevelAverageCounter = 1;
                calibrationRow.LevelEnable = true;
                calibrationRow.CalibrationSTDPathName = zeroStandardSample.DataAccess.SampleDataPath;
                calibrationRow.CalibrationSTDAcquisitionDateTime = calibrationSTDAcquisitionDateTime;
                // A standard addition zero level has concentration zero, so its response factor is
                // infinite by definition and is left out of the average response factor.
                calibrationRow.LevelResponseFactor = (quantPeakRow.TargetResponse > 0) ? Double.PositiveInfinity : Double.NegativeInfinity;
                calibrationRow.LevelLastUpdateTime = System.DateTime.Now;
                batchDataSet.Calibration.AddCalibrationRow(calibrationRow);
            }
            else
            {
                string errorMessage = String.Format(CultureInfo.InvariantCulture,
                    "Target peak not found for level {0} of compound {1} in zero standard sample {2}",
                    levelName, zeroStandardCompound.CompoundRow.CompoundName, zeroStandardSample.SampleRow.DataFileName);
                Trace.WriteLineIf(ts.TraceError, errorMessage, CatError);

                // The peaks are required to create the Calibration table even if standard zero
                CreateMethodZeroStdRow(batchDataSet, zeroStandardCompound.CompoundRow, levelName, sample, levelId, CalLevelStd0);
            }

            // Handle ISTD if using ISTD
            if (hasIstd)
            {                
                if (foundIstd == true)
                {
                    // Create the new Calibration level for standard addition
                    QuantitationDataSet.CalibrationRow calibrationRow = batchDataSet.Calibration.NewCalibrationRow();
                    calibrationRow.BatchID = batch.BatchID;
                    calibrationRow.SampleID = sample.SampleID;
                    calibrationRow.CompoundID = zeroStandardIstdCompound.CompoundID;
                    calibrationRow.LevelID = levelId;
                    calibrationRow.CalibrationType = CalibrationType.StandardAddition.ToString();
                    calibrationRow.LevelName = levelName;
                    calibrationRow.LevelResponse = istdResponse;
                    calibrationRow.LevelConcentration = zeroStandardIstdCompound.CompoundRow.ISTDConcentration;
                    calibrationRow.LevelAverageCounter = 1;
                    calibrationRow.LevelEnable = true;
                    calibrationRow.CalibrationSTDPathName = calibrationSTDPathName;
                    calibrationRow.CalibrationSTDAcquisitionDateTime = calibrationSTDAcquisitionDateTime;
                    calibrationRow.LevelResponseFactor = (istdResponse > 0) ? Double.PositiveInfinity : Double.NegativeInfinity;
                    calibrationRow.LevelLastUpdateTime = System.DateTime.Now;
                    batchDataSet.Calibration.AddCalibrationRow(calibrationRow);                    
                }
                else
                {
                    // ISTD not found in the standard addition zero level sample                    
                    string errorMessage = String.Format(CultureInfo.InvariantCulture,
                        "ISTD peak not found for level {0} of compound {1} in zero standard sample {2}",
                        levelName, zeroStandardCompound.CompoundRow.CompoundName, zeroStandardSample.SampleRow.DataFileName);
                    Trace.WriteLineIf(ts.TraceError, errorMessage, CatError);

                    // The peaks are required to create the Calibration table even if standard zero
                    CreateMethodZeroStdRow(batchDataSet, zeroStandardIstdCompound.CompoundRow, levelName, sample, levelId, zeroStandardIstdCompound.CompoundRow.ISTDConcentration);

                }
            }

            // Update levelId for next level
            levelId++;
        }

        /// <summary>
        /// Update the RSD of each calibration level, for calibration, QC and standard addition rows
        /// </summary>
        internal void UpdateLevelRSD()
        {
            // Get rows by level
            List<string> sortedLevelNames = null;
            Dictionary<string, List<QuantitationDataSet.CalibrationRow>> calRowsByLevel = this.compound.Calibration.GetCalRowsByLevel(out sortedLevelNames);
            Dictionary<string, List<QuantitationDataSet.CalibrationRow>> istdCalRowsByLevel = null;
            bool hasIstd = this.compound.HasISTD();
            if (hasIstd)
            {
                List<string> istdSortedLevelNames = null;
                istdCalRowsByLevel = this.compound.GetISTD().Calibration.GetCalRowsByLevel(out istdSortedLevelNames);
                ValidateCompoundCalibrationTable(calRowsByLevel, sortedLevelNames, istdCalRowsByLevel, istdSortedLevelNames);
            }

            double istdConcentration = this.compound.Calibration.GetISTDConcentration();
            foreach (String levelName in sortedLevelNames)
            {
                List<QuantitationDataSet.CalibrationRow> calRowsInLevel = calRowsByLevel[levelName];
                List<QuantitationDataSet.CalibrationRow> istdCalRowsInLevel = (hasIstd && istdCalRowsByLevel.ContainsKey(levelName)) ?
                    istdCalRowsByLevel[levelName] : null;
                double[] zeroLevelRelResponse = GetZeroLevelRelativeResponse(calRowsInLevel, istdCalRowsInLevel);
                CalibrationLevel levelStats = new CalibrationLevel(levelName, hasIstd, istdConcentration, calRowsInLevel, zeroLevelRelResponse);

                // Clear all rows in the level
                foreach (QuantitationDataSet.CalibrationRow calRow in calRowsInLevel)
                {
                    // RSD is cleared first so rows of levels with one enabled replicate end up
                    // with no value.
                    calRow["LevelRSD"] = System.DBNull.Value;
                }

                // Calibration RSD
                if (levelStats.EnabledReplicateCount > 1)
                {
                    string calibrationType = CalibrationType.Calibration.ToString();
                    string standardAdditionType = CalibrationType.StandardAddition.ToString();
                    foreach (QuantitationDataSet.CalibrationRow calRow in calRowsInLevel)
                    {
                        if ((calRow.CalibrationType == calibrationType || calRow.CalibrationType == standardAdditionType) && calRow.LevelEnable)
                        {
                            // RSD in percent is 100 * standard deviation / mean, for example 100 *
                            // 5 / 200 = 2.5; a zero mean response gives infinity or NaN.
                            calRow.LevelRSD = (100 * levelStats.ResponseStandardDeviation) / levelStats.AverageResponse;
                        }
                    }
                }

                // QC RSD
                if (levelStats.EnabledQCReplicateCount > 1)
                {
                    string levelType = CalibrationType.QC.ToString();
                    foreach (QuantitationDataSet.CalibrationRow calRow in calRowsInLevel)
                    {
                        if (calRow.CalibrationType == levelType && calRow.LevelEnable)
                        {
                            calRow.LevelRSD = (100 * levelStats.ResponseStandardDeviationQC) / levelStats.AverageQCResponse;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Return the relative retention time of the level identified by its level ID.
        /// </summary>
        /// <param name="levelId"></param>
        /// <returns>the relative retention time of the level / a negative value if the 
        /// relative retention time is not available</returns>
        internal double GetRelativeRetentionTime(short levelId)
        {
            if (!this.rrtTable.ContainsKey(levelId))
            {
                // -1 marks a level without RRT; callers keep only values of zero or more.
                return -1;
            }
            return this.rrtTable[levelId];
        }
        #endregion

        #region Private methods

        private void VerifyReadyForCalibration()
        {
            bool found = false;

            // Throws when no calibration sample holds this compound with at least one peak, before
            // any table change is made.
            CalibrationSample[] allCalSamples = this.Compound.Sample.Batch.GetCalibrationSamples(this.Compound.Sample);

            foreach (CalibrationSample calSample in allCalSamples)
            {
                if (calSample.ContainsCompound(this.Compound.CompoundID))
                {
                    Compound calCompound = calSample.GetCompound(this.Compound.CompoundID);
                    if (calCompound.CompoundRow.GetPeakRowsByFK_TargetCompound_Peak().Length > 0)
                    {
                        found = true;
                        break;
                    }
                }
            }

            if (!found)
            {
                throw new ApplicationException (String.Format(CultureInfo.CurrentUICulture, 
                    Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties.Resources.Msg_NotReadyForCalibration, this.Compound.CompoundRow.CompoundName));
            }
        }

        /// <summary>
        /// Collect calibration information available prior to update
        /// </summary>
        /// <param name="sortedLevelNames">Sorted level names found in the calibration table</param>
        /// <param name="calRowsByLevel">Dictionary containing level names and the associated calibration row information</param>
        /// <param name="calRowsBySamplePath">Dictionary containing calibration sample paths and the associated calibration row information</param>
        /// <param name="savedCalRows">Info on all calibration rows before update.</param>
        /// <param name="savedISTDCalRows">Info on all ISTD calibration rows before update</param>
        private void CollectCalibrationInformation(out List<string> sortedLevelNames, out Dictionary<string, QuantitationDataSet.CalibrationRow> calRowsByLevel,
                out Dictionary<string, QuantitationDataSet.CalibrationRow> calRowsBySamplePath, out QuantitationDataSet.CalibrationRow[] savedCalRows, out QuantitationDataSet.CalibrationRow[] savedISTDCalRows)
        {
            // Find level names
            sortedLevelNames = new List<string>();
            calRowsByLevel = new Dictionary<string, QuantitationDataSet.CalibrationRow>();
            calRowsBySamplePath = new Dictionary<string, QuantitationDataSet.CalibrationRow>();
            List<QuantitationDataSet.CalibrationRow> saveList = new List<QuantitationDataSet.CalibrationRow>();
            QuantitationDataSet batchDataSet = this.Compound.Sample.Batch.DataSet;

            QuantitationDataSet.CalibrationRow calRowCopy;
            string levelName;
            foreach (QuantitationDataSet.CalibrationRow calRow in this.Compound.CompoundRow.GetCalibrationRows())
            {
                calRowCopy = SaveCalibrationRow(batchDataSet, calRow, saveList);

                levelName = calRow.LevelName;
                if (false == calRowsByLevel.ContainsKey(levelName))
                {
                    calRowsByLevel.Add(levelName, calRowCopy);
                    sortedLevelNames.Add(levelName);
                }

                if (calRow.IsCalibrationSTDPathNameNull() == false && false == calRowsBySamplePath.ContainsKey(calRow.CalibrationSTDPathName))
                {
                    calRowsBySamplePath.Add(calRow.CalibrationSTDPathName, calRowCopy);
                }                
            }
            // Numeric level names sort by value, so "2" comes before "10", and before any other
            // name; the other names sort as strings. The order of rows added below follows this list.
            sortedLevelNames.Sort((a, b) =>
            {
                double x, y;
                bool isNumberA = double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                bool isNumberB = double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                return (isNumberA && isNumberB) ? x.CompareTo(y) : (isNumberA != isNumberB) ? (isNumberA ? -1 : 1) : string.Compare(a, b);
            });

            savedCalRows = saveList.ToArray();

            // Collect ISTD calibration information
            {
                List<QuantitationDataSet.CalibrationRow> saveISTDList = new List<QuantitationDataSet.CalibrationRow>();
                if (this.Compound.HasISTD()) // Not ISTD, has ISTD
                {

                    foreach (QuantitationDataSet.CalibrationRow istdCalRow in this.Compound.GetISTD().CompoundRow.GetCalibrationRows())
                    {
                        SaveCalibrationRow(batchDataSet, istdCalRow, saveISTDList);
                    }
                }
                savedISTDCalRows = saveISTDList.ToArray();
            }
        }

        private QuantitationDataSet.CalibrationRow SaveCalibrationRow(QuantitationDataSet batchDataSet, QuantitationDataSet.CalibrationRow calibrationRow, List<QuantitationDataSet.CalibrationRow> saveList)
        {
            // A row without a level name cannot be grouped by level, so the update stops before
            // anything is changed.
            if (calibrationRow.IsLevelNameNull())
            {
                string message = String.Format(CultureInfo.InvariantCulture, 
                    Properties.Resources.Msg_CalibrationLevelNameNull, calibrationRow.LevelID);
                 Trace.WriteLineIf(ts.TraceError, message, CatError);
                 message = String.Format(CultureInfo.CurrentUICulture,
                    Properties.Resources.Msg_CalibrationLevelNameNull, calibrationRow.LevelID);
                throw new System.ApplicationException(message);
            }

            // Note: Copy instead of reference since calibration table is to be modified. If reference is used, and
            // UpdateCalibrationTable fails midway, the saved calibration rows will have been modified since the same
            // instance (rows passed by reference) is used as valid calibration row, causing original information to be lost.
            QuantitationDataSet.CalibrationRow calRowCopy = batchDataSet.Calibration.NewCalibrationRow();
            foreach (DataColumn column in batchDataSet.Calibration.Columns)
            {
                calRowCopy[column.ColumnName] = calibrationRow[column.ColumnName];
            }

            saveList.Add(calRowCopy);
            return calRowCopy;
        }

        private static void RestoreCalibrationTable(Compound compound, QuantitationDataSet.CalibrationRow[] savedCalRows)
        {
            BatchDataSet batchDataSet = compound.DataSet;
            QuantitationDataSet.CalibrationDataTable calTable = batchDataSet.Calibration;
            foreach (QuantitationDataSet.CalibrationRow dstRow in compound.CompoundRow.GetCalibrationRows())
            {
                calTable.RemoveCalibrationRow(dstRow);
            }
            foreach (QuantitationDataSet.CalibrationRow srcRow in savedCalRows)
            {
                calTable.AddCalibrationRow(srcRow);
            }
        }

        private static Compound FindCalibrationCompound(Compound targetCompound, CalibrationSample calibrationSample)
        {
            Compound calCompound = null;
            // Returns null when either argument is null, when the sample lacks the compound, or
            // when the names differ, so a compound is only calibrated against the same-named
            // compound.
            if (targetCompound != null && calibrationSample != null)
            {
                try
                {
                    calCompound = calibrationSample.GetCompound(targetCompound.CompoundID);
                    TargetCompoundRow targetCompoundRow = targetCompound.CompoundRow;
                    TargetCompoundRow calCompoundRow = calCompound.CompoundRow;

                    if (calCompoundRow.IsCompoundNameNull())
                    {
                        if (ts.TraceWarning)
                        {
                            Trace.WriteLine((calCompound.IsISTD ? "ISTD " : "") + "Calibration compound name is null" + calCompound.TraceString, CatWarning);
                        }
                        calCompound = null;
                    }
                    else if (calCompoundRow.CompoundName != targetCompoundRow.CompoundName)
                    {
                        if (ts.TraceWarning)
                        {
                            Trace.WriteLine((calCompound.IsISTD ? "ISTD " : "") + "Calibration compound name doesn't match target compound name = " + targetCompoundRow.CompoundName + calCompound.TraceString, CatWarning);
                        }
                        calCompound = null;
                    }
                }
                catch (Exception)
                {
                    Trace.WriteLineIf(ts.TraceWarning, "Calibration compound not found for target compound" + targetCompound.TraceString, CatWarning);

                }
            }
            return calCompound;
        }

        private void CalibrateCompoundLevel(
            ref short levelId,
            string levelName,
            Dictionary<string, QuantitationDataSet.CalibrationRow> calRowsByLevel,
            Dictionary<string, QuantitationDataSet.CalibrationRow> calRowsBySamplePath,
            Compound calibrationCompound,
            Compound calibrationIstdCompound
            )
        {
            BatchDataSet batchDataSet = this.Compound.Sample.Batch.DataSet;

            // Get info from the target compound and its sample
            TargetCompoundRow targetCompoundRow = this.Compound.CompoundRow;
            Sample sample = this.Compound.Sample;
            Sample calibrationSample = calibrationCompound.Sample;
            string calibrationSamplePath = calibrationSample.SampleRow.DataFileName;
            string calibrationSampleFullPath = calibrationSample.DataAccess.SampleDataPath;
            DateTime calibrationSampleAcqTime = calibrationSample.SampleRow.AcqDateTime;

            Batch batch = sample.Batch;

            // An empty path dictionary means the saved table had no sample-linked rows (a
            // method-only table), so rows are matched purely by level name and the mismatch trace
            // below is skipped.
            bool addLevel = calRowsBySamplePath.Count == 0;
            bool enabled = true;
            double appearanceCounter = 1.0;
            QuantitationDataSet.CalibrationRow levelNameCalRow = null;
            if (calRowsBySamplePath.ContainsKey(calibrationSampleFullPath))
            {
                levelNameCalRow = calRowsBySamplePath[calibrationSampleFullPath];
                enabled = levelNameCalRow.LevelEnable;
                appearanceCounter = levelNameCalRow.LevelAverageCounter;
            }
            else
            {
                // Handle the use of Quantitation method: If not null, at least one cal row without cal sample path was present in calRowsBySamplePath;
                // Hence if we are forcing an UpdateCalibrationTable operation using a method, we have to proceed by calling the compound calibration for
                // each cal level based on its name: there might be several samples identified with the same name (set, not level!)
                if (!addLevel)
                {
                    TraceInfoMessage("No matching calibration point for cal sample " + calibrationSampleFullPath);
                }
                if (calRowsByLevel.ContainsKey(levelName))
                {
                    levelNameCalRow = calRowsByLevel[levelName];
                    enabled = levelNameCalRow.LevelEnable;
                    appearanceCounter = levelNameCalRow.LevelAverageCounter;
                }
            }

            // Default values
            double levelResponse = 0.0;
            // Throws KeyNotFoundException when the level name was never in the saved table;
            // callers only pass names taken from sortedLevelNames, which come from the same
            // dictionary.
            double levelConcentration = calRowsByLevel[levelName].LevelConcentration;
            double levelIstdResponse = 0.0;
            double levelIstdConcentration = 0.0;

            // Get appropriate peak
            PeakRow calibrationPeak = calibrationCompound.Quantifier.PeakRow;
            bool foundTargetPeak = false;
            bool foundIstd = false;
            bool hasIstd = false;
            if (calibrationPeak != null)
            {
                foundTargetPeak = true;
                levelResponse = calibrationCompound.Quantifier.Response;
            }

            if (null != calibrationIstdCompound)
            {
                hasIstd = true;
                PeakRow calibrationIstdPeak = calibrationIstdCompound.Quantifier.PeakRow;
                if (calibrationIstdPeak != null)
                {
                    foundIstd = true;
                    levelIstdResponse = calibrationIstdCompound.Quantifier.Response;

                    levelIstdConcentration = GetCorrectedISTDConcentration(calibrationCompound, calibrationIstdCompound.CompoundRow.ISTDConcentration);

                    // Add relative retention time to the table
                    // internal standard
                    if (foundTargetPeak)
                    {
                        // Relative retention time is target RT over ISTD RT, for example 6.0 / 5.0
                        // gives 1.2; only the first value seen for a level ID is kept.
                        double rrt = calibrationPeak.RetentionTime / calibrationIstdPeak.RetentionTime;
                        if (!this.rrtTable.ContainsKey(levelId))
                        {
                            this.rrtTable.Add(levelId, rrt);
                        }
                    }
                }
            }

            //  Update in compoundCalibrationTable in case of manual concentration update
            calibrationCompound.CompoundRow.ExpectedConcentration = levelConcentration;

            // Peaks are required to create Calibration table even if missing so add with or without response value
            if (foundTargetPeak && (foundIstd || !hasIstd))
            {
                //  Add in batchDataSet
                QuantitationDataSet.CalibrationRow calibrationRow = batchDataSet.Calibration.NewCalibrationRow();
                calibrationRow.BatchID = batch.BatchID;
                calibrationRow.SampleID = sample.SampleID;
                calibrationRow.CompoundID = this.Compound.CompoundID;
                calibrationRow.LevelID = levelId;
                calibrationRow.CalibrationType = calibrationSample.SampleType.ToString();
                calibrationRow.LevelName = levelName;
                calibrationRow.LevelResponse = levelResponse;
                calibrationRow.LevelConcentration = levelConcentration;
                calibrationRow.LevelAverageCounter = appearanceCounter;
                calibrationRow.LevelEnable = enabled;
                calibrationRow.CalibrationSTDPathName = calibrationSampleFullPath;
                calibrationRow.CalibrationSTDAcquisitionDateTime = calibrationSampleAcqTime;

                // RF is to be updated by CalibrationLevel when appropriate (e.g. replicate averaging case)
                if (hasIstd)
                {
                    // With ISTD the factor is (response / concentration) * (ISTD concentration /
                    // ISTD response); for response 200, concentration 10, ISTD concentration 5 and
                    // ISTD response 50 this gives 20 * 0.1 = 2. A zero concentration or ISTD
                    // response gives an infinite factor whose sign follows the response, and
                    // infinite factors are excluded from the average.
                    calibrationRow.LevelResponseFactor = (levelConcentration != 0 && levelIstdResponse != 0) ?
                                                            (levelResponse / levelConcentration) * levelIstdConcentration / levelIstdResponse :
                                                            (levelResponse >= 0.0 ? Double.PositiveInfinity : Double.NegativeInfinity);
                }
                else
                {
                    // Without ISTD the factor is response over concentration, for example 300 / 15
                    // = 20; a zero concentration yields positive infinity for a non-negative
                    // response.
                    calibrationRow.LevelResponseFactor = (levelConcentration != 0) ?
                                                            levelResponse / levelConcentration :
                                                            (levelResponse >= 0.0 ? Double.PositiveInfinity : Double.NegativeInfinity);
                }

                calibrationRow.LevelLastUpdateTime = System.DateTime.Now;
                batchDataSet.Calibration.AddCalibrationRow(calibrationRow);
            }

            else // missing peaks
            {
                String errorMessage = String.Format(CultureInfo.InvariantCulture,
                    "Target peak not found for level {0} of compound {1} in calibration sample {2}",
                    levelName, targetCompoundRow.CompoundName, calibrationSamplePath);
                Trace.WriteLineIf(ts.TraceError, errorMessage, CatError);

                // Peaks are required to create Calibration table even if missing so add (with no response value)
                CreateMethodCalibrationRow(batchDataSet, this.compound.CompoundRow, levelNameCalRow, levelId, levelConcentration);
            }
            // ISTD            
            if (hasIstd)
            {
                Compound istdCompound = this.Compound.GetISTD();
                if (foundIstd)
                {
                    calibrationSample = calibrationIstdCompound.Sample;
                    QuantitationDataSet.CalibrationRow calibrationRow = batchDataSet.Calibration.NewCalibrationRow();
                    calibrationRow.BatchID = batch.BatchID;
                    calibrationRow.SampleID = sample.SampleID;
                    calibrationRow.CompoundID = istdCompound.CompoundID;
                    calibrationRow.LevelID = levelId;
                    calibrationRow.CalibrationType = calibrationSample.SampleType.ToString();
                    calibrationRow.LevelName = levelName;
                    calibrationRow.LevelResponse = levelIstdResponse;
                    calibrationRow.LevelConcentration = levelIstdConcentration;
                    calibrationRow.LevelAverageCounter = 1;
                    calibrationRow.LevelEnable = true;
                    calibrationRow.CalibrationSTDPathName = calibrationSampleFullPath;
                    calibrationRow.CalibrationSTDAcquisitionDateTime = calibrationSampleAcqTime;
                    // The ISTD row's own factor is its response over its corrected concentration,
                    // for example 50 / 5 = 10.
                    calibrationRow.LevelResponseFactor = (levelIstdConcentration != 0) ? levelIstdResponse / levelIstdConcentration :
                                (levelIstdResponse >= 0.0 ? Double.PositiveInfinity : Double.NegativeInfinity);
                    calibrationRow.LevelLastUpdateTime = System.DateTime.Now;
                    batchDataSet.Calibration.AddCalibrationRow(calibrationRow);
                }
                else
                {
                    // ISTD not found
                    String errorMessage = String.Format(CultureInfo.InvariantCulture,
                        "ISTD peak not found for level {0} of compound {1} in calibration sample {2}",
                        levelName, targetCompoundRow.CompoundName, calibrationSamplePath);
                    Trace.WriteLineIf(ts.TraceError, errorMessage, CatError);
                    
                    // Peaks are required to create Calibration table even if missing so add (with no response value)
                    CreateMethodCalibrationRow(batchDataSet, istdCompound.CompoundRow, levelNameCalRow, levelId, levelIstdConcentration);
                }
            }

            levelId++;
        }

        private void CalibrateCompoundLevel(
    ref short levelId,
    string levelName,
    string levelType,
    double levelConcentration,
    Compound calibrationCompound,
    Compound calibrationIstdCompound
    )
        {
            BatchDataSet batchDataSet = this.Compound.Sample.Batch.DataSet;

            // Get info from the target compound and its sample
            TargetCompoundRow targetCompoundRow = this.Compound.CompoundRow;
            Sample sample = this.Compound.Sample;
            Sample calibrationSample = calibrationCompound.Sample;
            string calibrationSamplePath = calibrationSample.SampleRow.DataFileName;
            string calibrationSampleFullPath = calibrationSample.DataAccess.SampleDataPath;
            DateTime calibrationSampleAcqTime = calibrationSample.SampleRow.AcqDateTime;

            Batch batch = sample.Batch;

            bool enabled = true;
            double appearanceCounter = 1.0;
            QuantitationDataSet.CalibrationRow levelNameCalRow = null;            

            // Default values                      
            double levelResponse = 0.0;            
            double levelIstdResponse = 0.0;
            double levelIstdConcentration = 0.0;

            // Get appropriate peak
            PeakRow calibrationPeak = calibrationCompound.Quantifier.PeakRow;
            bool foundTargetPeak = false;
            bool foundIstd = false;
            bool hasIstd = false;
            if (calibrationPeak != null)
            {
                foundTargetPeak = true;
                levelResponse = calibrationCompound.Quantifier.Response;
            }

            if (null != calibrationIstdCompound)
            {
                hasIstd = true;
                PeakRow calibrationIstdPeak = calibrationIstdCompound.Quantifier.PeakRow;
                if (calibrationIstdPeak != null)
                {
                    foundIstd = true;
                    levelIstdResponse = calibrationIstdCompound.Quantifier.Response;

                    levelIstdConcentration = GetCorrectedISTDConcentration(calibrationCompound, calibrationIstdCompound.CompoundRow.ISTDConcentration);

                    // Add relative retention time to the table
                    // internal standard
                    if (foundTargetPeak)
                    {
                        double rrt = calibrationPeak.RetentionTime / calibrationIstdPeak.RetentionTime;
                        if (!this.rrtTable.ContainsKey(levelId))
                        {
                            this.rrtTable.Add(levelId, rrt);
                        }
                    }
                }
            }

            //  Update in compoundCalibrationTable in case of manual concentration update
            calibrationCompound.CompoundRow.ExpectedConcentration = levelConcentration;

            // Peaks are required to create Calibration table even if missing so add with or without response value
            if (foundTargetPeak && (foundIstd || !hasIstd))
            {
                // Rows are keyed by the full sample path here, ignoring method rows, so
                // re-averaging the same data file never adds it twice.
                if (!IsCalRowAlreadyExist(targetCompoundRow.GetCalibrationRows(), calibrationSampleFullPath))
                {
                    //  Add in batchDataSet
                    QuantitationDataSet.CalibrationRow calibrationRow = batchDataSet.Calibration.NewCalibrationRow();
                    calibrationRow.BatchID = batch.BatchID;
                    calibrationRow.SampleID = sample.SampleID;
                    calibrationRow.CompoundID = this.Compound.CompoundID;
                    calibrationRow.LevelID = levelId;
                    calibrationRow.CalibrationType = levelType;
                    calibrationRow.LevelName = levelName;
                    calibrationRow.LevelResponse = levelResponse;
                    calibrationRow.LevelConcentration = levelConcentration;
                    calibrationRow.LevelAverageCounter = appearanceCounter;
                    calibrationRow.LevelEnable = enabled;
                    calibrationRow.CalibrationSTDPathName = calibrationSampleFullPath;
                    calibrationRow.CalibrationSTDAcquisitionDateTime = calibrationSampleAcqTime;

                    // RF is to be updated by CalibrationLevel when appropriate (e.g. replicate averaging case)
                    if (hasIstd)
                    {
                        calibrationRow.LevelResponseFactor = (levelConcentration != 0 && levelIstdResponse != 0) ?
                                                                (levelResponse / levelConcentration) * levelIstdConcentration / levelIstdResponse :
                                                                (levelResponse >= 0.0 ? Double.PositiveInfinity : Double.NegativeInfinity);
                    }
                    else
                    {
                        calibrationRow.LevelResponseFactor = (levelConcentration != 0) ?
                                                                levelResponse / levelConcentration :
                                                                (levelResponse >= 0.0 ? Double.PositiveInfinity : Double.NegativeInfinity);
                    }

                    calibrationRow.LevelLastUpdateTime = System.DateTime.Now;
                    batchDataSet.Calibration.AddCalibrationRow(calibrationRow);
                }
                else
                {
                    String errorMessage = String.Format(CultureInfo.InvariantCulture,
                        "Data file {0} used for averaging already exist in the calibration table", calibrationSamplePath);
                    Trace.WriteLineIf(ts.TraceError, errorMessage, CatError);
                }
            }

            else // missing peaks
            {
                String errorMessage = String.Format(CultureInfo.InvariantCulture,
                    "Target peak not found for level {0} of compound {1} in calibration sample {2}",
                    levelName, targetCompoundRow.CompoundName, calibrationSamplePath);
                Trace.WriteLineIf(ts.TraceError, errorMessage, CatError);

                // Peaks are required to create Calibration table even if missing so add (with no response value)
                CreateMethodCalibrationRow(batchDataSet, targetCompoundRow, levelNameCalRow, levelId, levelConcentration).LevelName = levelName;
            }
            // ISTD            
            if (hasIstd)
            {
                Compound istdCompound = this.Compound.GetISTD();
                if (foundIstd)
                {                    
                    if (!IsCalRowAlreadyExist(istdCompound.CompoundRow.GetCalibrationRows(), calibrationSampleFullPath))
                    {
                        calibrationSample = calibrationIstdCompound.Sample;
                        QuantitationDataSet.CalibrationRow calibrationRow = batchDataSet.Calibration.NewCalibrationRow();
                        calibrationRow.BatchID = batch.BatchID;
                        calibrationRow.SampleID = sample.SampleID;
                        calibrationRow.CompoundID = istdCompound.CompoundID;
                        calibrationRow.LevelID = levelId;
                        calibrationRow.CalibrationType = levelType;
                        calibrationRow.LevelName = levelName;
                        calibrationRow.LevelResponse = levelIstdResponse;
                        calibrationRow.LevelConcentration = levelIstdConcentration;
                        calibrationRow.LevelAverageCounter = 1;
                        calibrationRow.LevelEnable = true;
                        calibrationRow.CalibrationSTDPathName = calibrationSampleFullPath;
                        calibrationRow.CalibrationSTDAcquisitionDateTime = calibrationSampleAcqTime;
                        calibrationRow.LevelResponseFactor = (levelIstdConcentration != 0) ? levelIstdResponse / levelIstdConcentration :
                                    (levelIstdResponse >= 0.0 ? Double.PositiveInfinity : Double.NegativeInfinity);
                        calibrationRow.LevelLastUpdateTime = System.DateTime.Now;
                        batchDataSet.Calibration.AddCalibrationRow(calibrationRow);
                    }
                }
                else
                {
                    // ISTD not found
                    String errorMessage = String.Format(CultureInfo.InvariantCulture,
                        "ISTD peak not found for level {0} of compound {1} in calibration sample {2}",
                        levelName, targetCompoundRow.CompoundName, calibrationSamplePath);
                    Trace.WriteLineIf(ts.TraceError, errorMessage, CatError);

                    // Peaks are required to create Calibration table even if missing so add (with no response value)
                    CreateMethodCalibrationRow(batchDataSet, istdCompound.CompoundRow, levelNameCalRow, levelId, calibrationIstdCompound.CompoundRow.ISTDConcentration).LevelName = levelName;
                }
            }

            levelId++;
        }

        /// <summary>
        /// Check if the calibration is already in the existing table
        /// The rows are identified by the full path as unique key    
        /// </summary>
        /// <param name="currentCalRows"></param>
        /// <param name="calRowFullPath"></param>
        private static bool IsCalRowAlreadyExist(QuantitationDataSet.CalibrationRow[] currentCalRows, string calRowFullPath)
        {
            bool ret = false;
            foreach (QuantitationDataSet.CalibrationRow currentRow in currentCalRows)
            {      
                // Ignore method rows
                if ((currentRow.CalibrationType != CalibrationType.Method.ToString()) &&
                    (calRowFullPath == currentRow.CalibrationSTDPathName.ToString()))
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Check for remaining saved rows in the calibration table 
        /// (i.e. rows not matching already saved rows with sample path) 
        /// and save it in the method.
        /// </summary>   
        /// <param name="savedCalRows">cal table rows before update</param>
        /// <param name="savedISTDCalRows">istd cal table rows before update</param>
         private void HandleUnmatchedRows(QuantitationDataSet.CalibrationRow[] savedCalRows, QuantitationDataSet.CalibrationRow[] savedISTDCalRows)
         {
             SaveUnmatchedCalibrationRowsAsMethod(this.compound.CompoundRow, savedCalRows);
            Compound istdCompound = this.Compound.GetISTD();
            if (null != istdCompound)
            {
                // When the ISTD table has a different number of rows than the compound table, the
                // compound's saved rows are used for the ISTD too, so both tables get method rows
                // under the same level names and ValidateCompoundCalibrationTable can pair them.
                if (savedCalRows.Length == savedISTDCalRows.Length)
                {
                    SaveUnmatchedCalibrationRowsAsMethod(istdCompound.CompoundRow, savedISTDCalRows);
                }
                else
                {
                    // Use the same cal level names in the ISTD cal rows 
                    // since they may differ with user-modified levels
                    SaveUnmatchedCalibrationRowsAsMethod(istdCompound.CompoundRow, savedCalRows); 
                }
            }

            // Restore order of the rows in the dataset so that the remaining-rows are first
            foreach (QuantitationDataSet.CalibrationRow calRow in savedCalRows)
            {
                // Re-adding then removing each saved copy leaves it detached again; the copies
                // were created by NewCalibrationRow and only entered the table if a restore added
                // them, so this pass leaves them detached without touching the live rows.
                calRow.Table.Rows.Add(calRow);
                calRow.Table.Rows.Remove(calRow);
            }

            // Restore order of the rows in the dataset so that the remaining-rows are first
            foreach (QuantitationDataSet.CalibrationRow calRow in savedISTDCalRows)
            {
                calRow.Table.Rows.Add(calRow);
                calRow.Table.Rows.Remove(calRow);
            }

         }

        private void SaveUnmatchedCalibrationRowsAsMethod(TargetCompoundRow compoundRow, QuantitationDataSet.CalibrationRow[] savedCalRows)
        {
            QuantitationDataSet batchDataSet = this.Compound.Sample.Batch.DataSet;
            // Method rows for unmatched saved levels get consecutive unused IDs starting here.
            short levelId = batchDataSet.FindUnusedCalibrationLevelID(compoundRow);            

            QuantitationDataSet.CalibrationRow[] currentCalRows = compoundRow.GetCalibrationRows();
            foreach (QuantitationDataSet.CalibrationRow savedCalRow in savedCalRows)
            {
                // Selectively transfer from saved table to dst table if not a matching row
                if (!FoundSavedRowInNewCalTable(savedCalRow, currentCalRows))
                {
                    CreateMethodCalibrationRow(batchDataSet, compoundRow, savedCalRow, levelId, savedCalRow.LevelConcentration);
                    levelId++;
                }
            }
        }

        /// <summary>
        /// Matching is by level name only, so a saved level is carried forward if any new row
        /// shares its name.
        /// </summary>
        private static bool FoundSavedRowInNewCalTable(QuantitationDataSet.CalibrationRow savedCalRow, QuantitationDataSet.CalibrationRow[] calRows)
        {
            string levelName = savedCalRow.LevelName;
            bool found = false;
            foreach (QuantitationDataSet.CalibrationRow newCalRow in calRows)
            {
                // Check if saved calibration row was carried forward
                if (newCalRow.LevelName == levelName)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Update the aggregate values of the compound computed from its calibration table
        /// </summary>
        /// <param name="compound">compound to update</param>
        internal static void UpdateCalibrationTableAggregates(Compound compound)
        {
            UpdateAverageResponseFactor(compound.DataSet, compound.CompoundRow);
            if (!compound.IsISTD)
            {
                UpdateAverageRelativeRetentionTime(compound);
                UpdateCalibrationLimits(compound.DataSet, compound.CompoundRow);
            }
        }

        internal static void UpdateAverageResponseFactor(QuantitationDataSet ds, TargetCompoundRow compoundRow)
        {
            Double sum = 0.0;
            Int16 count = 0;
            string exCalType = CalibrationType.CC.ToString();
            foreach (QuantitationDataSet.CalibrationRow calRow in ds.GetCalibrationRows(compoundRow))
            {
                // Disabled rows, rows without a factor, infinite factors (zero concentration) and
                // CC rows are left out; none left means the average is cleared to DBNull.
                if (calRow.LevelEnable && (!calRow.IsLevelResponseFactorNull()) && (false == Double.IsInfinity(calRow.LevelResponseFactor)) &&
                    (calRow.CalibrationType != exCalType))
                {
                    count++;
                    sum += calRow.LevelResponseFactor;
                }
            }
            if (count > 0)
            {
                compoundRow.AverageResponseFactor = sum / count;
            }
            else
            {
                compoundRow["AverageResponseFactor"] = System.DBNull.Value;
            }
        }

        private static void UpdateAverageRelativeRetentionTime(Compound compound)
        {
            Int16 count = 0;
            if (!compound.IsISTD)
            {
                TargetCompoundRow compoundRow = compound.CompoundRow;
                QuantitationDataSet ds = compound.DataSet;
                TargetCompoundRow calRefCompoundRow = ds.GetCalReferenceCompoundRow(compoundRow);
                Sample refSample = compound.Sample.Batch.GetSample(calRefCompoundRow.SampleID);
                CompoundCalibration compCal = refSample.GetCompound(calRefCompoundRow.CompoundID).Calibration;
                double sum = 0;
                string exCalType = CalibrationType.CC.ToString();
                foreach (QuantitationDataSet.CalibrationRow calRow in calRefCompoundRow.GetCalibrationRows())
                {
                    if (calRow.LevelEnable && calRow.CalibrationType != exCalType)
                    {
                        double rrt = compCal.GetRelativeRetentionTime(calRow.LevelID);
                        if (rrt >= 0)
                        {
                            sum += rrt;
                            count++;
                        }
                    }
                }
                if (count > 0)
                {
                    compoundRow.AverageRelativeRetentionTime = sum / count;
                }
                else
                {
                    compoundRow["AverageRelativeRetentionTime"] = System.DBNull.Value;
                }
            }
        }

        private static void UpdateCalibrationLimits(QuantitationDataSet ds, TargetCompoundRow compoundRow)
        {
            // Low starts at MaxValue and high at 0, so an all-negative set of concentrations would
            // keep high at 0; with no qualifying rows both limits become DBNull.
            double curveFitLimitLow = double.MaxValue;
            double curveFitLimitHigh = 0.0;
            double concentration;
            Int16 count = 0;
            string calType = CalibrationType.Calibration.ToString();
            string ccType = CalibrationType.CC.ToString();
            string stdAddType = CalibrationType.StandardAddition.ToString();

            TargetCompoundRow calRefCompoundRow = ds.GetCalReferenceCompoundRow(compoundRow);
            foreach (QuantitationDataSet.CalibrationRow calRow in calRefCompoundRow.GetCalibrationRows())
            {
                if (calRow.LevelEnable && (calRow.CalibrationType == calType || calRow.CalibrationType == ccType || calRow.CalibrationType == stdAddType))
                {
                    concentration = calRow.LevelConcentration;
                    if (concentration < curveFitLimitLow)
                    {
                        curveFitLimitLow = concentration;
                    }
                    if (concentration > curveFitLimitHigh)
                    {
                        curveFitLimitHigh = concentration;
                    }
                    count++;
                }
            }
            if (count > 0)
            {
                compoundRow.CurveFitLimitHigh = curveFitLimitHigh;
                compoundRow.CurveFitLimitLow = curveFitLimitLow;
            }
            else
            {
                compoundRow["CurveFitLimitHigh"] = System.DBNull.Value;
                compoundRow["CurveFitLimitLow"] = System.DBNull.Value;
            }
        }

        private static QuantitationDataSet.CalibrationRow CreateMethodCalibrationRow(QuantitationDataSet batchDataSet, TargetCompoundRow compoundRow, QuantitationDataSet.CalibrationRow calRow, short levelId, double levelConcentration)
        {
            // The level name comes from the batch row first, and is then overwritten by the
            // template row's columns when one is given.
            QuantitationDataSet.CalibrationRow newCalRow = batchDataSet.Calibration.NewCalibrationRow();
            if (!compoundRow.BatchRowParent.IsLevelNameNull())
            {
                newCalRow.LevelName = compoundRow.BatchRowParent.LevelName;
            }
            newCalRow.LevelConcentration = levelConcentration;
            if (calRow != null)
            {
                foreach (DataColumn column in batchDataSet.Calibration.Columns)
                {
                    newCalRow[column.ColumnName] = calRow[column.ColumnName];
                }
            }
            else
            {
                newCalRow.LevelAverageCounter = 1;
                newCalRow.LevelEnable = true;
            }
            // An ISTD with a concentration is always enabled, overriding the template's enable
            // flag.
            if (false == compoundRow.IsISTDFlagNull() && compoundRow.ISTDFlag && (false == compoundRow.IsISTDConcentrationNull()))
            {
                newCalRow.LevelEnable = true;
            }
            newCalRow.BatchID = compoundRow.BatchID;
            newCalRow.SampleID = compoundRow.SampleID;
            newCalRow.CompoundID = compoundRow.CompoundID;
            newCalRow.LevelID = levelId;
            newCalRow.CalibrationType = CalibrationType.Method.ToString();
            // A null response marks a method row, which the counts and averages ignore.
            newCalRow["LevelResponse"] = DBNull.Value; // No response defined

            batchDataSet.Calibration.AddCalibrationRow(newCalRow);

            return newCalRow;
        }

        /// <summary>
        /// Create a calibration row for a zero standard in the calibration table
        /// </summary>
        /// <param name="batchDataSet">batch data set</param>
        /// <param name="compoundRow">target compound row</param>
        /// <param name="levelName">level name</param>
        /// <param name="sample">standard addition zero level sample</param>
        /// <param name="levelId">level id</param>
        /// <param name="levelConcentration">zero concentration value</param>
        private static QuantitationDataSet.CalibrationRow CreateMethodZeroStdRow(QuantitationDataSet batchDataSet, TargetCompoundRow compoundRow, string levelName, 
            Sample sample, short levelId, double levelConcentration)
        {
            QuantitationDataSet.CalibrationRow newCalRow = batchDataSet.Calibration.NewCalibrationRow();
            newCalRow.LevelName = levelName;
            newCalRow.LevelConcentration = levelConcentration;
            newCalRow.LevelAverageCounter = 1;
            newCalRow.LevelEnable = true;

            newCalRow.BatchID = compoundRow.BatchID;
            newCalRow.SampleID = sample.SampleID;
            newCalRow.CompoundID = compoundRow.CompoundID;
            newCalRow.LevelID = levelId;
            newCalRow.CalibrationType = CalibrationType.Method.ToString();
            newCalRow.CalibrationSTDPathName = sample.DataAccess.SampleDataPath;
            newCalRow["LevelResponse"] = DBNull.Value; // No response defined

            batchDataSet.Calibration.AddCalibrationRow(newCalRow);
            return newCalRow;
        }


        /// <summary>
        /// Deletes calibration rows from calibration table
        /// </summary>
        /// <param name="deleteQCsAndCCsOnly">True deletes QcRows, CheckSampleInstancesRows, and CheckSampleMeanRows. False deletes everything.</param>
        /// <param name="calSampleIds">A list of sampleIDs to delete. Only calibration rows with matching samples will be deleted. If null will delete all rows.</param>
        private void DeleteCalibration(bool deleteQCsAndCCsOnly, short[] calSampleIds)
        {                        
            // The RRT table is rebuilt by the following level calibration, keyed by the new level
            // IDs.
            DeleteCalibrationImpl(deleteQCsAndCCsOnly, calSampleIds);

            // Clear rrt table;
            this.rrtTable = new Dictionary<short, double>();

            // Delete also on ISTD compound
            Compound istdCompound = this.Compound.GetISTD();
            if (null != istdCompound)
            {
                istdCompound.Calibration.DeleteCalibrationImpl(deleteQCsAndCCsOnly, calSampleIds);
            }
        }

        /// <summary>
        /// Deletes calibration rows from the dataset.
        /// </summary>
        /// <param name="deleteQCsAndCCsOnly">True to only delete QC and CC calibration rows. False to delete QC, CC, ST, and method.</param>
        /// <param name="calSampleIds">A list of sample ids to be deleted. If null, will delete from all sample ids.</param>
        private void DeleteCalibrationImpl(bool deleteQCsAndCCsOnly, short[] calSampleIds)
        {
            this.Invalidate();
            QuantitationDataSet.CalibrationDataTable calTable = this.compound.DataSet.Calibration;
            if (calSampleIds == null)
            {
                foreach (QuantitationDataSet.CalibrationRow calRow in this.Compound.CompoundRow.GetCalibrationRows())
                {
                    if (!deleteQCsAndCCsOnly 
                        || (!(CalibrationType.Calibration.ToString() == calRow.CalibrationType)
                                && !(CalibrationType.Method.ToString() == calRow.CalibrationType)
                                && !(CalibrationType.StandardAddition.ToString() == calRow.CalibrationType)))
                    {
                        calTable.RemoveCalibrationRow(calRow);
                    }
                }
            }
            else
            {
                // Only delete between level name and calibration type or matching full path names.
                foreach (short samId in calSampleIds)
                {
                    Sample cSample = this.compound.Sample.Batch.GetSample(samId);
                    string samplePath = cSample.DataAccess.SampleDataPath;
                    foreach (QuantitationDataSet.CalibrationRow calRow in this.Compound.CompoundRow.GetCalibrationRows())
                    {
                        // A row is deleted when it matches the sample's level name and type, or
                        // when its path is the sample's data path.
                        if (	((cSample.SampleRow.LevelName == calRow.LevelName) && (cSample.SampleRow.SampleType == calRow.CalibrationType))
                            || (!calRow.IsCalibrationSTDPathNameNull()) && (samplePath == calRow.CalibrationSTDPathName))
                        {
                            calTable.RemoveCalibrationRow(calRow);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Deletes the calibration table rows selected by the type of level (level name and calibration type)
        /// </summary>
        /// <param name="levelNames">Array of levels to remove. Must have matching indecies with levelTypes.</param>
        /// <param name="levelTypes">Array of calibration types to remove. Must have matching indecies with levelNames</param>
        internal void RemoveCalibration(string[] levelNames, string[] levelTypes)
        {                       
            RemoveCalibrationImpl(levelNames, levelTypes);

            // Clear rrt table;
            this.rrtTable = new Dictionary<short, double>();

            // Also for ISTD compound
            Compound istdCompound = this.Compound.GetISTD();
            if (null != istdCompound)
            {
                istdCompound.Calibration.RemoveCalibrationImpl(levelNames, levelTypes);
            }
        }

        private void RemoveCalibrationImpl(string[] levelNames, string[] levelTypes)
        {            
            this.Invalidate();
            QuantitationDataSet.CalibrationDataTable calTable = this.compound.DataSet.Calibration;
            TargetCompoundRow compoundRow = this.Compound.CompoundRow;
            for (int j = 0; j < levelNames.Length; j++)
            {
                foreach (QuantitationDataSet.CalibrationRow calRow in compoundRow.GetCalibrationRows())
                {
                    // levelNames and levelTypes are paired by index; levelTypes must be at least
                    // as long as levelNames.
                    if (levelNames[j] == calRow.LevelName && levelTypes[j] == calRow.CalibrationType)
                    {
                        calTable.RemoveCalibrationRow(calRow);
                    }
                }
            }
        }

        /// <summary>
        /// Forces the calibration points to be recalculated on the next call to QuantitationDataSet.HasCalibrationPoints
        /// </summary>
        internal void Invalidate()
        {
            this.State = ProcessingState.Dirty;
            this.calCurveFit = null;
            this.hasCalPoints = -1;
        }

        /// <summary>
        /// Clears the responses of the calibration rows with matching level names and level types
        /// and turns each of them into a method cal row
        /// </summary>
        /// <param name="levelNames">Level names of calibration rows to clear</param>
        /// <param name="levelTypes">Level types of calibration rows to clear</param>
        internal void ClearCalibration(string[] levelNames, string[] levelTypes)
        {
            TraceInfoMessage("Clearing calibration"); 
            this.Invalidate();
            ClearCalibration(this.Compound.CompoundRow, levelNames, levelTypes);
            this.hasCalPoints = -1;
        }

        internal static void ClearCalibration(TargetCompoundRow compoundRow, string[] levelNames, string[] levelTypes)
        {
            // Both arrays null clears every row; if only one is null the loop below throws.
            if ((levelNames == null) && (levelTypes == null))
            {
                // Clear all calibration levels
                foreach (QuantitationDataSet.CalibrationRow calRowInfo in compoundRow.GetCalibrationRows())
                {
                    ClearCalibration(calRowInfo);
                }
            }
            else
            {
                // Note: It's ok to keep the data since subsequent calls 
                // to UpdateCalibration update latest, but would leave garbage otherwise.
                for (int j = 0; j < levelNames.Length; j++)
                {
                    foreach (QuantitationDataSet.CalibrationRow calRow in compoundRow.GetCalibrationRows())
                    {
                        string levelName = calRow.IsLevelNameNull() ? string.Empty : calRow.LevelName;
                        string levelType = calRow.IsCalibrationTypeNull() ? string.Empty : calRow.CalibrationType;
                        if (levelNames[j] == levelName && levelTypes[j] == levelType)
                        {
                            ClearCalibration(calRow);
                        }
                    }
                }
            }
        }


        private static void ClearCalibration(QuantitationDataSet.CalibrationRow calibrationRow)
        {
            // Clearing turns the row into a method row with zero response, keeping level name,
            // concentration and enable flag.
            calibrationRow.LevelResponse = 0.0;
            calibrationRow.LevelResponseFactor = 0.0;
            calibrationRow.LevelAverageCounter = 1;
            calibrationRow.CalibrationType = CalibrationType.Method.ToString();
            calibrationRow.LevelLastUpdateTime = System.DateTime.Now;
        }
        #endregion

        #region Public static methods

        public static void ApplyIsotopicDilutionCorrection(TargetCompoundRowId rowId, double[] relResponses)
        {
            if (null == BatchAnalysisContext.CurrentBatch)
            {
                return;
            }

            Compound compound = BatchAnalysisContext.GetCompound(rowId);            
            CalibrationLevel.ApplyIsotopicDilutionCorrection(compound.CompoundRow, relResponses);
        }
        /// <summary>
        /// Return an array containing statistical info about the responses for each level.
        /// </summary>
        /// <returns></returns>
        public static CalibrationLevel[] GetResponseStatisticsByLevel(TargetCompoundRowId rowId)           
        {
            if (null == BatchAnalysisContext.CurrentBatch || BatchAnalysisContext.CurrentBatch.IsSampleSkipped(rowId.SampleId))
            {
                return new CalibrationLevel[0];
            }

            Compound compound = BatchAnalysisContext.GetCompound(rowId);

            List<string> sortedLevelNames = null;
            Dictionary<string, List<QuantitationDataSet.CalibrationRow>> calRowsByLevel = compound.Calibration.GetCalRowsByLevel(out sortedLevelNames);

            double istdConcentration = compound.Calibration.GetISTDConcentration();
                          
            bool hasIstd = compound.HasISTD();
            List<string> istdSortedLevelNames = null;
            Dictionary<string, List<QuantitationDataSet.CalibrationRow>> istdCalRowsByLevel = null;
            if (hasIstd)
            {
                istdCalRowsByLevel = compound.GetISTD().Calibration.GetCalRowsByLevel(out istdSortedLevelNames);
                // Do a small sanity check on the calibration tables
                ValidateCompoundCalibrationTable(calRowsByLevel, sortedLevelNames, istdCalRowsByLevel, istdSortedLevelNames);
            }

            List<CalibrationLevel> resultSet = new List<CalibrationLevel>(sortedLevelNames.Count);
            foreach (String levelName in sortedLevelNames)
            {
                List<QuantitationDataSet.CalibrationRow> calRowsInLevel = calRowsByLevel[levelName];
                List<QuantitationDataSet.CalibrationRow> istdCalRowsInLevel = (hasIstd && istdCalRowsByLevel.ContainsKey(levelName)) ? 
                    istdCalRowsByLevel[levelName] : null;
                double[] zeroLevelRelResponse = GetZeroLevelRelativeResponse(calRowsInLevel, istdCalRowsInLevel);
                // An empty zero level relative response marks a level 0 without internal standard information; such levels are skipped.
                if (zeroLevelRelResponse == null || zeroLevelRelResponse.Length > 0)
                {
                    resultSet.Add(new CalibrationLevel(levelName, hasIstd, istdConcentration, calRowsInLevel, zeroLevelRelResponse));
                }
            }

            return resultSet.ToArray();
        }

        public Dictionary<string, List<QuantitationDataSet.CalibrationRow>> GetCalRowsByLevel(out List<string> levelNames)
        {
            QuantitationDataSet.CalibrationRow[] calRows = this.compound.CompoundRow.GetCalibrationRows();
            levelNames = new List<string>(calRows.Length);
            Dictionary<string, List<QuantitationDataSet.CalibrationRow>> levelTable = new Dictionary<string, List<QuantitationDataSet.CalibrationRow>>(calRows.Length);
            foreach (QuantitationDataSet.CalibrationRow calRow in calRows)
            {
                // A null level name is grouped under the empty string; names keep first-seen row
                // order, not sorted.
                string levelName = calRow.IsLevelNameNull() ? string.Empty : calRow.LevelName;
                if (!levelTable.ContainsKey(levelName))
                {
                    levelNames.Add(levelName);
                    List<QuantitationDataSet.CalibrationRow> rowList = new List<QuantitationDataSet.CalibrationRow>();
                    rowList.Add(calRow);
                    levelTable.Add(levelName, rowList);
                }
                else
                {
                    levelTable[levelName].Add(calRow);
                }
            }

            return levelTable;
        }
        private static void ValidateCompoundCalibrationTable(
            Dictionary<string, List<QuantitationDataSet.CalibrationRow>> calRowsByLevel,
            List<string> levelNames,
            Dictionary<string, List<QuantitationDataSet.CalibrationRow>> istdCalRowsByLevel,
            List<string> istdLevelNames)
        {
            // An ISTD with no calibration rows is not checked; otherwise level names, replicate
            // counts, level IDs, and for non-method rows the type and path must match position by
            // position.
            if (0 == istdLevelNames.Count) // do not check status
                return;

            bool statusOk = (levelNames.Count == istdLevelNames.Count);
            if (statusOk)
            {
                string calTypeMethod = CalibrationType.Method.ToString();

                // Check level name strings first; mismatch means status bad since some levels might not have ISTD values (or conversely)
                for (int i = 0; i < levelNames.Count && statusOk != false; i++)
                {
                    string levelName = levelNames[i];
                    statusOk = (levelName == istdLevelNames[i]);

                    if (statusOk) // First-level test: same amount of levels
                    {
                        List<QuantitationDataSet.CalibrationRow> calRowsInLevel = calRowsByLevel[levelName];
                        List<QuantitationDataSet.CalibrationRow> istdCalRowsInLevel = istdCalRowsByLevel[levelName];

                        statusOk = (calRowsInLevel.Count == istdCalRowsInLevel.Count);

                        if (statusOk) // Second-level test: same amount of replicates
                        {
                            // Go through levels checking for mismatches
                            for (int j = 0; j < calRowsInLevel.Count && statusOk != false; j++)
                            {
                                QuantitationDataSet.CalibrationRow calRow = calRowsInLevel[j];

                                QuantitationDataSet.CalibrationRow istdCalRow = istdCalRowsInLevel[j];

                                statusOk = (calRow.LevelID == istdCalRow.LevelID);

                                // Avoid comparing method rows
                                bool methodRow = (!calRow.IsCalibrationTypeNull() && calTypeMethod == calRow.CalibrationType) || (!istdCalRow.IsCalibrationTypeNull() && calTypeMethod == istdCalRow.CalibrationType);

                                if (!methodRow)
                                {
                                    // Third-level test: IDs match, so check calibration type, and full path
                                    if (statusOk && !calRow.IsCalibrationTypeNull())
                                    {
                                        statusOk = (!istdCalRow.IsCalibrationTypeNull() && (calRow.CalibrationType == istdCalRow.CalibrationType));
                                    }
                                    if (statusOk && !calRow.IsCalibrationSTDPathNameNull())
                                    {
                                        statusOk = (!istdCalRow.IsCalibrationSTDPathNameNull() && (calRow.CalibrationSTDPathName == istdCalRow.CalibrationSTDPathName));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Throw exception immediately if something bad was found, so that calling routine can restore from backup and recover from the failure.
            if (!statusOk)
            {
                // The exception is thrown so UpdateCalibrationTableImpl catches it and restores
                // the saved tables.
                throw new ApplicationCommandException(Properties.Resources.Msg_CalibrationTableError);
            }
        }

        /// <summary>
        /// Returns an array of relative responses of calibration levels with a concentration of zero corrected by internal standard responses.
        /// </summary>
        /// <param name="calRowsInLevel">List of calibration levels with a common level name</param>
        /// <param name="istdCalRowsInLevel">List of istd calibration levels with a common level name</param>
        /// <returns>Returns null if no 0 concentration values were found</returns>
        private static double[] GetZeroLevelRelativeResponse(List<QuantitationDataSet.CalibrationRow> calRowsInLevel, List<QuantitationDataSet.CalibrationRow> istdCalRowsInLevel)
        {
            double[] ret = null;
            // A level counts as a zero level when its first row's concentration is exactly 0.0;
            // the returned array is indexed like calRowsInLevel and assumes the ISTD list has at
            // least as many rows, which ValidateCompoundCalibrationTable ensures when it runs.
            bool calLevelFound = (null != istdCalRowsInLevel) && (calRowsInLevel.Count > 0) && (!calRowsInLevel[0].IsLevelConcentrationNull()) && (calRowsInLevel[0].LevelConcentration == 0.0);
            if (calLevelFound)
            {
                ret = new double[calRowsInLevel.Count];
                for (int i = 0; i < calRowsInLevel.Count; i++)
                {
                    QuantitationDataSet.CalibrationRow calRow = calRowsInLevel[i];
                    QuantitationDataSet.CalibrationRow istdCalRow = istdCalRowsInLevel[i];
                    if ((!calRow.IsLevelResponseNull()) && 
                        (!istdCalRow.IsLevelResponseNull()) && 
                        (calRow.LevelEnable) && 
                        (calRow.CalibrationType != CalibrationType.Method.ToString()) && 
                        (istdCalRow.CalibrationType != CalibrationType.Method.ToString()))
                    {
                        // Disabled, method or response-less rows leave 0.0 in their slot rather
                        // than being removed, keeping indices aligned with the rows.
                        ret[i] = calRow.LevelResponse / istdCalRow.LevelResponse;
                    }
                }
            }

            // If concentration is 0 and istd cal info is null, return an empty array to indicate that this is a 0 level 
            else if (calRowsInLevel.Count > 0 && !calRowsInLevel[0].IsLevelConcentrationNull() && calRowsInLevel[0].LevelConcentration == 0.0 && istdCalRowsInLevel == null)
            {
                // An empty array marks a zero level without ISTD data; null means the level is not
                // a zero level.
                ret = new double[0];
            }

            return ret;
        }

        
        public double GetISTDConcentration()
        {
            Boolean hasIstd = this.compound.HasISTD();
            double istdConcentration = 0.0;
            if (hasIstd)
            {
                TargetCompoundRow istdCompoundRow = compound.GetISTD().CompoundRow; 
                istdConcentration = istdCompoundRow.IsISTDConcentrationNull() ? 0.0 : istdCompoundRow.ISTDConcentration;
            }
            return istdConcentration;
        }

        /// <summary>
        /// Perform ISTD correction of a concentration value using the batch multiplier and the sample ISTD dilution
        /// </summary>
        /// <param name="compound"></param>
        /// <returns></returns>
        internal static double GetCorrectedISTDConcentration(Compound compound, double istdConcentration)
	    {
            // The ISTD concentration is scaled by the compound multiplier only when the batch asks
            // for it, then by the sample's ISTD dilution; for 5 with multiplier 2 and dilution 1.5
            // the result is 15.
            if(compound.Sample.Batch.BatchAttributes.ApplyMultiplierISTD && !compound.CompoundRow.IsMultiplierNull())
            {
                istdConcentration *= compound.CompoundRow.Multiplier;
            }
		    if(!compound.Sample.SampleRow.IsISTDDilutionNull())
		    {
			    istdConcentration *= compound.Sample.SampleRow.ISTDDilution;
		    }
            return istdConcentration;
	    }
        #endregion

        #region BatchAnalysisBase members
        protected override  string ErrorCategory
        {
 	        get { return CatError;}
        }

        protected override string WarningCategory
        {
 	        get { return CatWarning; }
        }

        protected override string InfoCategory
        {
 	        get { return CatInfo; }
        }

        protected override  string GetTraceString()
        {
 	        return ": CalibrationTable for " + this.compound.TraceString;
        }

        #endregion

        #region Trace definitions        

        protected void TraceUpdateLevel(string levelName)
        {
            if (ts.TraceInfo)
            {
                 Trace.WriteLine("Updating calibration level " + levelName, CatInfo);
            }
        }

        protected void TraceUsingCalibrationSample(CalibrationSample calibrationSample)
        {
            if (ts.TraceInfo)
            {
                 Trace.WriteLine("Using " + calibrationSample.TraceString, CatInfo);
            }
        }
        
        #endregion



    }
}
