/*
 * Tests that open sample data from the example batch through the quantitation library and compare
 * the results with the raw scans in the sample's scans.txt. NewCompound builds an in-memory batch
 * with one sample row and one target compound row, expected at retention time 5.0. Open resolves
 * that sample's data path from the same dataset and opens it. The chromatogram test checks each
 * extracted point against the scans. The integrator test checks the one peak found, its area
 * against a sum over the scans, and the signal-to-noise that is computed afterwards.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Xunit;

namespace Quantitative.Tests
{
    public class DataAccessTests
    {
        /// <summary>
        /// The time between consecutive scans in the example data. It is the width of each scan's
        /// slice when the area is summed, and it is the tolerance for the peak centre and the area.
        /// </summary>
        private const double ScanSpacing = 0.01;

        [Fact]
        public void CompoundChromatogram_SumsTheScansAbundancesInThePpmWindow()
        {
            QuantitationDataSet.TargetCompoundRow compound = NewCompound("Cal_L2.d", 112.0);
            // A window of 10 ppm on each side. The expected sums below use this same window, so
            // these values and the tolerance there must change together.
            compound.MZExtractionWindowUnits = "Ppm";
            compound.MZExtractionWindowFilterLeft = 10;
            compound.MZExtractionWindowFilterRight = 10;

            IChromatogram xic = Open(compound).GetCompoundChromatogram(compound, false);

            // Only lines that start with a digit are scans. Blank lines and any line that starts
            // with text are dropped before the count is compared.
            string[] scans = File.ReadAllLines(Path.Combine(ExampleBatchFolder, "Cal_L2.d", "scans.txt"))
                .Where(l => l.Length > 0 && char.IsDigit(l[0])).ToArray();
            Assert.Equal(scans.Length, xic.Count);
            for (int i = 0; i < scans.Length; i++)
            {
                // A scan line holds the time, then space-separated "mz:abundance" pairs.
                string[] fields = scans[i].Split(' ');
                // The expected point is the sum of abundances whose m/z lies within 112 × 10e-6 =
                // 0.00112 of 112. For example, 112.0008 counts and 112.0015 does not.
                double expected = fields.Skip(1).Select(f => f.Split(':'))
                    .Where(p => Math.Abs(Parse(p[0]) - 112.0) <= 112.0 * 10e-6).Sum(p => Parse(p[1]));
                double x, y;
                xic.XYStore.GetPoint(i, out x, out y);
                // Both checks are exact equality, so the chromatogram must keep the scan times and
                // the summed abundances without rounding.
                Assert.Equal(Parse(fields[0]), x);
                Assert.Equal(expected, y);
            }
        }

        [Fact]
        public void Integrator_FindsTheExamplePeakWithTheAreaOfItsScans_AndSignalToNoise()
        {
            QuantitationDataSet.TargetCompoundRow compound = NewCompound("Cal_L3.d", 112.0);
            IChromatogram xic = Open(compound).GetCompoundChromatogram(compound, false);

            // The integrator is picked from the compound row's settings, so it uses the defaults
            // of a freshly created row.
            IChromPeakList peaks = IntegratorFactory.GetIntegrator(compound).FindPeaks(xic);

            IChromPeak peak = Assert.Single(peaks.Cast<IChromPeak>());
            // The apex must lie within one scan of the compound's expected retention time.
            Assert.InRange(peak.CenterX, 5.0 - ScanSpacing, 5.0 + ScanSpacing);
            // The scans within five peak widths of the apex, above the trace's median level.
            double[] x = new double[xic.Count], y = new double[xic.Count];
            for (int i = 0; i < x.Length; i++)
            {
                xic.XYStore.GetPoint(i, out x[i], out y[i]);
            }
            // The baseline is the upper median: for 6 points, sorted index 3.
            double level = y.OrderBy(v => v).ElementAt(y.Length / 2);
            // This is a rectangle sum over the scans within 0.1 of the apex, each contributing (y
            // − baseline) × 0.01.
            double scansArea = Enumerable.Range(0, x.Length).Where(i => Math.Abs(x[i] - 5.0) <= 0.1)
                .Sum(i => (y[i] - level) * ScanSpacing);
            // The tolerance is one scan's rectangle at peak height, Height × ScanSpacing.
            Assert.InRange(peak.Area, scansArea - peak.Height * ScanSpacing, scansArea + peak.Height * ScanSpacing);

            // The peaks are attached to the chromatogram first, because the signal-to-noise step
            // is given only the chromatogram and its noise regions. It writes its result onto this
            // same peak object.
            xic.PeakList = peaks;
            SNRCalculator.ComputeSignalToNoise(xic, SNRCalculator.GetNoiseRegions(xic), NoiseType.StandardDeviation, 1.0);
            // The computed ratio must lie between a tenth of the peak height and the full height.
            Assert.InRange(peak.SignalToNoise, peak.Height / 10, peak.Height / 1);
        }

        private static QuantitationDataSet.TargetCompoundRow NewCompound(string dataFileName, double mz)
        {
            BatchDataSet dataSet = new BatchDataSet();
            // The batch file is stored under key 1, which matches the BatchID set on both rows.
            // Its path makes data file names resolve against the example batch folder.
            dataSet.BatchFiles[1] = new BatchFile(Path.Combine(ExampleBatchFolder, "Example.batch.xml"), new BatchAttributes(), true);
            QuantitationDataSet.BatchRow sample = dataSet.Batch.NewBatchRow();
            sample.BatchID = 1;
            sample.SampleID = 1;
            sample.DataFileName = dataFileName;
            dataSet.Batch.AddBatchRow(sample);
            QuantitationDataSet.TargetCompoundRow compound = dataSet.TargetCompound.NewTargetCompoundRow();
            compound.BatchID = 1;
            compound.SampleID = 1;
            compound.CompoundID = 1;
            compound.MZ = mz;
            compound.RetentionTime = 5.0;
            dataSet.TargetCompound.AddTargetCompoundRow(compound);
            return compound;
        }

        private static IMSDataAccess Open(QuantitationDataSet.TargetCompoundRow compound)
        {
            // The dataset is reached through the row's table, so the compound must already have
            // been added by NewCompound.
            QuantitationDataSet dataSet = (QuantitationDataSet)compound.Table.DataSet;
            // The full path comes from the compound's parent batch row, which is the sample row
            // with the same batch and sample IDs.
            string path = DataItemNavigator.GetFullSampleDataPath(dataSet, compound.BatchRowParent);
            return MSDataAccess.OpenSampleData(dataSet, compound.BatchID, compound.SampleID, path);
        }

        private static double Parse(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        internal static string ExampleBatchFolder
        {
            get
            {
                // This walks up from the test binaries' folder until an ancestor holds
                // example/Batch. If no ancestor holds it, dir becomes null and the loop throws.
                DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dir.FullName, "example", "Batch")))
                {
                    dir = dir.Parent;
                }
                return Path.Combine(dir.FullName, "example", "Batch");
            }
        }
    }
}
