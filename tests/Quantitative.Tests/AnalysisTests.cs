/*
 * Runs the quantitative batch analysis end to end on an example batch and checks the rows it
 * writes. Each test builds its own ExampleBatch in a using block, so every test starts from a
 * freshly opened batch. The test then drives the batch through integration, calibration and
 * quantitation, either in one Analyze call or step by step, and reads peaks, compound rows and
 * calibration rows back to compare them with the expected amounts. The analysis context is static:
 * CurrentBatch, GetActiveBatch, GetQualifier and GetCompound all resolve against the one open
 * batch, so the tests rely on running one at a time. AssertNear compares within a relative band,
 * and EngineMessage reads message text from the engine's own resources.
 */
using System;
using System.Linq;
using System.Resources;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis;
using Xunit;

// The analysis keeps its open batch in a static context, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quantitative.Tests
{
    /// <summary>
    /// The batch analysis jobs (JOBS.md 1-8) on the example batch, whose samples were made with
    /// the amounts the README lists.
    /// </summary>
    public class AnalysisTests
    {
        /// <summary>
        /// Sample file names of the three unknowns; the example's SampleId, Compound, Peak and
        /// Concentration lookups find their rows by these names.
        /// </summary>
        private const string Unknown1 = "Unknown_1.d";
        private const string Unknown2 = "Unknown_2.d";
        private const string Unknown3 = "Unknown_3.d";

        [Fact]
        public void OpenBatch_GivesSamplesCompoundsAndQualifiers_CloseReleasesIt()
        {
            using (ExampleBatch example = new ExampleBatch())
            {
                // Opening registers the batch in the static context, which is what lets the
                // lookups by row ID below resolve.
                Assert.Same(example.Batch, BatchAnalysisContext.CurrentBatch);
                // The defaults that opening fills in are not changes that Close asks to save.
                Assert.False(example.DataSet.HasChanges());
                Assert.Equal(8, example.Batch.SampleCount);
                Assert.Equal("Analyte B", example.Compound(Unknown2, ExampleBatch.AnalyteB).CompoundRow.CompoundName);
                // A qualifier ID is the compound row ID plus a qualifier index; index 1 of Analyte
                // A in Unknown_2 is the ion at m/z 114.
                QualifierIon qualifier = BatchAnalysisContext.GetQualifier(
                    new TargetQualifierRowId(example.BatchId, example.SampleId(Unknown2), ExampleBatch.AnalyteA, 1));
                Assert.Equal(114.0, qualifier.TargetQualifierRow.MZ);
                // Compound ID 9 is not in the sample, so the lookup throws the command exception
                // instead of returning null.
                Assert.Throws<ApplicationCommandException>(() => BatchAnalysisContext.GetCompound(
                    new TargetCompoundRowId(example.BatchId, example.SampleId(Unknown2), 9)));

                // Closing through the command clears the static current batch, after which
                // GetActiveBatch has no batch to give and throws.
                new CmdCloseBatchTable(example.Context, example.BatchId).Execute();
                Assert.Null(BatchAnalysisContext.CurrentBatch);
                Assert.Throws<ApplicationException>(() => BatchAnalysisContext.GetActiveBatch());
            }
        }

        [Fact]
        public void Analyze_FitsCurvesAndGivesTheAmountsTheSamplesWereMadeWith()
        {
            using (ExampleBatch example = new ExampleBatch())
            {
                example.Batch.Analyze();

                foreach (short compoundId in new[] { ExampleBatch.AnalyteA, ExampleBatch.AnalyteB })
                {
                    QuantitationDataSet.TargetCompoundRow row = example.Compound(Unknown1, compoundId).CompoundRow;
                    // The status column holds the enum member's name as text, so the expected
                    // value is the name from ToString.
                    Assert.Equal(CurveFitStatus.Ok.ToString(), row.CurveFitStatus);
                    Assert.True(row.CurveFitR2 > 0.999, "R2 " + row.CurveFitR2);
                    QuantitationDataSet.CalibrationRow[] levels = example.DataSet.GetCalibrationRows(row);
                    // Only rows of type Calibration that carry a level response count; analysis
                    // must have filled all four levels of each analyte.
                    Assert.Equal(4, levels.Count(l => l.CalibrationType == "Calibration" && !l.IsLevelResponseNull()));
                }
                // With the default band of 3 percent, an expected 25 accepts anything from 24.25
                // to 25.75.
                AssertNear(25, example.Concentration(Unknown1, ExampleBatch.AnalyteA));
                AssertNear(80, example.Concentration(Unknown2, ExampleBatch.AnalyteA));
                AssertNear(250, example.Concentration(Unknown3, ExampleBatch.AnalyteA));
                AssertNear(400, example.Concentration(Unknown1, ExampleBatch.AnalyteB));
                AssertNear(30, example.Concentration(Unknown2, ExampleBatch.AnalyteB));
                AssertNear(150, example.Concentration(Unknown3, ExampleBatch.AnalyteB));
                // Accuracy of a calibrator is near 100 when its back-calculated amount matches the
                // amount of its level.
                AssertNear(100, example.Peak("Cal_L2.d", ExampleBatch.AnalyteA).Accuracy);

                QuantitationDataSet.PeakRow peak = example.Peak(Unknown3, ExampleBatch.AnalyteB);
                // Single throws unless analysis made exactly one qualifier row for Analyte B's
                // peak; its response ratio must come out near 60.
                AssertNear(60, peak.GetPeakQualifierRows().Single().QualifierResponseRatio);
                // The response ratio is the compound's target response divided by the ISTD's
                // target response in the same sample.
                AssertNear(peak.TargetResponse / example.Peak(Unknown3, ExampleBatch.Istd).TargetResponse, peak.ResponseRatio);
                // A sample whose compounds all quantitated gets no message, so the column stays
                // null.
                Assert.True(example.DataSet.Batch.FindByBatchIDSampleID(example.BatchId, example.SampleId(Unknown3)).IsQuantitationMessageNull());
            }
        }

        [Fact]
        public void Analyze_CompoundWithoutPeak_GetsNoPeaksMessageAndTheOthersTheirAmounts()
        {
            using (ExampleBatch example = new ExampleBatch())
            {
                // No ion of m/z 150 was recorded, so its chromatogram has no peak.
                example.Compound(Unknown2, ExampleBatch.AnalyteA).CompoundRow.MZ = 150;

                example.Batch.Analyze();

                QuantitationDataSet.TargetCompoundRow row = example.Compound(Unknown2, ExampleBatch.AnalyteA).CompoundRow;
                // The compound without a peak gets no peak row, yet analysis goes on: the message
                // names the compound first, and other compounds and samples still get their
                // amounts.
                Assert.Null(example.Peak(Unknown2, ExampleBatch.AnalyteA));
                // Reading the text from the engine's resources keeps the check true whatever
                // wording the resource holds.
                Assert.Contains(EngineMessage("Msg_NoPeaksFound"), row.QuantitationMessage);
                Assert.StartsWith("Analyte A: ", row.QuantitationMessage);
                AssertNear(30, example.Concentration(Unknown2, ExampleBatch.AnalyteB));
                AssertNear(25, example.Concentration(Unknown1, ExampleBatch.AnalyteA));
            }
        }

        [Fact]
        public void Analyze_UnknownCurveFitName_IsRefusedByTheMethodValidation()
        {
            using (ExampleBatch example = new ExampleBatch())
            {
                QuantitationDataSet.TargetCompoundRow compound = example.Compound(Unknown2, ExampleBatch.AnalyteB).CompoundRow;
                string curveFit = compound.CurveFit;
                // The analysis refuses a curve fit name it does not know before integrating
                // anything, so no peak rows exist afterwards.
                compound.CurveFit = "Cubic";

                ApplicationCommandException ex = Assert.Throws<ApplicationCommandException>(() => example.Batch.Analyze());

                // The validation error reaches the caller wrapped; the inner exception's message
                // names the offending column.
                Assert.Contains("CurveFit", ex.InnerException.Message);
                Assert.Equal(0, example.DataSet.Peak.Count);

                // A name emptied in a grid is a blank string, as missing as no name.
                compound.CurveFit = curveFit;
                // A name of only white space is refused with the same wrapping as an absent name.
                compound.CompoundName = " ";
                ex = Assert.Throws<ApplicationCommandException>(() => example.Batch.Analyze());
                Assert.Contains("CompoundName is missing", ex.InnerException.Message);
            }
        }

        [Fact]
        public void Steps_IntegrateCalibrateThenQuantitateOneSampleAndOneCompound()
        {
            using (ExampleBatch example = new ExampleBatch())
            {
                // The data access is taken before the step so the test can check afterwards that
                // integration closed it.
                IMSDataAccess data = example.Batch.GetSample(example.SampleId(Unknown1)).DataAccess;
                example.Batch.Integrate();
                // Each step closes the sample data it opened.
                Assert.False(data.IsOpen);
                QuantitationDataSet.PeakRow peak = example.Peak(Unknown1, ExampleBatch.AnalyteA);
                Assert.True(peak.Area > 0);
                Assert.True(peak.IsCalculatedConcentrationNull());
                // Integration alone fits no curve, so batch quantitation refuses to run.
                Assert.Throws<ApplicationCommandException>(() => example.Batch.Quantitate());

                // Once calibrated, quantitation can run for one sample or one compound; each call
                // fills only its own scope.
                example.Batch.Calibrate(false);
                example.Batch.GetSample(example.SampleId(Unknown1)).Quantitate();
                example.Compound(Unknown3, ExampleBatch.AnalyteB).Quantitate();

                AssertNear(25, example.Concentration(Unknown1, ExampleBatch.AnalyteA));
                AssertNear(400, example.Concentration(Unknown1, ExampleBatch.AnalyteB));
                AssertNear(150, example.Concentration(Unknown3, ExampleBatch.AnalyteB));
                // Analyte A of Unknown_3 was in neither scope, so it still has no concentration.
                Assert.True(example.Peak(Unknown3, ExampleBatch.AnalyteA).IsCalculatedConcentrationNull());
            }
        }

        [Fact]
        public void ClearResults_ThenClearAndRemoveCalibration()
        {
            using (ExampleBatch example = new ExampleBatch())
            {
                example.Batch.Analyze();
                // Clearing results removes peak and peak qualifier rows alike.
                example.Batch.ClearResults();
                Assert.Equal(0, example.DataSet.Peak.Count);
                Assert.Equal(0, example.DataSet.PeakQualifier.Count);

                // A second Analyze after clearing gives the same amounts as a first run.
                example.Batch.Analyze();
                AssertNear(80, example.Concentration(Unknown2, ExampleBatch.AnalyteA));

                // Clearing the calibration keeps the four level rows but turns them back to type
                // Method, leaving no curve to quantitate with.
                example.Batch.ClearCalibration();
                QuantitationDataSet.TargetCompoundRow row = example.Compound(Unknown2, ExampleBatch.AnalyteA).CompoundRow;
                QuantitationDataSet.CalibrationRow[] levels = example.DataSet.GetCalibrationRows(row);
                Assert.Equal(4, levels.Length);
                Assert.All(levels, l => Assert.Equal("Method", l.CalibrationType));
                Assert.Throws<ApplicationCommandException>(() => example.Batch.Quantitate());

                // Rows are removed only where compound ID, level name and calibration type all
                // match the given lists; here L1 of type Method goes for both analytes.
                example.Batch.RemoveCalibration(new[] { ExampleBatch.AnalyteA, ExampleBatch.AnalyteB }, new[] { "L1" }, new[] { "Method" });
                Assert.Equal(new[] { "L2", "L3", "L4" }, example.DataSet.GetCalibrationRows(row).Select(l => l.LevelName).OrderBy(n => n));
            }
        }

        [Fact]
        public void ManualIntegration_ChangesAreaAndConcentration_ClearingRestoresThem()
        {
            using (ExampleBatch example = new ExampleBatch())
            {
                example.Batch.Analyze();
                QuantifierIon quantifier = example.Compound(Unknown1, ExampleBatch.AnalyteA).Quantifier;
                QuantitationDataSet.PeakRow peak = quantifier.PeakRow;
                // Area, concentration and retention time are kept to compare against after the
                // manual edit and after clearing it.
                double area = peak.Area, concentration = peak.CalculatedConcentration, rt = peak.RetentionTime;

                // Half the peak's width: about two thirds of its area.
                quantifier.ManualIntegrate(rt - 0.02, peak.BaselineStart, rt + 0.02, peak.BaselineEnd);
                peak = quantifier.PeakRow;
                Assert.True(peak.ManuallyIntegrated);
                Assert.InRange(peak.Area / area, 0.5, 0.85);
                // The concentration is expected to scale with the area, within 5 percent: if the
                // area fell to 70 percent, the concentration should fall to about 70 percent too.
                AssertNear(concentration * peak.Area / area, peak.CalculatedConcentration, 0.05);
                // A manual integration in an unknown must leave the curve alone, so its compound
                // row and Cal_L1's carry the same R2 to 12 digits.
                Assert.Equal(example.Compound("Cal_L1.d", ExampleBatch.AnalyteA).CompoundRow.CurveFitR2,
                    example.Compound(Unknown1, ExampleBatch.AnalyteA).CompoundRow.CurveFitR2, 12);

                // Clearing integrates the peak again automatically and gives back area and
                // concentration to 6 digits.
                quantifier.ClearManualIntegration();
                peak = quantifier.PeakRow;
                Assert.False(peak.ManuallyIntegrated);
                Assert.Equal(area, peak.Area, 6);
                Assert.Equal(concentration, peak.CalculatedConcentration, 6);

                // Zeroing out keeps a peak row with concentration 0, unlike a missing peak, which
                // leaves no row at all.
                quantifier.ZeroOutPeak();
                Assert.Equal(0.0, quantifier.PeakRow.CalculatedConcentration);
            }
        }

        [Fact]
        public void ManualIntegration_OfQualifiers_WithoutPeakOrMadeByTheirConstructor()
        {
            using (ExampleBatch example = new ExampleBatch())
            {
                Compound compound = example.Compound(Unknown1, ExampleBatch.AnalyteA);
                // Nothing integrated yet: there is no qualifier peak to clear.
                compound.Qualifiers[0].ClearManualIntegration();
                example.Batch.Analyze();

                // An ion made by the public constructor runs the hooks and raises to the
                // subscribers it has: one to the changes only, one to the clearing only.
                QualifierIon changes = new QualifierIon(compound, 1), clearings = new QualifierIon(compound, 1);
                int changed = 0, cleared = 0;
                changes.ManualIntegrationChanged += (sender, e) => changed++;
                clearings.ManualIntegrationCleared += (sender, e) => cleared++;
                QuantitationDataSet.PeakQualifierRow peak = compound.Qualifiers[0].PeakQualifierRow;
                // The manual range keeps the automatic start, ends 0.01 earlier, and lays a flat
                // baseline at the start level.
                double start = peak.IntegrationStartTime, end = peak.IntegrationEndTime - 0.01, baseline = peak.BaselineStart;
                foreach (QualifierIon qualifier in new[] { changes, clearings })
                {
                    // Clearing removes the peak's qualifier row, which integrating again restores.
                    compound.Integrate(true);
                    qualifier.ManualIntegrate(start, baseline, end, baseline);
                    qualifier.ClearManualIntegration();
                    // Neither round of integrating and clearing left an error message on the ion.
                    Assert.Null(qualifier.IntegrationErrorMessage);
                }
                // Each instance did both actions once, so one count each means every event reached
                // only the handler subscribed for it.
                Assert.Equal(1, changed);
                Assert.Equal(1, cleared);
            }
        }

        [Fact]
        public void ResponseStatisticsByLevel_GiveEachLevelsReplicates()
        {
            using (ExampleBatch example = new ExampleBatch())
            {
                example.Batch.Analyze();
                Compound compound = example.Compound(Unknown1, ExampleBatch.AnalyteB);
                // The calibration tables sit on the compound of the calibration reference sample,
                // so statistics are read from that compound's row ID.
                Compound reference = example.Batch.GetCalibrationReferenceCompound(compound);

                CalibrationLevel[] levels = CompoundCalibration.GetResponseStatisticsByLevel(
                    new TargetCompoundRowId(example.BatchId, reference.Sample.SampleID, ExampleBatch.AnalyteB));

                Assert.Equal(4, levels.Length);
                // The example has one replicate per level, so each level has one enabled
                // replicate.
                Assert.All(levels, l => Assert.Equal(1, l.EnabledReplicateCount));
                double[] responses = reference.CompoundRow.GetCalibrationRows().OrderBy(r => r.LevelConcentration).Select(r => r.LevelResponse).ToArray();
                // With one replicate, each level's average is its own response; both sides are
                // sorted so level order does not matter.
                Assert.Equal(responses, levels.Select(l => l.AverageResponse).OrderBy(r => r));
                // Sorted by concentration, the third response belongs to level L3 and so equals
                // Cal_L3's target response.
                AssertNear(example.Peak("Cal_L3.d", ExampleBatch.AnalyteB).TargetResponse, responses[2]);

                // The ISTD has no ISTD of its own; a level whose concentration was emptied is no zero level.
                reference = example.Batch.GetCalibrationReferenceCompound(example.Compound(Unknown1, ExampleBatch.Istd));
                // Writing DBNull through the column indexer empties the concentration; the level
                // is still counted rather than taken as a zero level.
                reference.CompoundRow.GetCalibrationRows()[0]["LevelConcentration"] = DBNull.Value;
                Assert.Equal(4, CompoundCalibration.GetResponseStatisticsByLevel(
                    new TargetCompoundRowId(example.BatchId, reference.Sample.SampleID, ExampleBatch.Istd)).Length);
            }
        }

        [Fact]
        public void Calibrate_SelectedSamples_AMissingPeakLeavesAMethodRowInTheReferencesTable()
        {
            using (ExampleBatch example = new ExampleBatch())
            {
                // No ion of m/z 150 was recorded, so Cal L3 has no Analyte A peak.
                example.Compound("Cal_L3.d", ExampleBatch.AnalyteA).CompoundRow.MZ = 150;
                example.Batch.Integrate();
                Compound reference = example.Batch.GetCalibrationReferenceCompound(example.Compound(Unknown1, ExampleBatch.AnalyteA));

                // Calibrating with the four calibrator IDs adds one level per sample that has a
                // peak.
                reference.Calibrate(new[] { "Cal_L1.d", "Cal_L2.d", "Cal_L3.d", "Cal_L4.d" }.Select(example.SampleId).ToArray(), null, false);

                QuantitationDataSet.CalibrationRow level3 = reference.CompoundRow.GetCalibrationRows().Single(l => l.LevelName == "L3");
                // Cal L3 has no peak, so its row in the reference table stays of type Method, and
                // the Cal_L3 sample's own compound gets no calibration rows.
                Assert.Equal("Method", level3.CalibrationType);
                Assert.Empty(example.Compound("Cal_L3.d", ExampleBatch.AnalyteA).CompoundRow.GetCalibrationRows());
                // The curve built from the other levels still gives Unknown_1 its amount.
                example.Compound(Unknown1, ExampleBatch.AnalyteA).Quantitate();
                AssertNear(25, example.Concentration(Unknown1, ExampleBatch.AnalyteA));
            }
        }

        [Fact]
        public void RelativeIstd_AnIstdWithoutResponseGivesNoConcentration()
        {
            using (ExampleBatch example = new ExampleBatch())
            {
                // Switching on RelativeISTD makes concentrations relative to the ISTD, as the
                // worked number below traces.
                example.Batch.BatchAttributes.RelativeISTD = true;
                example.Batch.Integrate();
                example.Compound(Unknown2, ExampleBatch.Istd).Quantifier.ZeroOutPeak();
                // Integrating Analyte A again in Unknown_2 recomputes its concentration against
                // the zeroed ISTD response.
                example.Compound(Unknown2, ExampleBatch.AnalyteA).Integrate(true);

                // Relative to the ISTD: height 25 x 100 over 20000, times 100 ng/mL.
                AssertNear(12.5, example.Concentration(Unknown1, ExampleBatch.AnalyteA));
                // A zero ISTD response leaves the concentration null rather than giving a value.
                Assert.True(example.Peak(Unknown2, ExampleBatch.AnalyteA).IsCalculatedConcentrationNull());
            }
        }

        [Fact]
        public void BlankResponseOrigin_ABlankWithoutIstdResponseIsLeftOutOfTheOffset()
        {
            using (ExampleBatch example = new ExampleBatch())
            {
                foreach (QuantitationDataSet.TargetCompoundRow row in example.DataSet.TargetCompound.Where(c => c.CompoundID == ExampleBatch.AnalyteA))
                {
                    // Every sample's Analyte A row gets the blank response origin, so the curve is
                    // offset by the blanks' response.
                    row.CurveFitOrigin = "BlankResponse";
                }
                // A blank with Analyte A in it, whose ISTD peak is then zeroed out.
                example.DataSet.Batch.FindByBatchIDSampleID(example.BatchId, example.SampleId(Unknown1)).SampleType = "Blank";
                example.Batch.Analyze();
                example.Compound(Unknown1, ExampleBatch.Istd).Quantifier.ZeroOutPeak();

                example.Batch.Analyze();

                // The one blank has no ISTD response and is left out, so the offset is 0 and
                // Unknown_2 keeps its amount of 80.
                Assert.Equal(0.0, example.Compound(Unknown2, ExampleBatch.AnalyteA).CompoundRow.BlankResponseOffset);
                AssertNear(80, example.Concentration(Unknown2, ExampleBatch.AnalyteA));
            }
        }

        [Fact]
        public void Edits_LevelEnableAndCurveFitRefitAndDilutionSetsTheMultiplier()
        {
            using (ExampleBatch example = new ExampleBatch())
            {
                example.Batch.Analyze();
                QuantitationDataSet.TargetCompoundRow row = example.Batch.GetCalibrationReferenceCompound(
                    example.Compound(Unknown3, ExampleBatch.AnalyteA)).CompoundRow;
                string formula = row.CurveFitFormula;
                QuantitationDataSet.CalibrationRow top = row.GetCalibrationRows().Single(l => l.LevelName == "L4");

                // Disabling a level refits the curve at once, without a call to Analyze: the
                // formula changes and the high limit becomes 100.
                top.LevelEnable = false;
                Assert.NotEqual(formula, row.CurveFitFormula);
                Assert.Equal(100.0, row.CurveFitLimitHigh);
                example.Batch.Quantitate();
                // Unknown_3 still quantitates to 250 although that lies above the new high limit
                // of 100.
                AssertNear(250, example.Concentration(Unknown3, ExampleBatch.AnalyteA));

                // Changing the fit name also refits at once, and the formula gains a squared term.
                row.CurveFit = "Quadratic";
                Assert.Contains("x^2", row.CurveFitFormula);

                // A dilution set on the sample's batch row flows into every compound's multiplier
                // for that sample.
                example.DataSet.Batch.FindByBatchIDSampleID(example.BatchId, example.SampleId(Unknown1)).Dilution = 2.5;
                Assert.Equal(2.5, example.Compound(Unknown1, ExampleBatch.AnalyteB).CompoundRow.Multiplier);
            }
        }

        [Fact]
        public void Edits_TypeOrLevelNameOfTheReferenceSample_LeaveItTheReferenceOfTheOthers()
        {
            // Each column is tried on its own fresh example, so the first edit cannot affect the
            // second run.
            foreach (string column in new[] { "SampleType", "LevelName" })
            {
                using (ExampleBatch example = new ExampleBatch())
                {
                    example.Batch.Analyze();
                    // Cal L1 holds the calibration tables.
                    QuantitationDataSet.BatchRow reference = example.DataSet.Batch.FindByBatchIDSampleID(example.BatchId, example.SampleId("Cal_L1.d"));
                    // Writing through the column indexer changes the reference sample's type or
                    // level name.
                    reference[column] = column == "SampleType" ? "QC" : "L1b";

                    Sample unknown = example.Batch.GetSample(example.SampleId(Unknown1));
                    // The unknown's reference is still the very same sample object, and
                    // quantitating against it still gives 25.
                    Assert.Same(example.Batch.GetSample(reference.SampleID), example.Batch.GetCalibrationReferenceSample(unknown));
                    example.Batch.Analyze();
                    AssertNear(25, example.Concentration(Unknown1, ExampleBatch.AnalyteA));
                }
            }
        }

        [Fact]
        public void CancelBatchProcessing_StopsAnalysisAtTheNextSample()
        {
            using (ExampleBatch example = new ExampleBatch())
            {
                // The handler cancels at the first analysis step, so processing stops before the
                // next sample.
                example.Context.AnalysisStep += (sender, e) => example.Batch.CancelBatchProcessing();

                ApplicationCommandException ex = Assert.Throws<ApplicationCommandException>(() => example.Batch.Analyze());

                // Cancellation reaches the caller as the inner exception of the command exception.
                Assert.IsType<ApplicationCommandCancelledException>(ex.InnerException);
                // Exactly one sample got primary hit peaks before the stop, and calibration never
                // ran, so no level has a response.
                Assert.Equal(1, example.DataSet.Batch.Count(s => s.GetTargetCompoundRows().Any(c => !c.IsPrimaryHitPeakIDNull())));
                Assert.Equal(0, example.DataSet.Calibration.Count(l => !l.IsLevelResponseNull()));
            }
        }

        private static string EngineMessage(string name)
        {
            // The resource base name and the engine assembly locate the messages that the analysis
            // itself writes into rows.
            return new ResourceManager("Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties.Resources",
                typeof(Batch).Assembly).GetString(name);
        }

        private static void AssertNear(double expected, double actual, double relative = 0.03)
        {
            // The band is relative to the expected value: expected 80 with relative 0.05 accepts
            // 76 to 84.
            Assert.InRange(actual, expected * (1 - relative), expected * (1 + relative));
        }
    }
}
