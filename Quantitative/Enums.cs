using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Helpers over the enumerations whose names the batch table holds: sample type groups and
    /// the parsing of scan and noise types.
    /// </summary>
    public static class Enums
    {
        /// <summary>Calibration and QC samples, which are matrix matched and can calibrate themselves.</summary>
        public static bool IsCalibrationOrQCSample(SampleType sampleType)
        {
            return sampleType == SampleType.Calibration || sampleType == SampleType.QC;
        }

        /// <summary>The sample types the batch treats as calibration samples: calibration, QC and QC check (CC).</summary>
        public static bool IsCalibrationOrQCOrCCSample(SampleType sampleType)
        {
            return IsCalibrationOrQCSample(sampleType) || sampleType == SampleType.QCCheck || sampleType == SampleType.CC;
        }

        /// <summary>As above for a sample type name; an unknown name is no calibration sample.</summary>
        public static bool IsCalibrationOrQCOrCCSample(string sampleType)
        {
            SampleType type;
            return Enum.TryParse(sampleType, out type) && IsCalibrationOrQCOrCCSample(type);
        }

        /// <summary>Blank, double blank and blank matrix samples, which are expected to hold no analyte.</summary>
        public static bool IsBlankSample(string sampleType)
        {
            SampleType type;
            return Enum.TryParse(sampleType, out type)
                && (type == SampleType.Blank || type == SampleType.DoubleBlank || type == SampleType.BlankMatrix);
        }

        /// <summary>
        /// The scan type flags named in a list such as "MRM, Quant_Spectral_Uncalibrated_No_ISTD";
        /// None for an empty value. Unknown names are left out.
        /// </summary>
        public static ScanType ParseScanType(string scanType)
        {
            ScanType result = ScanType.None;
            if (!string.IsNullOrEmpty(scanType))
            {
                foreach (string name in scanType.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    ScanType flag;
                    if (Enum.TryParse(name, true, out flag))
                    {
                        result |= flag;
                    }
                }
            }
            return result;
        }

        /// <summary>The noise type of that name (any case); PeakToPeak for an empty value.</summary>
        public static NoiseType ParseNoiseType(string noiseType)
        {
            return string.IsNullOrEmpty(noiseType) ? NoiseType.PeakToPeak : (NoiseType)Enum.Parse(typeof(NoiseType), noiseType, true);
        }

        /// <summary>The MS scan mode of the acquisition flags (the quantitation flags do not count).</summary>
        public static MSScanType ToMSScanType(ScanType scanType)
        {
            if ((scanType & (ScanType.MRM | ScanType.SMRM)) != 0)
            {
                return MSScanType.MultipleReaction;
            }
            if ((scanType & ScanType.SIM) != 0)
            {
                return MSScanType.SelectedIon;
            }
            if ((scanType & (ScanType.Scan | ScanType.DIA)) != 0)
            {
                return MSScanType.Scan;
            }
            return MSScanType.Unspecified;
        }
    }
}
