using System;
using System.Collections.Generic;
using System.Data;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Analysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// The quantitation core. It works on the working copy of one compound (its TargetCompound
    /// row copied under BatchID and SampleID -1, with qualifier and calibration rows): between
    /// StartSet and EndSet it is handed the peak lists of the quantifier ion, then of each
    /// qualifier ion, then of the area correction ion; CpdAnalyze chooses the primary peak,
    /// matches the qualifier peaks, writes the copy's Peak and PeakQualifier rows and, when asked,
    /// fits the calibration curve and writes the concentrations.
    /// </summary>
    public class QuantEngine
    {
        /// <summary>BatchID and SampleID of the working copies.</summary>
        private const short WorkingCopyId = -1;

        /// <summary>
        /// Half width (minutes) of the retention time window a compound's peaks are taken from:
        /// the chromatograms span the whole run and the method has no window of its own.
        /// </summary>
        private const double RetentionTimeWindow = 0.5;

        private readonly CurveFitSettings curveFitSettings = new CurveFitSettings();
        private readonly List<PeakSet> peakSets = new List<PeakSet>();
        private double correlationWindow = 5000 / 60000.0;
        private short currentIstdId = -1;
        private CurveFitStatus curveFitStatus = CurveFitStatus.Unknown;
        private string formula;
        private double rho;

        /// <summary>The engine works on the data set CpdAnalyze is given, the batch's.</summary>
        public QuantEngine(BatchDataSet dataSet)
        {
        }

        /// <summary>The ISTD analyzed last; its peaks stay on the working copy for its dependents.</summary>
        public short CurrentIstdID
        {
            get { return currentIstdId; }
        }

        /// <summary>The curve fit settings per compound, which override the copy's columns.</summary>
        public CurveFitSettings qdbms
        {
            get { return curveFitSettings; }
        }

        /// <summary>Status of the last curve fit; Ok when it was solved.</summary>
        public CurveFitStatus GetCurveFitStatus
        {
            get { return curveFitStatus; }
        }

        public string Formula
        {
            get { return formula; }
        }

        /// <summary>Correlation coefficient of the last fit, the square root of its R².</summary>
        public double Rho
        {
            get { return rho; }
        }

        /// <summary>Starts a new set of peak lists; the flag has no effect.</summary>
        public void StartSet(bool append)
        {
            peakSets.Clear();
        }

        /// <summary>Ends the set; qualifier peaks match a compound peak within the correlation window (ms).</summary>
        public void EndSet(bool append, uint correlationWindowMilliseconds)
        {
            correlationWindow = correlationWindowMilliseconds / 60000.0;
        }

        public void AddPeaks(IPeakList peakList, double mz)
        {
            peakSets.Add(new PeakSet(peakList, mz, -1));
        }

        public void AddPeaks(IPeakList peakList, double selectedMz, double mz)
        {
            peakSets.Add(new PeakSet(peakList, mz, -1));
        }

        /// <summary>Adds a peak list whose peak at userSelectedPeak (list order) is the user's choice.</summary>
        public void AddPeaks(IPeakList peakList, double mz, ushort userSelectedPeak)
        {
            peakSets.Add(new PeakSet(peakList, mz, userSelectedPeak));
        }

        public void AddPeaks(IPeakList peakList, double selectedMz, double mz, ushort userSelectedPeak)
        {
            peakSets.Add(new PeakSet(peakList, mz, userSelectedPeak));
        }

        /// <summary>
        /// Analyzes the working copy of the compound: of the quantifier's peaks within the
        /// retention time window, the primary peak (the user's, else the one the compound's
        /// criterion picks) gets PeakID 0 and the others follow; with computeConcentration
        /// (non-ISTD compounds) the curve is fitted on the copy's calibration rows and every peak
        /// gets its concentration. The results table is left as it is: the results are the copy's
        /// rows.
        /// </summary>
        public void CpdAnalyze(QuantitationDataSet ds, DataTable results, short compoundId, bool isotopeRatio, bool computeConcentration)
        {
            QuantitationDataSet.TargetCompoundRow cpd = ds.TargetCompound.FindByBatchIDSampleIDCompoundID(WorkingCopyId, WorkingCopyId, compoundId);
            if (cpd == null || peakSets.Count == 0)
            {
                throw new ApplicationException("No working copy or peaks for compound " + compoundId);
            }
            curveFitStatus = CurveFitStatus.Unknown;
            formula = null;
            rho = 0.0;
            bool isIstd = !cpd.IsISTDFlagNull() && cpd.ISTDFlag;

            List<IChromPeak> allPeaks = ToList(peakSets[0].Peaks);
            int userSelectedPeak = peakSets[0].UserSelectedPeak;
            IChromPeak primary = userSelectedPeak >= 0 && userSelectedPeak < allPeaks.Count ? allPeaks[userSelectedPeak] : null;
            List<IChromPeak> peaks = allPeaks.FindAll(p => p == primary || cpd.IsRetentionTimeNull()
                || Math.Abs(p.CenterX - cpd.RetentionTime) <= RetentionTimeWindow);
            if (primary == null)
            {
                primary = SelectPrimaryPeak(cpd, peaks);
            }
            if (primary != null)
            {
                QuantitationDataSet.TargetQualifierRow[] qualifiers = cpd.GetTargetQualifierRows();
                PeakSet[] qualifierSets = new PeakSet[qualifiers.Length];
                PeakSet areaCorrectionSet = null;
                MatchPeakSets(cpd, qualifiers, qualifierSets, ref areaCorrectionSet);

                short peakId = 0;
                WritePeak(ds, cpd, primary, peakId++, qualifiers, qualifierSets, areaCorrectionSet);
                foreach (IChromPeak peak in peaks)
                {
                    if (peak != primary)
                    {
                        WritePeak(ds, cpd, peak, peakId++, qualifiers, qualifierSets, areaCorrectionSet);
                    }
                }
            }
            if (isIstd)
            {
                currentIstdId = compoundId;
            }
            else if (computeConcentration)
            {
                ComputeConcentrations(ds, cpd, isotopeRatio);
            }
        }

        /// <summary>
        /// The peak the compound's PeakSelectionCriterion picks: the greatest area or height, or
        /// the apex closest to the retention time; without a criterion the greatest response
        /// (height or area as the compound quantitates).
        /// </summary>
        private static IChromPeak SelectPrimaryPeak(QuantitationDataSet.TargetCompoundRow cpd, List<IChromPeak> peaks)
        {
            bool byHeight = !cpd.IsQuantitateByHeightNull() && cpd.QuantitateByHeight;
            PeakSelectionCriterion criterion = byHeight ? PeakSelectionCriterion.GreatestHeight : PeakSelectionCriterion.GreatestArea;
            if (!cpd.IsPeakSelectionCriterionNull())
            {
                criterion = (PeakSelectionCriterion)Enum.Parse(typeof(PeakSelectionCriterion), cpd.PeakSelectionCriterion);
            }
            IChromPeak best = null;
            double bestScore = double.MinValue;
            foreach (IChromPeak peak in peaks)
            {
                double score = criterion == PeakSelectionCriterion.GreatestArea ? peak.Area
                    : criterion == PeakSelectionCriterion.GreatestHeight ? peak.Height
                    : -Math.Abs(peak.CenterX - cpd.RetentionTime);
                if (score > bestScore)
                {
                    best = peak;
                    bestScore = score;
                }
            }
            return best;
        }

        /// <summary>
        /// After the quantifier's list come the qualifiers' lists in the order of the copy's
        /// qualifier rows, each recognised by its m/z; a list at the area correction m/z is the
        /// area correction ion's.
        /// </summary>
        private void MatchPeakSets(QuantitationDataSet.TargetCompoundRow cpd, QuantitationDataSet.TargetQualifierRow[] qualifiers,
            PeakSet[] qualifierSets, ref PeakSet areaCorrectionSet)
        {
            bool areaCorrection = !cpd.IsAreaCorrectionMZNull() && !cpd.IsAreaCorrectionFactorNull() && cpd.AreaCorrectionFactor != 0.0;
            for (int i = 1; i < peakSets.Count; i++)
            {
                PeakSet set = peakSets[i];
                int q = 0;
                while (q < qualifiers.Length && (qualifierSets[q] != null || qualifiers[q].IsMZNull() || qualifiers[q].MZ != set.MZ))
                {
                    q++;
                }
                if (q < qualifiers.Length)
                {
                    qualifierSets[q] = set;
                }
                else if (areaCorrection && set.MZ == cpd.AreaCorrectionMZ)
                {
                    areaCorrectionSet = set;
                }
            }
        }

        /// <summary>
        /// Writes one peak of the copy with, for each qualifier, the qualifier peak nearest to it
        /// within the correlation window (for the primary peak, the user's qualifier peak if one
        /// was chosen) and its response as a percentage of the quantifier's.
        /// </summary>
        private void WritePeak(QuantitationDataSet ds, QuantitationDataSet.TargetCompoundRow cpd, IChromPeak peak, short peakId,
            QuantitationDataSet.TargetQualifierRow[] qualifiers, PeakSet[] qualifierSets, PeakSet areaCorrectionSet)
        {
            bool byHeight = !cpd.IsQuantitateByHeightNull() && cpd.QuantitateByHeight;
            QuantitationDataSet.PeakRow row = ds.Peak.NewPeakRow();
            row.BatchID = cpd.BatchID;
            row.SampleID = cpd.SampleID;
            row.CompoundID = cpd.CompoundID;
            row.PeakID = peakId;
            row.RetentionTime = peak.CenterX;
            row.Area = peak.Area;
            row.Height = peak.Height;
            row.IntegrationStartTime = peak.StartX;
            row.IntegrationEndTime = peak.EndX;
            row.BaselineStart = peak.StartY;
            row.BaselineEnd = peak.EndY;
            if (!double.IsNaN(peak.SignalToNoise))
            {
                row.SignalToNoiseRatio = peak.SignalToNoise;
            }
            IChromPeak correctionPeak = areaCorrectionSet == null ? null : FindNearest(areaCorrectionSet.Peaks, peak.CenterX);
            row.AreaCorrectionResponse = correctionPeak == null ? 0.0 : cpd.AreaCorrectionFactor * correctionPeak.Area;
            row.TargetResponse = byHeight ? peak.Height : row.Area - row.AreaCorrectionResponse;
            ds.Peak.AddPeakRow(row);

            double quantResponse = byHeight ? peak.Height : row.Area;
            for (int i = 0; i < qualifiers.Length; i++)
            {
                PeakSet set = qualifierSets[i];
                if (set == null)
                {
                    continue;
                }
                List<IChromPeak> qualifierPeaks = ToList(set.Peaks);
                IChromPeak qualifierPeak = peakId == 0 && set.UserSelectedPeak >= 0 && set.UserSelectedPeak < qualifierPeaks.Count
                    ? qualifierPeaks[set.UserSelectedPeak] : FindNearest(set.Peaks, peak.CenterX);
                if (qualifierPeak == null)
                {
                    continue;
                }
                QuantitationDataSet.PeakQualifierRow pq = ds.PeakQualifier.NewPeakQualifierRow();
                pq.BatchID = cpd.BatchID;
                pq.SampleID = cpd.SampleID;
                pq.CompoundID = cpd.CompoundID;
                pq.QualifierID = qualifiers[i].QualifierID;
                pq.PeakID = peakId;
                pq.Area = qualifierPeak.Area;
                pq.Height = qualifierPeak.Height;
                pq.IntegrationStartTime = qualifierPeak.StartX;
                pq.IntegrationEndTime = qualifierPeak.EndX;
                pq.RetentionTime = qualifierPeak.CenterX;
                pq.BaselineStart = qualifierPeak.StartY;
                pq.BaselineEnd = qualifierPeak.EndY;
                if (!double.IsNaN(qualifierPeak.SignalToNoise))
                {
                    pq.SignalToNoiseRatio = qualifierPeak.SignalToNoise;
                }
                if (quantResponse > 0.0)
                {
                    pq.QualifierResponseRatio = 100.0 * (byHeight ? qualifierPeak.Height : pq.Area) / quantResponse;
                }
                ds.PeakQualifier.AddPeakQualifierRow(pq);
            }
        }

        /// <summary>
        /// Fits the curve on the copy's calibration rows and converts each peak's response (over
        /// the ISTD's primary response, with an ISTD) to a concentration. A response above the
        /// curve gets double.MaxValue, which the caller reports as Infinity.
        /// </summary>
        private void ComputeConcentrations(QuantitationDataSet ds, QuantitationDataSet.TargetCompoundRow cpd, bool isotopeRatio)
        {
            bool hasIstd = !cpd.IsISTDCompoundIDNull() && !cpd.IsISTDFlagNull() && !cpd.ISTDFlag;
            CalibrationCurveFit fit = new CalibrationCurveFit(cpd, hasIstd);
            curveFitSettings.ApplyTo(cpd.CompoundID, fit);
            fit.DoFit();
            curveFitStatus = fit.Status;
            formula = fit.FitEquation;
            rho = Math.Sqrt(Math.Max(0.0, fit.R2));
            if (!fit.IsSolved)
            {
                return;
            }
            double istdResponse = 1.0;
            if (hasIstd)
            {
                QuantitationDataSet.TargetCompoundRow istd = ds.TargetCompound.FindByBatchIDSampleIDCompoundID(cpd.BatchID, cpd.SampleID, cpd.ISTDCompoundID);
                QuantitationDataSet.PeakRow istdPeak = istd == null ? null : ds.FindPrimaryPeak(istd)
                    ?? ds.Peak.FindByBatchIDSampleIDCompoundIDPeakID(istd.BatchID, istd.SampleID, istd.CompoundID, 0);
                istdResponse = istdPeak == null ? 0.0 : Response(istd, istdPeak);
                if (istdResponse == 0.0)
                {
                    return;
                }
            }
            foreach (QuantitationDataSet.PeakRow peak in cpd.GetPeakRowsByFK_TargetCompound_Peak())
            {
                double y = Response(cpd, peak) / istdResponse;
                if (hasIstd && isotopeRatio)
                {
                    y = CalibrationCurveFit.ApplyIsotopicDilution(y, cpd);
                }
                double x = fit.GetCurveFitXValue(y);
                if (hasIstd && x != double.MaxValue)
                {
                    peak.ISTDConcentrationRatio = x;
                    x *= cpd.ISTDConcentration;
                }
                peak.CalculatedConcentration = x;
            }
        }

        private static double Response(QuantitationDataSet.TargetCompoundRow cpd, QuantitationDataSet.PeakRow peak)
        {
            return !cpd.IsQuantitateByHeightNull() && cpd.QuantitateByHeight ? peak.Height : peak.TargetResponse;
        }

        /// <summary>The peak whose apex is nearest the given time, within the correlation window.</summary>
        private IChromPeak FindNearest(IPeakList peakList, double centerX)
        {
            IChromPeak nearest = null;
            foreach (IChromPeak peak in ToList(peakList))
            {
                double distance = Math.Abs(peak.CenterX - centerX);
                if (distance <= correlationWindow && (nearest == null || distance < Math.Abs(nearest.CenterX - centerX)))
                {
                    nearest = peak;
                }
            }
            return nearest;
        }

        private static List<IChromPeak> ToList(IPeakList peakList)
        {
            List<IChromPeak> list = new List<IChromPeak>();
            if (peakList != null)
            {
                foreach (IChromPeak peak in peakList)
                {
                    list.Add(peak);
                }
            }
            return list;
        }

        /// <summary>One ion's peak list as handed to AddPeaks.</summary>
        private class PeakSet
        {
            public PeakSet(IPeakList peaks, double mz, int userSelectedPeak)
            {
                Peaks = peaks;
                MZ = mz;
                UserSelectedPeak = userSelectedPeak;
            }

            public IPeakList Peaks { get; private set; }

            public double MZ { get; private set; }

            public int UserSelectedPeak { get; private set; }
        }

        /// <summary>Curve fit type, origin and weighting set per compound.</summary>
        public class CurveFitSettings
        {
            private readonly Dictionary<short, CurveFitType> types = new Dictionary<short, CurveFitType>();
            private readonly Dictionary<short, CurveFitOrigin> origins = new Dictionary<short, CurveFitOrigin>();
            private readonly Dictionary<short, CurveFitWeighting> weights = new Dictionary<short, CurveFitWeighting>();

            /// <summary>Sets the compound's fit type; the flag (this compound only) is always the case here.</summary>
            public void SetCurveFitType(short compoundId, CurveFitType type, bool compoundOnly)
            {
                types[compoundId] = type;
            }

            public void SetCurveOriginType(short compoundId, CurveFitOrigin origin, bool compoundOnly)
            {
                origins[compoundId] = origin;
            }

            public void SetCurveWeightType(short compoundId, CurveFitWeighting weighting, bool compoundOnly)
            {
                weights[compoundId] = weighting;
            }

            internal void ApplyTo(short compoundId, CalibrationCurveFit fit)
            {
                CurveFitType type;
                CurveFitOrigin origin;
                CurveFitWeighting weighting;
                if (types.TryGetValue(compoundId, out type))
                {
                    fit.FitType = type;
                }
                if (origins.TryGetValue(compoundId, out origin))
                {
                    fit.Origin = origin;
                }
                if (weights.TryGetValue(compoundId, out weighting))
                {
                    fit.Weighting = weighting;
                }
            }
        }
    }
}
