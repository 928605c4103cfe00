namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// The kind of a sample (Batch.SampleType holds the name).
    /// </summary>
    public enum SampleType
    {
        Unknown,
        Sample,
        Blank,
        DoubleBlank,
        Calibration,
        CalibrationVial,
        QC,
        QCCheck,
        CC,
        Matrix,
        BlankMatrix,
        MatrixSpike,
        StandardAddition,
        Dummy
    }
}
