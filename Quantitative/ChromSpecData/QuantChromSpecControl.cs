/*
 * Renders three kinds of plot into a caller's Graphics: a compound's chromatogram with its
 * integrated peaks, a spectrum with one highlighted m/z, and a quantifier trace overlaid with its
 * qualifier traces. Each Draw method follows the same path: it gets a pane from
 * PlotTraces.StartPane, builds a multi-line title, adds series and annotations, sets the axis
 * ranges and calls DrawPageTo. Axis ranges are chosen in the same order everywhere: an explicit
 * range from the caller, else a range fitted to the data, else null. SetDataNavigator must be
 * called before DrawChromatogramTo, which reads the quantitation data set through the navigator;
 * all time and m/z text is formatted through it as well.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Text;
using Agilent.MassSpectrometry.GUI.Plot;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.ChromSpecData
{
    /// <summary>
    /// Plots of a compound's data: its extracted ion chromatogram with the peaks found (shaded
    /// area, baseline and a label with retention time and concentration), its spectrum with the
    /// selected m/z, and the overlay of its quantifier and qualifier traces. Each Draw method fills
    /// the control's pane and draws it into the given graphics.
    /// </summary>
    public class QuantChromSpecControl : PlotControl
    {
        /// <summary>
        /// The y axis is fitted from 0 to the tallest height times this factor. For example, a peak
        /// 1000 counts high gives 0..1300, which leaves room above the apex, where the peak label
        /// is anchored.
        /// </summary>
        private const double LabelRoom = 1.3;
        private static readonly Color TraceColor = Color.Blue;
        /// <summary>
        /// Translucent (alpha 60 of 255), so the trace stays visible through the shaded peak area.
        /// </summary>
        private static readonly Color PeakColor = Color.FromArgb(60, Color.DodgerBlue);
        private static readonly Color BaselineColor = Color.Red;
        private static readonly Color SelectedColor = Color.Red;
        /// <summary>
        /// Qualifier i (1-based) takes colour (i - 1) % 6, so the seventh qualifier uses red again.
        /// </summary>
        private static readonly Color[] QualifierColors =
            { Color.Red, Color.Green, Color.Magenta, Color.DarkOrange, Color.Teal, Color.Brown };

        /// <summary>
        /// Used to look up compound rows and to format times and masses; null until
        /// SetDataNavigator is called.
        /// </summary>
        private DataNavigator m_dataNavigator;

        public void SetDataNavigator(DataNavigator dataNavigator)
        {
            m_dataNavigator = dataNavigator;
        }

        /// <summary>
        /// Draws a compound's chromatogram and its peaks. With fitToPeak the axes fit the peaks:
        /// x their integrated span with as much room on each side, y the tallest. The y axis fits
        /// instead the compound's peak in the lowest (fitToLowestLevel) or highest calibration
        /// level when levelRow is given. rangeX and rangeY, when given, fix the axes.
        /// </summary>
        public void DrawChromatogramTo(IFXData chromatogram, TargetCompoundRowId rowId, List<CachedPeak> peaks,
            IEnumerable<Component> components, Graphics g, Rectangle rect, bool fitToPeak,
            QuantitationDataSet.TargetCompoundRow levelRow, bool fitToLowestLevel, PlotRange? rangeX, PlotRange? rangeY)
        {
            Pane pane = PlotTraces.StartPane(this);
            // This can be null when no row matches the three IDs; CompoundTitle then gives an
            // empty first part.
            QuantitationDataSet.TargetCompoundRow compoundRow = m_dataNavigator.State.Context.QuantitationDataSet
                .TargetCompound.FindByBatchIDSampleIDCompoundID(rowId.BatchId, rowId.SampleId, rowId.CompoundId);
            // The title reads "qualifier" in place of the compound's m/z when any plotted peak is
            // a qualifier peak.
            StringBuilder title = new StringBuilder(CompoundTitle(compoundRow, peaks.Exists(peak => peak.IsQualifier)));
            if (components != null)
            {
                title.Append("\nComponents, base peak m/z:");
                foreach (Component component in components)
                {
                    title.Append(' ').Append(FormatMass(component.Spectrum.BasePeak.MZ));
                }
            }
            pane.Title = title.ToString();
            SetTimeAxes(pane);
            PlotTraces.Add(pane, SeriesType.Line, chromatogram, TraceColor);

            // first and last start at the opposite extremes, so peaks without both bounds leave
            // them unchanged. If no peak has bounds, first stays above last and AroundPeak returns
            // null.
            double top = 0, first = double.MaxValue, last = double.MinValue;
            foreach (CachedPeak peak in peaks)
            {
                AddPeak(pane, chromatogram, peak);
                // Every peak's height counts toward top, even a peak without bounds.
                top = Math.Max(top, peak.Height);
                if (peak.Base1Start.HasValue && peak.Base2End.HasValue)
                {
                    first = Math.Min(first, peak.Base1Start.Value);
                    last = Math.Max(last, peak.Base2End.Value);
                }
            }
            // A level row overrides the peak heights whether or not fitToPeak is set, so the y
            // axis shows the compound at its calibration level's scale.
            if (levelRow != null)
            {
                top = GetLevelPeakHeight(levelRow, fitToLowestLevel);
            }
            else if (!fitToPeak)
            {
                // Without fitToPeak or a level row, top is reset so that YRange stays null unless
                // rangeY is given.
                top = 0;
            }
            pane.XRange = rangeX.HasValue ? rangeX : fitToPeak ? AroundPeak(first, last) : null;
            // A top of 0 leaves YRange null; this happens with no peaks, or when
            // GetLevelPeakHeight finds no calibration peak.
            pane.YRange = rangeY.HasValue ? rangeY : top > 0 ? new PlotRange(0, top * LabelRoom) : (PlotRange?)null;
            DrawPageTo(g, rect, 0, 0, true);
        }

        /// <summary>
        /// Draws a spectrum as sticks, the stick at the selected m/z (when not 0) in red and
        /// labelled, over rangeX, else mzMin..mzMax (when mzMax is above mzMin), else all of it.
        /// An error text replaces the spectrum.
        /// </summary>
        public void DrawSpectrumTo(ISpectrum spectrum, double selectedMZ, double mzMin, double mzMax, Graphics g, Rectangle rect,
            string error, string refLibraryPath, string casNumber, string compoundName, PlotRange? rangeX)
        {
            Pane pane = PlotTraces.StartPane(this);
            StringBuilder title = new StringBuilder(compoundName ?? string.Empty);
            if (!string.IsNullOrEmpty(casNumber))
            {
                title.Append(" (CAS ").Append(casNumber).Append(')');
            }
            if (spectrum != null && !string.IsNullOrEmpty(spectrum.Title))
            {
                title.Append('\n').Append(spectrum.Title);
            }
            if (!string.IsNullOrEmpty(refLibraryPath))
            {
                title.Append("\nReference library: ").Append(Path.GetFileName(refLibraryPath));
            }
            // The error text is placed in the title, and the spectrum itself is not plotted.
            if (error != null)
            {
                title.Append('\n').Append(error);
            }
            pane.Title = title.ToString();
            pane.XAxisTitle = "Mass-to-Charge (m/z)";
            pane.YAxisTitle = "Counts";
            if (error == null)
            {
                double[] x, y;
                PlotTraces.GetPoints(spectrum, out x, out y);
                pane.AddSeries(SeriesType.Sticks, x, y, TraceColor);
                // The stick nearest selectedMZ within 0.5 m/z wins, and ties keep the earlier
                // stick. For example, with selectedMZ 112.0 and sticks at 111.6, 112.1 and 112.4,
                // 111.6 is taken first (0.4 away), then replaced by 112.1 (0.1), and 112.4 (0.4)
                // does not replace it. A selectedMZ of 0 turns selection off.
                int selected = -1;
                for (int i = 0; i < x.Length; i++)
                {
                    if (selectedMZ != 0 && Math.Abs(x[i] - selectedMZ) <= 0.5 &&
                        (selected < 0 || Math.Abs(x[i] - selectedMZ) < Math.Abs(x[selected] - selectedMZ)))
                    {
                        selected = i;
                    }
                }
                if (selected >= 0)
                {
                    // The selected stick is added again as its own red, wider series on top of the
                    // blue sticks, with its m/z as a text label at its tip.
                    pane.AddSeries(SeriesType.Sticks, new double[] { x[selected] }, new double[] { y[selected] }, SelectedColor).LineWidth = 2;
                    pane.Annotations.Add(PlotAnnotation.CreateText(x[selected], y[selected], FormatMass(x[selected]), SelectedColor));
                }
            }
            // mzMin and mzMax both 0 (or any mzMax not above mzMin) leave the m/z range null when
            // rangeX is not given.
            pane.XRange = rangeX.HasValue ? rangeX : mzMax > mzMin ? new PlotRange(mzMin, mzMax) : (PlotRange?)null;
            DrawPageTo(g, rect, 0, 0, true);
        }

        /// <summary>
        /// Draws the quantifier trace and the qualifier traces over each other, each in its colour
        /// with its m/z (and a qualifier's response ratio) in the title, a line at the primary
        /// peak, and with fitToPeak the axes fitted to that peak: x as for a chromatogram, y the
        /// traces' heights at its apex.
        /// </summary>
        public void DrawQualifiersTo(QualifierChromatogram quantifier, List<QualifierChromatogram> qualifiers, Graphics g, Rectangle rect,
            bool fitToPeak, PlotRange? rangeX, PlotRange? rangeY)
        {
            Pane pane = PlotTraces.StartPane(this);
            SetTimeAxes(pane);
            // The quantifier is always index 0, which gives it TraceColor and the "Quantifier"
            // part of the title; the qualifiers follow in list order.
            List<QualifierChromatogram> traces = new List<QualifierChromatogram>();
            traces.Add(quantifier);
            traces.AddRange(qualifiers);
            StringBuilder title = new StringBuilder();
            double top = 0;
            for (int i = 0; i < traces.Count; i++)
            {
                QualifierChromatogram trace = traces[i];
                Color color = i == 0 ? TraceColor : QualifierColors[(i - 1) % QualifierColors.Length];
                PlotTraces.Add(pane, SeriesType.Line, trace.Data, color);
                // Separators put three traces on each title line: none before trace 0, spaces
                // before traces 1 and 2, a line break before 3, spaces before 4 and 5, a line
                // break before 6, and so on.
                title.Append(i == 0 ? string.Empty : i % 3 == 0 ? "\n" : "   ");
                title.Append(trace.IsQualifier ? "Qualifier" : "Quantifier");
                if (trace.MZ.HasValue)
                {
                    title.Append(" m/z ").Append(FormatMass(trace.MZ.Value));
                }
                if (trace.ResponseRatio.HasValue)
                {
                    title.Append(" (").Append(trace.ResponseRatio.Value.ToString("0.0", CultureInfo.CurrentCulture)).Append("%)");
                }
                // The height fit reads each trace at the quantifier's peak retention time, not at
                // each trace's own maximum. Traces without data are skipped, and without a
                // retention time top stays 0 and the y axis is not fitted.
                if (trace.Data != null && quantifier.PeakRetentionTime.HasValue)
                {
                    top = Math.Max(top, FXDataSeries.GetYFromX(trace.Data, quantifier.PeakRetentionTime.Value));
                }
            }
            pane.Title = title.ToString();
            if (quantifier.PeakRetentionTime.HasValue)
            {
                PlotAnnotation line = PlotAnnotation.CreateVerticalLine(quantifier.PeakRetentionTime.Value, Color.Gray);
                line.DashStyle = DashStyle.Dash;
                pane.Annotations.Add(line);
            }
            // A missing PeakStart or PeakEnd counts as 0. With both missing, AroundPeak(0, 0)
            // returns null and x is left unfitted.
            pane.XRange = rangeX.HasValue ? rangeX : fitToPeak ? AroundPeak(quantifier.PeakStart ?? 0, quantifier.PeakEnd ?? 0) : null;
            pane.YRange = rangeY.HasValue ? rangeY : fitToPeak && top > 0 ? new PlotRange(0, top * LabelRoom) : (PlotRange?)null;
            DrawPageTo(g, rect, 0, 0, true);
        }

        /// <summary>The span first..last with as much room on each side; null when it is empty.</summary>
        private static PlotRange? AroundPeak(double first, double last)
        {
            // The span is widened by its own width on each side. For example, 2.0..2.4 (width 0.4)
            // gives 1.6..2.8. When first is not below last, including the unset MaxValue/MinValue
            // pair, the result is null.
            return first < last ? new PlotRange(first - (last - first), last + (last - first)) : (PlotRange?)null;
        }

        /// <summary>A shaded area between the trace and the baseline, the baseline, and a label at the apex.</summary>
        private void AddPeak(Pane pane, IFXData chromatogram, CachedPeak peak)
        {
            // The shaded area and baseline need both bounds and a trace. The text label below is
            // added for every peak.
            if (peak.Base1Start.HasValue && peak.Base2End.HasValue && chromatogram != null)
            {
                double start = peak.Base1Start.Value, end = peak.Base2End.Value;
                // Stored baseline heights are used when present; otherwise the baseline starts and
                // ends on the trace.
                double startY = peak.BaselineStart ?? FXDataSeries.GetYFromX(chromatogram, start);
                double endY = peak.BaselineEnd ?? FXDataSeries.GetYFromX(chromatogram, end);
                double[] x, y;
                PlotTraces.GetPoints(chromatogram, out x, out y);
                // The polygon runs along the trace from start to end, taking only points strictly
                // inside the bounds, then drops to the baseline at end and returns to the baseline
                // at start. This closes the region between the trace and the baseline.
                List<double> areaX = new List<double> { start };
                List<double> areaY = new List<double> { FXDataSeries.GetYFromX(chromatogram, start) };
                for (int i = 0; i < x.Length; i++)
                {
                    if (x[i] > start && x[i] < end)
                    {
                        areaX.Add(x[i]);
                        areaY.Add(y[i]);
                    }
                }
                areaX.AddRange(new double[] { end, end, start });
                areaY.AddRange(new double[] { FXDataSeries.GetYFromX(chromatogram, end), endY, startY });
                pane.Annotations.Add(PlotAnnotation.CreateShadedRegion(areaX.ToArray(), areaY.ToArray(), PeakColor));
                pane.Annotations.Add(PlotAnnotation.CreateSegment(start, startY, end, endY, BaselineColor));
            }
            StringBuilder label = new StringBuilder("RT ");
            label.Append(PlotTraces.Format(m_dataNavigator, peak.RetentionTime, NumericColumnCategory.Time));
            // A final concentration takes precedence over the calculated one; with neither, the
            // label has no concentration line.
            double? concentration = peak.FinalConcentration ?? peak.CalculatedConcentration;
            if (concentration.HasValue)
            {
                label.Append("\nConc. ").Append(concentration.Value.ToString("0.###", CultureInfo.CurrentCulture));
                label.Append(' ').Append(peak.ConcentrationUnits);
            }
            if (peak.ResponseRatio.HasValue)
            {
                label.Append("\nRatio ").Append(peak.ResponseRatio.Value.ToString("0.0", CultureInfo.CurrentCulture)).Append('%');
            }
            // The label is anchored at the apex (retention time, height). TrimEnd removes the
            // trailing space left when ConcentrationUnits is empty.
            pane.Annotations.Add(PlotAnnotation.CreateText(peak.RetentionTime, peak.Height, label.ToString().TrimEnd(), Color.Black));
        }

        /// <summary>
        /// Height of the compound's primary peak in the calibration samples of its lowest or
        /// highest enabled level (the tallest replicate); 0 when there is none.
        /// </summary>
        private static double GetLevelPeakHeight(QuantitationDataSet.TargetCompoundRow compoundRow, bool lowest)
        {
            // The calibration and sample rows are read from the same data set that holds the
            // compound row.
            QuantitationDataSet dataSet = (QuantitationDataSet)compoundRow.Table.DataSet;
            QuantitationDataSet.CalibrationRow level = null;
            foreach (QuantitationDataSet.CalibrationRow row in dataSet.GetCalibrationRows(compoundRow))
            {
                // Levels without a concentration or name are skipped, as are disabled levels; a
                // null LevelEnable counts as enabled.
                if (row.IsLevelConcentrationNull() || row.IsLevelNameNull() || (!row.IsNull("LevelEnable") && !row.LevelEnable))
                {
                    continue;
                }
                // The strict comparison keeps the first level met when two levels share a
                // concentration.
                if (level == null || (lowest ? row.LevelConcentration < level.LevelConcentration : row.LevelConcentration > level.LevelConcentration))
                {
                    level = row;
                }
            }
            double height = 0;
            // Only calibration samples of the chosen level's name count. For each one, the
            // compound with the same CompoundID is looked up and its primary peak height is read,
            // and the tallest replicate wins. With no level found, every sample is skipped and the
            // result is 0.
            foreach (QuantitationDataSet.BatchRow sample in dataSet.Batch)
            {
                if (level == null || sample.IsLevelNameNull() || sample.LevelName != level.LevelName ||
                    sample.IsSampleTypeNull() || sample.SampleType != SampleType.Calibration.ToString())
                {
                    continue;
                }
                QuantitationDataSet.TargetCompoundRow levelCompound = dataSet.TargetCompound.FindByBatchIDSampleIDCompoundID(
                    sample.BatchID, sample.SampleID, compoundRow.CompoundID);
                QuantitationDataSet.PeakRow peak = levelCompound == null ? null : dataSet.FindPrimaryPeak(levelCompound);
                if (peak != null && !peak.IsHeightNull())
                {
                    height = Math.Max(height, peak.Height);
                }
            }
            return height;
        }

        /// <summary>"Name  m/z 112.00" (or "Name  qualifier") and the sample's name and data file.</summary>
        private string CompoundTitle(QuantitationDataSet.TargetCompoundRow compoundRow, bool qualifier)
        {
            if (compoundRow == null)
            {
                return string.Empty;
            }
            StringBuilder title = new StringBuilder(compoundRow.IsCompoundNameNull() ? string.Empty : compoundRow.CompoundName);
            if (qualifier)
            {
                title.Append("  qualifier");
            }
            else if (!compoundRow.IsMZNull())
            {
                title.Append("  m/z ").Append(FormatMass(compoundRow.MZ));
            }
            // The second title line names the sample and, in parentheses, its data file when that
            // is known.
            QuantitationDataSet.BatchRow sample = compoundRow.BatchRowParent;
            if (sample != null)
            {
                title.Append('\n').Append(sample.IsSampleNameNull() ? string.Empty : sample.SampleName);
                if (!sample.IsDataFileNameNull())
                {
                    title.Append(" (").Append(sample.DataFileName).Append(')');
                }
            }
            return title.ToString();
        }

        private static void SetTimeAxes(Pane pane)
        {
            pane.XAxisTitle = "Acquisition Time (min)";
            pane.YAxisTitle = "Counts";
        }

        /// <summary>
        /// All m/z text in titles and labels goes through this one formatter, so it shares a single
        /// mass format.
        /// </summary>
        private string FormatMass(double mz)
        {
            return PlotTraces.Format(m_dataNavigator, mz, NumericColumnCategory.Mass);
        }
    }
}
