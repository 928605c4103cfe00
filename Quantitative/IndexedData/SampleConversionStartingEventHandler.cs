namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.IndexedData
{
    /// <summary>
    /// Raised by IndexedDataConverter before each sample folder is converted.
    /// </summary>
    public delegate void SampleConversionStartingEventHandler(object sender, ConversionEventArgs e);
}
