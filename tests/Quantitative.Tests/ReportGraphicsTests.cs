/*
 * Runs the report graphics generator over a fresh copy of a small analyzed batch. It checks the
 * outputs: pictures, the hashed results file, the schema, ion trace files and the log, as well as
 * cancelling and the error for a missing batch. Each test first copies the batch into its own
 * temporary folder, so deleted data folders and generated output never touch the shared test data.
 * Progress records the step count the generator announces and the steps it takes, and it can run
 * an action on each step, which the cancel check uses. WriteSettings writes a configuration whose
 * ReportGraphics sections set picture sizes, colour and skipped picture types.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Xml;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.QueuedTask;
using Xunit;

namespace Quantitative.Tests
{
    /// <summary>
    /// Report graphics of a small analyzed batch (Data/ReportGraphics: two calibration levels and an
    /// unknown, one compound with one qualifier).
    /// </summary>
    public class ReportGraphicsTests
    {
        /// <summary>
        /// The batch file name inside the copied folder; ResultsFile names the results file written
        /// into the output folder.
        /// </summary>
        private const string BatchFile = "small.batch.xml";
        private const string ResultsFile = "report.results.xml";

        /// <summary>
        /// Element names of the picture columns in the results file. Each must appear three times
        /// and name a PNG file 240 pixels wide.
        /// </summary>
        private static readonly string[] GraphicColumns =
        {
            "GraphicSampleChromatogram", "GraphicTargetCompoundCalibration", "GraphicPeakChromatogram",
            "GraphicPeakSpectrum", "GraphicPeakQualifiers", "GraphicPeakQualifierChromatogram"
        };

        /// <summary>
        /// Records what the generator reports through IReportGraphicsProgress: the announced
        /// maximum and the steps taken. Messages are ignored.
        /// </summary>
        private sealed class Progress : IReportGraphicsProgress
        {
            public int Maximum;
            public int Steps;
            /// <summary>
            /// Optional action, run after each step is counted; the cancel check sets the cancel
            /// event from it.
            /// </summary>
            public Action OnStep;

            public void SetMaxSteps(int maximum)
            {
                Maximum = maximum;
            }

            public void Step()
            {
                Steps++;
                if (OnStep != null)
                {
                    OnStep();
                }
            }

            public void SetMessage(string message)
            {
            }
        }

        /// <summary>
        /// Copies Data/ReportGraphics, subfolders included, from the test output folder into a new
        /// temporary folder and returns that folder.
        /// </summary>
        private static string CopyBatch()
        {
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ReportGraphics");
            string dir = TestUtil.NewTempDir();
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // Cutting the source path and its separator off gives the relative path, so
                // source/Unknown.d/x lands at dir/Unknown.d/x. The folder is created first because
                // File.Copy does not create it.
                string target = Path.Combine(dir, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return dir;
        }

        [Fact]
        public void Generate_WritesPicturesResultsSchemaIonTracesAndLog_AndCancelStopsIt()
        {
            string dir = CopyBatch();
            string output = Path.Combine(dir, "report");
            Progress progress = new Progress();
            using (ReportGraphicsGeneratorProxy proxy = new ReportGraphicsGeneratorProxy())
            {
                // The log goes into the batch folder, not the output folder, which is where
                // graphics.log is read below.
                proxy.Log = new ReportGraphicsLog(dir);
                proxy.Progress = progress;
                proxy.IonTraceFiles = true;
                // The arguments are the batch folder, the batch file name, the output folder and
                // the results file name.
                proxy.Generate(dir, BatchFile, output, ResultsFile);
            }

            // 3 samples, 3 compounds, 3 qualifiers: 5 x 3 picture steps and 3 x 3 ion trace steps.
            Assert.Equal(24, progress.Maximum);
            // The steps taken equal the announced maximum, so the count the generator announces is
            // exact.
            Assert.Equal(24, progress.Steps);
            XmlDocument results = new XmlDocument();
            results.Load(Path.Combine(output, ResultsFile));
            using (FileStream stream = File.OpenRead(Path.Combine(output, ResultsFile)))
            {
                // The results file carries a hash under the name HashCode, and the hash matches
                // its content.
                Assert.True(XmlHashWriter.CheckHashCode(stream, "HashCode"));
            }
            foreach (string column in GraphicColumns)
            {
                XmlNodeList pictures = results.GetElementsByTagName(column);
                Assert.Equal(3, pictures.Count);
                foreach (XmlNode picture in pictures)
                {
                    Assert.EndsWith(".png", picture.InnerText);
                    using (Bitmap bitmap = new Bitmap(Path.Combine(output, picture.InnerText)))
                    {
                        Assert.Equal(240, bitmap.Width);
                    }
                }
            }
            Assert.True(File.Exists(Path.Combine(output, "batch.results.xsd")));
            // One ion trace file per ion trace step, nine in all; the qualifier chromatogram trace
            // read next holds 41 points.
            Assert.Equal(9, Directory.GetFiles(Path.Combine(output, "IonTraces"), "*.xml").Length);
            XmlDocument trace = new XmlDocument();
            trace.Load(Path.Combine(output, "IonTraces", "PeakQualifierChromatogram.1.3.1.1.xml"));
            Assert.Equal(41, trace.GetElementsByTagName("Point").Count);
            Assert.Contains("Finish - Generate", File.ReadAllText(Path.Combine(dir, "graphics.log")));

            // Cancel: the named event is set at the first step, and the run stops at the next check.
            string eventName = "QuantReportTest" + Guid.NewGuid().ToString("N");
            using (EventWaitHandle cancel = new EventWaitHandle(false, EventResetMode.ManualReset, eventName))
            using (ReportGraphicsGeneratorProxy proxy = new ReportGraphicsGeneratorProxy())
            {
                Progress cancelling = new Progress();
                cancelling.OnStep = () => cancel.Set();
                proxy.Progress = cancelling;
                proxy.CancelEventName = eventName;
                string cancelled = Path.Combine(dir, "cancelled");
                Assert.Throws<CancelSignalDetectedException>(() => proxy.Generate(dir, BatchFile, cancelled, ResultsFile));
                // Exactly one step was counted, so the run stopped before the second step, and it
                // threw before writing a results file.
                Assert.Equal(1, cancelling.Steps);
                Assert.False(File.Exists(Path.Combine(cancelled, ResultsFile)));
            }

            // In a domain of its own, as the start runs it: a batch file that is not there is told.
            AppDomain domain = AppDomain.CreateDomain("Report", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // Creates the proxy in the new domain from its assembly and type names; the domain
                // has the same setup as the current one.
                ReportGraphicsGeneratorProxy remote = (ReportGraphicsGeneratorProxy)domain.CreateInstanceAndUnwrap(
                    typeof(ReportGraphicsGeneratorProxy).Assembly.FullName, typeof(ReportGraphicsGeneratorProxy).FullName);
                ApplicationCommandException missing = Assert.Throws<ApplicationCommandException>(
                    () => remote.Generate(dir, "missing.batch.xml", Path.Combine(dir, "missing"), ResultsFile));
                // The message names the missing batch file and says it does not exist.
                Assert.Contains("missing.batch.xml' does not exist.", missing.Message);
            }
            finally
            {
                // Unloading in finally frees the domain even when an assertion fails.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>A settings file (settings.exe.config in dir) with the given ReportGraphics sections.</summary>
        private static string WriteSettings(string dir, string sections)
        {
            // An empty settings.exe is written beside settings.exe.config, because the parameters
            // are given the exe path and the configuration is that path plus .config.
            string settings = Path.Combine(dir, "settings.exe");
            File.WriteAllText(settings, string.Empty);
            // Each section is declared as an appSettings style section of key and value pairs; {0}
            // takes its name.
            string section = "<section name=\"{0}\" type=\"System.Configuration.AppSettingsSection, System.Configuration, " +
                "Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a\" />";
            // Declares the ReportGraphics group with its sections General, GraphicsSize and
            // SkipGraphics, then places the caller's section elements inside ReportGraphics.
            File.WriteAllText(settings + ".config",
                "<configuration><configSections><sectionGroup name=\"ReportGraphics\">" +
                string.Format(section, "General") + string.Format(section, "GraphicsSize") + string.Format(section, "SkipGraphics") +
                "</sectionGroup></configSections><ReportGraphics>" + sections + "</ReportGraphics></configuration>");
            return settings;
        }

        [Fact]
        public void SettingsFile_SetsSizesColourSkippedTypeAndFixedRanges()
        {
            string dir = CopyBatch();
            string output = Path.Combine(dir, "report");
            // Sets a yellow background, makes the peak chromatogram 50.8 mm wide and a fifth of
            // the paper height tall, and skips peak spectra.
            string settings = WriteSettings(dir,
                "<General><add key=\"BackColor\" value=\"#FFFF00\" /></General>" +
                "<GraphicsSize><add key=\"PeakChromatogram.Width\" value=\"50.8mm\" />" +
                "<add key=\"PeakChromatogram.Height\" value=\"[Paper.Height] / 5\" /></GraphicsSize>" +
                "<SkipGraphics><add key=\"PeakSpectrum.Skip\" value=\"true\" /></SkipGraphics>");
            string fixedRanges = Path.Combine(dir, "small.quantfixedgr.xml");
            // Fixed graphics ranges for the compound Analyte A: x from 4.9 to 5.1, with no y
            // range.
            File.WriteAllText(fixedRanges, "<ReportFixedGraphicsDataSet><Compound><CompoundName>Analyte A</CompoundName>" +
                "<MinX>4.9</MinX><MaxX>5.1</MaxX></Compound></ReportFixedGraphicsDataSet>");

            using (ReportGraphicsParameters parameters = new ReportGraphicsParameters(settings, fixedRanges))
            using (ReportGraphicsGeneratorProxy proxy = new ReportGraphicsGeneratorProxy())
            {
                proxy.Parameters = parameters;
                proxy.Generate(dir, BatchFile, output, ResultsFile);
                IReportGraphicsParameters read = parameters;
                // Only the x range is given, so the y range is null; no sample range was set, so
                // that is null too.
                Assert.Equal(4.9, read.GetCompoundRangeX("Analyte A").Value.Min);
                Assert.Null(read.GetCompoundRangeY("Analyte A"));
                Assert.Null(read.GetSampleRangeX(string.Empty));
            }

            // The PeakSpectrum folder still exists, since GetFiles would throw on a missing
            // folder, but it holds no pictures, and the results file lists none.
            Assert.Empty(Directory.GetFiles(Path.Combine(output, "PeakSpectrum")));
            XmlDocument results = new XmlDocument();
            results.Load(Path.Combine(output, ResultsFile));
            Assert.Equal(0, results.GetElementsByTagName("GraphicPeakSpectrum").Count);
            using (Bitmap bitmap = new Bitmap(Path.Combine(output, "PeakChromatogram", "PeakChromatogram.1.3.1.png")))
            {
                // 50.8 mm and 10 in / 5 are 2 in, at 96 dots per inch.
                Assert.Equal(192, bitmap.Width);
                Assert.Equal(192, bitmap.Height);
                // The top left pixel shows the yellow background set in the General section.
                Assert.Equal(Color.FromArgb(255, 255, 0).ToArgb(), bitmap.GetPixel(0, 0).ToArgb());
            }
        }

        [Fact]
        public void SampleDataMissing_SpectrumPictureShowsTheError()
        {
            // The unknown's data folder is gone, and the sample chromatogram and qualifier overlay,
            // which stop the run when a sample cannot be read, are skipped: its peak spectrum is
            // drawn with the error in place of the spectrum.
            string dir = CopyBatch();
            // Deletes the unknown sample's data folder from the copy only.
            Directory.Delete(Path.Combine(dir, "Unknown.d"), true);
            string output = Path.Combine(dir, "report");
            string settings = WriteSettings(dir, "<SkipGraphics><add key=\"SampleChromatogram.Skip\" value=\"true\" />" +
                "<add key=\"PeakQualifiers.Skip\" value=\"true\" /></SkipGraphics>");
            // No fixed ranges file is given, only the skip settings.
            using (ReportGraphicsParameters parameters = new ReportGraphicsParameters(settings, null))
            using (ReportGraphicsGeneratorProxy proxy = new ReportGraphicsGeneratorProxy())
            {
                proxy.Parameters = parameters;
                proxy.Log = new ReportGraphicsLog(dir);
                proxy.Generate(dir, BatchFile, output, ResultsFile);
            }

            XmlDocument results = new XmlDocument();
            results.Load(Path.Combine(output, ResultsFile));
            // All three spectrum entries are still written, the unknown's included, at the default
            // width of 240 pixels.
            Assert.Equal(3, results.GetElementsByTagName("GraphicPeakSpectrum").Count);
            using (Bitmap bitmap = new Bitmap(Path.Combine(output, "PeakSpectrum", "PeakSpectrum.1.3.1.png")))
            {
                Assert.Equal(240, bitmap.Width);
            }
            // The failure to read the spectrum is logged while the run goes on to finish.
            Assert.Contains("Failed to get target compound spectrum", File.ReadAllText(Path.Combine(dir, "graphics.log")));
        }
    }
}
