using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration;
using Agilent.MassSpectrometry.GUI.Plot;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.ChromSpecData
{
    /// <summary>
    /// The calibration curve of a compound: its enabled calibration levels as points, the curve
    /// fitted to them, and the response of the sample being shown, placed on the curve. With an
    /// ISTD both axes are ratios to the ISTD's level.
    /// </summary>
    public class CalCurvePlot : PlotControl
    {
        private const int CurvePoints = 100;

        public DataNavigator DataNavigator { get; set; }

        /// <summary>
        /// Draws the curve of referenceRow (the compound in the sample that calibrates it) and
        /// the compound's response in sampleRow into rect of g.
        /// </summary>
        public void DrawTo(QuantitationDataSet.TargetCompoundRow referenceRow, QuantitationDataSet.BatchRow sampleRow, Graphics g, Rectangle rect)
        {
            Pane pane = PlotTraces.StartPane(this);
            if (referenceRow == null)
            {
                pane.Title = "No calibration";
                DrawPageTo(g, rect, 0, 0, true);
                return;
            }
            QuantitationDataSet dataSet = (QuantitationDataSet)referenceRow.Table.DataSet;
            QuantitationDataSet.TargetCompoundRow istdRow = GetIstdRow(dataSet, referenceRow);
            List<double> xs = new List<double>(), ys = new List<double>();
            foreach (QuantitationDataSet.CalibrationRow level in referenceRow.GetCalibrationRows())
            {
                double x, y;
                if (GetLevelPoint(level, istdRow, out x, out y))
                {
                    xs.Add(x);
                    ys.Add(y);
                }
            }

            StringBuilder title = new StringBuilder(referenceRow.IsCompoundNameNull() ? string.Empty : referenceRow.CompoundName);
            string units = referenceRow.IsConcentrationUnitsNull() ? string.Empty : " (" + referenceRow.ConcentrationUnits + ")";
            pane.XAxisTitle = istdRow == null ? "Concentration" + units : "Relative Concentration";
            pane.YAxisTitle = istdRow == null ? "Response" : "Relative Response";
            CalibrationCurveFit fit = new CalibrationCurveFit(referenceRow, istdRow != null);
            fit.DoFit();
            if (fit.IsSolved)
            {
                AddCurve(pane, fit, ys);
                if (CalCurveConfiguration.ShowEquation)
                {
                    title.Append('\n').Append(fit.FitEquation);
                    title.Append("\nR^2 = ").Append(fit.R2.ToString("0.0000", CultureInfo.CurrentCulture));
                }
                AddSample(pane, dataSet, referenceRow, istdRow != null, sampleRow, fit);
            }
            else
            {
                title.Append("\nNo curve: ").Append(fit.Status);
            }
            pane.AddSeries(SeriesType.Points, xs.ToArray(), ys.ToArray(), Color.Blue);
            pane.Title = title.ToString();
            DrawPageTo(g, rect, 0, 0, true);
        }

        /// <summary>The compound's ISTD in the same sample, or null for an ISTD or a compound without one.</summary>
        private static QuantitationDataSet.TargetCompoundRow GetIstdRow(QuantitationDataSet dataSet, QuantitationDataSet.TargetCompoundRow row)
        {
            if (row.IsISTDCompoundIDNull() || (!row.IsISTDFlagNull() && row.ISTDFlag))
            {
                return null;
            }
            return dataSet.TargetCompound.FindByBatchIDSampleIDCompoundID(row.BatchID, row.SampleID, row.ISTDCompoundID);
        }

        /// <summary>
        /// An enabled calibration or standard addition level with a concentration and response as
        /// a point; with an ISTD, as ratios to the ISTD's level of the same LevelID.
        /// </summary>
        private static bool GetLevelPoint(QuantitationDataSet.CalibrationRow level, QuantitationDataSet.TargetCompoundRow istdRow, out double x, out double y)
        {
            x = y = 0;
            string type = level.IsCalibrationTypeNull() ? null : level.CalibrationType;
            if ((!level.IsNull("LevelEnable") && !level.LevelEnable) || level.IsLevelConcentrationNull() || level.IsLevelResponseNull() ||
                (type != CalibrationType.Calibration.ToString() && type != CalibrationType.StandardAddition.ToString()))
            {
                return false;
            }
            x = level.LevelConcentration;
            y = level.LevelResponse;
            if (istdRow == null)
            {
                return true;
            }
            foreach (QuantitationDataSet.CalibrationRow istdLevel in istdRow.GetCalibrationRows())
            {
                if (istdLevel.LevelID == level.LevelID && !istdLevel.IsLevelConcentrationNull() && !istdLevel.IsLevelResponseNull() &&
                    istdLevel.LevelConcentration != 0 && istdLevel.LevelResponse != 0)
                {
                    x /= istdLevel.LevelConcentration;
                    y /= istdLevel.LevelResponse;
                    return true;
                }
            }
            return false;
        }

        /// <summary>The fitted curve from zero (or the lowest response) to a little above the highest response.</summary>
        private static void AddCurve(Pane pane, CalibrationCurveFit fit, List<double> responses)
        {
            double low = 0, high = 0;
            foreach (double y in responses)
            {
                low = Math.Min(low, y);
                high = Math.Max(high, y);
            }
            high = high > low ? high * 1.1 : low + 1;
            List<double> xs = new List<double>(), ys = new List<double>();
            for (int i = 0; i <= CurvePoints; i++)
            {
                double y = low + (high - low) * i / CurvePoints;
                double x = fit.GetCurveFitXValue(y);
                if (x != double.MaxValue && x >= 0)
                {
                    xs.Add(x);
                    ys.Add(y);
                }
            }
            pane.AddSeries(SeriesType.Line, xs.ToArray(), ys.ToArray(), Color.Black);
        }

        /// <summary>The sample's response of the compound, placed on the curve and marked with a dashed line.</summary>
        private static void AddSample(Pane pane, QuantitationDataSet dataSet, QuantitationDataSet.TargetCompoundRow referenceRow, bool hasIstd,
            QuantitationDataSet.BatchRow sampleRow, CalibrationCurveFit fit)
        {
            QuantitationDataSet.TargetCompoundRow compoundRow = sampleRow == null ? null : dataSet.TargetCompound
                .FindByBatchIDSampleIDCompoundID(sampleRow.BatchID, sampleRow.SampleID, referenceRow.CompoundID);
            QuantitationDataSet.PeakRow peak = compoundRow == null ? null : dataSet.FindPrimaryPeak(compoundRow);
            string column = hasIstd ? "ISTDResponseRatio" : "TargetResponse";
            if (peak == null || peak.IsNull(column))
            {
                return;
            }
            double y = (double)peak[column];
            double x = fit.GetCurveFitXValue(y);
            if (x == double.MaxValue)
            {
                return;
            }
            pane.AddSeries(SeriesType.Points, new double[] { x }, new double[] { y }, Color.Red).MarkerSize = 8;
            PlotAnnotation line = PlotAnnotation.CreateSegment(x, 0, x, y, Color.Red);
            line.DashStyle = DashStyle.Dash;
            pane.Annotations.Add(line);
        }
    }
}
