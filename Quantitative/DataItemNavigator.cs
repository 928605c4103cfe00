/*
 * Keeps a cursor of batch, sample, compound and qualifier IDs over the context's quantitation data
 * set, and reads the acquired data of the cursor's sample. MoveSample must come first: it resolves
 * the sample's data folder, opens it and clears the compound and qualifier. After that,
 * MoveCompound and MoveQualifier check their rows under the current batch and sample. Each data
 * getter looks its row up again at call time and reads through the single open data access, so a
 * missing row or an unopened sample surfaces as ApplicationCommandException.
 */
using System;
using System.Globalization;
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Walks the open batch's samples, compounds and qualifiers and reads their acquired data:
    /// the sample's total ion chromatogram, the compound's and qualifier's extracted ion
    /// chromatograms and the compound spectrum. Failures surface as ApplicationCommandException.
    /// </summary>
    public class DataItemNavigator
    {
        /// <summary>
        /// Supplies the quantitation data set, which DataSet reads afresh from the context on each
        /// access.
        /// </summary>
        private readonly AppCommandContext m_context;
        /// <summary>
        /// The cursor IDs, where -1 means none chosen; the properties below return that value as it
        /// is.
        /// </summary>
        private short m_batchId = -1;
        private short m_sampleId = -1;
        private short m_compoundId = -1;
        private short m_qualifierId = -1;
        /// <summary>
        /// The open data of the current sample; it stays null until MoveSample opens one, and while
        /// null CurrentData throws.
        /// </summary>
        private MSDataAccess m_dataAccess;

        public DataItemNavigator(AppCommandContext context)
        {
            m_context = context;
        }

        public short BatchId
        {
            get { return m_batchId; }
        }

        public short SampleId
        {
            get { return m_sampleId; }
        }

        public short CompoundId
        {
            get { return m_compoundId; }
        }

        public short QualifierId
        {
            get { return m_qualifierId; }
        }

        /// <summary>What the current sample's data file holds; null before a sample is reached.</summary>
        public FileInformation FileInformation
        {
            get { return m_dataAccess == null ? null : m_dataAccess.FileInformation; }
        }

        private QuantitationDataSet DataSet
        {
            get { return m_context.QuantitationDataSet; }
        }

        /// <summary>
        /// The sample folder of a Batch row: its DataFileName in the folder of the batch file
        /// (as it stands when the batch's file is not known).
        /// </summary>
        public static string GetFullSampleDataPath(QuantitationDataSet dataSet, QuantitationDataSet.BatchRow sampleRow)
        {
            // Only a BatchDataSet knows the batch file of a batch ID; any other data set, or a
            // batch ID with no file, falls through to the last line.
            BatchDataSet batchDataSet = dataSet as BatchDataSet;
            BatchFile batchFile;
            if (batchDataSet != null && batchDataSet.BatchFiles.TryGetValue(sampleRow.BatchID, out batchFile))
            {
                // For example, batch file D:\Run\b.batch and DataFileName S1.d give D:\Run\S1.d;
                // Path.Combine returns a rooted DataFileName as it stands.
                return Path.Combine(Path.GetDirectoryName(batchFile.BatchFilePath), sampleRow.DataFileName);
            }
            // A relative name is resolved against the process's current directory.
            return Path.GetFullPath(sampleRow.DataFileName);
        }

        public static ChromatogramParameters GetTargetCompoundChromatogramParameters(QuantitationDataSet dataSet, short batchId, short sampleId, short compoundId)
        {
            // FindCompound throws when the row is missing, before any parameters are built; the
            // qualifier helper below does the same.
            return MSDataAccess.GetCompoundParameters(FindCompound(dataSet, batchId, sampleId, compoundId));
        }

        public static ChromatogramParameters GetTargetQualifierChromatogramParameters(QuantitationDataSet dataSet, short batchId, short sampleId, short compoundId, short qualifierId)
        {
            return MSDataAccess.GetQualifierParameters(FindQualifier(dataSet, batchId, sampleId, compoundId, qualifierId));
        }

        /// <summary>Goes to a sample and opens its data; the compound and qualifier are cleared.</summary>
        public void MoveSample(short batchId, short sampleId)
        {
            // The sample is checked before any field changes, so an unknown sample leaves the
            // cursor where it was.
            QuantitationDataSet.BatchRow sampleRow = DataSet.Batch.FindByBatchIDSampleID(batchId, sampleId);
            if (sampleRow == null)
            {
                throw Error("No sample {1} in batch {0}.", batchId, sampleId);
            }
            m_batchId = batchId;
            m_sampleId = sampleId;
            // The compound and qualifier IDs belonged to the previous sample, so they are reset.
            m_compoundId = -1;
            m_qualifierId = -1;
            // Cleared before the open, so if Open throws, CurrentData reports no sample instead of
            // reading the previous sample's data while the IDs already name the new one.
            m_dataAccess = null;
            string path = GetFullSampleDataPath(DataSet, sampleRow);
            try
            {
                m_dataAccess = MSDataAccess.Open(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // Only IO and access failures are wrapped, with the path and the cause's message;
                // any other exception from Open passes through unchanged.
                throw new ApplicationCommandException(string.Format(CultureInfo.CurrentCulture,
                    "The data of sample '{0}' cannot be read: {1}", path, e.Message), e);
            }
        }

        public void MoveCompound(short compoundId)
        {
            // Throws when the compound is not in the current sample, which leaves the IDs
            // unchanged; the qualifier is then reset because it belonged to the previous compound.
            FindCompound(DataSet, m_batchId, m_sampleId, compoundId);
            m_compoundId = compoundId;
            m_qualifierId = -1;
        }

        public void MoveQualifier(short qualifierId)
        {
            // The qualifier is looked up under the current compound ID, so MoveCompound must have
            // run first.
            FindQualifier(DataSet, m_batchId, m_sampleId, m_compoundId, qualifierId);
            m_qualifierId = qualifierId;
        }

        public IChromatogram GetTIC()
        {
            return CurrentData.GetTIC();
        }

        public IChromatogram GetTargetCompoundChromatogram()
        {
            // The row is found again on each call, so a compound gone since MoveCompound makes
            // this throw.
            return CurrentData.GetCompoundChromatogram(FindCompound(DataSet, m_batchId, m_sampleId, m_compoundId), false);
        }

        public ISpectrum GetTargetCompoundSpectrum()
        {
            return CurrentData.GetCompoundSpectrum(FindCompound(DataSet, m_batchId, m_sampleId, m_compoundId));
        }

        public IChromatogram GetTargetQualifierChromatogram()
        {
            return GetTargetQualifierChromatogram(m_compoundId, m_qualifierId);
        }

        public IChromatogram GetTargetQualifierChromatogram(short compoundId, short qualifierId)
        {
            // Reads a qualifier of any compound in the current sample without moving the cursor's
            // compound or qualifier.
            return CurrentData.GetQualifierChromatogram(FindQualifier(DataSet, m_batchId, m_sampleId, compoundId, qualifierId), false);
        }

        public IChromatogram GetChromatogram(ChromatogramParameters parameters)
        {
            // Extracts from the current sample with the given parameters, with no batch row
            // involved.
            return CurrentData.Extract(parameters, false);
        }

        private MSDataAccess CurrentData
        {
            get
            {
                if (m_dataAccess == null)
                {
                    throw Error("No sample is selected.");
                }
                return m_dataAccess;
            }
        }

        private static QuantitationDataSet.TargetCompoundRow FindCompound(QuantitationDataSet dataSet, short batchId, short sampleId, short compoundId)
        {
            QuantitationDataSet.TargetCompoundRow row = dataSet.TargetCompound.FindByBatchIDSampleIDCompoundID(batchId, sampleId, compoundId);
            if (row == null)
            {
                throw Error("No compound {2} in sample {1} of batch {0}.", batchId, sampleId, compoundId);
            }
            return row;
        }

        private static QuantitationDataSet.TargetQualifierRow FindQualifier(QuantitationDataSet dataSet, short batchId, short sampleId, short compoundId, short qualifierId)
        {
            QuantitationDataSet.TargetQualifierRow row = dataSet.TargetQualifier.FindByBatchIDSampleIDCompoundIDQualifierID(batchId, sampleId, compoundId, qualifierId);
            if (row == null)
            {
                throw Error("No qualifier {3} of compound {2} in sample {1} of batch {0}.", batchId, sampleId, compoundId, qualifierId);
            }
            return row;
        }

        private static ApplicationCommandException Error(string format, params object[] args)
        {
            // Formats with the current culture; the placeholders follow the lookup arguments,
            // batch first, so {1} in a message is the sample.
            return new ApplicationCommandException(string.Format(CultureInfo.CurrentCulture, format, args));
        }
    }
}
