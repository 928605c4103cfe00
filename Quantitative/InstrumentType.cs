namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// The kind of instrument that acquired a batch's samples; it selects number formats,
    /// column captions and the presentation.
    /// </summary>
    public enum InstrumentType
    {
        Unknown,
        GCMS,
        QQQ,
        QTOF,
        TOF,
        TwoD
    }
}
