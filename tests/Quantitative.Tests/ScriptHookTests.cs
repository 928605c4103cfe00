/*
 * Checks that the batch analysis calls the script components named in the application settings.
 * The test writes a configuration naming RecordingScript under the IScriptableBatch and
 * ICustomExpressions keys, runs AnalyzeExample in a new application domain that uses that
 * configuration, and reads the results back through the domain's data slots. RecordingScript
 * records the batch hooks in a static string and sets each final concentration to double the
 * calculated one.
 */
using System;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Scripting;
using Xunit;

namespace Quantitative.Tests
{
    /// <summary>
    /// Script hooks (JOBS.md 9). The analysis looks its script components up once per process,
    /// so the analysis runs in an application domain of its own, whose settings name them.
    /// </summary>
    public class ScriptHookTests
    {
        [Fact]
        public void ComponentsNamedInTheSettings_AreCalledAtEachStep()
        {
            string config = Path.Combine(TestUtil.NewTempDir(), "scripts.config");
            // Gives the type as the full type name followed by the assembly name, with no version.
            string type = typeof(RecordingScript).FullName + ", " + typeof(RecordingScript).Assembly.GetName().Name;
            File.WriteAllText(config, "<configuration><appSettings>" +
                "<add key=\"IScriptableBatch\" value=\"" + type + "\"/>" +
                "<add key=\"ICustomExpressions\" value=\"" + type + "\"/>" +
                "</appSettings></configuration>");
            AppDomainSetup setup = new AppDomainSetup();
            // The same application base lets the new domain load this test assembly and the
            // analysis assemblies.
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            setup.ConfigurationFile = config;
            AppDomain domain = AppDomain.CreateDomain("scripts", null, setup);
            try
            {
                // DoCallBack runs the static method inside the new domain, where the written
                // settings file applies.
                domain.DoCallBack(AnalyzeExample);

                // Each batch hook was called once, in the order loaded, analysis starting,
                // analyzed, each followed by a space.
                Assert.Equal("Loaded Starting Analyzed ", domain.GetData("BatchCalls"));
                // Final over calculated concentration is 2 to nine decimal places, from the
                // doubling in _UpdateFinalConcentration.
                Assert.Equal(2.0, (double)domain.GetData("FinalOverCalculated"), 9);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void AnalyzeExample()
        {
            using (ExampleBatch example = new ExampleBatch())
            {
                example.Batch.Analyze();
                QuantitationDataSet.PeakRow peak = example.Peak("Unknown_1.d", ExampleBatch.AnalyteA);
                // Results go back through SetData as a double and a string, because static fields
                // in this domain are not visible to the calling domain.
                AppDomain.CurrentDomain.SetData("FinalOverCalculated", peak.FinalConcentration / peak.CalculatedConcentration);
                AppDomain.CurrentDomain.SetData("BatchCalls", RecordingScript.BatchCalls);
            }
        }
    }

    /// <summary>Records the batch hooks and doubles every final concentration.</summary>
    public class RecordingScript : IScriptableBatch, ICustomExpressions
    {
        /// <summary>
        /// Starts empty in each application domain, so the new domain records only its own run.
        /// </summary>
        public static string BatchCalls = string.Empty;

        public void _OnBatchLoaded(QuantitationDataSet dataSet, short batchId)
        {
            BatchCalls += "Loaded ";
        }

        public void _OnBatchAnalysisStarting(QuantitationDataSet dataSet, short batchId)
        {
            BatchCalls += "Starting ";
        }

        public void _OnBatchAnalyzed(QuantitationDataSet dataSet, short batchId)
        {
            BatchCalls += "Analyzed ";
        }

        public void _UpdateFinalConcentration(QuantitationDataSet.PeakRow peakRow)
        {
            // Called after every integration too, before there is a concentration.
            if (!peakRow.IsCalculatedConcentrationNull())
            {
                // For example, a calculated concentration of 5 gives a final concentration of 10.
                peakRow.FinalConcentration = 2 * peakRow.CalculatedConcentration;
            }
        }

        public void _UpdateAccuracy(QuantitationDataSet.PeakRow peakRow)
        {
        }
    }
}
