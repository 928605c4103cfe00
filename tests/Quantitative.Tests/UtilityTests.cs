using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration.Reporting;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;
using Xunit;

namespace Quantitative.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void SpectrumTransfer_OfAnExampleScan_NormalizesToItsBasePeak()
        {
            string sample = Path.Combine(DataAccessTests.ExampleBatchFolder, "Cal_L4.d");
            SpectrumTransfer transfer = new SpectrumTransfer(SampleDataFile.Open(sample).GetSpectrum(5.5));
            transfer.Normalize(100);
            double? x, y;
            transfer.GetBasePeak(out x, out y);
            Assert.Equal(117.0, x);
            Assert.Equal(100.0, y);
            Assert.Equal(5.5, transfer.RetentionTime.Value, 2);
            Assert.Equal("GCMS", transfer.InstrumentType);
            Assert.Equal(IonizationMode.EI, transfer.IonizationMode);
        }

        [Fact]
        public void CompoundKeysAndFilters_OfTheExampleBatch()
        {
            using (AppCommandContext context = new AppCommandContext())
            {
                new CmdOpenBatchTable(context, DataAccessTests.ExampleBatchFolder, "Example.batch.xml", true).Execute();
                QuantitationDataSet.TargetCompoundRow analyte = context.BatchDataSet.TargetCompound.FindByBatchIDSampleIDCompoundID(1, 1, 1);
                QuantitationDataSet.TargetCompoundRow istd = context.BatchDataSet.TargetCompound.FindByBatchIDSampleIDCompoundID(1, 1, 2);
                CompoundKey key = new CompoundKey(analyte);
                Assert.Equal(5.5, key.IstdRetentionTime);
                Assert.True(key.Matches(context.BatchDataSet.TargetCompound.FindByBatchIDSampleIDCompoundID(1, 2, 1)));

                ISTDFilterInfo byIstd = new ISTDFilterInfo(istd);
                Assert.True(byIstd.Matches(key));
                Assert.False(byIstd.Matches(istd));
                Assert.True(new ISTDFilterInfo(CompoundFilterType.FilterNoIstd, 0, null).Matches(new CompoundKey(istd)));
                Assert.True(new CompoundGroupFilterInfo(CompoundFilterType.NoGroup, null).Matches(analyte));
                Assert.False(new CompoundGroupFilterInfo(CompoundFilterType.ByGroup, "Pesticides").Matches(key));
                Assert.True(new TimeSegmentFilterInfo(CompoundFilterType.NoFiltering, 0).Matches(analyte));
                Assert.Equal("0.00", ((INumericFormat)new NumericFormat(InstrumentType.GCMS)).GetFormat(NumericColumnCategory.Mass));
            }
        }
    }
}
