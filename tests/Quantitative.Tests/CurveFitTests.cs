/*
 * Checks the calibration curve fit on calibration tables built in memory. Each case feeds exact
 * data to a CalibrationCurveFit and reads concentrations back with GetCurveFitXValue. The cases
 * cover quadratic fits, disabled levels, the origin rules, average response factors, 1/x²
 * weighting and ISTD ratios. The helpers add one shared parent sample, compound rows and level
 * rows to one dataset, then build the fit and run it.
 */
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis;
using Xunit;

namespace Quantitative.Tests
{
    /// <summary>The rules of the calibration curve fit, on calibration tables built in place.</summary>
    public class CurveFitTests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test starts from an
        /// empty dataset.
        /// </summary>
        private readonly QuantitationDataSet m_dataSet = new QuantitationDataSet();

        [Fact]
        public void Quadratic_ReadsTheRisingBranch_AResponseAboveTheCurveIsInfinite()
        {
            // y = 20x - x^2 rises to 100 at x = 10.
            QuantitationDataSet.TargetCompoundRow row = AddCompound(1, "Quadratic", "Ignore", "None");
            for (short x = 1; x <= 5; x++)
            {
                // Levels at x = 1 to 5 give responses 19, 36, 51, 64 and 75, all on the rising
                // side of the peak.
                AddLevel(row, x, x, 20 * x - x * x, true);
            }
            CalibrationCurveFit fit = Fit(row, false);

            Assert.Equal(CurveFitStatus.Ok, fit.Status);
            Assert.Equal(1.0, fit.R2, 9);
            // 20x − x² = 51 has roots 3 and 17; the fit returns 3, the root on the rising branch
            // that the data covers.
            Assert.Equal(3.0, fit.GetCurveFitXValue(51), 6);
            // A response of 150 lies above the peak of 100, so there is no real root and the fit
            // returns double.MaxValue.
            Assert.Equal(double.MaxValue, fit.GetCurveFitXValue(150));
        }

        [Fact]
        public void DisabledLevelsAreLeftOut_OriginRulesFixTheIntercept()
        {
            // y = 2x + 10, and a disabled outlier.
            QuantitationDataSet.TargetCompoundRow row = AddCompound(1, "Linear", "Ignore", "None");
            double[] xs = { 1, 2, 4, 8 };
            for (short i = 0; i < xs.Length; i++)
            {
                // Levels at x = 1, 2, 4 and 8 have responses 12, 14, 18 and 26.
                AddLevel(row, i, xs[i], 2 * xs[i] + 10, true);
            }
            // Had this level at (16, 1000) been used, the fit would no longer be exact and the
            // readings below would fail.
            AddLevel(row, 9, 16, 1000, false);

            // (30 − 10) / 2 = 10.
            Assert.Equal(10.0, Fit(row, false).GetCurveFitXValue(30), 9);
            row.CurveFitOrigin = "BlankResponse";
            row.BlankResponseOffset = 10;
            // With the intercept fixed at the blank offset of 10, a response of 26 reads as (26 −
            // 10) / 2 = 8.
            Assert.Equal(8.0, Fit(row, false).GetCurveFitXValue(26), 9);
            row.CurveFitOrigin = "Force";
            CalibrationCurveFit forced = Fit(row, false);
            // Forcing the curve through the origin makes a zero response read as zero, and the
            // equation has no intercept term.
            Assert.Equal(0.0, forced.GetCurveFitXValue(0), 9);
            Assert.DoesNotContain("+", forced.FitEquation);
            row.CurveFit = "AverageOfResponseFactors";
            // Mean of 12, 7, 4.5, 3.25.
            Assert.Equal(2.0, Fit(row, false).GetCurveFitXValue(2 * 6.6875), 9);
        }

