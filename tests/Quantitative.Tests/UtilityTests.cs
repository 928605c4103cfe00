using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration.Reporting;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;
using Agilent.MassSpectrometry.Utilities;
using Xunit;

namespace Quantitative.Tests
{
    [Collection("Forms")]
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
            using (ExampleBatch batch = new ExampleBatch())
            {
                QuantitationDataSet.TargetCompoundDataTable compounds = batch.DataSet.TargetCompound;
                QuantitationDataSet.TargetCompoundRow analyte = compounds.FindByBatchIDSampleIDCompoundID(batch.BatchId, 1, ExampleBatch.AnalyteA);
                QuantitationDataSet.TargetCompoundRow istd = compounds.FindByBatchIDSampleIDCompoundID(batch.BatchId, 1, ExampleBatch.Istd);
                CompoundKey key = new CompoundKey(analyte);
                Assert.Equal(5.5, key.IstdRetentionTime);
                Assert.True(key.Matches(compounds.FindByBatchIDSampleIDCompoundID(batch.BatchId, 2, ExampleBatch.AnalyteA)));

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
    
        [Fact]
        public void Utilities_FindKnownExceptionsAndNameInstrumentsAxesAndCopyright()
        {
            ApplicationCommandException known = new ApplicationCommandException("no batch");
            Exception wrapped = new UIException("open failed", new TargetInvocationException(known));
            Assert.Same(known, Assert.Single(Utilities.FindKnownExceptions(wrapped, typeof(ApplicationCommandException))));
            Assert.False(Utilities.IsKnownException(wrapped, typeof(IOException)));

            Assert.Equal("LC/MS/MS", Utilities.GetInstrumentTypeDisplayName(InstrumentType.QQQ));
            Assert.Equal("Unknown", Utilities.GetInstrumentTypeDisplayName(InstrumentType.Unknown));
            Assert.Equal("Time (min)", Utilities.GetUnitStringForAxis(DataUnit.Minutes));
            Assert.Equal("COUNTS", Utilities.GetUnitStringForAxis(DataUnit.AbsoluteCounts));

            StringWriter writer = new StringWriter();
            Utilities.DisplayConsoleCopyright(typeof(object).Assembly, "B.09.00", "SP1", writer);
            Assert.StartsWith("mscorlib.dll, version B.09.00 SP1 (", writer.ToString());
        }

        [Fact]
        public void Help_F1AndHelpButtonAskForTheDialogsTopicInTheHelpFile()
        {
            TraceSwitch uiTrace = (TraceSwitch)typeof(Utilities).Assembly
                .GetType("Agilent.MassSpectrometry.DataAnalysis.Quantitative.ts")
                .GetField("_ts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            StringWriter log = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            uiTrace.Level = TraceLevel.Verbose;
            try
            {
                using (ValidateUserReasonDialog dialog = new ValidateUserReasonDialog())
                {
                    dialog.Show();
                    typeof(Control).GetMethod("OnHelpRequested", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(dialog, new object[] { new HelpEventArgs(dialog.Location) });
                    typeof(Form).GetMethod("OnHelpButtonClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(dialog, new object[] { new System.ComponentModel.CancelEventArgs() });
                }
            }
            finally
            {
                uiTrace.Level = TraceLevel.Off;
                Trace.Listeners.Remove(listener);
            }
            Assert.Equal(2, log.ToString().Split(new[] { "Enter - ShowHelpTopic: 5145" }, StringSplitOptions.None).Length - 1);
            Assert.Contains(Path.Combine("help", "en-us", "QuantDA.chm"), log.ToString());
        }

        [Fact]
        public void UnhandledException_IsShownWithTheDumpedLogAttached()
        {
            MemoryTraceListener memory = new MemoryTraceListener();
            Trace.Listeners.Add(memory);
            string report = null;
            try
            {
                Trace.WriteLine("before the failure");
                UnhandledExceptionHandler.Setup(true, "QuantTest", "support@example.org", false, true);
                FormDriver.OnNextDialog(form =>
                {
                    report = FormDriver.Find<TextBox>(form, "Report").Text;
                    form.Close();
                });
                Application.OnThreadException(new InvalidOperationException("boom"));
            }
            finally
            {
                // The handler ends with Application.Exit, whose quit message would end the next
                // dialog at once: a throwaway modal form takes it.
                using (Form quit = new Form())
                {
                    quit.Shown += delegate { quit.Close(); };
                    quit.ShowDialog();
                }
                UnhandledExceptionHandler.Cleanup();
                Trace.Listeners.Remove(memory);
                memory.Dispose();
            }
            string log = MemoryTraceListener.LastWrittenCompressedLogFile;
            Assert.Contains("System.InvalidOperationException: boom", report);
            Assert.Contains("Attached: " + log, report);
            using (StreamReader reader = new StreamReader(new GZipStream(File.OpenRead(log), CompressionMode.Decompress)))
            {
                Assert.Contains("before the failure", reader.ReadToEnd());
            }
        }
    }
}
