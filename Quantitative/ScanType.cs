namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// The scan type of a compound (TargetCompound.ScanType holds the name); the Quant_Spectral values are flags tested with &amp;.
    /// </summary>
    [System.Flags]
    public enum ScanType
    {
        None = 0,
        Scan = 0x1,
        SIM = 0x2,
        MRM = 0x4,
        SMRM = 0x8,
        DIA = 0x10,
        Quant_Spectral_Uncalibrated_No_ISTD = 0x100,
        Quant_Spectral_Calibration_Using_Known_Conc = 0x200,
        Quant_Spectral_Calibration_Using_Known_Mass = 0x400,
        Quant_Spectral_Calibration_Using_QCheck_Standard = 0x800
    }
}