        [Fact]
        public void OneOverXSquared_PullsTheCurveToTheLowLevels()
        {
            QuantitationDataSet.TargetCompoundRow row = AddCompound(1, "Linear", "Ignore", "None");
            AddLevel(row, 0, 1, 2.4, true);
            AddLevel(row, 1, 10, 20, true);
            AddLevel(row, 2, 100, 204, true);
            // The unweighted fit is pulled by the point at 100, so a response of 2.4 reads back
            // some way from 1.
            double unweighted = Fit(row, false).GetCurveFitXValue(2.4);
            row.CurveFitWeight = "OneOverX2";
            double weighted = Fit(row, false).GetCurveFitXValue(2.4);

            // Under 1/x² weighting, the reading of 2.4 must be more than five times closer to 1
            // than the unweighted one.
            Assert.True(System.Math.Abs(weighted - 1) < System.Math.Abs(unweighted - 1) / 5, weighted + " vs " + unweighted);
        }

        [Fact]
        public void WithIstd_FitsRatiosOfTheLevelsWithTheSameLevelId_TooFewPointsIsNoSolution()
        {
            QuantitationDataSet.TargetCompoundRow row = AddCompound(1, "Linear", "Force", "None");
            row.ISTDCompoundID = 2;
            QuantitationDataSet.TargetCompoundRow istd = AddCompound(2, "Linear", "Ignore", "None");
            // Compound responses 3x its amount, ISTD responses vary level by level.
            AddLevel(istd, 2, 50, 400, true);
            AddLevel(istd, 1, 50, 100, true);
            // Level 1 ratios: amount 10 / 50 = 0.2, response 60 / 100 = 0.6; level 2: 20 / 50 =
            // 0.4, 480 / 400 = 1.2, so both lie on a line of slope 3 through the origin.
            AddLevel(row, 1, 10, 30 * 100 / 50.0, true);
            AddLevel(row, 2, 20, 60 * 400 / 50.0, true);
            CalibrationCurveFit fit = Fit(row, true);

            // Ratio 0.4 of concentration gives 3 * 0.4 = 1.2 of response.
            Assert.Equal(0.4, fit.GetCurveFitXValue(1.2), 9);

            row.CurveFitOrigin = "Ignore";
            // One ISTD level's response set to 0 takes that level out of the fit, leaving too few
            // points once the intercept is also free.
            istd.GetCalibrationRows()[0].LevelResponse = 0;
            fit = Fit(row, true);
            Assert.False(fit.IsSolved);
            Assert.Equal(CurveFitStatus.NotEnoughDataPoints, fit.Status);
        }

        private QuantitationDataSet.TargetCompoundRow AddCompound(short compoundId, string fit, string origin, string weight)
        {
            // Adds the single parent sample (batch 1, sample 1) only once, on the first call, and
            // every compound row and level row hangs off it.
            if (m_dataSet.Batch.Count == 0)
            {
                QuantitationDataSet.BatchRow sample = m_dataSet.Batch.NewBatchRow();
                sample.BatchID = 1;
                sample.SampleID = 1;
                m_dataSet.Batch.AddBatchRow(sample);
            }
            QuantitationDataSet.TargetCompoundRow row = m_dataSet.TargetCompound.NewTargetCompoundRow();
            row.BatchID = 1;
            row.SampleID = 1;
            row.CompoundID = compoundId;
            row.CurveFit = fit;
            row.CurveFitOrigin = origin;
            row.CurveFitWeight = weight;
            m_dataSet.TargetCompound.AddTargetCompoundRow(row);
            return row;
        }

        private void AddLevel(QuantitationDataSet.TargetCompoundRow compound, short levelId, double concentration, double response, bool enabled)
        {
            // Each level row is keyed to its compound by CompoundID and uses LevelID to pair it
            // with the ISTD's level of the same id.
            QuantitationDataSet.CalibrationRow row = m_dataSet.Calibration.NewCalibrationRow();
            row.BatchID = 1;
            row.SampleID = 1;
            row.CompoundID = compound.CompoundID;
            row.LevelID = levelId;
            row.CalibrationType = "Calibration";
            row.LevelConcentration = concentration;
            row.LevelResponse = response;
            row.LevelEnable = enabled;
            m_dataSet.Calibration.AddCalibrationRow(row);
        }

        private static CalibrationCurveFit Fit(QuantitationDataSet.TargetCompoundRow row, bool hasIstd)
        {
            // hasIstd makes the fit use ratios to the ISTD levels rather than the compound's raw
            // levels.
            CalibrationCurveFit fit = new CalibrationCurveFit(row, hasIstd);
            fit.DoFit();
            return fit;
        }
    }
}
