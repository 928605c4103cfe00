/*
 * Copies the example folder recursively into a fresh temporary folder, then opens the copy with
 * CmdOpenBatchTable in its own command context. It keeps the returned batch ID and the active
 * analysis batch. The lookups chain from data file name to sample ID, then to the analysis
 * compound, then to its primary peak and that peak's concentration. Dispose closes the batch if it
 * is still open, then disposes the context.
 */
using System;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;

namespace Quantitative.Tests
{
    /// <summary>
    /// The example batch (example/Batch) copied to a temporary folder and opened as the program
    /// opens it: CmdOpenBatchTable, which opens it for analysis too.
    /// </summary>
    internal sealed class ExampleBatch : IDisposable
    {
        /// <summary>
        /// These are the compound IDs of the example batch's target compounds.
        /// </summary>
        public const short AnalyteA = 1;
        public const short Istd = 2;
        public const short AnalyteB = 3;

        public ExampleBatch()
        {
            Folder = TestUtil.NewTempDir();
            Copy(FindExampleFolder(), Folder);
            Context = new AppCommandContext();
            Context.NumberFormat = new NumericFormat(InstrumentType.GCMS);
            // Execute returns the new batch's ID as an object, which is cast to short.
            BatchId = (short)new CmdOpenBatchTable(Context, Folder, "Example.batch.xml", false).Execute();
            // The active batch is read right after the open, so this relies on the open making the
            // new batch active.
            Batch = BatchAnalysisContext.GetActiveBatch();
        }

        public string Folder { get; private set; }

        public AppCommandContext Context { get; private set; }

        public short BatchId { get; private set; }

        public Batch Batch { get; private set; }

        public BatchDataSet DataSet
        {
            get { return Context.BatchDataSet; }
        }

        /// <summary>
        /// This is a linear search that returns the first row with the given data file name. It
        /// throws ArgumentException when no row matches.
        /// </summary>
        public short SampleId(string dataFileName)
        {
            foreach (QuantitationDataSet.BatchRow row in DataSet.Batch)
            {
                if (row.DataFileName == dataFileName)
                {
                    return row.SampleID;
                }
            }
            throw new ArgumentException(dataFileName);
        }

        public Compound Compound(string dataFileName, short compoundId)
        {
            return BatchAnalysisContext.GetCompound(new TargetCompoundRowId(BatchId, SampleId(dataFileName), compoundId));
        }

        /// <summary>The primary peak of the compound in the sample, or null.</summary>
        public QuantitationDataSet.PeakRow Peak(string dataFileName, short compoundId)
        {
            // A compound with no primary peak gives null, and Concentration then throws on it.
            return DataSet.FindPrimaryPeak(Compound(dataFileName, compoundId).CompoundRow);
        }

        public double Concentration(string dataFileName, short compoundId)
        {
            return Peak(dataFileName, compoundId).CalculatedConcentration;
        }

        public void Dispose()
        {
            // The close is skipped when a test has already closed the batch.
            if (Context.BatchFiles.ContainsKey(BatchId))
            {
                new CmdCloseBatchTable(Context, BatchId).Execute();
            }
            Context.Dispose();
        }

        /// <summary>
        /// This uses the same upward search as DataAccessTests.ExampleBatchFolder.
        /// </summary>
        private static string FindExampleFolder()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "example", "Batch")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, "example", "Batch");
        }

        /// <summary>
        /// This copies files, then recurses into subfolders. File.Copy does not overwrite, so the
        /// target must start empty, as a new temporary folder does.
        /// </summary>
        private static void Copy(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                string target = Path.Combine(to, Path.GetFileName(dir));
                Directory.CreateDirectory(target);
                Copy(dir, target);
            }
        }
    }
}
