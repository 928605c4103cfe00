using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis
{
    /// <summary>
    /// The calibration curve of a compound, fitted by weighted least squares to the enabled
    /// calibration (and standard addition) rows of its compound row, with the fit type, origin
    /// and weighting its CurveFit, CurveFitOrigin and CurveFitWeight columns name. With an ISTD
    /// the curve relates concentration ratio to response ratio, each level paired with the ISTD
    /// row of the same LevelID.
    /// </summary>
    public class CalibrationCurveFit
    {
        private readonly QuantitationDataSet.TargetCompoundRow compoundRow;
        private readonly bool hasIstd;
        // y = c[0] + c[1] x + c[2] x^2
        private double[] c = new double[3];
        private bool solved;
        private double r2;
        private string equation;
        private CurveFitStatus status = CurveFitStatus.Unknown;

        public CalibrationCurveFit(QuantitationDataSet.TargetCompoundRow compoundRow, bool hasIstd)
        {
            this.compoundRow = compoundRow;
            this.hasIstd = hasIstd;
            // A missing setting falls back to the plainest curve; MethodValidator reports it.
            FitType = compoundRow.IsNull("CurveFit") ? CurveFitType.Linear
                : (CurveFitType)Enum.Parse(typeof(CurveFitType), compoundRow.CurveFit);
            Origin = compoundRow.IsNull("CurveFitOrigin") ? CurveFitOrigin.Ignore
                : (CurveFitOrigin)Enum.Parse(typeof(CurveFitOrigin), compoundRow.CurveFitOrigin);
            Weighting = compoundRow.IsNull("CurveFitWeight") ? CurveFitWeighting.None
                : (CurveFitWeighting)Enum.Parse(typeof(CurveFitWeighting), compoundRow.CurveFitWeight);
        }

        internal CurveFitType FitType { get; set; }

        internal CurveFitOrigin Origin { get; set; }

        internal CurveFitWeighting Weighting { get; set; }

        public bool IsSolved
        {
            get { return solved; }
        }

        /// <summary>Coefficient of determination of the (weighted) fit.</summary>
        public double R2
        {
            get { return r2; }
        }

        public string FitEquation
        {
            get { return equation; }
        }

        /// <summary>Ok once solved; NotEnoughDataPoints or NoGoodCurveFit otherwise.</summary>
        public CurveFitStatus Status
        {
            get { return status; }
        }

        /// <summary>A standard addition curve has a free intercept to read the sample's own amount from.</summary>
        public bool CanDoStandardAddition
        {
            get { return solved && FitType != CurveFitType.AverageOfResponseFactors && Origin == CurveFitOrigin.Ignore && c[1] != 0.0; }
        }

        public void DoFit()
        {
            solved = false;
            r2 = 0.0;
            equation = null;
            List<double> xs = new List<double>();
            List<double> ys = new List<double>();
            CollectPoints(xs, ys);
            if (Origin == CurveFitOrigin.Include && FitType != CurveFitType.AverageOfResponseFactors)
            {
                xs.Add(0.0);
                ys.Add(0.0);
            }
            double[] w = GetWeights(xs, ys);
            c = new double[3];
            if (FitType == CurveFitType.AverageOfResponseFactors)
            {
                int n = 0;
                for (int i = 0; i < xs.Count; i++)
                {
                    if (xs[i] != 0.0)
                    {
                        c[1] += ys[i] / xs[i];
                        n++;
                    }
                }
                if (n == 0)
                {
                    status = CurveFitStatus.NotEnoughDataPoints;
                    return;
                }
                c[1] /= n;
            }
            else
            {
                int degree = FitType == CurveFitType.Quadratic ? 2 : 1;
                bool fixedIntercept = Origin == CurveFitOrigin.Force || Origin == CurveFitOrigin.BlankResponse;
                if (Origin == CurveFitOrigin.BlankResponse && !compoundRow.IsNull("BlankResponseOffset"))
                {
                    c[0] = compoundRow.BlankResponseOffset;
                }
                int first = fixedIntercept ? 1 : 0;
                int m = degree + 1 - first;
                if (xs.Count < m)
                {
                    status = CurveFitStatus.NotEnoughDataPoints;
                    return;
                }
                // Normal equations over the basis x^first .. x^degree, fitted to y - c[0], on x and
                // y scaled to at most 1 so that the equations stay well conditioned.
                double xScale = MaxAbs(xs), yScale = MaxAbs(ys);
                double[,] a = new double[m, m + 1];
                for (int i = 0; i < xs.Count; i++)
                {
                    double x = xs[i] / xScale;
                    for (int j = 0; j < m; j++)
                    {
                        double pj = Math.Pow(x, first + j);
                        for (int k = 0; k < m; k++)
                        {
                            a[j, k] += w[i] * pj * Math.Pow(x, first + k);
                        }
                        a[j, m] += w[i] * pj * (ys[i] - c[0]) / yScale;
                    }
                }
                double[] beta = Solve(a, m);
                if (beta == null)
                {
                    status = CurveFitStatus.NoGoodCurveFit;
                    return;
                }
                for (int j = 0; j < m; j++)
                {
                    c[first + j] = beta[j] * yScale / Math.Pow(xScale, first + j);
                }
            }
            r2 = ComputeR2(xs, ys, w);
            equation = FormatEquation();
            status = CurveFitStatus.Ok;
            solved = true;
        }

        /// <summary>
        /// The x (concentration, or concentration ratio with an ISTD) whose curve value is the
        /// given response; double.MaxValue when the response lies above what the curve reaches.
        /// </summary>
        public double GetCurveFitXValue(double y)
        {
            if (c[2] == 0.0)
            {
                return c[1] == 0.0 ? double.MaxValue : (y - c[0]) / c[1];
            }
            double disc = c[1] * c[1] - 4.0 * c[2] * (c[0] - y);
            if (disc < 0.0)
            {
                return double.MaxValue;
            }
            // The root on the rising branch; the second form avoids cancellation for small c2.
            double root = Math.Sqrt(disc);
            return c[1] + root != 0.0 ? 2.0 * (y - c[0]) / (c[1] + root) : (root - c[1]) / (2.0 * c[2]);
        }

        /// <summary>The sample's own amount: where the standard addition curve meets response 0, negated.</summary>
        public double GetConcentrationFromStandardAddition()
        {
            return -GetCurveFitXValue(0.0);
        }

        /// <summary>
        /// Corrects a measured response ratio (compound ion / labelled ISTD ion) for the isotope
        /// overlap: Rx is the unlabelled compound's share on the ISTD ion, Ry the labelled ISTD's
        /// share on the compound ion, so the true ratio is (R - Ry) / (1 - R Rx).
        /// </summary>
        public static double ApplyIsotopicDilution(double responseRatio, QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            double rx = compoundRow.RxUnlabeledIsotopicDilution;
            double ry = compoundRow.RyLabeledIsotopicDilution;
            return (responseRatio - ry) / (1.0 - responseRatio * rx);
        }

        private void CollectPoints(List<double> xs, List<double> ys)
        {
            string calType = CalibrationType.Calibration.ToString();
            string stdAddType = CalibrationType.StandardAddition.ToString();
            Dictionary<short, QuantitationDataSet.CalibrationRow> istdRows = new Dictionary<short, QuantitationDataSet.CalibrationRow>();
            if (hasIstd)
            {
                QuantitationDataSet.TargetCompoundRow istdRow = ((QuantitationDataSet)compoundRow.Table.DataSet).TargetCompound
                    .FindByBatchIDSampleIDCompoundID(compoundRow.BatchID, compoundRow.SampleID, compoundRow.ISTDCompoundID);
                if (istdRow != null)
                {
                    foreach (QuantitationDataSet.CalibrationRow row in istdRow.GetCalibrationRows())
                    {
                        istdRows[row.LevelID] = row;
                    }
                }
            }
            bool isotopeCorrection = !compoundRow.IsRxUnlabeledIsotopicDilutionNull() && !compoundRow.IsRyLabeledIsotopicDilutionNull();
            foreach (QuantitationDataSet.CalibrationRow row in compoundRow.GetCalibrationRows())
            {
                if (!row.LevelEnable || row.IsLevelResponseNull() || row.IsLevelConcentrationNull() || row.IsCalibrationTypeNull()
                    || (row.CalibrationType != calType && row.CalibrationType != stdAddType))
                {
                    continue;
                }
                double x = row.LevelConcentration;
                double y = row.LevelResponse;
                if (hasIstd)
                {
                    QuantitationDataSet.CalibrationRow istd;
                    if (!istdRows.TryGetValue(row.LevelID, out istd) || istd.IsLevelResponseNull() || istd.IsLevelConcentrationNull()
                        || istd.LevelResponse == 0.0 || istd.LevelConcentration == 0.0)
                    {
                        continue;
                    }
                    x /= istd.LevelConcentration;
                    y /= istd.LevelResponse;
                    if (isotopeCorrection)
                    {
                        y = ApplyIsotopicDilution(y, compoundRow);
                    }
                }
                xs.Add(x);
                ys.Add(y);
            }
        }

        /// <summary>A point at x (or y) = 0 gets the largest weight of the others, as 1/0 has none.</summary>
        private double[] GetWeights(List<double> xs, List<double> ys)
        {
            double[] w = new double[xs.Count];
            double max = 0.0;
            for (int i = 0; i < w.Length; i++)
            {
                double v = (Weighting == CurveFitWeighting.OneOverX || Weighting == CurveFitWeighting.OneOverX2) ? xs[i] : ys[i];
                bool squared = Weighting == CurveFitWeighting.OneOverX2 || Weighting == CurveFitWeighting.OneOverY2;
                w[i] = Weighting == CurveFitWeighting.None ? 1.0 : (v == 0.0 ? 0.0 : 1.0 / (squared ? v * v : Math.Abs(v)));
                max = Math.Max(max, w[i]);
            }
            for (int i = 0; i < w.Length; i++)
            {
                if (w[i] == 0.0)
                {
                    w[i] = max > 0.0 ? max : 1.0;
                }
            }
            return w;
        }

        private double ComputeR2(List<double> xs, List<double> ys, double[] w)
        {
            double sw = 0.0, swy = 0.0;
            for (int i = 0; i < xs.Count; i++)
            {
                sw += w[i];
                swy += w[i] * ys[i];
            }
            double mean = swy / sw;
            double ssTot = 0.0, ssRes = 0.0;
            for (int i = 0; i < xs.Count; i++)
            {
                double fit = c[0] + c[1] * xs[i] + c[2] * xs[i] * xs[i];
                ssTot += w[i] * (ys[i] - mean) * (ys[i] - mean);
                ssRes += w[i] * (ys[i] - fit) * (ys[i] - fit);
            }
            return ssTot > 0.0 ? 1.0 - ssRes / ssTot : (ssRes == 0.0 ? 1.0 : 0.0);
        }

        /// <summary>
        /// Gauss-Jordan elimination with partial pivoting on an m x (m+1) augmented matrix; null if
        /// singular (a pivot vanishing against the largest diagonal entry, as when all x are equal).
        /// </summary>
        private static double[] Solve(double[,] a, int m)
        {
            double scale = 0.0;
            for (int i = 0; i < m; i++)
            {
                scale = Math.Max(scale, Math.Abs(a[i, i]));
            }
            for (int col = 0; col < m; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < m; r++)
                {
                    if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
                    {
                        pivot = r;
                    }
                }
                if (Math.Abs(a[pivot, col]) <= scale * 1e-12)
                {
                    return null;
                }
                for (int k = 0; k <= m; k++)
                {
                    double t = a[col, k];
                    a[col, k] = a[pivot, k];
                    a[pivot, k] = t;
                }
                for (int r = 0; r < m; r++)
                {
                    if (r != col)
                    {
                        double f = a[r, col] / a[col, col];
                        for (int k = col; k <= m; k++)
                        {
                            a[r, k] -= f * a[col, k];
                        }
                    }
                }
            }
            double[] x = new double[m];
            for (int i = 0; i < m; i++)
            {
                x[i] = a[i, m] / a[i, i];
                if (double.IsNaN(x[i]) || double.IsInfinity(x[i]))
                {
                    return null;
                }
            }
            return x;
        }

        private string FormatEquation()
        {
            StringBuilder sb = new StringBuilder("y = ");
            if (c[2] != 0.0)
            {
                sb.Append(c[2].ToString("G6", CultureInfo.InvariantCulture)).Append(" * x^2");
                AppendTerm(sb, c[1], " * x");
            }
            else
            {
                sb.Append(c[1].ToString("G6", CultureInfo.InvariantCulture)).Append(" * x");
            }
            if (c[0] != 0.0)
            {
                AppendTerm(sb, c[0], string.Empty);
            }
            return sb.ToString();
        }

        private static double MaxAbs(List<double> values)
        {
            double max = 0.0;
            foreach (double v in values)
            {
                max = Math.Max(max, Math.Abs(v));
            }
            return max > 0.0 ? max : 1.0;
        }

        private static void AppendTerm(StringBuilder sb, double value, string suffix)
        {
            sb.Append(value < 0.0 ? " - " : " + ").Append(Math.Abs(value).ToString("G6", CultureInfo.InvariantCulture)).Append(suffix);
        }
    }
}
