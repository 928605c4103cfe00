using System;
using System.Globalization;
using System.IO;
using Agilent.MassSpectrometry.CommandModel;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Base of the batch commands: the context they work on and the steps they share.
    /// </summary>
    public abstract class BatchCommandBase : CommandBase
    {
        protected BatchCommandBase(AppCommandContext context)
        {
            Context = context;
        }

        protected AppCommandContext Context { get; private set; }

        protected static string Format(string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }

        /// <summary>The open batch with this ID; an ApplicationCommandException when there is none.</summary>
        protected BatchFile GetBatchFile(short batchId)
        {
            BatchFile batchFile;
            if (!Context.BatchFiles.TryGetValue(batchId, out batchFile))
            {
                throw new ApplicationCommandException(Format("No batch with ID {0} is open.", batchId));
            }
            return batchFile;
        }

        /// <summary>Makes this the one open batch of the context.</summary>
        protected void OpenInContext(short batchId, BatchFile batchFile, BatchDataSet dataSet)
        {
            Context.BatchFiles.Clear();
            Context.BatchFiles[batchId] = batchFile;
            Context.BatchDataSet = dataSet;
        }

        /// <summary>
        /// Writes the data set as a batch file at the path; the file's hash goes into the batch
        /// attributes and the data set's changes are accepted.
        /// </summary>
        protected static void WriteBatch(BatchDataSet dataSet, BatchFile batchFile, string path)
        {
            try
            {
                using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                using (BatchWriter writer = new BatchWriter(stream, dataSet, batchFile))
                {
                    writer.WriteStartDocument();
                    dataSet.WriteXml(writer);
                    writer.WriteEndDocument();
                    writer.Close();
                    batchFile.BatchAttributes.HashCode = writer.HashCode;
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new ApplicationCommandException(Format("The batch file '{0}' cannot be written: {1}", path, e.Message), e);
            }
            dataSet.AcceptChanges();
        }
    }
}
