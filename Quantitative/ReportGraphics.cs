/*
 * Renders items of a quantitation result table into metafile images and writes chromatogram points
 * as XML ion-trace files. SetContext must run first: it builds the item navigator, the
 * presentation state and a data navigator that the lazily created plot controls share. Generate
 * and GenerateIonTrace dispatch by graphics type to a generator that moves m_navigator to the
 * batch, sample, compound and qualifier given in keys, reads data and rows from the quantitation
 * data set, and draws into a MetafileWrap sized by the parameters. An ApplicationCommandException
 * is logged and drawing goes on with whatever data was obtained; other exceptions are logged and
 * rethrown. Dispose releases the controls, the navigators and the state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Xml;

using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.ChromSpecData;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.SampleData;
using Agilent.MassSpectrometry.GUI.Plot;
using Agilent.MassSpectrometry;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Keeps its plot controls between calls, so one instance can render many items for the same
    /// context. Every generator repositions the shared m_navigator before reading data, so the
    /// result of each call depends only on the keys it is given.
    /// </summary>
    public sealed class ReportGraphics : IReportGraphics, IDisposable
    {
        #region constant definitions
        /// <summary>
        /// Trace categories. CatError is the category LogError passes to Trace.WriteLine, which
        /// gives "[ERROR] ResultsGraphicsGenerator".
        /// </summary>
        private const string CatBase = "ResultsGraphicsGenerator";
        private const string CatError = "[ERROR] " + CatBase;
        private const string CatWarning = "[WARNING] " + CatBase;
        private const string CatInfo = "[INFO] " + CatBase;
        private const string CatVerbose = "[VERBOSE] " + CatBase;

        /// <summary>
        /// Element and attribute names of the XML written by WriteIonTrace: an IonTrace root, a
        /// Type element, and Point elements with X and Y attributes.
        /// </summary>
        private const string Tag_Top = "IonTrace";
        private const string Tag_Type = "Type";
        private const string Tag_Point = "Point";
        private const string Tag_X = "X";
        private const string Tag_Y = "Y";
        #endregion

        #region private members for report
        /// <summary>
        /// Source of the quantitation and batch data sets, the batch files and the item navigator.
        /// SetContext assigns it.
        /// </summary>
        AppCommandContext m_context;
        /// <summary>
        /// Cursor over batch, sample, compound and qualifier. Each generator positions it with
        /// MoveSample, MoveCompound and MoveQualifier, and the range-limited chromatogram helpers
        /// read its current IDs.
        /// </summary>
        DataItemNavigator m_navigator;
        QuantChromSpecControl m_chromSpec;
        CalCurvePlot m_calCurve;
        PresentationState m_state;
        /// <summary>
        /// Navigator built on m_state in SetContext and handed to both m_chromSpec and m_calCurve.
        /// </summary>
        DataNavigator m_dataNavigator;
        SampleData.SampleDataControl m_sampleDataControl;
        /// <summary>
        /// A separate navigator instance, built with the sample-data control on first use. Only
        /// GenerateSampleChromatogram moves it, through NavigateSample.
        /// </summary>
        DataNavigator m_sampleDataNavigator;
        #endregion

        /// <summary>
        /// Initializes a new instance of the ReportGraphics class.
        /// </summary>
        public ReportGraphics()
        {
        }

        #region public methods

        /// <summary>
        /// Release resources of graphics controls.
        /// </summary>
        public void Dispose()
        {
            // The controls are released first, then the navigators they were given, and m_state
            // last because both navigators were built from it. Every field is set to null after
            // disposal, so a second Dispose call skips everything.
            if (m_chromSpec != null)
            {
                m_chromSpec.Dispose();
                m_chromSpec = null;
            }
            if (m_calCurve != null)
            {
                m_calCurve.Dispose();
                m_calCurve = null;
            }
            if (m_sampleDataControl != null)
            {
                m_sampleDataControl.Dispose();
                m_sampleDataControl = null;
            }
            if (m_dataNavigator != null)
            {
                m_dataNavigator.Dispose();
                m_dataNavigator = null;
            }
            if (m_sampleDataNavigator != null)
            {
                m_sampleDataNavigator.Dispose();
                m_sampleDataNavigator = null;
            }
            if (m_state != null)
            {
                m_state.Dispose();
                m_state = null;
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Splits one comma-separated line into fields, and a quoted field may contain commas.
        /// Example: a,"b,c",d gives "a", "b,c" and "d". A trailing comma adds no empty field at the
        /// end.
        /// </summary>
        private static string[] ParseCsv(string line)
        {
            // A null or empty line gives an empty array, not one empty field.
            if (string.IsNullOrEmpty(line))
            {
                return new string[0];
            }

            List<string> lstToken = new List<string>();
            StringBuilder sb = null;
            bool isQuote = false;
            for (int i = 0; i < line.Length; ++i)
            {
                // When sb is null the scan sits between fields, and the character decides what
                // kind of field starts.
                if (sb == null)
                {
                    // A comma at a field start stands for an empty field. ",x" gives "" and then
                    // "x".
                    if (',' == line[i])
                    {
                        lstToken.Add(string.Empty);
                        continue;
                    }
                    else if ('"' == line[i])
                    {
                        // The opening quote is not stored. It only switches on quoting, so commas
                        // are kept as text until the closing quote.
                        sb = new StringBuilder();
                        isQuote = true;
                        continue;
                    }
                    else
                    {
                        // An ordinary first character starts an unquoted field. There is no
                        // continue here, so the character falls through and is appended below.
                        sb = new StringBuilder();
                    }
                }

                // Inside quotes a comma is text. Outside quotes it ends the field, and sb is set
                // back to null for the next one.
                if (',' == line[i])
                {
                    if (isQuote)
                    {
                        sb.Append(line[i]);
                    }
                    else
                    {
                        lstToken.Add(sb.ToString());
                        sb = null;
                    }
                }
                else if ('"' == line[i])
                {
                    // A closing quote ends quoting but not the field, so any characters up to the
                    // next comma join the same field.
                    if (isQuote)
                    {
                        isQuote = false;
                    }
                    else
                    {
                        // A quote character met outside quoting is kept as a literal character.
                        sb.Append(line[i]);
                    }
                }
                else
                {
                    sb.Append(line[i]);
                }
            }
            // The last field has no following comma, so it is added here. After "a," sb is null,
            // so only "a" comes back.
            if (sb != null)
            {
                lstToken.Add(sb.ToString());
            }

            return lstToken.ToArray();
        }

        /// <summary>
        /// Must run before any Generate or GenerateIonTrace call, because every generator uses
        /// m_context and m_navigator, and the controls are built on m_state and m_dataNavigator.
        /// </summary>
        void IReportGraphics.SetContext(AppCommandContext context, InstrumentType instrumentType)
        {
            m_context = context;
            m_navigator = m_context.CreateDataItemNavigator();
            m_state = new PresentationState(m_context, instrumentType);
            m_dataNavigator = new DataNavigator(m_state);
        }

        /// <summary>
        /// Generates an appropriate graphic file for result table item.
        /// </summary>
        ///
        /// <param name="type">
        /// Type of result table item selected by a user.
        /// </param>
        ///
        /// <param name="keys">
        /// Key value of result table item selected by a user.
        /// </param>
        ///
        /// <param name="outputFile">
        /// Full path file name of an output file.
        /// </param>
        ///
        /// <param name="log">
        /// Log of message.
        /// </param>
        void IReportGraphics.Generate(IReportGraphicsParameters parameters, ResultGraphicsType type, object[] keys, string outputFile, IReportGraphicsLog log)
        {
            // Each generator unboxes keys with (short), so every element it reads must be a boxed
            // short, or an InvalidCastException follows. keys[0] is the batch ID, [1] the sample
            // ID, [2] the compound ID and [3] the qualifier ID, which only the qualifier
            // chromatogram reads.
            switch (type)
            {
                case ResultGraphicsType.SampleChromatogram:
                    GenerateSampleChromatogram(parameters, keys, outputFile, log);
                    break;
                case ResultGraphicsType.TargetCompoundCalibration:
                    GenerateTargetCompoundCalibration(parameters, keys, outputFile, log);
                    break;
                case ResultGraphicsType.PeakChromatogram:
                    GeneratePeakCompoundChromatogram(parameters, keys, outputFile, log);
                    break;
                case ResultGraphicsType.PeakSpectrum:
                    GeneratePeakCompoundSpectrum(parameters, keys, outputFile, log);
                    break;
                case ResultGraphicsType.PeakQualifiers:
                    GenerateCompoundQualifiers(parameters, keys, outputFile, log);
                    break;
                case ResultGraphicsType.PeakQualifierChromatogram:
                    GenerateQualifierChromatogram(parameters, keys, outputFile, log);
                    break;
                // Any other type returns without creating outputFile or logging anything.
                default:
                    return;
            }
        }

        /// <summary>
        /// Writes the raw chromatogram points to outputFile as XML instead of drawing an image, so
        /// no graphics parameters are needed. Only the three chromatogram types are handled.
        /// </summary>
        void IReportGraphics.GenerateIonTrace(ResultGraphicsType type, object[] keys, string outputFile, IReportGraphicsLog log)
        {
            switch (type)
            {
                case ResultGraphicsType.SampleChromatogram:
                    GenerateSampleChromatogramIonTrace(keys, outputFile, log);
                    break;
                case ResultGraphicsType.PeakChromatogram:
                    GeneratePeakCompoundChromatogramIonTrace(keys, outputFile, log);
                    break;
                case ResultGraphicsType.PeakQualifierChromatogram:
                    GenerateQualifierChromatogramIonTrace(keys, outputFile, log);
                    break;
                // Other types write no file.
                default:
                    return;
            }
        }

        /// <summary>
        /// The control is built and wired to m_dataNavigator once. InitPlot runs on every call, so
        /// the colors follow the parameters of the current request.
        /// </summary>
        private void InitChromSpec(IReportGraphicsParameters parameters)
        {
            if (m_chromSpec == null)
            {
                m_chromSpec = new QuantChromSpecControl();
                m_chromSpec.SetDataNavigator(m_dataNavigator);
                // CreateControl makes the control and its handle exist even though no form hosts
                // it here, and drawing goes straight into metafile graphics.
                m_chromSpec.CreateControl();
            }
            InitPlot(m_chromSpec, parameters);
        }

        /// <summary>
        /// Built lazily together with its own navigator on m_state. The plot colors are applied
        /// again on each call.
        /// </summary>
        private void InitSampleDataControl(IReportGraphicsParameters parameters)
        {
            if (m_sampleDataControl == null)
            {
                m_sampleDataNavigator = new DataNavigator(m_state);
                m_sampleDataControl = new SampleData.SampleDataControl();
                m_sampleDataControl.PlotControl.DataNavigator = m_sampleDataNavigator;
                m_sampleDataControl.CreateControl();
            }
            InitPlot(m_sampleDataControl.PlotControl, parameters);
        }

        /// <summary>
        /// The plot area is made transparent, which leaves the background to the BackColor handed
        /// to MetafileWrap. The pane border takes the color from the parameters.
        /// </summary>
        private void InitPlot(PlotControl control, IReportGraphicsParameters parameters)
        {
            control.DefaultPlotAreaBackColor = Color.Transparent;
            control.PaneBorderColor = parameters.BorderColor;
        }

        /// <summary>
        /// Draws the total ion chromatogram of one sample. Only keys[1] is read, because
        /// NavigateSample takes just the sample ID.
        /// </summary>
        private void GenerateSampleChromatogram(IReportGraphicsParameters parameters, object[] keys, string outputFile, IReportGraphicsLog log)
        {
            InitSampleDataControl(parameters);
            using (MetafileWrap metafile = new MetafileWrap(outputFile, m_sampleDataControl.PlotControl, parameters.GetGraphicsSize(ResultGraphicsType.SampleChromatogram, keys), parameters.BackColor, parameters.AllowOverwrite))
            {
                m_sampleDataNavigator.NavigateSample((short)keys[1]);
                // Sample ranges are looked up under an empty name. A null PlotRange? means no
                // fixed range is passed to DrawTicTo.
                PlotRange? rangeX = parameters.GetSampleRangeX(string.Empty);
                PlotRange? rangeY = parameters.GetSampleRangeY(string.Empty);
                m_sampleDataControl.PlotControl.DrawTicTo(metafile.Graphics, metafile.Bounds, rangeX, rangeY);
            }
        }

        /// <summary>
        /// Draws the target compound chromatogram with its peak rows and, for non-ISTD compounds,
        /// optional deconvoluted components. When a compound X range is configured, the
        /// chromatogram is extracted again over that window before drawing.
        /// </summary>
        private void GeneratePeakCompoundChromatogram(IReportGraphicsParameters parameters, object[] keys, string outputFile, IReportGraphicsLog log)
        {
            InitChromSpec(parameters);
            IFXData chromatogram = null;

            try
            {
                // The sample must be selected before the compound, since MoveCompound works within
                // the current sample.
                m_navigator.MoveSample((short)keys[0], (short)keys[1]);
                m_navigator.MoveCompound((short)keys[2]);

                chromatogram = m_navigator.GetTargetCompoundChromatogram();
            }
            catch (ApplicationCommandException e)
            {
                // This exception is swallowed, so chromatogram stays null, no peaks are cached and
                // an image is still drawn.
                LogError(log, "Failed to get target compound EIC.\r\n{0}", e);
            }
            catch (Exception e)
            {
                LogError(log, "Failed to get target compound EIC.\r\n{0}", e);
                throw;
            }

            List<CachedPeak> cachedPeaks = new List<CachedPeak>();
            bool isIS = false;
            string compoundName = null;
            QuantitationDataSet.TargetCompoundRow tcr = null;
            // Peak rows are read only with a chromatogram present, because each peak's height is
            // looked up from it at the peak's retention time.
            if (chromatogram != null)
            {
                QuantitationDataSet.TargetCompoundRow compoundRow = m_context.QuantitationDataSet.TargetCompound.FindByBatchIDSampleIDCompoundID((short)keys[0], (short)keys[1], (short)keys[2]);
                // For an ISTD compound tcr stays null, so no lowest or highest level fitting is
                // passed to the drawing call.
                if (!compoundRow.IsISTDFlagNull() && compoundRow.ISTDFlag)
                {
                    isIS = true;
                }
                else if (ChromSpecConfiguration.FitToLowestLevelChromatogram ||
                         ChromSpecConfiguration.FitToHighestLevelChromatogram)
                {
                    // tcr is passed on to DrawChromatogramTo only when one of the level-fit
                    // options is on.
                    tcr = compoundRow;
                }
                if (compoundRow != null)
                {
                    compoundName = compoundRow.IsCompoundNameNull() ? null : compoundRow.CompoundName;
                    QuantitationDataSet.PeakRow[] peakRows = compoundRow.GetPeakRowsByFK_TargetCompound_Peak();
                    foreach (QuantitationDataSet.PeakRow psr in peakRows)
                    {
                        CachedPeak cachedPeak = new CachedPeak();
                        // GetYFromX gives the chromatogram's Y value at the peak's retention time.
                        // A peak is kept only when Initialize returns true.
                        if (cachedPeak.Initialize(psr, FXDataSeries.GetYFromX(chromatogram, psr.RetentionTime)))
                        {
                            cachedPeak.CompoundName = compoundName;
                            // Null database columns map to null nullable values, so the drawing
                            // can tell a missing concentration from zero.
                            cachedPeak.CalculatedConcentration = psr.IsCalculatedConcentrationNull() ? null : (double?)psr.CalculatedConcentration;
                            cachedPeak.FinalConcentration = psr.IsFinalConcentrationNull() ? null : (double?)psr.FinalConcentration;
                            cachedPeak.ConcentrationUnits = compoundRow.IsConcentrationUnitsNull() ? null : compoundRow.ConcentrationUnits;
                            cachedPeaks.Add(cachedPeak);
                        }
                    }
                }
            }

            IEnumerable<Component> deconvolutionResults = null;
            // Deconvolution runs only for a non-ISTD compound with the option on, whose data file
            // has MS scan information that includes full MS scans.
            if (!isIS &&
                ChromSpecConfiguration.ShowDeconvolutedComponents &&
                m_navigator.FileInformation != null &&
                m_navigator.FileInformation.MSScanFileInformation != null &&
                (m_navigator.FileInformation.MSScanFileInformation.ScanTypes & MSScanTypes.MSScan) != MSScanTypes.None)
            {
                Batch batch = BatchAnalysisContext.CurrentBatch;
                // Only the batch currently loaded in BatchAnalysisContext can be deconvoluted.
                // Other batches leave deconvolutionResults null.
                if (m_navigator.BatchId == batch.BatchID)
                {
                    try
                    {
                        List<Component> resultList = new List<Component>();
                        // The list is assigned before it is filled. If a later step throws a
                        // logged exception, the components gathered so far (possibly none) are
                        // still drawn.
                        deconvolutionResults = resultList;

                        var compound = BatchAnalysisContext.GetCompound(new TargetCompoundRowId(m_navigator.BatchId, m_navigator.SampleId, m_navigator.CompoundId));
                        var quantifier = compound.Quantifier;
                        // FindSpectralComponents must run before TargetComponent and
                        // SpectralComponents are read.
                        quantifier.FindSpectralComponents();
                        var targetComponent = quantifier.TargetComponent;
                        if (targetComponent != null)
                        {
                            // The target component goes first in the list when there is one.
                            resultList.Add(targetComponent);
                        }
                        var components = quantifier.SpectralComponents;
                        if (deconvolutionResults != null)
                        {
                            for (int j = 0; j < components.Length; ++j)
                            {
                                // A reference comparison skips the target component, so it is
                                // listed only once.
                                if (!object.ReferenceEquals(components[j], targetComponent))
                                {
                                    resultList.Add(components[j]);
                                }
                            }
                        }
                    }
                    catch (RecoverableQuantitationException e)
                    {
                        // Recoverable and command failures are logged and drawing goes on. Any
                        // other exception is rethrown after logging.
                        LogError(log, "Failed to deconvolute.\r\n{0}", e);
                    }
                    catch(ApplicationCommandException e)
                    {
                        LogError(log, "Failed to deconvolute.\r\n{0}", e);
                    }
                    catch (Exception e)
                    {
                        LogError(log, "Failed to deconvolute.\r\n{0}", e);
                        throw;
                    }
                }
            }

            // The using block disposes the metafile wrapper at the end of the block, also when
            // drawing throws.
            using (MetafileWrap metafile = new MetafileWrap(outputFile, m_chromSpec, parameters.GetGraphicsSize(ResultGraphicsType.PeakChromatogram, keys), parameters.BackColor, parameters.AllowOverwrite))
            {
                PlotRange? rangeX = parameters.GetCompoundRangeX(compoundName);
                PlotRange? rangeY = parameters.GetCompoundRangeY(compoundName);
                // With a fixed X range, the chromatogram is extracted again for that retention
                // window. The cached peak heights were taken earlier from the first chromatogram.
                if (rangeX.HasValue)
                {
                    chromatogram = GetTargetCompoundChromatogram(m_context.BatchDataSet, m_navigator, rangeX.Value);
                }
                // ISTD compounds use the ISTD fit-to-peak setting. The lowest-level flag tells
                // DrawChromatogramTo which level tcr is fitted to.
                m_chromSpec.DrawChromatogramTo(chromatogram, new TargetCompoundRowId((short)keys[0], (short)keys[1], (short)keys[2]),
                    cachedPeaks, deconvolutionResults,
                    metafile.Graphics, metafile.Bounds,
                    isIS ? ChromSpecConfiguration.FitToPeakIstdChromatogram : ChromSpecConfiguration.FitToPeakChromatogram,
                    tcr,
                    ChromSpecConfiguration.FitToLowestLevelChromatogram,
                    rangeX, rangeY);
            }
        }

        /// <summary>
        /// Builds the target compound chromatogram parameters from the navigator's current batch,
        /// sample and compound IDs, so it must follow MoveSample and MoveCompound. A range with Min
        /// 2.0 and Max 3.5 becomes a retention-time scan range of 2.0 to 3.5.
        /// </summary>
        private static IChromatogram GetTargetCompoundChromatogram(QuantitationDataSet ds, DataItemNavigator navigator, PlotRange xrange)
        {
            var pset = DataItemNavigator.GetTargetCompoundChromatogramParameters(ds, navigator.BatchId, navigator.SampleId, navigator.CompoundId);
            pset.ScanRange = ParamSetBuilder.CreateRTRange(xrange.Min, xrange.Max);
            return navigator.GetChromatogram(pset);
        }

        /// <summary>
        /// Draws the target compound spectrum, marking the selected m/z and the fit-to-peak m/z
        /// window, with the reference library path, CAS number and name passed along for the
        /// drawing.
        /// </summary>
        private void GeneratePeakCompoundSpectrum(IReportGraphicsParameters parameters, object[] keys, string outputFile, IReportGraphicsLog log)
        {
            InitChromSpec(parameters);
            ISpectrum spectrum = null;
            QuantitationDataSet.TargetCompoundRow tcr = null;
            string error = null;
            string refLibPath = null;
            string casNumber = null;
            string compoundName = null;
            try
            {
                m_navigator.MoveSample((short)keys[0], (short)keys[1]);
                m_navigator.MoveCompound((short)keys[2]);
                // The compound row is looked up by the navigator's IDs after the moves, so it
                // matches the keys.
                tcr = m_context.QuantitationDataSet.TargetCompound.FindByBatchIDSampleIDCompoundID(m_navigator.BatchId, m_navigator.SampleId, m_navigator.CompoundId);
                spectrum = m_navigator.GetTargetCompoundSpectrum();
                refLibPath = m_context.BatchFiles[m_navigator.BatchId].BatchAttributes.RefLibraryPathFileName;
                casNumber = tcr.IsCASNumberNull() ? null : tcr.CASNumber;
                compoundName = tcr.IsCompoundNameNull() ? null : tcr.CompoundName;
            }
            catch (ApplicationCommandException e)
            {
                LogError(log, "Failed to get target compound spectrum\r\n{0}", e);
                // The message is kept and handed to DrawSpectrumTo, which receives it in place of
                // the data that could not be read.
                error = e.Message;
            }
            catch (Exception e)
            {
                LogError(log, "Failed to get target compound spectrum\r\n{0}", e);
                throw;
            }

            // Created outside the try, and the finally block disposes it as a using block would.
            MetafileWrap metafile = new MetafileWrap(outputFile, m_chromSpec, parameters.GetGraphicsSize(ResultGraphicsType.PeakSpectrum, keys), parameters.BackColor, parameters.AllowOverwrite);
            try
            {
                // Without the compound row (a failed move), only the error text is drawn.
                double? mzMin = null, mzMax = null;
                if (tcr != null)
                {
                    // Fills the nullable m/z bounds of the fit-to-peak window from the compound
                    // row.
                    ChromSpecData.SpecData.GetFitToPeakMZRange(tcr, out mzMin, out mzMax);
                }
                // Stays 0 when the row has no selected m/z or its scan type is not one of the
                // types listed below.
                double selectedMZ = 0;
                if (tcr != null && !tcr.IsSelectedMZNull())
                {
                    if (!tcr.IsScanTypeNull())
                    {
                        string scanType = tcr.ScanType;
                        // Scan types are stored as text and compared with the enum names, so the
                        // match is exact and case-sensitive.
                        if (ScanType.Scan.ToString() == scanType ||
                            ScanType.DIA.ToString() == scanType ||
                            ScanType.SIM.ToString() == scanType ||
                            ScanType.MRM.ToString() == scanType ||
                            ScanType.SMRM.ToString() == scanType)
                        {
                            selectedMZ = tcr.SelectedMZ;
                        }
                    }
                }

                // A spectrum X range is looked up only when a compound name is known. Otherwise no
                // fixed range is passed.
                PlotRange? rangeX = tcr == null || tcr.IsCompoundNameNull() ? default(PlotRange?) : parameters.GetSpectrumRangeX(tcr.CompoundName);
                // Missing m/z bounds are passed as 0.
                m_chromSpec.DrawSpectrumTo(spectrum, selectedMZ,
                    mzMin.HasValue ? mzMin.Value : 0, mzMax.HasValue ? mzMax.Value : 0,
                    metafile.Graphics, metafile.Bounds, error, refLibPath, casNumber, compoundName, rangeX);
            }
            finally
            {
                if (metafile != null)
                {
                    metafile.Dispose();
                }
            }
        }

        /// <summary>
        /// Draws the calibration curve for the compound's calibration reference row within the
        /// compound's batch.
        /// </summary>
        private void GenerateTargetCompoundCalibration(IReportGraphicsParameters parameters, object[] keys, string outputFile, IReportGraphicsLog log)
        {
            // InitPlot runs only when the control is created, so the border color from the first
            // call's parameters stays for later calls.
            if (m_calCurve == null)
            {
                m_calCurve = new CalCurvePlot();
                m_calCurve.CreateControl();
                m_calCurve.DataNavigator = m_dataNavigator;
                InitPlot(m_calCurve, parameters);
            }
            QuantitationDataSet.TargetCompoundRow tcr = m_context.QuantitationDataSet.TargetCompound.FindByBatchIDSampleIDCompoundID((short)keys[0], (short)keys[1], (short)keys[2]);
            // The curve is drawn for the row that GetCalReferenceCompoundRow returns, while the
            // batch row is taken from tcr.
            QuantitationDataSet.TargetCompoundRow reftcr = m_context.QuantitationDataSet.GetCalReferenceCompoundRow(tcr);
            using (MetafileWrap metafile = new MetafileWrap(outputFile, m_calCurve, parameters.GetGraphicsSize(ResultGraphicsType.TargetCompoundCalibration, keys), parameters.BackColor, parameters.AllowOverwrite))
            {
                m_calCurve.DrawTo(reftcr, tcr.BatchRowParent, metafile.Graphics, metafile.Bounds);
            }
        }

        /// <summary>
        /// Overlays the target compound chromatogram with the chromatograms of all of its
        /// qualifiers.
        /// </summary>
        private void GenerateCompoundQualifiers(IReportGraphicsParameters parameters, object[] keys, string outputFile, IReportGraphicsLog log)
        {
            InitChromSpec(parameters);
            QualifierChromatogram primaryQualifierChromatogram = null;
            List<QualifierChromatogram> qualifierChromatograms = new List<QualifierChromatogram>();
            IFXData chromatogram = null;
            QuantitationDataSet.TargetCompoundRow tcr = null;

            // These moves are outside any try, so a failure here propagates without being logged.
            m_navigator.MoveSample((short)keys[0], (short)keys[1]);
            m_navigator.MoveCompound((short)keys[2]);

            // Get Chromatogram
            try
            {
                chromatogram = m_navigator.GetTargetCompoundChromatogram();
            }
            catch (ApplicationCommandException e)
            {
                LogError(log, "Failed to get target compound chromatogram\r\n{0}", e);
            }
            catch (Exception e)
            {
                LogError(log, "Failed to get target compound chromatogram\r\n{0}", e);
                throw;
            }
            // The row is looked up even when the chromatogram failed. In that case the primary
            // overlay is built with a null chromatogram.
            tcr = m_context.QuantitationDataSet.TargetCompound.FindByBatchIDSampleIDCompoundID((short)keys[0], (short)keys[1], (short)keys[2]);
            bool isIS = false;
            if (tcr != null)
            {
                primaryQualifierChromatogram = new QualifierChromatogram(tcr, chromatogram);
                // istd peaks
                if (!tcr.IsISTDFlagNull())
                {
                    isIS = tcr.ISTDFlag;
                }
            }

            // Get chromatogram of target qualifier
            if (tcr != null)
            {
                // Each qualifier is fetched separately. A command failure on one is logged and
                // skipped, and the rest are still collected.
                foreach (QuantitationDataSet.TargetQualifierRow qrow in tcr.GetTargetQualifierRows())
                {
                    try
                    {
                        chromatogram = m_navigator.GetTargetQualifierChromatogram(qrow.CompoundID, qrow.QualifierID);
                        qualifierChromatograms.Add(new QualifierChromatogram(qrow, chromatogram));
                    }
                    catch (ApplicationCommandException e)
                    {
                        LogError(log, "Failed to get qualifier chromatogram\r\n{0}", e);
                    }
                    catch (Exception e)
                    {
                        LogError(log, "Failed to get qualifier chromatogram\r\n{0}", e);
                        throw;
                    }
                }
            }

            using (MetafileWrap metafile = new MetafileWrap(outputFile, m_chromSpec, parameters.GetGraphicsSize(ResultGraphicsType.PeakQualifiers, keys), parameters.BackColor, parameters.AllowOverwrite))
            {
                // Without a compound row the metafile is still opened, but no drawing call is
                // made.
                if (primaryQualifierChromatogram != null)
                {
                    // ISTD compounds use the ISTD overlay fit setting. The last two arguments are
                    // passed as null.
                    m_chromSpec.DrawQualifiersTo(primaryQualifierChromatogram, qualifierChromatograms, metafile.Graphics, metafile.Bounds, 
                        isIS ? ChromSpecConfiguration.FitToPeakIstdOverlay :ChromSpecConfiguration.FitToPeakOverlay,
                        null, null);
                }
            }
        }

        /// <summary>
        /// Draws one qualifier's chromatogram with its peak rows, using the parent compound for
        /// ISTD status, name-based ranges and level fitting. No deconvolution results are passed.
        /// </summary>
        private void GenerateQualifierChromatogram(IReportGraphicsParameters parameters, object[] keys, string outputFile, IReportGraphicsLog log)
        {
            InitChromSpec(parameters);
            IFXData chromatogram = null;

            try
            {
                m_navigator.MoveSample((short)keys[0], (short)keys[1]);
                m_navigator.MoveCompound((short)keys[2]);
                // The explicit compound and qualifier IDs passed to GetTargetQualifierChromatogram
                // match the positions just set.
                m_navigator.MoveQualifier((short)keys[3]);
                chromatogram = m_navigator.GetTargetQualifierChromatogram((short)keys[2], (short)keys[3]);
            }
            catch (ApplicationCommandException e)
            {
                LogError(log, "Failed to get qualifier chromatogram\r\n{0}", e);
            }
            catch (Exception e)
            {
                LogError(log, "Failed to get qualifier chromatogram\r\n{0}", e);
                throw;
            }

            List<CachedPeak> cachedPeaks = new List<CachedPeak>();
            bool isIS = false;
            string compoundName = null;
            QuantitationDataSet.TargetCompoundRow tcr = null;
            // Peak rows need the chromatogram, because each height is read from it at the peak's
            // retention time.
            if (chromatogram != null)
            {
                QuantitationDataSet.TargetQualifierRow tqr = m_context.QuantitationDataSet.TargetQualifier.FindByBatchIDSampleIDCompoundIDQualifierID((short)keys[0], (short)keys[1], (short)keys[2], (short)keys[3]);
                // ISTD status comes from the parent target compound, not from the qualifier row.
                if (!tqr.TargetCompoundRowParent.IsISTDFlagNull() && tqr.TargetCompoundRowParent.ISTDFlag)
                {
                    isIS = true;
                }

                QuantitationDataSet.TargetCompoundRow parentRow = tqr.TargetCompoundRowParent;
                // Level fitting uses the overlay options and applies only to non-ISTD compounds.
                if (!isIS)
                {
                    if (ChromSpecConfiguration.FitToLowestLevelOverlay ||
                        ChromSpecConfiguration.FitToHighestLevelOverlay)
                    {
                        tcr = parentRow;
                    }
                }
                if (parentRow != null && !parentRow.IsCompoundNameNull())
                {
                    compoundName = parentRow.CompoundName;
                }
                QuantitationDataSet.PeakQualifierRow[] peakRows = tqr.GetPeakQualifierRows();
                foreach (QuantitationDataSet.PeakQualifierRow pqrow in peakRows)
                {
                    CachedPeak cachedPeak = new CachedPeak();
                    // The third argument true is what sets qualifier peaks apart from the compound
                    // peaks cached in GeneratePeakCompoundChromatogram.
                    if (cachedPeak.Initialize(pqrow, FXDataSeries.GetYFromX(chromatogram, pqrow.RetentionTime), true))
                    {
                        // The baseline of the parent's primary hit peak replaces the qualifier's
                        // own, and only when both Base1Start and Base2End are set, so a half
                        // baseline is never copied.
                        if (!parentRow.IsPrimaryHitPeakIDNull())
                        {
                            // Base1Start and Base2End refer to those integrated in target compound.
                            var primaryPeak = m_context.QuantitationDataSet.Peak.FindByBatchIDSampleIDCompoundIDPeakID(parentRow.BatchID, parentRow.SampleID, parentRow.CompoundID, parentRow.PrimaryHitPeakID);
                            if (primaryPeak != null)
                            {
                                CachedPeak tmpPeak = new CachedPeak();
                                // tmpPeak exists only to read the baseline of the primary peak.
                                // The Y value 0 and Initialize's return value play no part here.
                                tmpPeak.Initialize(primaryPeak, 0);
                                if (tmpPeak.Base1Start != null)
                                {
                                    if (tmpPeak.Base2End != null)
                                    {
                                        cachedPeak.Base1Start = tmpPeak.Base1Start;
                                        cachedPeak.Base2End = tmpPeak.Base2End;
                                    }
                                }
                            }
                        }
                        cachedPeaks.Add(cachedPeak);
                    }
                }
            }

            using (MetafileWrap metafile = new MetafileWrap(outputFile, m_chromSpec, parameters.GetGraphicsSize(ResultGraphicsType.PeakQualifierChromatogram, keys), parameters.BackColor, parameters.AllowOverwrite))
            {
                PlotRange? rangeX = parameters.GetCompoundRangeX(compoundName);
                PlotRange? rangeY = parameters.GetCompoundRangeY(compoundName);
                if (rangeX.HasValue)
                {
                    // With a fixed X range, the qualifier chromatogram identified by keys[3] is
                    // extracted again over that retention window.
                    chromatogram = GetTargetQualifierChromatogram(m_context.BatchDataSet, m_navigator, rangeX.Value, (short)keys[3]);
                }
                m_chromSpec.DrawChromatogramTo(chromatogram, new TargetCompoundRowId((short)keys[0], (short)keys[1], (short)keys[2]),
                    cachedPeaks, null,
                    metafile.Graphics, metafile.Bounds,
                    isIS ? ChromSpecConfiguration.FitToPeakIstdChromatogram : ChromSpecConfiguration.FitToPeakChromatogram,
                    tcr,
                    ChromSpecConfiguration.FitToLowestLevelOverlay,
                    rangeX, rangeY);
            }
        }

        /// <summary>
        /// Like GetTargetCompoundChromatogram, but for the qualifier ID given. It reads the
        /// navigator's current batch, sample and compound, so the moves must come first.
        /// </summary>
        private static IChromatogram GetTargetQualifierChromatogram(QuantitationDataSet ds, DataItemNavigator navigator, PlotRange xrange, short qualifierID)
        {
            var pset = DataItemNavigator.GetTargetQualifierChromatogramParameters(ds, navigator.BatchId, navigator.SampleId, navigator.CompoundId, qualifierID);
            pset.ScanRange = ParamSetBuilder.CreateRTRange(xrange.Min, xrange.Max);
            return navigator.GetChromatogram(pset);
        }

        /// <summary>
        /// Trace output is formatted here with the invariant culture. The log receives the format
        /// and arguments unformatted, and each sink is optional.
        /// </summary>
        private static void LogError(IReportGraphicsLog log, string format, params object[] args)
        {
            if (QuantReportTrace.TraceError) { Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, format, args), CatError); }
            if (log != null) { log.WriteLog(ResultsLogLevel.Error, format, args); }
        }

        /// <summary>
        /// Writes the sample's TIC points as XML. Unlike the image path, it moves m_navigator with
        /// both batch and sample IDs.
        /// </summary>
        private void GenerateSampleChromatogramIonTrace(object[] keys, string outputFile, IReportGraphicsLog log)
        {
            IFXData xydata = null;
            try
            {
                m_navigator.MoveSample((short)keys[0], (short)keys[1]);
                xydata = m_navigator.GetTIC();
                // The Type element holds the graphics type name. The IDs are written with
                // XmlConvert, so for example batch 3 becomes "3".
                WriteIonTrace(outputFile, new KeyValuePair<string, string>[] {
                    new KeyValuePair<string,string>(Tag_Type, ResultGraphicsType.SampleChromatogram.ToString()),
                    new KeyValuePair<string,string>("BatchID", XmlConvert.ToString((short)keys[0])),
                    new KeyValuePair<string,string>("SampleID", XmlConvert.ToString((short)keys[1]))
                }, xydata);
            }
            catch (ApplicationCommandException e)
            {
                // A command failure before WriteIonTrace leaves no output file, and the exception
                // is not rethrown.
                LogError(log, "Failed to write ion trace.\r\n{0}", e);
            }
            catch (Exception e)
            {
                LogError(log, "Failed to write ion trace\r\n{0}", e);
                throw;
            }
        }

        /// <summary>
        /// Writes the target compound chromatogram points as XML, tagged with batch, sample and
        /// compound IDs.
        /// </summary>
        private void GeneratePeakCompoundChromatogramIonTrace(object[] keys, string outputFile, IReportGraphicsLog log)
        {
            IFXData xydata = null;
            try
            {
                m_navigator.MoveSample((short)keys[0], (short)keys[1]);
                m_navigator.MoveCompound((short)keys[2]);
                xydata = m_navigator.GetTargetCompoundChromatogram();
                WriteIonTrace(outputFile, new KeyValuePair<string, string>[] {
                    new KeyValuePair<string,string>(Tag_Type, ResultGraphicsType.PeakChromatogram.ToString()),
                    new KeyValuePair<string,string>("BatchID", XmlConvert.ToString((short)keys[0])),
                    new KeyValuePair<string,string>("SampleID", XmlConvert.ToString((short)keys[1])),
                    new KeyValuePair<string,string>("CompoundID", XmlConvert.ToString((short)keys[2]))
                }, xydata);
            }
            catch (ApplicationCommandException e)
            {
                LogError(log, "Failed to write ion trace.\r\n{0}", e);
            }
            catch (Exception e)
            {
                LogError(log, "Failed to write ion trace.\r\n{0}", e);
                throw;
            }
        }

        /// <summary>
        /// Writes one qualifier chromatogram's points as XML. MoveQualifier selects the qualifier
        /// that the parameterless GetTargetQualifierChromatogram then reads.
        /// </summary>
        private void GenerateQualifierChromatogramIonTrace(object[] keys, string outputFile, IReportGraphicsLog log)
        {
            IFXData xydata = null;
            try
            {
                m_navigator.MoveSample((short)keys[0], (short)keys[1]);
                m_navigator.MoveCompound((short)keys[2]);
                m_navigator.MoveQualifier((short)keys[3]);
                xydata = m_navigator.GetTargetQualifierChromatogram();
                WriteIonTrace(outputFile, new KeyValuePair<string, string>[] {
                    new KeyValuePair<string,string>(Tag_Type, ResultGraphicsType.PeakQualifierChromatogram.ToString()),
                    new KeyValuePair<string,string>("BatchID", XmlConvert.ToString((short)keys[0])),
                    new KeyValuePair<string,string>("SampleID", XmlConvert.ToString((short)keys[1])),
                    new KeyValuePair<string,string>("CompoundID", XmlConvert.ToString((short)keys[2])),
                    new KeyValuePair<string,string>(SchemaConsts.TargetQualifierQualifierID, XmlConvert.ToString((short)keys[3]))
                }, xydata);
            }
            catch (ApplicationCommandException e)
            {
                LogError(log, "Failed to write ion trace.\r\n{0}", e);
            }
            catch (Exception e)
            {
                LogError(log, "Failed to write ion trace.\r\n{0}", e);
                throw;
            }
        }

        /// <summary>
        /// The output has an IonTrace root with fixed attributes, one element per property in
        /// order, then one Point per data sample, for example a Point element with X "1.5" and Y
        /// "2000".
        /// </summary>
        private void WriteIonTrace(string outputFile, IEnumerable<KeyValuePair<string,string>> properties, IFXData data)
        {
            // The writer is given a file path and UTF-8 encoding. The using block closes the file
            // even if writing throws.
            using(XmlTextWriter xw = new XmlTextWriter(outputFile, Encoding.UTF8))
            {
                xw.Formatting = Formatting.Indented;
                xw.WriteStartDocument();
                xw.WriteStartElement(Tag_Top);
                xw.WriteAttributeString("Copyright", "© Agilent Technologies, Inc. 2011");
                xw.WriteAttributeString("Product", "Agilent MassHunter Workstation Software Quantitative Analysis");
                xw.WriteAttributeString("Version", "5.0.291.4");
                if (properties != null)
                {
                    foreach (var kv in properties)
                    {
                        xw.WriteElementString(kv.Key, kv.Value);
                    }
                }
                // With null data the count is 0, so the document has the properties but no Point
                // elements.
                IXYStore store = data != null ? data.XYStore : null;
                int count = data != null ? data.Count : 0;
                double x = 0, y = 0;
                for (int i = 0; i < count; ++i)
                {
                    // GetPoint fills x and y by reference for index i, and the same two variables
                    // are reused for every point.
                    store.GetPoint(i, ref x, ref y);
                    xw.WriteStartElement(Tag_Point);
                    // XmlConvert writes numbers culture-invariantly, so 12.5 appears as "12.5"
                    // even under a culture that uses a decimal comma.
                    xw.WriteAttributeString(Tag_X, XmlConvert.ToString(x));
                    xw.WriteAttributeString(Tag_Y, XmlConvert.ToString(y));
                    xw.WriteEndElement();
                }
                xw.WriteEndElement();
                xw.WriteEndDocument();
            }
        }
        #endregion
    }
}
