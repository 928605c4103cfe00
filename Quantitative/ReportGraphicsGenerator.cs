/*
 * Renders the report graphics for one batch of a quantitation data set, records where each image
 * went, and writes a results XML file, its schema and, when one exists beside the batch file, an
 * updated audit trail. A caller sets the context, parameters, graphics renderer, log and progress
 * through the interface members and then calls Generate, which runs each enabled graphics pass in
 * a fixed order. Every pass reads its rows from the context's data set, renders through the
 * graphics renderer, and adds each image's relative path to the shared file name map, which is
 * then written into the result data set. Cancellation is polled between steps through a named
 * event, and the step total given to progress matches the number of Step calls the passes make.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Data;
using System.IO;
using System.Text;
using System.Globalization;
using System.Diagnostics;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Security.Permissions;
using System.Reflection;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.QueuedTask;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Compliance;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{


    /// <summary>
    /// Implements the report graphics generator interface; deriving from MarshalByRefObject lets a
    /// caller in another application domain use the instance by reference. The instance keeps state
    /// between calls (the file name map and the opened cancel event), so one Generate call should
    /// finish before the next begins.
    /// </summary>
    public sealed class ReportGraphicsGenerator : MarshalByRefObject, IReportGraphicsGenerator, IDisposable
    {
        /// <summary>
        /// Bundles the data set and the batch id so the generation passes take a single argument;
        /// it is a struct, so each pass gets its own copy of the two fields.
        /// </summary>
        private struct Source
        {
            internal QuantitationDataSet DataSet;
            internal short BatchId;
        }

        /// <summary>
        /// Trace categories for the logging helpers below, with the level as a bracketed prefix
        /// before the base name.
        /// </summary>
        const string CatBase = "ResultsGenerator";
        const string CatError = "[ERROR] " + CatBase;
        const string CatWarning = "[WARNING] " + CatBase;
        const string CatInfo = "[INFO] " + CatBase;
        const string CatVerbose = "[VERBOSE] " + CatBase;
        const string CatEnter = "[ENTER] " + CatBase;
        const string CatLeave = "[LEAVE] " + CatBase;


        /// <summary>
        /// Set through SetContext; Generate reads its data set and batch files, so it must be set
        /// before Generate runs.
        /// </summary>
        AppCommandContext m_context;
        /// <summary>
        /// Collects the relative path of every image rendered in the current run, keyed by graphics
        /// type and key values; Generate clears it first and later writes its contents into the
        /// result data set's graphics columns.
        /// </summary>
        FileNameMap m_fileNameMap = new FileNameMap();
        /// <summary>
        /// Parameters decide which graphics types are skipped and whether existing output files may
        /// be overwritten.
        /// </summary>
        IReportGraphicsParameters m_parameters;
        IReportGraphics m_graphics;
        IReportGraphicsLog m_log;
        IReportGraphicsProgress m_progress;
        string m_cancelEventName;
        string m_reporterName;
        /// <summary>
        /// When true, every image pass is skipped, but ion trace files, the schema, the results
        /// file and the audit trail are still written.
        /// </summary>
        bool m_noGraphics;
        /// <summary>
        /// When true, Generate also writes ion trace XML files into the IonTraces subfolder after
        /// the image passes.
        /// </summary>
        bool m_ionTraceFiles;

        /// <summary>
        /// Opened by CheckCancel on its first call with a cancel event name, then reused for every
        /// later poll and closed by Dispose.
        /// </summary>
        EventWaitHandle m_waitHandle;

        /// <summary>
        /// Dispose(false) releases nothing, so the finalizer has no effect on the held objects.
        /// </summary>
        ~ReportGraphicsGenerator()
        {
            Dispose(false);
        }

        /// <summary>
        /// Disposes the file name map and closes the cancel event, then skips finalization because
        /// no further cleanup remains.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only managed state is released, so the finalizer path does nothing. Nulling the map
        /// and the cancel event makes repeated Dispose calls harmless, but Generate must not run
        /// afterwards because it uses the map.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (disposing && m_fileNameMap != null)
            {

                m_fileNameMap.Dispose();
                m_fileNameMap = null;
            }
            if (disposing && m_waitHandle != null)
            {
                m_waitHandle.Close();
                m_waitHandle = null;
            }
        }

        /// <summary>
        /// Stores the context whose data set and batch files Generate uses; it is not checked for
        /// null here.
        /// </summary>
        void IReportGraphicsGenerator.SetContext(AppCommandContext context)
        {
            m_context = context;
        }

        IReportGraphics IReportGraphicsGenerator.Graphics
        {
            get { return m_graphics; }
            set { m_graphics = value; }
        }

        IReportGraphicsParameters IReportGraphicsGenerator.Parameters
        {
            get { return m_parameters; }
            set { m_parameters = value; }
        }

        IReportGraphicsLog IReportGraphicsGenerator.Log
        {
            get { return m_log; }
            set { m_log = value; }
        }

        IReportGraphicsProgress IReportGraphicsGenerator.Progress
        {
            get { return m_progress; }
            set { m_progress = value; }
        }
        /// <summary>
        /// Name of the named wait event used for cancellation; null or empty turns cancellation
        /// checks off.
        /// </summary>
        string IReportGraphicsGenerator.CancelEventName
        {
            get { return m_cancelEventName; }
            set { m_cancelEventName = value; }
        }
        /// <summary>
        /// Stored as the report generator name in the batch attributes; when empty, Generate falls
        /// back to the current user name.
        /// </summary>
        string IReportGraphicsGenerator.ReporterName
        {
            get { return m_reporterName; }
            set { m_reporterName = value; }
        }
        /// <summary>
        /// Disables all image passes at once, independent of the per-type skip settings in the
        /// parameters.
        /// </summary>
        bool IReportGraphicsGenerator.NoGraphics
        {
            get { return m_noGraphics; }
            set { m_noGraphics = value; }
        }
        /// <summary>
        /// Enables the ion trace pass that runs after all image passes.
        /// </summary>
        bool IReportGraphicsGenerator.IonTraceFiles
        {
            get { return m_ionTraceFiles; }
            set { m_ionTraceFiles = value; }
        }

        /// <summary>
        /// Throws CancelSignalDetectedException when the named cancel event is set, and also when
        /// the event cannot be opened, so a vanished event stops the run just as a cancel would.
        /// The link demand requires the immediate caller to hold unmanaged code permission.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        void CheckCancel()
        {
            // With no event name, the method returns at once and the run cannot be cancelled.
            if (!string.IsNullOrEmpty(m_cancelEventName))
            {
                if (m_waitHandle == null)
                {
                    try
                    {
                        // Opening happens only once per instance; after success the handle is kept
                        // in the field, so later calls skip this block.
                        m_waitHandle = EventWaitHandle.OpenExisting(m_cancelEventName);
                    }
                    catch (WaitHandleCannotBeOpenedException e)
                    {
                        Trace.WriteLineIf(QuantReportTrace.TraceError, e, CatError);
                        // A missing event is turned into a cancel signal rather than a general
                        // error; the original exception is kept as the inner exception.
                        throw new CancelSignalDetectedException(e.Message, e);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLineIf(QuantReportTrace.TraceError, e, CatError);
                        // Any other opening failure, such as an access error, is traced and
                        // rethrown unchanged.
                        throw;
                    }
                }

                // A zero timeout polls the event's state without blocking, so each check is cheap
                // enough to call before every item.
                if (m_waitHandle.WaitOne(0, false))
                {
                    throw new CancelSignalDetectedException();
                }
            }
        }



        /// <summary>
        /// Runs the full report for one batch: checks permission and cancellation, sets the
        /// progress total, renders each enabled graphics type, rebuilds the data set without column
        /// expressions, adds the image paths, writes the schema, results file and audit trail. Any
        /// exception is logged and rethrown, and the leave entry is logged in every case.
        /// </summary>
        void IReportGraphicsGenerator.Generate(short batchId, string outputDirectory, string outputFileName)
        {
            WriteLogEnter("Generate - BatchId={0}, OutputDirectory={1}",
                batchId.ToString(CultureInfo.CurrentUICulture), outputDirectory);
            try
            {
                // Demand walks the whole call stack and throws SecurityException unless every
                // caller holds unmanaged code permission, which the cancel checks below need.
                SecurityPermission sp = new SecurityPermission(SecurityPermissionFlag.UnmanagedCode);
                sp.Demand();

                // Checked before any output exists, so a cancel already signalled stops the run
                // before directories are made.
                CheckCancel();

                // Paths from an earlier run are removed so only this run's images reach the
                // graphics columns.
                m_fileNameMap.Clear();

                // The data set is taken from the context, so every pass and the later XML round
                // trip work on that same object.
                Source source = new Source();
                source.DataSet = m_context.QuantitationDataSet;
                source.BatchId = batchId;

                // The total must match the Step calls the passes make. With 2 samples, 5
                // compounds, 8 qualifiers, every type enabled and ion traces on: 2 + 5 + 5 + 5 + 8
                // + (2 + 5 + 8) = 40 steps.
                if (m_progress != null)
                {
                    // count number of steps (target compounds, + there is at least one graphic per compound)
                    // and set maximum
                    int steps = 0;
                    // Batch rows are counted per sample for this batch id; the same filter strings
                    // are used by the passes, so counts and loops agree.
                    int numSamples = source.DataSet.Batch.Select(SchemaConsts.BatchBatchID + "=" + source.BatchId).Length;
                    int numCompounds = source.DataSet.TargetCompound.Select(SchemaConsts.TargetCompoundBatchID + "=" + source.BatchId).Length;
                    int numQualifiers = source.DataSet.TargetQualifier.Select(SchemaConsts.PeakQualifierBatchID + "=" + source.BatchId).Length;

                    // Each condition repeats the one that guards the matching pass below; peak
                    // chromatograms and spectra share one step per compound because GeneratePeaks
                    // steps once per compound for both.
                    if (!m_noGraphics && !m_parameters.SkipGraphics(ResultGraphicsType.SampleChromatogram)) steps += numSamples; // per sample
                    if (!m_noGraphics && !m_parameters.SkipGraphics(ResultGraphicsType.TargetCompoundCalibration)) steps += numCompounds; // per compound
                    if (!m_noGraphics && (!m_parameters.SkipGraphics(ResultGraphicsType.PeakChromatogram) || !m_parameters.SkipGraphics(ResultGraphicsType.PeakSpectrum))) steps += numCompounds; // per compound
                    if (!m_noGraphics && !m_parameters.SkipGraphics(ResultGraphicsType.PeakQualifiers)) steps += numCompounds; // per compound
                    if (!m_noGraphics && !m_parameters.SkipGraphics(ResultGraphicsType.PeakQualifierChromatogram)) steps += numQualifiers; // per qualifier

                    // The ion trace pass steps once per sample, compound and qualifier, which are
                    // the three additions here.
                    if (m_ionTraceFiles)
                    {
                        steps += numSamples; // sample TIC
                        steps += numCompounds; // peaks
                        steps += numQualifiers; // qualifiers
                    }

                    // Progress is only touched when a progress object is set; every Step and
                    // SetMessage call below is guarded the same way.
                    m_progress.SetMaxSteps(steps);
                }

                // The output root is created even when every graphics type is skipped, because the
                // schema, results and audit files are written there.
                CheckCancel();

                // check and create output directories
                CheckOutputPath(outputDirectory, string.Empty);

                // Each pass first creates its own subfolder, named after the graphics type, under
                // the output directory.
                if (!m_noGraphics && !m_parameters.SkipGraphics(ResultGraphicsType.SampleChromatogram))
                {
                    CheckCancel();
                    CheckOutputPath(outputDirectory, ResultGraphicsType.SampleChromatogram.ToString());
                    GenerateSampleTics(source, outputDirectory);
                }

                if (!m_noGraphics && !m_parameters.SkipGraphics(ResultGraphicsType.TargetCompoundCalibration))
                {
                    CheckCancel();
                    CheckOutputPath(outputDirectory, ResultGraphicsType.TargetCompoundCalibration.ToString());
                    GenerateCalibrations(source, outputDirectory);
                }

                // Both the chromatogram and spectrum folders are created whenever either type is
                // enabled, so one of them may stay empty.
                if (!m_noGraphics && (!m_parameters.SkipGraphics(ResultGraphicsType.PeakChromatogram) || !m_parameters.SkipGraphics(ResultGraphicsType.PeakSpectrum)))
                {
                    CheckCancel();
                    CheckOutputPath(outputDirectory, ResultGraphicsType.PeakChromatogram.ToString());
                    CheckOutputPath(outputDirectory, ResultGraphicsType.PeakSpectrum.ToString());
                    GeneratePeaks(source, outputDirectory);
                }

                if (!m_noGraphics && !m_parameters.SkipGraphics(ResultGraphicsType.PeakQualifiers))
                {
                    CheckCancel();
                    CheckOutputPath(outputDirectory, ResultGraphicsType.PeakQualifiers.ToString());
                    GenerateCompoundQualifiers(source, outputDirectory);
                }

                if (!m_noGraphics && !m_parameters.SkipGraphics(ResultGraphicsType.PeakQualifierChromatogram))
                {
                    CheckCancel();
                    CheckOutputPath(outputDirectory, ResultGraphicsType.PeakQualifierChromatogram.ToString());
                    GenerateQualifierChromatograms(source, outputDirectory);
                }

                // Ion traces run after the image passes and do not add entries to the file name
                // map.
                if (m_ionTraceFiles)
                {
                    CheckCancel();
                    GenerateIonTraceFiles(source, outputDirectory);
                }

                // From here the data set round trip and file writing begin; cancellation is still
                // checked between each stage.
                CheckCancel();

                // Write dataset to temporary file in unmodified form and re-read file contents into result data set.
                // This seems redundant, but it is necessary, because columns added by the graphics helper have
                // an unwanted expression computing their value. This expression should be removed from the result
                // data set to avoid this.
                string xmlFile = Path.GetTempFileName();
                // The temporary file takes the data set as it stands after the passes, including
                // columns the renderer added.
                WriteLogVerbose("Writing temporary xml file: {0}", xmlFile);
                m_context.QuantitationDataSet.WriteXml(xmlFile);
                CheckCancel();

                // A fresh data set has only the typed schema's columns; clearing each expression
                // before loading makes every column a plain stored value filled from the file.
                QuantitationDataSet dataset = new QuantitationDataSet();
                // Constraints are off during loading so rows can arrive in any order; switching
                // them back on checks all keys and relations at once and throws
                // ConstraintException if the loaded data breaks any of them.
                dataset.EnforceConstraints = false;
                foreach (DataTable table in dataset.Tables)
                {
                    foreach (DataColumn column in table.Columns)
                    {
                        column.Expression = string.Empty;
                    }
                }
                CheckCancel();
                WriteLogVerbose("Reading temporary xml file.");
                dataset.ReadXml(xmlFile);
                dataset.EnforceConstraints = true;
                CheckCancel();

                WriteLogVerbose("Deleting temporary xml file: {0}", xmlFile);
                // Failing to delete the temporary file does not stop the report: argument, access
                // and I/O errors are only logged.
                try
                {
                    File.Delete(xmlFile);
                }
                catch (System.ArgumentException e)
                {
                    WriteLogError("Exception occured while deleting temporary file.\r\n{0}", e);
                }
                catch (System.UnauthorizedAccessException e)
                {
                    WriteLogError("Exception occured while deleting temporary file.\r\n{0}", e);
                }
                catch (System.IO.IOException e)
                {
                    WriteLogError("Exception occured while deleting temporary file.\r\n{0}", e);
                }
                catch (Exception e)
                {
                    // Any other kind of exception from the delete is logged and rethrown, which
                    // ends Generate.
                    WriteLogError("Exception occured while deleting temporary file.\r\n{0}", e);
                    throw;
                }

                // reset 'Nested' flag for parent relationship to avoid circular XML view in result file
                foreach (DataTable table in dataset.Tables)
                {
                    // Every foreign key whose name differs from the peak-to-qualifier constant has
                    // its parent relation, looked up by the constraint's name, set to Nested; the
                    // excluded relation keeps its setting.
                    foreach (Constraint constraint in table.Constraints)
                    {
                        if (constraint is ForeignKeyConstraint)
                        {
                            if (SchemaConsts.RelationFkPeakPeakQualifier != constraint.ConstraintName)
                            {
                                // With Nested set, WriteXml writes child rows inside their parent
                                // row's element instead of as separate top-level elements.
                                table.ParentRelations[constraint.ConstraintName].Nested = true;
                            }
                        }
                    }
                }
                CheckCancel();
                WriteLogVerbose("Setting graphics columns.");
                // Writes each relative image path collected during the passes into the matching
                // rows' graphics columns of the rebuilt data set.
                m_fileNameMap.SetGraphicsColumns(dataset);
                // Marks every row unchanged so the data set is written as its current values only.
                dataset.AcceptChanges();
                CheckCancel();

                // The schema is written from the rebuilt data set, so it describes the same tables
                // and columns as the results file.
                WriteSchema(dataset, outputDirectory);
                CheckCancel();

                // The batch attributes set here travel with the batch file object, which both
                // WriteResult and WriteAuditTrail receive.
                BatchFile batchFile = m_context.BatchFiles[batchId];
                // An empty or null reporter name falls back to the user name of the running
                // process.
                if (string.IsNullOrEmpty(m_reporterName))
                {
                    batchFile.BatchAttributes.ReportGeneratorName = Environment.UserName;
                }
                else
                {
                    batchFile.BatchAttributes.ReportGeneratorName = m_reporterName;
                }
                // Stored as local time; the audit trail later writes DateTime attributes converted
                // to UTC.
                batchFile.BatchAttributes.ReportGenerationStartedTimeStamp = System.DateTime.Now;
                // An attribute hash is preferred; only when it is empty is the batch file header
                // read.
                string batchFileHashCode = batchFile.BatchAttributes.HashCode;

                // some old files don't have a hash code
                // then we have to open the file and read the header
                if (string.IsNullOrEmpty(batchFileHashCode))
                {
                    // Holds the fields returned by the binary header reader; only the hash bytes
                    // are used.
                    int flags, size, version, reserved; byte[] hashBytes;
                    // ReadWrite sharing allows the read even while another handle has the batch
                    // file open for writing.
                    using (FileStream f = new FileStream(batchFile.BatchFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // If the header cannot be read, the hash stays empty and is still passed
                        // to the results file and the audit trail.
                        if (BinaryBatch.ReadFileHeader(out flags, out size, out version, out reserved, out hashBytes, new BinaryReader(f)))
                        {
                            // BitConverter gives dash-separated hex, for bytes 0x1A and 0x2B
                            // "1A-2B"; removing the dashes gives "1A2B".
                            StringBuilder result = new StringBuilder(BitConverter.ToString(hashBytes));
                            result.Replace("-", "");
                            batchFileHashCode = result.ToString();
                        }
                    }
                }

                // write report results file
                string resultFile = Path.Combine(outputDirectory, outputFileName);
                // Set before WriteResult and WriteAuditTrail so the full result path is in the
                // attributes they read, including the copy of every attribute made in the audit
                // trail.
                batchFile.BatchAttributes.ReportResultsDataPathFileName = Path.GetFullPath(resultFile);
                // Returns the hash that was written into the results file, which the audit trail
                // then records.
                string reportResultHashCode = WriteResult(resultFile, batchFileHashCode, dataset, batchFile);
                // The rebuilt data set is no longer needed once the results file exists; the
                // context's data set stays untouched.
                dataset.Dispose();

                // The audit trail step swallows I/O and XML errors itself, so a failure there does
                // not fail Generate.
                WriteAuditTrail(batchFile.BatchFilePath, outputDirectory, batchFileHashCode, reportResultHashCode, batchFile.BatchAttributes);
            }
            catch (Exception ex)
            {
                // Every failure, including a cancel signal, is logged with the full exception and
                // rethrown to the caller.
                WriteLogError("Exception occured.\r\n{0}", ex);
                throw;
            }
            finally
            {
                WriteLogLeave("Generate");
            }
        }


        /// <summary>
        /// Creates the directory formed from the output path and a subfolder, or logs that it
        /// already exists; an empty subfolder gives the output path itself after normalization.
        /// </summary>
        void CheckOutputPath(string outputPath,string subDir)
        {
            // check and create directory
            StringBuilder fullPath = new StringBuilder(outputPath);
            // A forward slash works as separator on Windows, and GetFullPath below turns the
            // joined string into an absolute path.
            fullPath.Append("/");
            fullPath.Append(subDir);
            outputPath = Path.GetFullPath(fullPath.ToString());
            if (!Directory.Exists(outputPath))
            {
                WriteLogInfo("Creating output directory '{0}'...", outputPath);
                // CreateDirectory also creates any missing parent folders of the output path.
                Directory.CreateDirectory(outputPath);
            }
            else
            {
                WriteLogInfo("Output directory '{0}' already exists.", outputPath);
            }
        }

        /// <summary>
        /// Writes ion trace XML files for samples, compounds and qualifiers, in that order, into a
        /// shared IonTraces folder.
        /// </summary>
        void GenerateIonTraceFiles(Source source, string outputDir)
        {
            WriteLogEnter("GenerateIonTraceFiles");

            // All three ion trace kinds share this one folder, unlike the images, which each have
            // a folder per type.
            CheckOutputPath(outputDir, "IonTraces");
            GenerateSampleTicIonFiles(source, outputDir);
            GeneratePeakIonFiles(source, outputDir);
            GenerateQualifierIonFiles(source, outputDir);

            WriteLogLeave("GenerateIonTraceFiles");
        }

        /// <summary>
        /// Writes one sample chromatogram ion trace file per sample row of the batch, with the
        /// batch and sample ids as keys.
        /// </summary>
        void GenerateSampleTicIonFiles(Source source, string outputDir)
        {
            WriteLogEnter("GenerateSampleTicIonFiles");

            // loop over samples
            foreach (System.Data.DataRow row in source.DataSet.Batch.Select(
                SchemaConsts.BatchBatchID
                + "=" + source.BatchId))
            {
                // Rows come from a string filter on the untyped table, so each is cast to the
                // typed row for its id properties.
                QuantitationDataSet.BatchRow batchRow = (QuantitationDataSet.BatchRow)row;

                // Checked once per sample, so a cancel takes effect before the next file.
                CheckCancel();

                // One step per sample, matching the sample count added for ion traces in Generate.
                if (m_progress != null) m_progress.Step();

                StringBuilder fileName = new StringBuilder();
                // Invariant culture keeps the name independent of the user's culture, so BatchID 3
                // and SampleID 12 give "IonTraces/SampleChromatogram.3.12.xml".
                fileName.AppendFormat(CultureInfo.InvariantCulture, Path.Combine("IonTraces", "{0}.{1}.{2}.xml"),
                    ResultGraphicsType.SampleChromatogram,
                    batchRow.BatchID,
                    batchRow.SampleID);

                // Progress shows the relative file name, not the full output path.
                if (m_progress != null) m_progress.SetMessage(fileName.ToString());

                // compute output file name
                StringBuilder sb = new StringBuilder();
                // Path.Combine uses the platform separator, so the full path mixes nothing beyond
                // what the relative name holds.
                sb.Append(Path.Combine(outputDir, fileName.ToString()));

                WriteLogInfo("Generating Sample Chromatogram Ion Trace - BatchID={0}, SampleID={1}, OutputFile={2}",
                    batchRow.BatchID,
                    batchRow.SampleID,
                    sb.ToString());

                // Key values are passed in the same order as in the file name; ion traces are not
                // recorded in the file name map.
                m_graphics.GenerateIonTrace(ResultGraphicsType.SampleChromatogram,
                    new object[] { batchRow.BatchID, batchRow.SampleID },
                    sb.ToString(), m_log);
            }

            WriteLogLeave("GenerateSampleTicIonFiles");
        }

        /// <summary>
        /// Writes one peak chromatogram ion trace file per target compound row of the batch, keyed
        /// by batch, sample and compound ids.
        /// </summary>
        void GeneratePeakIonFiles(Source source, string outputDir)
        {
            WriteLogEnter("GeneratePeakIonFiles");

            // loop over target compounds
            foreach (System.Data.DataRow row in source.DataSet.TargetCompound.Select(
                "BatchID=" + source.BatchId))
            {
                QuantitationDataSet.TargetCompoundRow compoundRow =
                    (QuantitationDataSet.TargetCompoundRow)row;

                CheckCancel();

                // One step per compound, matching the compound count added for ion traces in
                // Generate.
                if (m_progress != null) m_progress.Step();

                StringBuilder fileName = new StringBuilder();
                // BatchID 3, SampleID 12 and CompoundID 7 give
                // "IonTraces/PeakChromatogram.3.12.7.xml".
                fileName.AppendFormat(CultureInfo.InvariantCulture, Path.Combine("IonTraces", "{0}.{1}.{2}.{3}.xml"),
                    ResultGraphicsType.PeakChromatogram,
                    compoundRow.BatchID,
                    compoundRow.SampleID,
                    compoundRow.CompoundID);

                if (m_progress != null) m_progress.SetMessage(fileName.ToString());

                // compute output file name
                StringBuilder sb = new StringBuilder();
                sb.Append(Path.Combine(outputDir, fileName.ToString()));

                WriteLogInfo("Generating Compound Ion Trace - BatchID={0}, SampleID={1}, CompoundID={2}, OutputFile={3}",
                    compoundRow.BatchID,
                    compoundRow.SampleID,
                    compoundRow.CompoundID,
                    sb.ToString());

                // Keys are passed in file name order: batch, sample, compound.
                m_graphics.GenerateIonTrace(ResultGraphicsType.PeakChromatogram,
                    new object[] { compoundRow.BatchID, compoundRow.SampleID, compoundRow.CompoundID },
                    sb.ToString(), m_log);
            }

            WriteLogLeave("GeneratePeakIonFiles");
        }

        /// <summary>
        /// Writes one qualifier chromatogram ion trace file per target qualifier row of the batch,
        /// keyed by batch, sample, compound and qualifier ids.
        /// </summary>
        void GenerateQualifierIonFiles(Source source, string outputDir)
        {
            WriteLogEnter("GenerateQualifierIonFiles");

            // loop over target qualifiers
            foreach (System.Data.DataRow row in source.DataSet.TargetQualifier.Select(
                "BatchID=" + source.BatchId))
            {
                QuantitationDataSet.TargetQualifierRow qualifierRow =
                    (QuantitationDataSet.TargetQualifierRow)row;

                CheckCancel();

                if (m_progress != null) m_progress.Step();

                StringBuilder fileName = new StringBuilder();
                // A QualifierID of 2 extends the compound example to
                // "IonTraces/PeakQualifierChromatogram.3.12.7.2.xml".
                fileName.AppendFormat(CultureInfo.InvariantCulture, Path.Combine("IonTraces", "{0}.{1}.{2}.{3}.{4}.xml"),
                    ResultGraphicsType.PeakQualifierChromatogram.ToString(),
                    qualifierRow.BatchID,
                    qualifierRow.SampleID,
                    qualifierRow.CompoundID,
                    qualifierRow.QualifierID);

                if (m_progress != null) m_progress.SetMessage(fileName.ToString());

                // compute output file name
                StringBuilder sb = new StringBuilder();
                sb.Append(Path.Combine(outputDir, fileName.ToString()));

                WriteLogInfo("Generating Qualifier Ion Trace - BatchID={0}, SampleID={1}, CompoundID={2}, QualifierID={3}, OutputFile={4}",
                    qualifierRow.BatchID,
                    qualifierRow.SampleID,
                    qualifierRow.CompoundID,
                    qualifierRow.QualifierID,
                    sb.ToString());

                // Keys are passed in file name order: batch, sample, compound, qualifier.
                m_graphics.GenerateIonTrace(ResultGraphicsType.PeakQualifierChromatogram,
                    new object[] { qualifierRow.BatchID, qualifierRow.SampleID, qualifierRow.CompoundID, qualifierRow.QualifierID },
                    sb.ToString(), m_log);
            }

            WriteLogLeave("GenerateQualifierIonFiles");
        }

        /// <summary>
        /// Renders one sample chromatogram image per sample row of the batch and records each
        /// relative path in the file name map.
        /// </summary>
        void GenerateSampleTics(Source source, string outputPath)
        {
            WriteLogEnter("GenerateSampleTics");

            // loop over samples
            foreach (System.Data.DataRow row in source.DataSet.Batch.Select(
                SchemaConsts.BatchBatchID
                + "=" + source.BatchId))
            {
                QuantitationDataSet.BatchRow batchRow = (QuantitationDataSet.BatchRow)row;

                CheckCancel();

                if (m_progress != null) m_progress.Step();

                StringBuilder fileName = new StringBuilder();
                // Folder and file prefix share the type name, as in
                // "SampleChromatogram/SampleChromatogram.3.12.png". This relative path is what the
                // map stores.
                fileName.AppendFormat("{0}/{1}.{2}.{3}.png",
                    ResultGraphicsType.SampleChromatogram.ToString(),
                    ResultGraphicsType.SampleChromatogram.ToString(),
                    batchRow.BatchID,
                    batchRow.SampleID);

                // Progress shows the relative path, which here includes the folder name.
                if (m_progress != null) m_progress.SetMessage(fileName.ToString());

                // compute output file name
                StringBuilder sb = new StringBuilder();
                // The full path is built as output path, slash and relative path, then made
                // absolute before rendering.
                sb.Append(outputPath);
                sb.Append("/");
                sb.AppendFormat(fileName.ToString());

                // render image
                WriteLogInfo("Generating Sample Chromatogram - BatchID={0}, SampleID={1}, OutputFile={2}",
                    batchRow.BatchID,
                    batchRow.SampleID,
                    sb.ToString());

                object[] reportParams = new object[]{
                    batchRow.BatchID,
                    batchRow.SampleID
                };

                // The renderer gets the parameters, the type, the key values and the absolute file
                // name; the log is passed so it can report into the same place.
                m_graphics.Generate(m_parameters, ResultGraphicsType.SampleChromatogram, reportParams, Path.GetFullPath(sb.ToString()), m_log);
                // The same key array given to the renderer is the map key, so the path can later
                // be matched to the row with these ids.
                m_fileNameMap.Add(ResultGraphicsType.SampleChromatogram, reportParams, fileName.ToString());
            }

            WriteLogLeave("GenerateSampleTics");
        }

        /// <summary>
        /// Renders one calibration image per target compound that is not an internal standard; the
        /// link demand requires the immediate caller to hold unmanaged code permission.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode=true)]
        void GenerateCalibrations(Source source, string outputPath)
        {
            WriteLogEnter("GenerateCalibrations");

            // Copied once so the filter string is built from a local value.
            short batchId = source.BatchId;

            // loop over compounds
            foreach (System.Data.DataRow row in source.DataSet.TargetCompound.Select(
                SchemaConsts.TargetCompoundBatchID
                + "=" + batchId))
            {
                QuantitationDataSet.TargetCompoundRow compoundRow =
                    (QuantitationDataSet.TargetCompoundRow)row;

                CheckCancel();

                // The step is taken before the internal standard check, so skipped compounds still
                // count and the total set in Generate stays correct.
                if (m_progress != null) m_progress.Step();

                // A null ISTD flag counts as not an internal standard, so such compounds still get
                // a calibration image.
                if (!compoundRow.IsISTDFlagNull() && compoundRow.ISTDFlag)
                {
                    // don't create calibration plot for internal standard
                }
                else
                {
                    // compute image file name
                    StringBuilder fileName = new StringBuilder();
                    // For BatchID 3, SampleID 12 and CompoundID 7 this gives
                    // "TargetCompoundCalibration/TargetCompoundCalibration.3.12.7.png".
                    fileName.AppendFormat("{0}/{1}.{2}.{3}.{4}.png",
                        ResultGraphicsType.TargetCompoundCalibration.ToString(),
                        ResultGraphicsType.TargetCompoundCalibration.ToString(),
                        compoundRow.BatchID,
                        compoundRow.SampleID,
                        compoundRow.CompoundID);

                    if (m_progress != null) m_progress.SetMessage(fileName.ToString());


                    // compute output file name
                    StringBuilder sb = new StringBuilder();
                    sb.Append(outputPath);
                    sb.Append("/");
                    sb.Append(fileName.ToString());

                    // render image
                    WriteLogInfo("Generating Target Compound Calibration - BatchID={0}, SampleID={1}, CompoundID={2}",
                        compoundRow.BatchID,
                        compoundRow.SampleID,
                        compoundRow.CompoundID);

                    object[] reportParams = new object[]{
                        compoundRow.BatchID,
                        compoundRow.SampleID,
                        compoundRow.CompoundID};


                    // The absolute path is used for rendering, while the map keeps only the
                    // relative path built above.
                    m_graphics.Generate(m_parameters, ResultGraphicsType.TargetCompoundCalibration, reportParams, Path.GetFullPath(sb.ToString()), m_log);
                    // Internal standards get no map entry, so their calibration graphics column
                    // stays unset.
                    m_fileNameMap.Add(ResultGraphicsType.TargetCompoundCalibration, reportParams, fileName.ToString());
                }
            }

            WriteLogLeave("GenerateCalibrations");
        }

        /// <summary>
        /// Renders the peak chromatogram image for one compound row and records its relative path;
        /// the caller takes the progress step and the cancel check.
        /// </summary>
        void GeneratePeakChromatogram(QuantitationDataSet.TargetCompoundRow compoundRow, string outputPath)
        {
            // compute image file name
            StringBuilder fileName = new StringBuilder();
            fileName.AppendFormat("{0}.{1}.{2}.{3}.png",
                ResultGraphicsType.PeakChromatogram.ToString(),
                compoundRow.BatchID,
                compoundRow.SampleID,
                compoundRow.CompoundID);

            // For BatchID 3, SampleID 12 and CompoundID 7 this is
            // "PeakChromatogram\PeakChromatogram.3.12.7.png". The image is rendered at its full
            // path, but only this relative path is recorded.
            string relPath = Path.Combine(
                ResultGraphicsType.PeakChromatogram.ToString(),
                fileName.ToString());

            if (m_progress != null) m_progress.SetMessage(fileName.ToString());

            // compute output file name
            WriteLogInfo("Generating Peak Chromatogram - BatchID={0}, SampleID={1}, CompoundID={2}",
                compoundRow.BatchID,
                compoundRow.SampleID,
                compoundRow.CompoundID);

            object[] reportParams = new object[]{
                compoundRow.BatchID,
                compoundRow.SampleID,
                compoundRow.CompoundID};

            // Joining the output path and the relative path gives the file inside the
            // PeakChromatogram folder made by Generate.
            string outputFile = Path.Combine(outputPath, relPath);

            // render image
            m_graphics.Generate(m_parameters, ResultGraphicsType.PeakChromatogram, reportParams, Path.GetFullPath(outputFile), m_log);
            // Recorded relative to the output directory so the results file can point to images
            // next to it.
            m_fileNameMap.Add(ResultGraphicsType.PeakChromatogram, reportParams, relPath);
        }

        /// <summary>
        /// Renders the peak spectrum image for one compound row and records its relative path, in
        /// the same way as the peak chromatogram.
        /// </summary>
        void GeneratePeakSpectrum(QuantitationDataSet.TargetCompoundRow compoundRow, string outputPath)
        {
            // compute image file name
            StringBuilder fileName = new StringBuilder();
            fileName.AppendFormat("{0}.{1}.{2}.{3}.png",
                ResultGraphicsType.PeakSpectrum.ToString(),
                compoundRow.BatchID,
                compoundRow.SampleID,
                compoundRow.CompoundID);

            // For BatchID 3, SampleID 12 and CompoundID 7 this is
            // "PeakSpectrum\PeakSpectrum.3.12.7.png" with the platform separator.
            string relPath = Path.Combine(ResultGraphicsType.PeakSpectrum.ToString(), fileName.ToString());

            if (m_progress != null) m_progress.SetMessage(fileName.ToString());

            // compute output file name
            WriteLogInfo("Generating Peak Spectrum - BatchID={0}, SampleID={1}, CompoundID={2}",
                compoundRow.BatchID,
                compoundRow.SampleID,
                compoundRow.CompoundID);

            object[] reportParams = new object[]{
                compoundRow.BatchID,
                compoundRow.SampleID,
                compoundRow.CompoundID};

            string outputFile = Path.Combine(outputPath, relPath);

            // render image
            m_graphics.Generate(m_parameters, ResultGraphicsType.PeakSpectrum, reportParams, Path.GetFullPath(outputFile), m_log);
            // Chromatogram and spectrum entries share the same key values and are told apart by
            // graphics type.
            m_fileNameMap.Add(ResultGraphicsType.PeakSpectrum, reportParams, relPath);
        }


        /// <summary>
        /// For each target compound of the batch, renders the peak chromatogram and the peak
        /// spectrum, each only if that type is not skipped.
        /// </summary>
        void GeneratePeaks(Source source, string outputPath)
        {
            WriteLogEnter("GeneratePeaks");

            short batchId = source.BatchId;

            // loop over target compounds
            foreach (System.Data.DataRow row in source.DataSet.TargetCompound.Select(
                SchemaConsts.TargetCompoundBatchID
                + "=" + batchId))
            {
                QuantitationDataSet.TargetCompoundRow compoundRow =
                    (QuantitationDataSet.TargetCompoundRow)row;

                CheckCancel();
                // A single step covers both images of a compound, matching the one per-compound
                // step Generate counts for the two types together.
                if (m_progress != null) m_progress.Step();

                // Generate only calls this method when at least one of the two types is enabled,
                // so each compound gets at least one image.
                if (!m_parameters.SkipGraphics(ResultGraphicsType.PeakChromatogram))
                {
                    CheckCancel();
                    GeneratePeakChromatogram(compoundRow, outputPath);
                }
                // Checked on its own, so with the chromatogram skipped only spectra are rendered.
                if (!m_parameters.SkipGraphics(ResultGraphicsType.PeakSpectrum))
                {
                    CheckCancel();
                    GeneratePeakSpectrum(compoundRow, outputPath);
                }
            }
            WriteLogLeave("GeneratePeaks");
        }

        /// <summary>
        /// Renders one qualifiers image per target compound of the batch; the link demand requires
        /// the immediate caller to hold unmanaged code permission.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        void GenerateCompoundQualifiers(Source source, string outputPath)
        {
            WriteLogEnter("GenerateCompoundQualifiers");

            short batchId = source.BatchId;

            // loop over target compounds
            foreach (System.Data.DataRow row in source.DataSet.TargetCompound.Select(
                SchemaConsts.TargetCompoundBatchID
                + "=" + batchId))
            {
                QuantitationDataSet.TargetCompoundRow compoundRow =
                    (QuantitationDataSet.TargetCompoundRow)row;

                CheckCancel();

                if (m_progress != null) m_progress.Step();

                // compute image file name
                StringBuilder fileName = new StringBuilder();
                // For BatchID 3, SampleID 12 and CompoundID 7 the name is
                // "PeakQualifiers.3.12.7.png", placed in the PeakQualifiers folder by the line
                // below.
                fileName.AppendFormat("{0}.{1}.{2}.{3}.png",
                ResultGraphicsType.PeakQualifiers.ToString(),
                compoundRow.BatchID,
                compoundRow.SampleID,
                compoundRow.CompoundID);

                string relPath = Path.Combine(ResultGraphicsType.PeakQualifiers.ToString(), fileName.ToString());

                if (m_progress != null) m_progress.SetMessage(fileName.ToString());

                // compute output file name
                WriteLogInfo("Generating Compound Qualifiers - BatchID={0}, SampleID={1}, CompoundID={2}",
                    compoundRow.BatchID,
                    compoundRow.SampleID,
                    compoundRow.CompoundID);

                object[] reportParams = new object[]{
                compoundRow.BatchID,
                compoundRow.SampleID,
                compoundRow.CompoundID};

                string outputFile = Path.Combine(outputPath, relPath);

                // render image
                m_graphics.Generate(m_parameters, ResultGraphicsType.PeakQualifiers, reportParams, Path.GetFullPath(outputFile), m_log);
                // One entry per compound, keyed by batch, sample and compound ids.
                m_fileNameMap.Add(ResultGraphicsType.PeakQualifiers, reportParams, relPath);
            }

            WriteLogLeave("GenerateCompoundQualifiers");
        }


        /// <summary>
        /// Renders one chromatogram image per target qualifier row of the batch, keyed by batch,
        /// sample, compound and qualifier ids.
        /// </summary>
        void GenerateQualifierChromatograms(Source source, string outputPath)
        {
            WriteLogEnter("GenerateQualifierChromatograms");

            short batchId = source.BatchId;

            // loop over target qualifiers
            foreach (System.Data.DataRow row in source.DataSet.TargetQualifier.Select(
                SchemaConsts.PeakQualifierBatchID
                + "=" + batchId))
            {
                QuantitationDataSet.TargetQualifierRow qualifierRow =
                    (QuantitationDataSet.TargetQualifierRow)row;

                CheckCancel();

                // One step per qualifier row, matching the qualifier count added in Generate.
                if (m_progress != null) m_progress.Step();

                // compute image file name
                StringBuilder fileName = new StringBuilder();
                fileName.AppendFormat("{0}.{1}.{2}.{3}.{4}.png",
                    ResultGraphicsType.PeakQualifierChromatogram.ToString(),
                    qualifierRow.BatchID,
                    qualifierRow.SampleID,
                    qualifierRow.CompoundID,
                    qualifierRow.QualifierID);

                // For the same keys plus QualifierID 2 this is
                // "PeakQualifierChromatogram\PeakQualifierChromatogram.3.12.7.2.png".
                string relPath = Path.Combine(ResultGraphicsType.PeakQualifierChromatogram.ToString(), fileName.ToString());

                if (m_progress != null) m_progress.SetMessage(fileName.ToString());

                // compute output file name
                WriteLogInfo("Generating Qualifier Chromatogram - BatchID={0}, SampleID={1}, CompoundID={2}, QualifierID={3}",
                    qualifierRow.BatchID,
                    qualifierRow.SampleID,
                    qualifierRow.CompoundID,
                    qualifierRow.QualifierID);

                object[] reportParams = new object[]{
                    qualifierRow.BatchID,
                    qualifierRow.SampleID,
                    qualifierRow.CompoundID,
                    qualifierRow.QualifierID};

                string outputFile = Path.Combine(outputPath, relPath);

                // render image
                m_graphics.Generate(m_parameters, ResultGraphicsType.PeakQualifierChromatogram, reportParams, Path.GetFullPath(outputFile), m_log);
                // Each qualifier gets its own map entry with four key values, in the same order as
                // in the file name.
                m_fileNameMap.Add(ResultGraphicsType.PeakQualifierChromatogram, reportParams, relPath);
            }

            WriteLogLeave("GenerateQualifierChromatograms");
        }

        /// <summary>
        /// Writes the data set's XML schema to batch.results.xsd, with one attribute per public
        /// BatchAttributes property added to the first top-level element of complex type.
        /// </summary>
        void WriteSchema(DataSet dataset, string outputPath)
        {


            WriteLogEnter("WriteSchema");

            WriteLogVerbose("Adding batch global attributes to schema.");

            XmlSchema schema;
            // The data set's schema text is parsed into an object model so attributes can be added
            // before writing; a null validation handler means schema errors throw.
            using (StringReader reader = new StringReader(dataset.GetXmlSchema()))
            {
                schema = XmlSchema.Read(reader, null);
            }

            // Unqualified attribute form means the added attributes carry no namespace prefix in
            // instance documents.
            schema.AttributeFormDefault = XmlSchemaForm.Unqualified;

            // Only the first top-level element with a complex type is extended; the break at the
            // end of the block stops the search.
            foreach (XmlSchemaObject schemaItem in schema.Items)
            {
                XmlSchemaElement schemaItemElement = schemaItem as XmlSchemaElement;
                if (schemaItemElement != null && schemaItemElement.SchemaType is XmlSchemaComplexType)
                {
                    XmlSchemaComplexType batchComplexType = (XmlSchemaComplexType)schemaItemElement.SchemaType;

                    // Public instance properties of BatchAttributes become schema attributes, so
                    // adding a property changes the schema with no edit here.
                    Type type = typeof(BatchAttributes);
                    PropertyInfo[] properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                    List<XmlSchemaAttribute> xmlSchemaAttributes = new List<XmlSchemaAttribute>();

                    foreach (PropertyInfo property in properties)
                    {
                        XmlSchemaAttribute schemaAttribute = new XmlSchemaAttribute();
                        schemaAttribute.Name = property.Name;
                        string typeName = null;

                        // Int32, string, enum, DateTime, Boolean and Double are mapped; an enum
                        // maps to a string because its name is what gets written.
                        if (typeof(Int32) == property.PropertyType)
                        {
                            typeName = @"xs:int";
                        }
                        else if (typeof(string) == property.PropertyType || property.PropertyType.IsEnum)
                        {
                            typeName = @"xs:string";
                        }
                        else if (typeof(DateTime) == property.PropertyType)
                        {
                            typeName = @"xs:dateTime";
                        }
                        else if (typeof(Boolean) == property.PropertyType)
                        {
                            typeName = @"xs:boolean";
                        }
                        else if (typeof(Double) == property.PropertyType)
                        {
                            typeName = @"xs:double";
                        }
                        else
                        {
                            // A property of any other type is logged and still added, with no type
                            // name set.
                            WriteLogWarning("Unknown batch attribute type: {0}", property.PropertyType.ToString());
                        }

                        if (typeName != null)
                        {
                            schemaAttribute.SchemaTypeName = new XmlQualifiedName(typeName);
                        }

                        // Every property adds exactly one attribute, typed or not.
                        xmlSchemaAttributes.Add(schemaAttribute);
                    }

                    // Sorting by name gives a fixed attribute order, whatever order reflection
                    // returns properties in; string.Compare follows the current culture.
                    Comparison<XmlSchemaAttribute> comp = delegate(XmlSchemaAttribute a1, XmlSchemaAttribute a2)
                    {
                        return string.Compare(a1.Name, a2.Name);
                    };
                    // The sorted list is added after the loop so the schema gets its attributes in
                    // name order.
                    xmlSchemaAttributes.Sort(comp);

                    for (int i = 0; i < xmlSchemaAttributes.Count; i++)
                    {
                        batchComplexType.Attributes.Add(xmlSchemaAttributes[i]);
                    }

                    break;
                }
            }


            // The schema file name is fixed, so every report in the same output directory shares
            // it.
            string schemaFile = Path.Combine(outputPath, "batch.results.xsd");

            WriteLogVerbose("Writing schema file: {0}", schemaFile);

            // With AllowOverwrite off, CreateNew throws IOException when the file exists, which
            // ends Generate.
            using (FileStream fs = new FileStream(schemaFile, m_parameters.AllowOverwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write))
                schema.Write(fs);

            WriteLogLeave("WriteSchema");
        }

        /// <summary>
        /// Forwards a message to the report log when one is set; with no log only the trace output,
        /// if on, remains.
        /// </summary>
        void WriteLog(ResultsLogLevel level, string format, params object[] args)
        {
            // The log receives the unformatted string and its arguments, leaving formatting to the
            // log.
            if (m_log != null)
            {
                m_log.WriteLog(level, format, args);
            }
        }

        /// <summary>
        /// Each level helper writes to trace only when its switch is on, formatting with the
        /// invariant culture, and always forwards to the report log.
        /// </summary>
        void WriteLogError(string format, params object[] args)
        {
            if (QuantReportTrace.TraceError)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, format, args), CatError);
            }
            WriteLog(ResultsLogLevel.Error, format, args);
        }

        void WriteLogWarning(string format, params object[] args)
        {
            if (QuantReportTrace.TraceWarning)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, format, args), CatWarning);
            }
            WriteLog(ResultsLogLevel.Warning, format, args);
        }

        void WriteLogInfo(string format, params object[] args)
        {
            if (QuantReportTrace.TraceInfo)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, format, args), CatInfo);
            }
            WriteLog(ResultsLogLevel.Info, format, args);
        }

        void WriteLogVerbose(string format, params object[] args)
        {
            if (QuantReportTrace.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, format, args), CatVerbose);
            }
            WriteLog(ResultsLogLevel.Verbose, format, args);
        }

        /// <summary>
        /// Enter entries are traced under the info switch and logged at Info level, with "Enter - "
        /// added before the message.
        /// </summary>
        void WriteLogEnter(string format, params object[] args)
        {
            if (QuantReportTrace.TraceInfo)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Enter - " + format, args), CatEnter);
            }
            WriteLog(ResultsLogLevel.Info, "Enter - " + format, args);
        }

        /// <summary>
        /// Leave entries mirror the enter entries with "Finish - " as prefix, so every entered step
        /// can be paired with its end in the log.
        /// </summary>
        void WriteLogLeave(string format, params object[] args)
        {
            if (QuantReportTrace.TraceInfo)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Finish - " + format, args), CatLeave);
            }
            WriteLog(ResultsLogLevel.Info, "Finish - " + format, args);
        }

        /// <summary>
        /// Writes the data set through BatchWriter to a temporary file, replaces its HashCode
        /// attribute with OriginalHashCode, saves it with a fresh hash to the result file, and
        /// returns the hash read back from that file.
        /// </summary>
        string WriteResult(string resultFile, string originalHashCode, QuantitationDataSet dataset, BatchFile batchFile)
        {
            // write data set to a stream (using BatchWriter to compute hash code)
            string tmpFile = Path.GetTempFileName();

            // The temporary file is written through BatchWriter with the batch file, between
            // explicit start and end document calls.
            using (FileStream fs = new FileStream(tmpFile, FileMode.Create, FileAccess.ReadWrite))
            using (BatchWriter batchWriter = new BatchWriter(fs, dataset, batchFile))
            {
                batchWriter.WriteStartDocument();
                dataset.WriteXml(batchWriter);
                batchWriter.WriteEndDocument();
            }

            // read data set into XML document to be able to modify it
            XmlDocument doc = new XmlDocument();
            // Loading into an XmlDocument allows attributes of the root element to be changed
            // before the final write.
            doc.Load(tmpFile);

            // try to delete temporary file
            try
            {
                // Argument, I/O and access errors while deleting the temporary file are ignored;
                // anything else is rethrown.
                File.Delete(tmpFile);
            }
            catch (System.ArgumentException) {} // parameter is null, should never happen
            catch (System.IO.IOException) {} // I/O error deleting file
            catch (System.UnauthorizedAccessException) {} // access error
            catch { throw; } // rethrow on all other exceptions

            // create namespace manager class and add name space
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            // The prefix and the namespace URI are both "Quantitation", so the XPath below matches
            // a root element in that namespace.
            nsmgr.AddNamespace("Quantitation", "Quantitation");

            // The root element is the QuantitationDataSet element written above.
            XmlElement quantitationDataSet = (XmlElement)doc.SelectSingleNode("/Quantitation:QuantitationDataSet", nsmgr);
            // remove 'HashCode' attribute from data set element
            quantitationDataSet.RemoveAttribute("HashCode");

            // append 'OriginalHashCode' attribute from original batch (file) to mark the new report to be based on this batch (file)
            XmlAttribute attrOriginalHashCode = doc.CreateAttribute("OriginalHashCode");
            // Records the batch file's hash, so the report shows which batch state it came from;
            // an empty hash gives an empty attribute.
            attrOriginalHashCode.Value = originalHashCode;
            quantitationDataSet.Attributes.Append(attrOriginalHashCode);

            // write new data set to result file (using XmlHashWriter to compute hash code)
            using (FileStream outStream = new FileStream(resultFile, m_parameters.AllowOverwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.ReadWrite))
            using (XmlHashWriter writer = new XmlHashWriter(outStream, Encoding.UTF8, "HashCode"))
            {
                // XmlHashWriter computes the hash over what is written and stores it in the
                // HashCode attribute, so the attribute must be written by ComputeAndWriteHash
                // after the document.
                writer.Formatting = Formatting.Indented;
                doc.Save(writer);
                writer.WriteEndDocument();
                // The hash is computed after the full document is written, and Flush then pushes
                // it to the file before the streams close.
                writer.ComputeAndWriteHash();
                writer.Flush();
            }

            // read back hash code (verifies file consistency)
            using (FileStream inStream = new FileStream(resultFile, FileMode.Open, FileAccess.Read))
            {
                // Reading the saved file back makes the returned hash the one actually stored, not
                // a value held in memory.
                XPathDocument document = new XPathDocument(inStream);
                XPathNavigator navigator = document.CreateNavigator();

                XPathNavigator quantReportDataSetNav = navigator.SelectSingleNode(@"/Quantitation:QuantitationDataSet", nsmgr);
                // GetAttribute returns an empty string when the root has no HashCode attribute.
                return quantReportDataSetNav.GetAttribute("HashCode", string.Empty);
            }
        }



        /// <summary>
        /// Copies the audit trail found beside the batch file into the output folder with hash
        /// checks and batch attributes added to its QuantAuditTrail element; without such a file it
        /// only logs. I/O and XML errors are logged instead of thrown.
        /// </summary>
        void WriteAuditTrail(
            string batchFilePath,
            string outputPath,
            string originalBatchHashCode,
            string reportResultHashCode,
            BatchAttributes attributes)
        {
            WriteLogEnter("AuditTrail");

            try
            {
                // Only logs when the compliance feature is missing; the audit trail is still
                // processed afterwards.
                if (!ComplianceFactory.IsInstalled)
                {
                    WriteLogInfo("Compliance feature not installed.");
                }

                // dereive audit trrail file name from batch method file name
                string extension = "." + FileUtilities.XmlBatchFileExtension;
                // The XML batch extension is stripped first, then the binary one, both
                // case-insensitively, so "name.<xml>", "name.<bin>" and "name.<bin>.<xml>" all
                // become "name".
                string fileName = Path.GetFileName(batchFilePath);
                if (fileName.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase))
                {
                    fileName = fileName.Substring(0, fileName.Length - extension.Length);
                }
                extension = "." + FileUtilities.BinBatchFileExtension;
                if (fileName.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase))
                {
                    fileName = fileName.Substring(0, fileName.Length - extension.Length);
                }
                // The audit trail file has the batch file's base name with ".audit.xml" and sits
                // in the batch file's folder.
                fileName += ".audit.xml";
                string auditTrailFile = Path.Combine(Path.GetDirectoryName(batchFilePath), fileName);

                // Check if audit trail file exists, otherwise plain output and return.
                if (!File.Exists(auditTrailFile))
                {
                    // A missing audit trail is not an error, and no audit output file is written.
                    WriteLogInfo("Audit Trail file does not exist: {0}", auditTrailFile);
                    return;
                }

                // Open method file and check hash code
                bool batchFileHashCodeOk = false, auditTrailHashCodeOk = false, auditTrailBatchHashCodeOk = false;
                string auditTrailHashCode = null, auditTrailBatchHashCode = null;
                // ReadWrite sharing lets the check read the batch file while it may still be open
                // for writing.
                using (FileStream fs = new FileStream(batchFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    WriteLogVerbose("Checking batch hash code: {0}", batchFilePath);
                    // Checks whether the batch file content still matches the hash stored in it.
                    batchFileHashCodeOk = BatchWriter.CheckHashCode(fs);
                }

                // Load audit trail file using an XML document
                XmlDocument xmlDoc = new XmlDocument();
                // Without a resolver, external entities and DTDs referenced by the file are not
                // fetched while loading.
                xmlDoc.XmlResolver = null;
                using (FileStream fs = new FileStream(auditTrailFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // Load document
                    xmlDoc.Load(fs);
                    // Load left the stream at its end, so it is rewound before the hash check
                    // reads it again.
                    fs.Position = 0;

                    // Check if hash code correct
                    WriteLogVerbose("Checking audit trail hash code: {0}", auditTrailFile);
                    // The audit trail's own hash is in its "hashCode" attribute, spelled in lower
                    // case unlike the results file.
                    auditTrailHashCodeOk = XmlHashWriter.CheckHashCode(fs, "hashCode");

                    // Read original hash code ...
                    WriteLogVerbose("Reading audit trail file");
                    // Rewound again because the hash check also consumed the stream.
                    fs.Position = 0;
                    XmlTextReader tr = new XmlTextReader(fs);
                    tr.XmlResolver = null;
                    // If no QuantAuditTrail element is found, both hashes stay null and the batch
                    // hash check stays false.
                    if (tr.ReadToDescendant("QuantAuditTrail"))
                    {
                        auditTrailHashCode = tr.GetAttribute("hashCode");
                        auditTrailBatchHashCode = tr.GetAttribute("batchHashCode");
                        // True only when the batch hash recorded in the audit trail equals the
                        // hash of the batch used for this report.
                        auditTrailBatchHashCodeOk = originalBatchHashCode == auditTrailBatchHashCode;
                    }
                }

                // Get root node 'QuantAuditTrail'
                XmlNode auditTrailNode = xmlDoc.SelectSingleNode("QuantAuditTrail");
                // A document whose root is not QuantAuditTrail is logged as an error and no audit
                // output is written.
                if (auditTrailNode == null)
                {
                    WriteLogError("Root node not found in audit trail file: {0}", auditTrailFile);
                    return;
                }

                // Change 'QuantAuditTrail' attributes

                // 'QuantAuditTrail' attribute: Remove (audit trail) batch hash code
                XmlAttribute attrNode = auditTrailNode.Attributes["batchHashCode"];
                // The old hash attributes are removed because the output gets a new hashCode on
                // save, and their values are kept under the original-hash tags below.
                auditTrailNode.Attributes.Remove(attrNode);

                // 'QuantAuditTrail' attribute: Remove (audit trail) hash code
                attrNode = auditTrailNode.Attributes["hashCode"];
                auditTrailNode.Attributes.Remove(attrNode);

                // 'QuantAuditTrail' attribute: Add original (audit trail) hash code that has been read before
                attrNode = xmlDoc.CreateAttribute(Tag_OriginalAuditTrailHashCode);
                // The audit trail's own hash read before is stored under a new name so the new
                // hashCode cannot overwrite it.
                attrNode.Value = auditTrailHashCode;
                auditTrailNode.Attributes.Append(attrNode);

                // 'QuantAuditTrail' attribute: Append original batch hash code of (batch that has generated the audit trail)
                attrNode = xmlDoc.CreateAttribute(Tag_OriginalBatchHashCode);
                attrNode.Value = originalBatchHashCode;
                auditTrailNode.Attributes.Append(attrNode);

                // 'QuantAuditTrail' attribute: Append original batch hash code of (audit trail that has generated the batch)
                attrNode = xmlDoc.CreateAttribute(Tag_OriginalAuditTrailBatchHashCode);
                attrNode.Value = auditTrailBatchHashCode;
                auditTrailNode.Attributes.Append(attrNode);

                // 'QuantAuditTrail' attribute: Append new hash code of (current report result)
                attrNode = xmlDoc.CreateAttribute(Tag_ReportResultHashCode);
                attrNode.Value = reportResultHashCode;
                auditTrailNode.Attributes.Append(attrNode);

                // 'QuantAuditTrail' attribute: Append verification result of (batch file that created the audit trail)
                attrNode = xmlDoc.CreateAttribute(Tag_BatchFileHashCodeOk);
                // Each check result is written as an XML boolean, "true" or "false".
                attrNode.Value = XmlConvert.ToString(batchFileHashCodeOk);
                auditTrailNode.Attributes.Append(attrNode);

                // 'QuantAuditTrail' attribute: Append: verification result of (audit trail file that created the batch)
                attrNode = xmlDoc.CreateAttribute(Tag_AuditTrailHashCodeOk);
                attrNode.Value = XmlConvert.ToString(auditTrailHashCodeOk);
                auditTrailNode.Attributes.Append(attrNode);

                // 'QuantAuditTrail' attribute: Append: verification result of batch (that has written the audit trail file)
                attrNode = xmlDoc.CreateAttribute(Tag_AuditTrailBatchHashCodeOk);
                attrNode.Value = XmlConvert.ToString(auditTrailBatchHashCodeOk);
                auditTrailNode.Attributes.Append(attrNode);

                // Using reflection to loop over batch attributes ...
                object value;
                // Every public instance property of BatchAttributes except HashCode becomes an
                // attribute of the same name, so adding a property adds an attribute here.
                foreach (PropertyInfo property in attributes.GetType().GetProperties
                    (BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty))
                {
                    // HashCode is skipped because the batch hash is already written under the
                    // original batch hash tag.
                    if (property.Name == "HashCode")
                    {
                        // skip hash code property, it has been added before
                        continue;
                    }

                    attrNode = xmlDoc.CreateAttribute(property.Name);
                    // Property values are read by reflection and converted by type below.
                    value = property.GetValue(attributes, null);

                    if (typeof(string) == property.PropertyType)
                    {
                        attrNode.Value = (string)value;
                    }
                    else if (typeof(Boolean) == property.PropertyType)
                    {
                        attrNode.Value = XmlConvert.ToString((Boolean)value);
                    }
                    else if (typeof(DateTime) == property.PropertyType)
                    {
                        // Local times, such as the generation start time set in Generate, are
                        // converted to UTC before writing.
                        attrNode.Value = XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.Utc);
                    }
                    else if (typeof(Int32) == property.PropertyType)
                    {
                        attrNode.Value = XmlConvert.ToString((Int32)value);
                    }
                    else if (typeof(Double) == property.PropertyType)
                    {
                        attrNode.Value = XmlConvert.ToString((Double)value);
                    }
                    else if (property.PropertyType.IsEnum)
                    {
                        // An enum is written as its name, matching the string type given to enums
                        // in the schema.
                        attrNode.Value = value.ToString();
                    }
                    else
                    {
                        // For any other type a null value leaves the attribute with an empty
                        // value; otherwise ToString gives the text.
                        if (value != null)
                        {
                            attrNode.Value = value.ToString();
                        }
                    }

                    // The attribute is appended even when its value is empty.
                    auditTrailNode.Attributes.Append(attrNode);
                }

                // Save file
                string auditTrailResultFile = Path.Combine(outputPath, FileUtilities.ReportAuditTrailFileName);

                // The output name is taken from FileUtilities, so every report in the folder uses
                // the same audit file name.
                WriteLogVerbose("Writing audit trail result file: {0}", auditTrailResultFile);

                // With AllowOverwrite off an existing file makes CreateNew throw IOException,
                // which the catch below logs instead of failing the report.
                using (FileStream fs = new FileStream(auditTrailResultFile,
                    m_parameters.AllowOverwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.ReadWrite))
                using (XmlHashWriter writer = new XmlHashWriter(fs, Encoding.UTF8, "hashCode"))
                {
                    writer.Formatting = Formatting.Indented;
                    xmlDoc.Save(writer);
                    writer.WriteEndDocument();
                    // Writes a new hashCode over the changed audit trail, so the output can be
                    // checked in the same way as the input was.
                    writer.ComputeAndWriteHash();
                    writer.Flush();
                }
            }
            catch (IOException e)
            {
                // Only I/O and XML errors are caught; any other exception, such as a null
                // reference, leaves the method and fails Generate.
                WriteLogError("{0}", e);
            }
            catch (XmlException e)
            {
                WriteLogError("{0}", e);
            }
            finally
            {
                WriteLogLeave("AuditTrail");
            }
        }


        /// <summary>
        /// Names of the attributes appended to the QuantAuditTrail element: the saved hashes of the
        /// source audit trail and batch, and the hash of the new results file.
        /// </summary>
        public const string Tag_OriginalAuditTrailHashCode = "originalAuditTrailHashCode";
        public const string Tag_OriginalBatchHashCode = "originalBatchHashCode";
        public const string Tag_OriginalAuditTrailBatchHashCode = "originalAuditTrailBatchHashCode";
        public const string Tag_ReportResultHashCode = "reportResultHashCode";

        /// <summary>
        /// Names of the boolean attributes holding the three hash check results.
        /// </summary>
        public const string Tag_BatchFileHashCodeOk = "batchFileHashCodeOk";
        public const string Tag_AuditTrailHashCodeOk = "auditTrailHashCodeOk";
        public const string Tag_AuditTrailBatchHashCodeOk = "auditTrailBatchHashCodeOk";
    }
}
