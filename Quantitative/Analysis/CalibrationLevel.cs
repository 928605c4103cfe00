using System;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis
{
    /// <summary>
    /// Response statistics of one calibration level: count, mean and standard deviation of the
    /// enabled replicates, kept apart for calibration (and standard addition) rows and QC rows.
    /// </summary>
    public class CalibrationLevel
    {
        private readonly List<double> responses = new List<double>();
        private readonly List<double> qcResponses = new List<double>();

        /// <summary>
        /// Collects the level's enabled rows that have a response. For a zero level of a compound
        /// with an ISTD the relative responses (response / ISTD response, one per row, 0 where
        /// there is none) stand for the responses, scaled to the ISTD concentration.
        /// </summary>
        public CalibrationLevel(string levelName, bool hasIstd, double istdConcentration,
            List<QuantitationDataSet.CalibrationRow> calRows, double[] zeroLevelRelResponses)
        {
            string calType = CalibrationType.Calibration.ToString();
            string stdAddType = CalibrationType.StandardAddition.ToString();
            string qcType = CalibrationType.QC.ToString();
            bool useRelative = hasIstd && zeroLevelRelResponses != null && zeroLevelRelResponses.Length == calRows.Count;
            for (int i = 0; i < calRows.Count; i++)
            {
                QuantitationDataSet.CalibrationRow row = calRows[i];
                if (!row.LevelEnable || row.IsLevelResponseNull() || row.IsCalibrationTypeNull())
                {
                    continue;
                }
                double response = useRelative ? zeroLevelRelResponses[i] * istdConcentration : row.LevelResponse;
                if (row.CalibrationType == calType || row.CalibrationType == stdAddType)
                {
                    responses.Add(response);
                }
                else if (row.CalibrationType == qcType)
                {
                    qcResponses.Add(response);
                }
            }
        }

        public int EnabledReplicateCount
        {
            get { return responses.Count; }
        }

        public int EnabledQCReplicateCount
        {
            get { return qcResponses.Count; }
        }

        public double AverageResponse
        {
            get { return Mean(responses); }
        }

        public double ResponseStandardDeviation
        {
            get { return StandardDeviation(responses); }
        }

        public double AverageQCResponse
        {
            get { return Mean(qcResponses); }
        }

        public double ResponseStandardDeviationQC
        {
            get { return StandardDeviation(qcResponses); }
        }

        /// <summary>
        /// Corrects relative responses in place for the isotope overlap of the compound and its
        /// labelled ISTD, when the compound row gives both Rx and Ry.
        /// </summary>
        public static void ApplyIsotopicDilutionCorrection(QuantitationDataSet.TargetCompoundRow compoundRow, double[] relResponses)
        {
            if (relResponses == null || compoundRow.IsRxUnlabeledIsotopicDilutionNull() || compoundRow.IsRyLabeledIsotopicDilutionNull())
            {
                return;
            }
            for (int i = 0; i < relResponses.Length; i++)
            {
                relResponses[i] = CalibrationCurveFit.ApplyIsotopicDilution(relResponses[i], compoundRow);
            }
        }

        private static double Mean(List<double> values)
        {
            if (values.Count == 0)
            {
                return 0.0;
            }
            double sum = 0.0;
            foreach (double v in values)
            {
                sum += v;
            }
            return sum / values.Count;
        }

        /// <summary>Sample standard deviation (n - 1); 0 for fewer than two values.</summary>
        private static double StandardDeviation(List<double> values)
        {
            if (values.Count < 2)
            {
                return 0.0;
            }
            double mean = Mean(values);
            double sum = 0.0;
            foreach (double v in values)
            {
                sum += (v - mean) * (v - mean);
            }
            return Math.Sqrt(sum / (values.Count - 1));
        }
    }
}
